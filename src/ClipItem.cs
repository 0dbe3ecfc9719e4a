/*
 * Carries a video clip's library data through LibraryItem, plus a Tag string that the catalog
 * reader sets to an empty string.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A video clip in a library.
    /// </summary>
    public class ClipItem : LibraryItem
    {
        public ClipItem(Guid uniqueID, string fullPath, string name, string description, TimeSpan startTime,
                        TimeSpan stopTime, BitmapSource thumbNail, LibraryName libraryType, SourceType sourceType, string tag)
            : base(uniqueID, fullPath, name, description, startTime, stopTime, thumbNail, libraryType, sourceType)
        {
            Tag = tag;
        }

        public string Tag { get; set; }
    }
}
