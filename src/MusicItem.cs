/*
 * Adds nothing to LibraryItem beyond its own type; the catalog reader makes one for each AUDIO
 * entry and passes the library type through unchanged.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A piece of music in a library.
    /// </summary>
    public class MusicItem : LibraryItem
    {
        public MusicItem(Guid uniqueID, string fullPath, string name, string description, TimeSpan startTime,
                         TimeSpan stopTime, BitmapSource thumbNail, LibraryName libraryType, SourceType sourceType)
            : base(uniqueID, fullPath, name, description, startTime, stopTime, thumbNail, libraryType, sourceType)
        {
        }
    }
}
