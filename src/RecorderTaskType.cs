using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Recorder task type enum.
    /// </summary>
    public enum RecorderTaskType
    {
        /// <summary>
        /// Unknown task.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Task of previewing.
        /// </summary>
        Preview,
        /// <summary>
        /// Task of recording.
        /// </summary>
        Record,
        /// <summary>
        /// Task of stop previewing.
        /// </summary>
        StopPreview,
        /// <summary>
        /// Task of stop recording.
        /// </summary>
        StopRecord,
        /// <summary>
        /// Task of capturing image.
        /// </summary>
        CaptureImage,
        /// <summary>
        /// Task of quitting recorder.
        /// </summary>
        Quit
    }
}
