/*
 * Checks that the shared undo history takes back each kind of timeline edit in reverse order, one
 * step per edit. It also checks how saving, synchronizing without undo, starting a new movie and
 * loading a movie change what the history holds. Each test starts from Start's fresh tracks and
 * compares track layouts or element properties after each Undo.
 */
using System;
using System.Collections;
using System.Windows;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Models;
using Xunit;
using static Calvirel.BrabeLor.Tests.TestTimeline;

namespace Calvirel.BrabeLor.Tests
{
    /// <summary>
    /// Taking edits back through the undo history.
    /// </summary>
    public class UndoTests
    {
        /// <summary>
        /// One shared history; edits made through the timeline manager are undone through it.
        /// </summary>
        private static readonly UndoLibraryManager Undo = UndoLibraryManager.GetInstance();

        [Fact]
        public void UndoTakesBackAddsAndInserts()
        {
            TimelineLibraryManager timeline = Start();
            IMovieElement a = AddClips(timeline, 4, 6)[0];
            // Wipe replaces Fade in place, so undoing it brings Fade back rather than leaving A
            // without a transition.
            timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Fade"), a.UniqueID);
            timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Wipe"), a.UniqueID);
            timeline.AddItem(Picture(), 1000);

            // Steps come off in reverse order: the picture, then Wipe back to Fade, then the Fade,
            // then B.
            Undo.Undo();
            Assert.Empty(Graphics.Items);
            Undo.Undo();
            Assert.Equal("A@0 Fade@3 B@4", Layout(Clips));
            Undo.Undo();
            Assert.Equal("A@0 B@4", Layout(Clips));
            Undo.Undo();
            Assert.Equal("A@0", Layout(Clips));
        }

        [Fact]
        public void UndoTakesBackMoves()
        {
            TimelineLibraryManager timeline = Start();
            IMovieElement[] clips = AddClips(timeline, 4, 6, 2);
            IMovieElement a = clips[0], b = clips[1], c = clips[2];
            timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Fade"), b.UniqueID);
            // The Fade sits on B's last second, from 9 to 10.
            const string Before = "A@0 B@4 Fade@9 C@10";

            timeline.SwitchItem(a.UniqueID, LibraryName.SAVED_VIDEO, c.UniqueID, true);
            Undo.Undo();
            Assert.Equal(Before, Layout(Clips));
            timeline.SwitchItem(b.UniqueID, LibraryName.SAVED_VIDEO, 20000d, new ArrayList(), true);
            Undo.Undo();
            Assert.Equal(Before, Layout(Clips));
            timeline.MoveItemLocation(c, -10000, true);
            Undo.Undo();
            Assert.Equal(Before, Layout(Clips));

            // MoveItem followed by UpdateItemLeftCompleted, given A's start before the drag,
            // counts as one step, so a single Undo returns A to 0. The picture case passes its own
            // earlier start, 1 s.
            timeline.MoveItem(a.UniqueID, LibraryName.SAVED_VIDEO, Seconds(7));
            timeline.UpdateItemLeftCompleted(a, TimeSpan.Zero);
            Assert.Equal("B@0 Fade@5 C@6 A@8", Layout(Clips));
            Undo.Undo();
            Assert.Equal(Before, Layout(Clips));

            IMovieElement picture = timeline.AddItem(Picture(), 1000);
            timeline.MoveItem(picture.UniqueID, LibraryName.PHOTO, Seconds(2));
            timeline.UpdateItemLeftCompleted(picture, Seconds(1));
            Undo.Undo();
            Assert.Equal(Seconds(1), picture.ReferenceStartTime);
        }

        [Fact]
        public void UndoTakesBackRemovesWidthsAndSplits()
        {
            TimelineLibraryManager timeline = Start();
            IMovieElement[] clips = AddClips(timeline, 4, 6, 2);
            IMovieElement a = clips[0], b = clips[1];
            timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Fade"), b.UniqueID);
            const string Before = "A@0 B@4 Fade@9 C@10";

            timeline.RemoveItem(b.UniqueID, LibraryName.SAVED_VIDEO);
            Undo.Undo();
            Assert.Equal(Before, Layout(Clips));

            ArrayList drag = new ArrayList();
            // A width drag ends with UpdateItemWidthCompleted, and that finished resize is undone
            // as one step.
            timeline.UpdateItemWidth(a.UniqueID, LibraryName.SAVED_VIDEO, 1000, drag);
            timeline.UpdateItemWidthCompleted(a.UniqueID, LibraryName.SAVED_VIDEO, drag);
            Undo.Undo();
            Assert.Equal(Before, Layout(Clips));

            // 6 s falls inside B, which runs from 4 to 10. Undoing the split must also give B back
            // its whole source range, 0 to 6.
            timeline.SplitItem(Seconds(6));
            Undo.Undo();
            Assert.Equal(Before, Layout(Clips));
            Assert.Equal(new[] { TimeSpan.Zero, Seconds(6) }, new[] { b.StartTime, b.StopTime });
        }

        [Fact]
        public void UndoTakesBackElementChanges()
        {
            TimelineLibraryManager timeline = Start();
            IMovieElement clip = timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 4, "A"), 0);
            ILiteralMovieElement title = (ILiteralMovieElement)timeline.AddItem(Item(LibraryName.TITLE, 3, "Title"), 0);
            GraphicElement picture = (GraphicElement)timeline.AddItem(Picture(), 0);

            clip.StopTime = Seconds(2);
            // The property name and its old value, 4 s, go with the change; the last Undo puts A
            // back to 4 s and the title after it back to 4.
            timeline.SynchronizeItem(clip, "StopTime", Seconds(4));
            picture.Position = new Point(10, 20);
            picture.Size = new Size(32, 32);
            // The two calls are undone separately: the first Undo after the title restores the
            // size, the next one the position.
            timeline.SynchronizeItem(picture);
            timeline.SynchronizeItem(picture);
            title.Text = "Hello";
            title.Text = "Hello, world";
            // Undoing the text sync returns to the text before the last edit, Hello, not to the
            // original.
            timeline.SynchronizeTextArea(title);

            Undo.Undo();
            Assert.Equal("Hello", title.Text);
            Undo.Undo();
            Assert.Equal(new Size(64, 64), picture.Size);
            Undo.Undo();
            Assert.Equal(new Point(0, 0), picture.Position);
            Undo.Undo();
            Assert.Equal("A@0 Title@4", Layout(Clips));
        }

        [Fact]
        public void HistoryStartsAfreshWithEachMovie()
        {
            TimelineLibraryManager timeline = Start();
            IMovieElement a = timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 4, "A"), 0);
            timeline.SaveMovie("history");

            // This marks the movie unsaved but adds no step. The first Undo takes back adding A,
            // and the second has nothing left to undo.
            timeline.SynchronizeItemWithoutUndo(a);
            Assert.True(timeline.IsUnsaved);
            Undo.Undo();
            Assert.Empty(Clips.Items);
            Undo.Undo();
            Assert.Empty(Clips.Items);

            timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 4, "B"), 0);
            timeline.RemoveItem(a.UniqueID, LibraryName.SAVED_VIDEO);
            // A new movie clears the history, so the earlier add and remove can no longer be
            // undone.
            timeline.CreateEmptyMovie();
            Undo.Undo();
            Assert.Empty(Clips.Items);

            timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 4, "C"), 0);
            // The handler is attached only around the load so that the singleton keeps no
            // subscriber from this test.
            MovieLoadEventHandler loaded = (succeeded, name) => { };
            timeline.MovieLoaded += loaded;
            timeline.LoadMovie("history");
            timeline.MovieLoaded -= loaded;
            // Loading also starts a fresh history: C left with the old movie, and Undo leaves the
            // loaded A in place.
            Undo.Undo();
            Assert.Equal("A@0", Layout(Clips));
        }
    }
}
