/*
 * Runs xUnit checks on TimelineLibraryManager through the TestTimeline helpers. Each test begins
 * with Start() and reads the tracks through Clips, Graphics and Sounds. The tests cover automatic
 * movie creation, saving and loading back, the rejection of bad loads, and exporting with
 * progress, a single finish and cancelling. Event handlers are removed in finally blocks, so none
 * stays attached to the timeline after its test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Models;
using Xunit;
using static Calvirel.BrabeLor.Tests.TestTimeline;

namespace Calvirel.BrabeLor.Tests
{
    /// <summary>
    /// Making, saving, loading and exporting movies.
    /// </summary>
    public class MovieTests
    {
        [Fact]
        public void CreateMyMovieBuildsAMovieFromTheStockCollections()
        {
            TimelineLibraryManager timeline = Start();
            // CreateMyMovie must return true and leave the movie marked unsaved.
            Assert.True(timeline.CreateMyMovie());
            Assert.True(timeline.IsUnsaved);
            int elements = Clips.Items.Count + Graphics.Items.Count + Sounds.Items.Count;
            // One Undo right after creation must leave the element count of all three tracks
            // unchanged.
            UndoLibraryManager.GetInstance().Undo();
            Assert.Equal(elements, Clips.Items.Count + Graphics.Items.Count + Sounds.Items.Count);

            // Transitions are filtered out, so the indices below count clips only.
            IMovieElement[] clips = Clips.Items.Where(element => !(element is TransitionElement)).ToArray();
            Assert.Equal(LibraryName.INTRO, clips[0].LibraryType);
            Assert.Equal(new[] { LibraryName.REMOTE_VIDEO, LibraryName.ACTIVITY_FOUNDATION, LibraryName.OUTRO },
                         new[] { clips[1].LibraryType, clips[clips.Length - 2].LibraryType, clips[clips.Length - 1].LibraryType });
            Assert.Equal(Seconds(5), clips[1].Duration);
            // Skip(2).Take(Length - 4) leaves the middle clips. With 10 clips that is indices 2 to
            // 7. Each must be a background or location clip of at most 6 s and not named "Rain".
            Assert.All(clips.Skip(2).Take(clips.Length - 4), clip =>
            {
                Assert.Contains(clip.LibraryType, new[] { LibraryName.COLLECTION_CATEGORY_BACKGROUND, LibraryName.COLLECTION_CATEGORY_LOCATION });
                Assert.InRange(clip.Duration, TimeSpan.Zero, Seconds(6));
                Assert.NotEqual("Rain", clip.Name);
            });
            Assert.Equal(Seconds(60), timeline.GetMaxValue());
            // Each transition must come right after the clip it sits on. A transition at index 0
            // would make Items[i - 1] throw, so that case fails too.
            for (int i = 0; i < Clips.Items.Count; i++)
            {
                TransitionElement transition = Clips.Items[i] as TransitionElement;
                Assert.True(transition == null || transition.ContainerID == Clips.Items[i - 1].UniqueID);
            }
            Assert.Contains(Clips.Items, element => element is TransitionElement);

            // The first sound must start between 3 and 5 s into the movie.
            Assert.InRange(Sounds.Items[0].ReferenceStartTime, Seconds(3), Seconds(5));
            Assert.NotEmpty(Graphics.Items);
            Assert.All(Graphics.Items.Cast<GraphicElement>(), graphic =>
            {
                Assert.NotEqual("Banner", graphic.Name);
                // Each graphic's right edge (X plus width) must stay within 320 and its bottom
                // edge within 240.
                Assert.InRange(graphic.Position.X + graphic.Size.Width, 0, 320);
                Assert.InRange(graphic.Position.Y + graphic.Size.Height, 0, 240);
            });
        }

        [Fact]
        public void CreateMyMovieNeedsAClipOfFourSeconds()
        {
            TimelineLibraryManager timeline = Start();
            int raised = 0;
            TimelineLibraryManager.NoValidClipsHandle handler = () => raised++;
            timeline.OnNoValidClips += handler;
            try
            {
                // The catalog holds a single background clip whose Stop of 3.9 is just under the
                // four that the test name gives. Creation must fail and raise OnNoValidClips
                // exactly once.
                WithCatalog(XDocument.Parse(
                    "<Collections><Library Name='COLLECTION_CATEGORY_BACKGROUND'>" +
                    "<Item Type='COLLECTION_CATEGORY_BACKGROUND' Name='Short' Path='Short.wmv' Stop='3.9' /></Library></Collections>"),
                    () => Assert.False(timeline.CreateMyMovie()));
                Assert.Equal(1, raised);
            }
            finally
            {
                timeline.OnNoValidClips -= handler;
            }
        }

        [Fact]
        public void CreateMyMovieEndsWhenEveryGraphicSupportsText()
        {
            TimelineLibraryManager timeline = Start();
            XDocument catalog = XDocument.Load(Path.Combine(CollectionLibraryManager.GetInstance().ContentFolder, "Collections.xml"));
            // Removes every PHOTO item without a TextType attribute, so only graphics that support
            // text are left.
            catalog.Descendants("Item").Where(item => (string)item.Attribute("Type") == "PHOTO" && item.Attribute("TextType") == null).Remove();
            WithCatalog(catalog, () =>
            {
                // Runs on a task with a 10 s wait, so creation that never ends fails the test
                // instead of hanging it.
                Task<bool> creation = Task.Run(() => timeline.CreateMyMovie());
                Assert.True(creation.Wait(TimeSpan.FromSeconds(10)), "CreateMyMovie did not finish");
                Assert.True(creation.Result);
                Assert.Empty(Graphics.Items);
            });
        }

        [Fact]
        public void SavedMovieLoadsBackAsItWas()
        {
            TimelineLibraryManager timeline = Start();
            // Puts something on each track: a clip and a title on the clip track, a transition on
            // the clip, a positioned and sized picture, and an audio element.
            IMovieElement clip = timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 4, "A"), 0);
            ILiteralMovieElement title = (ILiteralMovieElement)timeline.AddItem(Item(LibraryName.TITLE, 3, "Title"), 0);
            title.Text = "The End";
            timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Fade"), clip.UniqueID);
            IGraphic picture = (IGraphic)timeline.AddItem(Picture(), 1500);
            picture.Position = new Point(12, 34);
            picture.Size = new Size(20, 10);
            timeline.AddItem(Item(LibraryName.AUDIO, 5, "Song"), 2000);
            timeline.CurrentMovieTitle = "Holiday";
            timeline.CurrentMovieDirector = "Me";
            // The play position is moved to 5 s, so the reset to zero by SaveMovie can be seen
            // afterwards.
            timeline.MovieAdapter.GoTo(Seconds(5));
            // Layouts are captured before saving, to compare with the tracks after loading.
            string clips = Layout(Clips), graphics = Layout(Graphics), sounds = Layout(Sounds);

            Assert.True(timeline.SaveMovie("round trip"));
            Assert.Equal(TimeSpan.Zero, timeline.MovieAdapter.CurrentPosition);
            Assert.Equal("round trip", timeline.CurrentMovieName);
            Assert.False(timeline.IsUnsaved);

            // The movie is emptied, its title and director are cleared, and a different clip B is
            // added, so the load must replace this state rather than match it by chance.
            timeline.CreateEmptyMovie();
            timeline.CurrentMovieTitle = timeline.CurrentMovieDirector = string.Empty;
            string loaded = null;
            MovieLoadEventHandler handler = (succeeded, name) => loaded = succeeded + " " + name;
            timeline.MovieLoaded += handler;
            try
            {
                timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 4, "B"), 0);
                timeline.LoadMovie("round trip");
            }
            finally
            {
                timeline.MovieLoaded -= handler;
            }
            Assert.Equal("True round trip", loaded);
            Assert.False(timeline.IsUnsaved);
            Assert.Equal(new[] { "Holiday", "Me" }, new[] { timeline.CurrentMovieTitle, timeline.CurrentMovieDirector });
            Assert.Equal(new[] { clips, graphics, sounds }, new[] { Layout(Clips), Layout(Graphics), Layout(Sounds) });
            // After loading, the transition must still follow its clip and point to it.
            Assert.Equal(Clips.Items[0].UniqueID, ((TransitionElement)Clips.Items[1]).ContainerID);
            Assert.Equal("The End", timeline.GetFirstTitleElement().Text);
            GraphicElement graphic = (GraphicElement)Graphics.Items[0];
            Assert.Equal(new Point(12, 34), graphic.Position);
            Assert.Equal(new Size(20, 10), graphic.Size);

            // The graphic is moved and synchronized, then the move is undone. This checks that a
            // loaded graphic takes part in the undo history.
            graphic.Position = new Point(1, 1);
            timeline.SynchronizeItem(graphic);
            UndoLibraryManager.GetInstance().Undo();
            Assert.Equal(new Point(12, 34), graphic.Position);
        }

        [Fact]
        public void LoadMovieRejectsWhatIsNoMovie()
        {
            TimelineLibraryManager timeline = Start();
            // An empty name and a missing movie throw, while a file with invalid content is
            // reported through MovieLoaded as False.
            Assert.Throws<ArgumentException>(() => timeline.LoadMovie(string.Empty));
            Assert.Throws<ArgumentException>(() => timeline.LoadMovie("no such movie"));

            File.WriteAllText(Path.Combine(MovieFolder, "broken.xml"), "not a movie");
            string loaded = null;
            MovieLoadEventHandler handler = (succeeded, name) => loaded = succeeded + " " + name;
            timeline.MovieLoaded += handler;
            try
            {
                timeline.LoadMovie("broken");
            }
            finally
            {
                timeline.MovieLoaded -= handler;
            }
            Assert.Equal("False broken", loaded);
        }

        [Fact]
        public void ExportWritesTheMovieAndFinishesOnce()
        {
            TimelineLibraryManager timeline = Start();
            timeline.CreateMyMovie();
            // The generated movie is 60 s long.
            Assert.Equal(Seconds(60), timeline.GetDuration());
            string file = Path.Combine(MovieFolder, "export.txt");
            int progress = 0;
            string finished = string.Empty;
            ManualResetEvent done = new ManualResetEvent(false);
            ExportFinishedEventHandler onFinished = name =>
            {
                finished += name;
                done.Set();
            };
            Calvirel.BrabeLor.MovieEngine.Movie.ExportProgressEventHandler onProgress = args => progress++;
            timeline.ExportFinished += onFinished;
            timeline.ExportProgressChanged += onProgress;
            try
            {
                timeline.ExportToFile(file, 0);
                // Waits up to 10 s for the finish. The short sleep after it lets a late progress
                // event or a second finish be counted. A second finish would make finished the
                // file name twice, failing the equality below.
                Assert.True(done.WaitOne(10000));
                Thread.Sleep(100);
            }
            finally
            {
                timeline.ExportFinished -= onFinished;
                timeline.ExportProgressChanged -= onProgress;
            }
            Assert.Equal(file, finished);
            // 59 progress events are expected for the 60 s movie.
            Assert.Equal(59, progress);
            // The exported file has one line for each element of the three tracks.
            Assert.Equal(Clips.Items.Count + Graphics.Items.Count + Sounds.Items.Count, File.ReadAllLines(file).Length);
            // No export is running any more, so cancelling reports false.
            Assert.False(timeline.CancelExport());
        }

        [Fact]
        public void CancelStopsARunningExport()
        {
            TimelineLibraryManager timeline = Start();
            timeline.CreateMyMovie();
            int finished = 0;
            ExportFinishedEventHandler onFinished = name => finished++;
            timeline.ExportFinished += onFinished;
            try
            {
                timeline.ExportToFile(Path.Combine(MovieFolder, "cancelled.txt"), 0);
                // Cancelling at once returns true, because the export is marked running before its
                // thread starts.
                Assert.True(timeline.CancelExport());
                // Reports are 5 ms apart, so 60 of them take about 0.3 s. A second is enough for
                // an export that had not been cancelled to raise its finish.
                Thread.Sleep(1000);
            }
            finally
            {
                timeline.ExportFinished -= onFinished;
            }
            Assert.Equal(0, finished);
            // The first cancel cleared the running state, so a second cancel returns false.
            Assert.False(timeline.CancelExport());
        }
    }
}
