using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A picture in a library.
    /// </summary>
    public class GraphicItem : LibraryItem
    {
        public GraphicItem(Guid uniqueID, string fullPath, string name, string description, TimeSpan startTime,
                           TimeSpan stopTime, BitmapSource thumbNail, SourceType sourceType, string tag)
            : base(uniqueID, fullPath, name, description, startTime, stopTime, thumbNail, LibraryName.PHOTO, sourceType)
        {
            Tag = tag;
            Size = 100;
        }

        public TextSupportType TextType { get; set; }

        /// <summary>
        /// Where text may go.
        /// </summary>
        public List<Rect> SupportedAreas { get; set; }

        /// <summary>
        /// The size on the timeline, in percent of the picture's size.
        /// </summary>
        public int Size { get; set; }

        public string Tag { get; set; }
    }
}
