/*
 * Holds what every library item and timeline element shares. All of it is set in the constructor,
 * and only the in point, the out point and the thumbnail can be changed afterwards. Everything but
 * the thumbnail is a data member, so a saved movie keeps each element's path and timing but no
 * picture.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A piece of media in a library; the base of every library item and timeline element.
    /// </summary>
    [DataContract]
    public class LibraryItem : ILibraryItem
    {
        public LibraryItem(Guid uniqueID, string fullPath, string name, string description, TimeSpan startTime,
                           TimeSpan stopTime, BitmapSource thumbNail, LibraryName libraryType, SourceType sourceType)
        {
            UniqueID = uniqueID;
            FullPath = fullPath;
            Name = name;
            Description = description;
            StartTime = startTime;
            StopTime = stopTime;
            ThumbNail = thumbNail;
            LibraryType = libraryType;
            SourceType = sourceType;
        }

        /// <summary>
        /// DataContractSerializer fills these properties through their private setters when a saved
        /// movie is read.
        /// </summary>
        [DataMember]
        public Guid UniqueID { get; private set; }

        [DataMember]
        public LibraryName LibraryType { get; private set; }

        [DataMember]
        public string FullPath { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Description { get; private set; }

        [DataMember]
        public TimeSpan StartTime { get; set; }

        [DataMember]
        public TimeSpan StopTime { get; set; }

        /// <summary>
        /// Not serialized, so it is null on elements loaded from a saved movie.
        /// </summary>
        public BitmapSource ThumbNail { get; set; }

        [DataMember]
        public SourceType SourceType { get; private set; }
    }
}
