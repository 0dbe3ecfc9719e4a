using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Movie type enum.
    /// </summary>
    public enum MovieTaskType
    {
        /// <summary>
        /// Unknown task.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Task of go to movie position.
        /// </summary>
        GoTo,
        /// <summary>
        /// Task of starting playing movie.
        /// </summary>
        Start,
        /// <summary>
        /// Task of pause playing movie.
        /// </summary>
        Pause,
        /// <summary>
        /// Task of stop and stop the director.
        /// </summary>
        Stop,
        /// <summary>
        /// Task of setting movie clip track.
        /// </summary>
        SetClipTrack,
        /// <summary>
        /// Task of setting movie graphic track.
        /// </summary>
        SetGraphicTrack,
        /// <summary>
        /// Task of setting movie audio track.
        /// </summary>
        SetSoundTrack,
        /// <summary>
        /// Task of updating movie item.
        /// </summary>
        UpdateItem,
        /// <summary>
        /// Task of exporting movie.
        /// </summary>
        Export,
        /// <summary>
        /// Task of canceling exporting movie.
        /// </summary>
        CancelExport,
        /// <summary>
        /// Task of end thread and stop director.
        /// </summary>
        Quit,
        /// <summary>
        /// To clear all task
        /// </summary>
        ClearAllTask
    }
}
