using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A clip that text may be written on.
    /// </summary>
    public class TitleItem : ClipItem
    {
        public TitleItem(Guid uniqueID, string fullPath, string name, string description, TimeSpan startTime,
                         TimeSpan stopTime, BitmapSource thumbNail, LibraryName libraryType, List<Rect> supportedAreas,
                         SourceType sourceType, string tag)
            : base(uniqueID, fullPath, name, description, startTime, stopTime, thumbNail, libraryType, sourceType, tag)
        {
            SupportedAreas = supportedAreas;
        }

        /// <summary>
        /// Where text may go.
        /// </summary>
        public List<Rect> SupportedAreas { get; set; }
    }
}
