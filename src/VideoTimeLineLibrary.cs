using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.Libraries
{
    /// <summary>
    /// The clip track: clips in play order, laid end to end from zero after every change. A
    /// transition sits right after the clip it is on and starts its own duration before that
    /// clip's end.
    /// </summary>
    public class VideoTimeLineLibrary : TimeLineLibrary
    {
        #region Adding and removing

        /// <summary>
        /// Appends the clip; the position is only a suggestion.
        /// </summary>
        public override IMovieElement AddItem(ILibraryItem item, double left)
        {
            return Insert(CreateElement(item), TimeSpan.MaxValue);
        }

        /// <summary>
        /// Puts a transition onto the container, replacing and returning the one that was there,
        /// else returning the one put on. Any other item becomes a clip before the container, or
        /// the last clip without one.
        /// </summary>
        public override IMovieElement AddItem(ILibraryItem item, IMovieElement container)
        {
            if (item.LibraryType != LibraryName.TRANSITION)
            {
                return Insert(CreateElement(item), (container == null) ? TimeSpan.MaxValue : container.ReferenceStartTime);
            }
            TransitionElement transition = (item as TransitionElement) ?? new TransitionElement(item);
            TransitionElement replaced = GetTransitionOn(container.UniqueID);
            Items.Remove(replaced);
            transition.ContainerID = container.UniqueID;
            Items.Add(transition);
            Arrange();
            return replaced ?? transition;
        }

        /// <summary>
        /// Puts a removed clip back where it was, and a removed transition back onto its clip.
        /// </summary>
        public override void AddItem(IMovieElement element)
        {
            TransitionElement transition = element as TransitionElement;
            if (transition == null)
            {
                base.AddItem(element);
            }
            else
            {
                AddItem(transition, GetItem(transition.ContainerID));
            }
        }

        /// <summary>
        /// Removes the element; a clip takes its transition with it, which is returned.
        /// </summary>
        public override IMovieElement[] RemoveItem(IMovieElement element)
        {
            TransitionElement transition = GetTransitionOn(element.UniqueID);
            base.RemoveItem(element);
            return (transition == null) ? new IMovieElement[0] : new IMovieElement[] { transition };
        }

        #endregion

        #region Splitting

        public bool CanSplitAt(TimeSpan position)
        {
            return GetClipAt(position) != null;
        }

        /// <summary>
        /// Splits the clip at position: a new element takes the part before it and is returned,
        /// the clip keeps the rest. Null when no clip can be split there.
        /// </summary>
        public IMovieElement SplitItem(TimeSpan position)
        {
            IMovieElement clip = GetClipAt(position);
            if (clip == null)
            {
                return null;
            }
            IMovieElement part = CreateElement(clip);
            part.StopTime = clip.StartTime + (position - clip.ReferenceStartTime);
            clip.StartTime = part.StopTime;
            Items.Insert(Items.IndexOf(clip), part);
            Arrange();
            return part;
        }

        /// <summary>
        /// The next clip after the element takes the element's in point, and the element leaves:
        /// this undoes a split.
        /// </summary>
        public void MergeNextToItem(Guid uniqueID)
        {
            IMovieElement part = GetItem(uniqueID);
            IMovieElement next = Items.Skip(Items.IndexOf(part) + 1).FirstOrDefault(element => !(element is TransitionElement));
            if (part != null && next != null)
            {
                next.StartTime = part.StartTime;
                Items.Remove(part);
                Arrange();
            }
        }

        #endregion

        /// <summary>
        /// A transition may be dropped onto a clip as a copy; nothing may be dropped onto a
        /// transition.
        /// </summary>
        public override DragDropEffects GetDragDropEffectOnItem(LibraryName sourceLibraryType, Guid sourceUniqueID,
                                                                LibraryName targetLibraryType, Guid targetUniqueID,
                                                                DragDropEffects allowedEffects)
        {
            IMovieElement target = GetItem(targetUniqueID);
            if (target is TransitionElement)
            {
                return DragDropEffects.None;
            }
            if (target != null && sourceLibraryType == LibraryName.TRANSITION)
            {
                return allowedEffects & DragDropEffects.Copy;
            }
            return base.GetDragDropEffectOnItem(sourceLibraryType, sourceUniqueID, targetLibraryType, targetUniqueID, allowedEffects);
        }

        #region Layout

        /// <summary>
        /// Puts the clip before the first other clip that starts at or after start, the clips
        /// being laid end to end without it.
        /// </summary>
        protected override IMovieElement Insert(IMovieElement element, TimeSpan start)
        {
            Items.Remove(element);
            int index = Items.Count;
            TimeSpan clipStart = TimeSpan.Zero;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] is TransitionElement)
                {
                    continue;
                }
                if (clipStart >= start)
                {
                    index = i;
                    break;
                }
                clipStart += Items[i].Duration;
            }
            Items.Insert(index, element);
            Arrange();
            return element;
        }

        /// <summary>
        /// Lays the clips end to end from zero, each followed by its transition; a transition
        /// whose clip has left goes too.
        /// </summary>
        protected override void Arrange()
        {
            List<IMovieElement> laidOut = new List<IMovieElement>();
            TimeSpan end = TimeSpan.Zero;
            foreach (IMovieElement clip in Items.Where(element => !(element is TransitionElement)))
            {
                clip.ReferenceStartTime = end;
                end += clip.Duration;
                laidOut.Add(clip);
                TransitionElement transition = GetTransitionOn(clip.UniqueID);
                if (transition != null)
                {
                    transition.ReferenceStartTime = end - transition.Duration;
                    laidOut.Add(transition);
                }
            }
            Refill(laidOut);
        }

        private TransitionElement GetTransitionOn(Guid clipID)
        {
            return Items.OfType<TransitionElement>().FirstOrDefault(transition => transition.ContainerID == clipID);
        }

        private IMovieElement GetClipAt(TimeSpan position)
        {
            return Items.FirstOrDefault(element => !(element is TransitionElement) && element.ReferenceStartTime < position
                                                   && position < element.ReferenceStartTime + element.Duration);
        }

        #endregion
    }
}
