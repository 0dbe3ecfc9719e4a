using System;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A library item placed on the timeline.
    /// </summary>
    public interface IMovieElement : ILibraryItem
    {
        /// <summary>
        /// Where the element starts on the timeline.
        /// </summary>
        TimeSpan ReferenceStartTime { get; set; }
        /// <summary>
        /// StopTime - StartTime.
        /// </summary>
        TimeSpan Duration { get; }
    }
}
