using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.DAL;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Models;
using Xunit;

// The managers are singletons: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calvirel.BrabeLor.Tests
{
    /// <summary>
    /// Hands fresh tracks to the timeline manager, as the host does, and makes test items.
    /// </summary>
    internal static class TestTimeline
    {
        public static readonly string MovieFolder = Path.Combine(Path.GetTempPath(), "brabelor-tests");

        public static ITimeLineLibrary Clips { get; private set; }
        public static ITimeLineLibrary Graphics { get; private set; }
        public static ITimeLineLibrary Sounds { get; private set; }

        /// <summary>
        /// An empty, saved movie on new tracks.
        /// </summary>
        public static TimelineLibraryManager Start()
        {
            TimelineLibraryManager timeline = TimelineLibraryManager.GetInstance();
            timeline.ClipsLibrary = Clips = new VideoTimeLineLibrary();
            timeline.GraphicsLibrary = Graphics = new TimeLineLibrary();
            timeline.SoundLibrary = Sounds = new TimeLineLibrary();
            MovieLibraryDAL.GetInstance().MovieFolder = MovieFolder;
            timeline.CreateEmptyMovie();
            timeline.SaveMovie("empty");
            return timeline;
        }

        /// <summary>
        /// Runs the action with the stock collections read from this catalog instead of the shipped one.
        /// </summary>
        public static void WithCatalog(XDocument catalog, Action run)
        {
            CollectionLibraryManager collections = CollectionLibraryManager.GetInstance();
            string defaultFolder = collections.ContentFolder;
            string folder = Path.Combine(MovieFolder, "content");
            Directory.CreateDirectory(folder);
            catalog.Save(Path.Combine(folder, "Collections.xml"));
            try
            {
                collections.ContentFolder = folder;
                run();
            }
            finally
            {
                collections.ContentFolder = defaultFolder;
            }
        }

        public static ILibraryItem Item(LibraryName type, double seconds, string name)
        {
            return new ClipItem(Guid.NewGuid(), name + ".wmv", name, string.Empty, TimeSpan.Zero, TimeSpan.FromSeconds(seconds),
                                null, type, SourceType.USER, string.Empty);
        }

        /// <summary>
        /// Adds clips named A, B, C... of these lengths in seconds to the clip track.
        /// </summary>
        public static IMovieElement[] AddClips(TimelineLibraryManager timeline, params double[] seconds)
        {
            return seconds.Select((length, i) => timeline.AddItem(Item(LibraryName.SAVED_VIDEO, length, ((char)('A' + i)).ToString()), 0))
                          .ToArray();
        }

        public static ILibraryItem Picture()
        {
            return new GraphicItem(Guid.NewGuid(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "Star.png"),
                                   "Star", string.Empty, TimeSpan.Zero, TimeSpan.FromSeconds(3), null, SourceType.USER, string.Empty);
        }

        public static TimeSpan Seconds(double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        public static string Layout(ITimeLineLibrary track)
        {
            return string.Join(" ", track.Items.Select(element => element.Name + "@" + element.ReferenceStartTime.TotalSeconds));
        }
    }
}
