using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Models;
using Xunit;
using static Calvirel.BrabeLor.Tests.TestTimeline;

namespace Calvirel.BrabeLor.Tests
{
    /// <summary>
    /// Editing the tracks through the timeline manager.
    /// </summary>
    public class TimelineTests
    {
        [Fact]
        public void AddAndInsertPutItemsOnTheirTracks()
        {
            TimelineLibraryManager timeline = Start();
            List<TimeSpan> changes = new List<TimeSpan>();
            // The handler is kept in a local so the finally block can detach it; the manager is a
            // singleton and would otherwise keep this list alive into later tests.
            TimelineLibraryManager.TimelineChangedEventHandler handler = changes.Add;
            timeline.TimelineChanged += handler;
            try
            {
                IMovieElement a = timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 4, "A"), 0);
                IMovieElement b = timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 6, "B"), 0);
                // Inserting before B puts C at B's old start, 4, and pushes B to 6.
                timeline.InsertItem(Item(LibraryName.SAVED_VIDEO, 2, "C"), b.UniqueID);
                // A transition inserted on A overlaps A's last second: A runs from 0 to 4, so the
                // 1 s Fade starts at 3 and C still starts at 4.
                IMovieElement fade = timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Fade"), a.UniqueID);
                Assert.Equal("A@0 Fade@3 C@4 B@6", Layout(Clips));

                // A second transition on the same clip reuses the existing element under the new
                // name instead of adding another.
                Assert.Same(fade, timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Wipe"), a.UniqueID));
                Assert.Equal("A@0 Wipe@3 C@4 B@6", Layout(Clips));

                // Graphics and sounds go to their own tracks at the given millisecond offset
                // rather than being appended.
                IMovieElement picture = timeline.AddItem(Picture(), 2500);
                Assert.Equal(new Size(64, 64), ((IGraphic)picture).Size);
                timeline.AddItem(Item(LibraryName.AUDIO, 5, "Song"), 1000);
                Assert.Equal("Star@2.5", Layout(Graphics));
                Assert.Equal("Song@1", Layout(Sounds));
                Assert.True(timeline.IsUnsaved);
                // One time is reported per edit: 0 and 4 for A and B, 4 for C, 3 for Fade and
                // again for Wipe, then the picture and song starts.
                Assert.Equal(new[] { Seconds(0), Seconds(4), Seconds(4), Seconds(3), Seconds(3), Seconds(2.5), Seconds(1) }, changes);
            }
            finally
            {
                timeline.TimelineChanged -= handler;
            }
        }

        [Fact]
        public void SwitchAndMoveRearrangeTheTracks()
        {
            TimelineLibraryManager timeline = Start();
            IMovieElement[] clips = AddClips(timeline, 4, 6, 2);
            IMovieElement a = clips[0], c = clips[2];
            // The starting layout is A@0 Fade@3 B@4 C@10.
            timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Fade"), a.UniqueID);

            // A and C swap slots and the Fade travels with A: C (2 s) at 0, B at 2, A at 8 and its
            // Fade at 11. Switching A with itself returns null.
            Assert.Equal(c.UniqueID, timeline.SwitchItem(a.UniqueID, LibraryName.SAVED_VIDEO, c.UniqueID, true));
            Assert.Equal("C@0 B@2 A@8 Fade@11", Layout(Clips));
            Assert.Null(timeline.SwitchItem(a.UniqueID, LibraryName.SAVED_VIDEO, a.UniqueID, true));

            // The 12000 overload moves C past the end. Its return of 0 matches C's start before
            // the move, and the 6000 from MoveItemLocation likewise matches A's 6 s start before
            // the 6000 ms shift left.
            Assert.Equal(0d, timeline.SwitchItem(c.UniqueID, LibraryName.SAVED_VIDEO, 12000d, null, true));
            Assert.Equal("B@0 A@6 Fade@9 C@10", Layout(Clips));
            Assert.Equal(6000d, timeline.MoveItemLocation(a, -6000, true));
            Assert.Equal("A@0 Fade@3 B@4 C@10", Layout(Clips));
            // Moving B to 9 s places it after C, which closes up to 4.
            timeline.MoveItem(clips[1].UniqueID, LibraryName.SAVED_VIDEO, Seconds(9));
            Assert.Equal("A@0 Fade@3 C@4 B@6", Layout(Clips));

            IMovieElement picture = timeline.AddItem(Picture(), 1000);
            IMovieElement second = timeline.AddItem(Picture(), 5000);
            // Pictures swap start times rather than track slots, so the picture at 1 s takes over
            // the second one's 5 s.
            Assert.Equal(second.UniqueID, timeline.SwitchItem(picture.UniqueID, LibraryName.PHOTO, second.UniqueID, true));
            Assert.Equal(Seconds(5), picture.ReferenceStartTime);
            // A -9000 ms shift from 5 s stops at zero; the return of 5000 is the start before the
            // shift.
            Assert.Equal(5000d, timeline.MoveItemLocation(picture, -9000, true));
            Assert.Equal(TimeSpan.Zero, picture.ReferenceStartTime);
        }

        [Fact]
        public void RemoveTakesAClipWithItsTransition()
        {
            TimelineLibraryManager timeline = Start();
            IMovieElement a = AddClips(timeline, 4, 6)[0];
            IMovieElement fade = timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Fade"), a.UniqueID);

            // Removing A returns A together with its transition, and B closes up to 0. An unknown
            // ID returns null.
            Assert.Equal(new object[] { a, fade }, timeline.RemoveItem(a.UniqueID, LibraryName.SAVED_VIDEO).ToArray());
            Assert.Equal("B@0", Layout(Clips));
            Assert.Null(timeline.RemoveItem(Guid.NewGuid(), LibraryName.SAVED_VIDEO));
            // Undo restores both removed elements in their original places.
            UndoLibraryManager.GetInstance().Undo();
            Assert.Equal("A@0 Fade@3 B@4", Layout(Clips));

            // The thumbnail overload finds the clip by the name and file name Item gave it, A and
            // A.wmv.
            Assert.True(timeline.RemoveItemThumbnail("A", "A.wmv", LibraryName.SAVED_VIDEO));
            Assert.Equal("B@0", Layout(Clips));
        }

        [Fact]
        public void WidthsAndPositionsFollowTheZoom()
        {
            TimelineLibraryManager timeline = Start();
            IMovieElement a = AddClips(timeline, 4, 6)[0];
            // With these settings an offset of 1000 maps to 2 s, as the picture below landing at
            // Star@2 shows. A width of 1500 gives A 3 s and pulls B back to 3.
            timeline.UpdateItemsWidth(0.25, 2);

            ArrayList drag = new ArrayList();
            // Each width update returns the element being resized and keeps drag state in the
            // list, which holds 2000 once the resize is completed.
            Assert.Same(a, timeline.UpdateItemWidth(a.UniqueID, LibraryName.SAVED_VIDEO, 1000, drag));
            timeline.UpdateItemWidth(a.UniqueID, LibraryName.SAVED_VIDEO, 1500, drag);
            timeline.UpdateItemWidthCompleted(a.UniqueID, LibraryName.SAVED_VIDEO, drag);
            Assert.Equal(new ArrayList { 2000d }, drag);
            Assert.Equal("A@0 B@3", Layout(Clips));

            timeline.AddItem(Picture(), 1000);
            Assert.Equal("Star@2", Layout(Graphics));
        }

        [Fact]
        public void SplitCutsAClipInTwo()
        {
            TimelineLibraryManager timeline = Start();
            ILibraryItem source = Item(LibraryName.SAVED_VIDEO, 10, "A");
            // Starting the source at 2 s leaves A 8 s long on the timeline, so its Fade sits at 7
            // and B at 8.
            source.StartTime = Seconds(2);
            IMovieElement a = timeline.AddItem(source, 0);
            timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Fade"), a.UniqueID);
            timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 6, "B"), 0);

            // 3 s lies inside A. At 8 s A's transition ends and B begins, and 20 s is past the
            // end, so neither of these can be split and SplitItem returns null.
            Assert.True(timeline.CanSplitAt(Seconds(3)));
            Assert.False(timeline.CanSplitAt(Seconds(8)));
            Assert.False(timeline.CanSplitAt(Seconds(20)));
            Assert.Null(timeline.SplitItem(Seconds(8)));

            // Cutting 3 s into a clip whose source starts at 2 s cuts the source at 5. The
            // returned part keeps 2 to 5 at position 0, and A keeps 5 to 10 from position 3, still
            // ending at 8.
            IMovieElement part = timeline.SplitItem(Seconds(3));
            Assert.Equal("A@0 A@3 Fade@7 B@8", Layout(Clips));
            Assert.Equal(new[] { Seconds(2), Seconds(5) }, new[] { part.StartTime, part.StopTime });
            Assert.Equal(new[] { Seconds(5), Seconds(10) }, new[] { a.StartTime, a.StopTime });
        }

        [Fact]
        public void QueriesAnswerFromTheTracks()
        {
            TimelineLibraryManager timeline = Start();
            Assert.True(timeline.IsTimelineEmpty);
            Assert.Equal(TimeSpan.Zero, timeline.GetMaxValue());

            // Titles, clips and credits share one track, so Crew has index 3 and the track holds
            // four items.
            IMovieElement title = timeline.AddItem(Item(LibraryName.TITLE, 3, "Title"), 0);
            IMovieElement clip = timeline.AddItem(Item(LibraryName.SAVED_VIDEO, 4, "Clip"), 0);
            timeline.AddItem(Item(LibraryName.CREDIT, 2, "Cast"), 0);
            IMovieElement crew = timeline.AddItem(Item(LibraryName.CREDIT, 2, "Crew"), 0);

            Assert.False(timeline.IsTimelineEmpty);
            Assert.Same(clip, timeline.GetItemByUniqueID(clip.UniqueID, LibraryName.SAVED_VIDEO));
            Assert.Equal(3, timeline.GetIndex(crew.UniqueID, LibraryName.CREDIT));
            Assert.Equal(4, timeline.GetOldValues(LibraryName.SAVED_VIDEO).Count);
            Assert.Same(title, timeline.GetFirstTitleElement());
            Assert.Same(crew, timeline.GetLastCreditElement());
            // The maximum is the end of the last item: 3+4+2+2 = 11 s on the clip track, then the
            // 5 s song placed at 10 s ends at 15.
            Assert.Equal(Seconds(11), timeline.GetMaxValue());
            timeline.AddItem(Item(LibraryName.AUDIO, 5, "Song"), 10000);
            Assert.Equal(Seconds(15), timeline.GetMaxValue());
        }

        [Fact]
        public void DragDropEffectsDependOnSourceAndTarget()
        {
            TimelineLibraryManager timeline = Start();
            IMovieElement[] clips = AddClips(timeline, 4, 6);
            IMovieElement a = clips[0], b = clips[1];
            IMovieElement fade = timeline.InsertItem(Item(LibraryName.TRANSITION, 1, "Fade"), a.UniqueID);
            IMovieElement picture = timeline.AddItem(Picture(), 0);
            DragDropEffects all = DragDropEffects.Copy | DragDropEffects.Move;

            // A transition dropped from the library onto a clip copies, and one clip dropped on
            // another moves. The result is None when the allowed effects lack the needed one, when
            // the target is a transition, or when a picture is aimed at the clip track.
            Assert.Equal(DragDropEffects.Copy, timeline.GetDragDropEffectOnItem(LibraryName.TRANSITION, Guid.NewGuid(), LibraryName.SAVED_VIDEO, a.UniqueID, all));
            Assert.Equal(DragDropEffects.Move, timeline.GetDragDropEffectOnItem(LibraryName.SAVED_VIDEO, b.UniqueID, LibraryName.SAVED_VIDEO, a.UniqueID, all));
            Assert.Equal(DragDropEffects.None, timeline.GetDragDropEffectOnItem(LibraryName.SAVED_VIDEO, Guid.NewGuid(), LibraryName.SAVED_VIDEO, a.UniqueID, DragDropEffects.Move));
            Assert.Equal(DragDropEffects.None, timeline.GetDragDropEffectOnItem(LibraryName.SAVED_VIDEO, b.UniqueID, LibraryName.SAVED_VIDEO, fade.UniqueID, all));
            Assert.Equal(DragDropEffects.None, timeline.GetDragDropEffectOnItem(LibraryName.PHOTO, picture.UniqueID, LibraryName.SAVED_VIDEO, picture.UniqueID, all));
            Assert.Equal(DragDropEffects.Copy, timeline.GetDragDropEffectOnItem(LibraryName.PHOTO, Guid.NewGuid(), LibraryName.PHOTO, picture.UniqueID, all));

            // Release leaves the timeline empty.
            timeline.Release();
            Assert.True(timeline.IsTimelineEmpty);
        }
    }
}
