using System;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A piece of media in a library.
    /// </summary>
    public interface ILibraryItem
    {
        Guid UniqueID { get; }
        LibraryName LibraryType { get; }
        string FullPath { get; }
        string Name { get; }
        string Description { get; }
        /// <summary>
        /// The in point in the source.
        /// </summary>
        TimeSpan StartTime { get; set; }
        /// <summary>
        /// The out point in the source.
        /// </summary>
        TimeSpan StopTime { get; set; }
        BitmapSource ThumbNail { get; set; }
        SourceType SourceType { get; }
    }
}
