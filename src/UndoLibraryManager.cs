/*
 * Keeps one shared stack of recorded timeline edits and takes them back newest first. Edits are
 * pushed with AddItem. Undo pops the top record and, by its UndoType, calls the matching
 * TimelineLibraryManager method, casting ChangedValue to the shape that kind of edit stores. Reset
 * drops the whole history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// The history of the timeline's edits; Undo hands the newest back to the timeline manager.
    /// </summary>
    public class UndoLibraryManager
    {
        /// <summary>
        /// Created on the first GetInstance call; every later call returns this same object, so all
        /// callers share one history.
        /// </summary>
        private static UndoLibraryManager m_manager;
        /// <summary>
        /// Last in, first out: after adding a clip and then moving it, the first Undo takes back
        /// the move and the second takes back the add.
        /// </summary>
        private readonly Stack<UndoItem> m_items = new Stack<UndoItem>();

        /// <summary>
        /// Private, so GetInstance is the only way to get a manager.
        /// </summary>
        private UndoLibraryManager()
        {
        }

        public static UndoLibraryManager GetInstance()
        {
            if (m_manager == null)
            {
                m_manager = new UndoLibraryManager();
            }
            return m_manager;
        }

        public void AddItem(UndoItem item)
        {
            m_items.Push(item);
        }

        /// <summary>
        /// After this, Undo does nothing until a new edit is recorded.
        /// </summary>
        public void Reset()
        {
            m_items.Clear();
        }

        /// <summary>
        /// Takes back the newest recorded edit; nothing happens when none is recorded.
        /// </summary>
        public void Undo()
        {
            if (m_items.Count == 0)
            {
                return;
            }
            // The record is popped before the timeline is called, so it is gone even if that call
            // throws.
            UndoItem item = m_items.Pop();
            TimelineLibraryManager timeline = TimelineLibraryManager.GetInstance();
            // A record whose UndoType matches no case is still discarded, with no effect on the
            // timeline.
            switch (item.UndoType)
            {
                case UndoType.UNDO_ADD:
                    // A ChangedValue that is not an ArrayList arrives as null.
                    timeline.UndoAddItem(item.UniqueID, item.LibraryType, item.ChangedValue as ArrayList);
                    break;
                case UndoType.UNDO_ADD_Transition:
                    timeline.UndoReplaceTransitionItem(item.ChangedValue as IMovieElement, item.UniqueID);
                    break;
                case UndoType.UNDO_SWITCH:
                    // A switch records either a Guid or a boxed double; anything else fails the
                    // double unboxing with InvalidCastException.
                    if (item.ChangedValue is Guid)
                    {
                        timeline.SwitchItem(item.UniqueID, item.LibraryType, (Guid)item.ChangedValue, false);
                    }
                    else
                    {
                        timeline.SwitchItem(item.UniqueID, item.LibraryType, (double)item.ChangedValue, null, false);
                    }
                    break;
                case UndoType.UNDO_REMOVE:
                    // This is a hard cast, so a non-ArrayList value throws; elements are put back
                    // in list order.
                    foreach (IMovieElement element in (ArrayList)item.ChangedValue)
                    {
                        timeline.UndoRemoveItem(element);
                    }
                    break;
                case UndoType.UNDO_UPDATEWIDTH:
                    ArrayList widths = item.ChangedValue as ArrayList;
                    // Only the first entry is used as the width; a null or empty list leaves the
                    // item as it is.
                    if (widths != null && widths.Count > 0)
                    {
                        timeline.UndoUpdateItemWidth(item.UniqueID, item.LibraryType, (double)widths[0], null);
                    }
                    break;
                case UndoType.UNDO_UPDATELEFT:
                    IMovieElement moved = timeline.GetItemByUniqueID(item.UniqueID, item.LibraryType);
                    if (moved != null)
                    {
                        // The offset is the recorded start minus the current start: recorded 4 s
                        // and now at 7 s gives −3 s, moving it back to 4 s.
                        timeline.MoveItem(item.UniqueID, item.LibraryType, (TimeSpan)item.ChangedValue - moved.ReferenceStartTime);
                    }
                    break;
                case UndoType.UNDO_SPLIT:
                    // A split is taken back by merging the part with the next clip.
                    timeline.MergeNextToItem(item.UniqueID, item.LibraryType);
                    break;
                case UndoType.UNDO_UPDATE:
                    timeline.UndoUpdate(item);
                    break;
                case UndoType.UNDO_MODIFYIMAGE:
                    timeline.UndoSynchronizeItem(item.ChangedValue as IGraphic);
                    break;
                case UndoType.UNDO_UPDATEIMAGEAREA:
                    timeline.UndoUpdateTextArea(item.ChangedValue as ILiteralMovieElement);
                    break;
            }
        }
    }
}
