/*
 * Saves and loads whole movies as XML, one file per movie name in MovieFolder, through a
 * DataContractSerializer of the private MovieData record. The serializer is given the four
 * concrete element classes as known types, so the interface-typed lists can hold them; an element
 * of any other class makes writing throw. The shared instance is created on first use, and
 * changing MovieFolder moves both saving and loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Xml;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// Keeps each saved movie as one XML file, &lt;name&gt;.xml, in the movie folder.
    /// </summary>
    public class MovieLibraryDAL
    {
        private static MovieLibraryDAL m_instance;
        /// <summary>
        /// The known types let elements declared as IMovieElement be written with their real class
        /// and read back as that class.
        /// </summary>
        private readonly DataContractSerializer m_serializer = new DataContractSerializer(typeof(MovieData),
            new[] { typeof(MovieElement), typeof(GraphicElement), typeof(LiteralMovieElement), typeof(TransitionElement) });

        private MovieLibraryDAL()
        {
            MovieFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Movies");
        }

        public static MovieLibraryDAL GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new MovieLibraryDAL();
            }
            return m_instance;
        }

        public string MovieFolder { get; set; }

        public bool IsMovieExists(string movieName)
        {
            return File.Exists(GetMovieFile(movieName));
        }

        /// <summary>
        /// Stores duration, ID, description and thumbnail as well, but LoadMovie hands back only
        /// title, director and the three lists.
        /// </summary>
        public bool SaveMovie(string movieName, string title, string director, string description, TimeSpan duration,
                              Guid movieID, BitmapSource thumbnail, IEnumerable<IMovieElement> clips,
                              IEnumerable<IMovieElement> sounds, IEnumerable<IMovieElement> graphics)
        {
            MovieData movie = new MovieData
            {
                Title = title,
                Director = director,
                Description = description,
                Duration = duration,
                MovieID = movieID,
                Clips = clips.ToList(),
                Sounds = sounds.ToList(),
                Graphics = graphics.ToList()
            };
            if (thumbnail != null)
            {
                movie.ThumbnailWidth = thumbnail.PixelWidth;
                movie.ThumbnailHeight = thumbnail.PixelHeight;
                // Four bytes per pixel with rows of PixelWidth × 4 bytes; a 160×90 thumbnail takes
                // 57,600 bytes.
                movie.ThumbnailPixels = new byte[thumbnail.PixelWidth * thumbnail.PixelHeight * 4];
                thumbnail.CopyPixels(movie.ThumbnailPixels, thumbnail.PixelWidth * 4, 0);
            }
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(MovieFolder);
            // File.Create replaces an existing movie of the same name.
            using (FileStream stream = File.Create(GetMovieFile(movieName)))
            {
                m_serializer.WriteObject(stream, movie);
            }
            // Returns true whenever it gets here; failures surface as exceptions instead.
            return true;
        }

        /// <summary>
        /// Reads the movie into the refs; false when the file can't be read as a movie.
        /// </summary>
        public bool LoadMovie(string movieName, ref string title, ref string director, ref List<IMovieElement> clips,
                              ref List<IMovieElement> sounds, ref List<IMovieElement> graphics)
        {
            MovieData movie;
            // Only serializer and XML errors turn into false; a missing file still throws from
            // File.OpenRead.
            try
            {
                using (FileStream stream = File.OpenRead(GetMovieFile(movieName)))
                {
                    movie = (MovieData)m_serializer.ReadObject(stream);
                }
            }
            catch (SerializationException)
            {
                return false;
            }
            catch (XmlException)
            {
                return false;
            }
            // The refs are assigned only on success, so on false the caller's values stay
            // untouched.
            title = movie.Title;
            director = movie.Director;
            clips = movie.Clips;
            sounds = movie.Sounds;
            graphics = movie.Graphics;
            return true;
        }

        private string GetMovieFile(string movieName)
        {
            // The name is used as the file name unchanged: "My Movie" becomes "My Movie.xml" in
            // MovieFolder.
            return Path.Combine(MovieFolder, movieName + ".xml");
        }

        /// <summary>
        /// A saved movie as written to its file.
        /// </summary>
        [DataContract(Name = "Movie", Namespace = "")]
        private class MovieData
        {
            [DataMember]
            public string Title { get; set; }
            [DataMember]
            public string Director { get; set; }
            [DataMember]
            public string Description { get; set; }
            [DataMember]
            public TimeSpan Duration { get; set; }
            [DataMember]
            public Guid MovieID { get; set; }
            [DataMember]
            public int ThumbnailWidth { get; set; }
            [DataMember]
            public int ThumbnailHeight { get; set; }
            [DataMember]
            public byte[] ThumbnailPixels { get; set; }
            [DataMember]
            public List<IMovieElement> Clips { get; set; }
            [DataMember]
            public List<IMovieElement> Sounds { get; set; }
            [DataMember]
            public List<IMovieElement> Graphics { get; set; }
        }
    }
}
