/*
 * Coordinates a movie timeline made of three libraries (clips, graphics and sound) and a
 * MovieAdapter that holds the playable movie, all through one lazily created shared instance. An
 * edit names a LibraryName, and GetLibraryByType routes the call to one library. SetLibraryByType
 * then hands that library's Items back to the adapter, and most edits also push an UndoItem to
 * UndoLibraryManager and set the unsaved flag. The Undo methods replay stored values through the
 * same libraries without pushing new undo entries. Movies are loaded and saved through
 * MovieLibraryDAL, a random movie can be generated from the collection libraries, and export
 * progress from the adapter is relayed as events. The three library setters must be called before
 * editing, because most methods use those fields directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;

using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.MovieEngine.Movie;
using Calvirel.BrabeLor.Utils;
using Calvirel.BrabeLor.DAL;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Only GetInstance can create an instance, because the constructor is private; the instance
    /// then stays in the static m_manager field.
    /// </summary>
    public class TimelineLibraryManager
    {
        /// <summary>
        /// Minimum length, in seconds, for a background clip to count as usable.
        /// CheckIfExistValidClips and ConstructClipCategory filter on it, and CreateMyMovie stops
        /// placing transitions after a clip shorter than it.
        /// </summary>
        private const Int32 ValidClipDuration = 4;

        #region Events and handlers

        /// <summary>
        /// ExportProgressChanged and ExportFinished are raised only from
        /// OnMovieExportProgressChanged; MovieLoaded is raised only by LoadMovie.
        /// </summary>
        public event ExportProgressEventHandler ExportProgressChanged;
        public event ExportFinishedEventHandler ExportFinished;
        public event MovieLoadEventHandler MovieLoaded;
        /// <summary>
        /// Carries the ReferenceStartTime of the element an edit touched. For removals it carries
        /// the start time captured before the element left its library.
        /// </summary>
        public delegate void TimelineChangedEventHandler(TimeSpan position);
        public event TimelineChangedEventHandler TimelineChanged;
        /// <summary>
        /// Raised by CheckIfExistValidClips when the background collection holds nothing usable,
        /// just before CreateMyMovie returns false.
        /// </summary>
        public delegate void NoValidClipsHandle();
        public event NoValidClipsHandle OnNoValidClips;
        #endregion

        #region Properties

        /// <summary>
        /// The three library properties are write-only. Until they are set, the Clips, Sounds and
        /// Graphics getters return null and GetLibraryByType returns null for every name.
        /// </summary>
        public ITimeLineLibrary GraphicsLibrary
        {
            set { m_graphicsLibrary = value; }
        }
        public ITimeLineLibrary SoundLibrary
        {
            set { m_soundLibrary = value; }
        }
        public ITimeLineLibrary ClipsLibrary
        {
            set { m_clipsLibrary = value; }
        }

        #endregion

        #region Fields

        private ITimeLineLibrary m_graphicsLibrary;
        private ITimeLineLibrary m_soundLibrary;
        private ITimeLineLibrary m_clipsLibrary;

        /// <summary>
        /// Created once in InitializeLibrary. Republishing, loading, saving, exporting and
        /// synchronizing all go through this one adapter.
        /// </summary>
        private MovieAdapter m_movieAdapter;
        /// <summary>
        /// Set by most edits and by CreateMyMovie, and cleared only by a successful LoadMovie or
        /// SaveMovie; CreateEmptyMovie leaves it as it was.
        /// </summary>
        private bool m_isUnsaved = false;
        /// <summary>
        /// Title and director are filled by reference inside DAL.LoadMovie and written out by
        /// SaveMovie; callers can also change them through CurrentMovieTitle and
        /// CurrentMovieDirector.
        /// </summary>
        private string m_movieTitle = string.Empty;
        private string m_movieDirector = string.Empty;
        private static TimelineLibraryManager m_manager;
        private UndoLibraryManager m_undoManager;
        /// <summary>
        /// Lengths in milliseconds of the intro and outro items. ConstructClipCategory writes them,
        /// and ConstructSoundCategory and ConstructGraphicCategory read them afterwards to keep
        /// music and graphics clear of the intro and outro. CreateMyMovie runs the clip step first,
        /// so the values match the current collection. If that step returns early, they keep
        /// whatever an earlier run left, which is zero the first time.
        /// </summary>
        private double m_IntroItemDuration;
        private double m_OutroItemDuration;
        #endregion

        #region Constructor
        /// <summary>
        /// Only takes the shared undo manager. The adapter is created afterwards by
        /// InitializeLibrary, which GetInstance calls right after construction.
        /// </summary>
        private TimelineLibraryManager()
        {
            m_undoManager = UndoLibraryManager.GetInstance();
        }

        #endregion

        #region Private methods
        /// <summary>
        /// The subscription lets OnMovieExportProgressChanged split the adapter's progress into
        /// progress events and finished events.
        /// </summary>
        private void InitializeLibrary()
        {
            m_movieAdapter = new MovieAdapter();
            m_movieAdapter.ExportProgressChanged += new ExportProgressEventHandler(OnMovieExportProgressChanged);
        }

        /// <summary>
        /// The first call builds the instance together with its adapter; every later call returns
        /// that same object.
        /// </summary>
        public static TimelineLibraryManager GetInstance()
        {
            if (m_manager == null)
            {
                m_manager = new TimelineLibraryManager();
                m_manager.InitializeLibrary();
            }
            return m_manager;
        }
        #endregion

        #region Public methods

        public MovieAdapter MovieAdapter
        {
            get { return m_movieAdapter; }
        }

        /// <summary>
        /// Reverses a removal. The stored element goes back into the library chosen by its
        /// LibraryType, that library is republished to the adapter, and the timeline is marked
        /// unsaved; no new undo entry is recorded.
        /// </summary>
        public void UndoRemoveItem(IMovieElement item)
        {
            GetLibraryByType(item.LibraryType).AddItem(item);
            SetLibraryByType(item.LibraryType);
            m_isUnsaved=true;
            if (TimelineChanged != null && item != null)
            {
                TimelineChanged(item.ReferenceStartTime);
            }
        }

        /// <summary>
        /// Reverses a transition replacement by adding the stored transition back into the
        /// container element found by containerItemID. It then republishes the library and reports
        /// the element's start time.
        /// </summary>
        public void UndoReplaceTransitionItem(IMovieElement item, Guid containerItemID)
        {
            ITimeLineLibrary timelineLibrary = GetLibraryByType(item.LibraryType);
            timelineLibrary.AddItem(item, timelineLibrary.GetItem(containerItemID));
            SetLibraryByType(item.LibraryType);
            if (TimelineChanged != null && item != null)
            {
                TimelineChanged(item.ReferenceStartTime);
            }
            m_isUnsaved = true;
        }

        /// <summary>
        /// Reverses an add. The start time is captured before RemoveItem takes the element out.
        /// When the ID is not found, item is null, the time stays zero, no TimelineChanged is
        /// raised and null is returned; the library's remove call and the unsaved flag still run.
        /// </summary>
        public IMovieElement UndoAddItem(Guid draggedItemID, LibraryName draggedItemType, ArrayList list)
        {
            ITimeLineLibrary lib = GetLibraryByType(draggedItemType);
            IMovieElement item = lib.GetItem(draggedItemID);
            TimeSpan time = (item == null) ? TimeSpan.Zero : item.ReferenceStartTime;
            lib.RemoveItem(item, list);
            SetLibraryByType(draggedItemType);
            if (TimelineChanged != null && item != null)
            {
                TimelineChanged(time);
            }
            m_isUnsaved = true;
            return item;

        }

        /// <summary>
        /// GetOldValues is read before AddItem, so the UNDO_ADD entry holds the library state from
        /// before the drop; left is the horizontal drop position. The library returns the element
        /// it actually created, and that element's LibraryType (not the dragged item's) decides
        /// what gets republished and recorded.
        /// </summary>
        public IMovieElement AddItem(ILibraryItem item, double left)
        {
            ArrayList oldValue=  GetLibraryByType(item.LibraryType).GetOldValues();
            IMovieElement added = GetLibraryByType(item.LibraryType).AddItem(item, left);
            SetLibraryByType(added.LibraryType);

            m_undoManager.AddItem(new UndoItem(UndoType.UNDO_ADD, added.UniqueID, added.LibraryType, oldValue));
            m_isUnsaved=true;
            if (TimelineChanged != null && item != null)
            {
                TimelineChanged(added.ReferenceStartTime);
            }
            return added;
        }

        /// <summary>
        /// Drops an item onto an existing element. If the library returns a transition whose
        /// TransitionID differs from the dropped item's ID, the undo entry is UNDO_ADD_Transition,
        /// keyed by the container and holding that transition. Otherwise it is an ordinary UNDO_ADD
        /// with the snapshot taken before the drop.
        /// </summary>
        public IMovieElement InsertItem(ILibraryItem item, Guid containerItemID)
        {
            ArrayList oldValue = GetLibraryByType(item.LibraryType).GetOldValues();
            ITimeLineLibrary timelineLibrary = GetLibraryByType(item.LibraryType);
            IMovieElement added    =     timelineLibrary.AddItem(item, timelineLibrary.GetItem(containerItemID));
            SetLibraryByType(added.LibraryType);

            ITransition tran = added as ITransition;
            if (tran != null && tran.TransitionID != item.UniqueID)//if added is a transition, but not the current added one. This mean splitting a transition
                m_undoManager.AddItem(new UndoItem(UndoType.UNDO_ADD_Transition, containerItemID, item.LibraryType, tran));
            else
                m_undoManager.AddItem(new UndoItem(UndoType.UNDO_ADD, added.UniqueID, added.LibraryType, oldValue));

            m_isUnsaved=true;
            if (TimelineChanged != null && added != null)
            {
                TimelineChanged(added.ReferenceStartTime);
            }
            return added;
        }

        /// <summary>
        /// Swaps the dragged element with the one under it. ExchangeItem's return value is both the
        /// undo payload and the method's result. When it is null, no undo entry is stored even if
        /// needAddUndo is true, but the unsaved flag is still set. The element is looked up again
        /// after the swap so that TimelineChanged reports its new start time.
        /// </summary>
        public object SwitchItem(Guid draggedItemID, LibraryName draggedItemType, Guid containerItemID, bool needAddUndo)
        {
            ITimeLineLibrary draggedLibrary = GetLibraryByType(draggedItemType);
            object oldValue =
                draggedLibrary.ExchangeItem(draggedLibrary.GetItem(draggedItemID), draggedLibrary.GetItem(containerItemID));

            SetLibraryByType(draggedItemType);
            if (needAddUndo && oldValue!=null)
                m_undoManager.AddItem(new UndoItem(UndoType.UNDO_SWITCH, draggedItemID, draggedItemType, oldValue));

            m_isUnsaved = true;
            IMovieElement timelineElement = draggedLibrary.GetItem(draggedItemID);
            if (TimelineChanged != null && timelineElement != null)
            {
                TimelineChanged(timelineElement.ReferenceStartTime);
            }

            return oldValue;
        }

        /// <summary>
        /// Shifts an element by offset through the library's MoveItem. The undo entry reuses
        /// UNDO_SWITCH, the same type the swaps use, and no TimelineChanged is raised here.
        /// </summary>
        public object MoveItemLocation(IMovieElement item, double offset, bool needAddUndo)
        {
            ITimeLineLibrary library = GetLibraryByType(item.LibraryType);

            object oldValue = library.MoveItem(item, offset, null);
            SetLibraryByType(item.LibraryType);

            if (needAddUndo && oldValue!=null)
                m_undoManager.AddItem(new UndoItem(UndoType.UNDO_SWITCH, item.UniqueID, item.LibraryType, oldValue));

            m_isUnsaved = true;
            return oldValue;
        }

        /// <summary>
        /// Position-based form of SwitchItem: the dragged element is exchanged at left, and list is
        /// passed to the library along with it. Undo and event handling match the container form.
        /// </summary>
        public object SwitchItem(Guid draggedItemID, LibraryName draggedItemType, Double left, ArrayList list, bool needAddUndo)
        {
            ITimeLineLibrary lib = GetLibraryByType(draggedItemType);
            object oldValue = lib.ExchangeItem(lib.GetItem(draggedItemID), left, list);
            SetLibraryByType(draggedItemType);

            if (needAddUndo && oldValue!=null)
                m_undoManager.AddItem(new UndoItem(UndoType.UNDO_SWITCH, draggedItemID, draggedItemType, oldValue));
           
            m_isUnsaved=true;
            IMovieElement timelineElement = lib.GetItem(draggedItemID);
            if (TimelineChanged != null && timelineElement != null)
            {
                TimelineChanged(timelineElement.ReferenceStartTime);
            }

            return oldValue;
        }

        public IMovieElement GetItemByUniqueID(Guid gUid, LibraryName libraryname)
        {
            ITimeLineLibrary lib = GetLibraryByType(libraryname);            
            return lib.GetItem(gUid);
        }

        /// <summary>
        /// Returns null, without touching undo or the unsaved flag, when the ID is unknown.
        /// Otherwise the returned list starts with the removed element, followed by each non-null
        /// element the library's RemoveItem reports. That same list becomes the UNDO_REMOVE
        /// payload. The start time is read first because the element is gone afterwards.
        /// </summary>
        public ArrayList RemoveItem(Guid draggedItemID, LibraryName draggedItemType)
        {
            ArrayList oldValue = new ArrayList();
            // Need to find effected components.
            ITimeLineLibrary draggedLibrary = GetLibraryByType(draggedItemType);
            IMovieElement removedItem = draggedLibrary.GetItem(draggedItemID);
            if (removedItem == null) return null;


            TimeSpan time = removedItem.ReferenceStartTime;

            IMovieElement[] addedElements = draggedLibrary.RemoveItem(removedItem);
            oldValue.Add(removedItem);
            if (addedElements != null)
            {
                foreach (IMovieElement element in addedElements)
                {
                    if (element != null)
                        oldValue.Add(element);
                }
            }

            SetLibraryByType(draggedItemType);

            m_undoManager.AddItem(new UndoItem(UndoType.UNDO_REMOVE, draggedItemID, draggedItemType, oldValue));
            m_isUnsaved = true;

            if (TimelineChanged != null&&removedItem!=null)
            {
                TimelineChanged(time);
            }
            return oldValue;
        }

        /// <summary>
        /// Always returns true, whether or not a matching thumbnail existed.
        /// </summary>
        public bool RemoveItemThumbnail(string strName, string strFullpath, LibraryName libraryname)
        {
            ITimeLineLibrary lib = GetLibraryByType(libraryname);
            lib.RemoveItemThumbnailByName(strName, strFullpath);

            return true;
        }

        /// <summary>
        /// Rescales every item in all three libraries with the same scale and multiple. Nothing is
        /// republished to the adapter and no undo is stored.
        /// </summary>
        public void UpdateItemsWidth(Double scale, Double multiple)
        {
            m_clipsLibrary.UpdateItemsWidth(scale, multiple);
            m_graphicsLibrary.UpdateItemsWidth(scale, multiple);
            m_soundLibrary.UpdateItemsWidth(scale, multiple);
        }

        /// <summary>
        /// Closes a width change. It republishes the library, marks the timeline unsaved and stores
        /// list as the UNDO_UPDATEWIDTH payload; UpdateItemWidth on its own does none of these.
        /// </summary>
        public void UpdateItemWidthCompleted(Guid updatedItemID, LibraryName updatedItemType, ArrayList list)
        {
            SetLibraryByType(updatedItemType);
            m_isUnsaved = true;
            m_undoManager.AddItem(new UndoItem(UndoType.UNDO_UPDATEWIDTH, updatedItemID, updatedItemType, list));
        }

        /// <summary>
        /// Applies a width change inside the library only. The adapter is not updated here;
        /// UpdateItemWidthCompleted does that.
        /// </summary>
        public IMovieElement UpdateItemWidth(Guid updatedItemID, LibraryName updatedItemType, Double updatedValue, ArrayList list)
        {
            ITimeLineLibrary lib = GetLibraryByType(updatedItemType);
            return lib.UpdateItemWidth(updatedItemID, updatedValue, list);
        }

        /// <summary>
        /// Replays a stored width and republishes the library, without recording undo or touching
        /// the unsaved flag.
        /// </summary>
        public void UndoUpdateItemWidth(Guid updatedItemID, LibraryName updatedItemType, Double updatedValue, ArrayList list)
        {
            ITimeLineLibrary lib = GetLibraryByType(updatedItemType);
            lib.UpdateItemWidth(updatedItemID,updatedValue,list);
            SetLibraryByType(updatedItemType);
        }

        /// <summary>
        /// Records the given time as the UNDO_UPDATELEFT payload for the element, then republishes
        /// its library. The element's position must already have been changed by the caller,
        /// because this method does not move it.
        /// </summary>
        public void UpdateItemLeftCompleted(IMovieElement element, TimeSpan time)
        {
            m_undoManager.AddItem(new UndoItem(UndoType.UNDO_UPDATELEFT, element.UniqueID, element.LibraryType, time));
            SetLibraryByType(element.LibraryType);
            m_isUnsaved = true;
        }

        /// <summary>
        /// Returns the same library snapshot that AddItem and InsertItem take before an edit.
        /// </summary>
        public ArrayList GetOldValues(LibraryName libraryName)
        {
            ITimeLineLibrary lib = GetLibraryByType(libraryName);
            return lib.GetOldValues();
        }


        /// <summary>
        /// Splitting works only when the clips library is a VideoTimeLineLibrary; any other
        /// implementation, or none, gives false.
        /// </summary>
        public bool CanSplitAt(TimeSpan position)
        {
            VideoTimeLineLibrary videoLibrary = m_clipsLibrary as VideoTimeLineLibrary;
            return (videoLibrary != null) && videoLibrary.CanSplitAt(position);
        }

        /// <summary>
        /// Returns the element produced by the split, or null when the clips library is not a
        /// VideoTimeLineLibrary or the split produced nothing. Only a non-null result is
        /// republished, recorded as UNDO_SPLIT with no payload, and marked unsaved.
        /// </summary>
        public IMovieElement SplitItem(TimeSpan currentTime)
        {
            VideoTimeLineLibrary videoLibrary = m_clipsLibrary as VideoTimeLineLibrary;
            IMovieElement newItem = null;
            if (videoLibrary != null)
            {
                newItem = videoLibrary.SplitItem(currentTime);
                if (newItem != null)
                {
                    SetLibraryByType(newItem.LibraryType);
                    m_undoManager.AddItem(new UndoItem(UndoType.UNDO_SPLIT, newItem.UniqueID, newItem.LibraryType, null));
                    m_isUnsaved = true;
                }
            }
            return newItem;
        }

        /// <summary>
        /// Merges the element with its neighbour in the video library and republishes under the
        /// given name. No undo is recorded, and nothing happens when the clips library is not a
        /// VideoTimeLineLibrary.
        /// </summary>
        internal void MergeNextToItem(Guid uniqueID, LibraryName libraryName)
        {
            VideoTimeLineLibrary videoLibrary = m_clipsLibrary as VideoTimeLineLibrary;
            if (videoLibrary != null)
            {
                videoLibrary.MergeNextToItem(uniqueID);
                SetLibraryByType(libraryName);
                m_isUnsaved = true;
            }
        }

        /// <summary>
        /// Replays an update entry. A payload of key/value pairs, as built by CreatePairs, is
        /// written back property by property through SetPropertyValue, and the element returned by
        /// the last write is pushed to the adapter. Any other payload is tried as an IMovieElement:
        /// it is undone first if it implements IUndoableObject, then pushed. A payload of neither
        /// kind does nothing.
        /// </summary>
        internal void UndoUpdate(UndoItem item)
        {
            ITimeLineLibrary lib = GetLibraryByType(item.LibraryType);
            IMovieElement element = null;
            List<KeyValuePair<string, object>> pairs = item.ChangedValue as List<KeyValuePair<string, object>>;
            if ( pairs == null)
            {
                element = item.ChangedValue as IMovieElement;
                if (element != null)
                {
                    if (element is IUndoableObject)
                    {
                        IUndoableObject undoableItem = element as IUndoableObject;
                        undoableItem.Undo();
                    }

                    m_movieAdapter.UpdateElement(element);
                }

                return;
            }
            foreach (KeyValuePair<string, object> pair in pairs)
            {
                element = lib.SetPropertyValue(item.UniqueID, pair.Key, pair.Value);

            }
            m_movieAdapter.UpdateElement(element);
        }

         /// <summary>
        /// Move item to a new location.
        /// </summary>
        /// <param name="uniqueID">The item to move.</param>
        /// <param name="delta">Distance between new position and old position(ie, position = currentPosition + delta).</param>
        public void MoveItem(Guid uniqueID, LibraryName libraryType, TimeSpan delta)
        {
            ITimeLineLibrary lib = GetLibraryByType(libraryType);
            // Shifts the left margin in the library only. Unlike most edits, this neither
            // republishes to the adapter nor stores undo.
            lib.ChangeMarginLeft(uniqueID, delta);
            m_isUnsaved = true;
        }

        /// <summary>
        /// Pushes the element's current state to the adapter and stores propertyName with
        /// propertyValue as a one-pair list. UndoUpdate later writes that value back to the same
        /// property, so propertyValue is the value an undo restores.
        /// </summary>
        public void SynchronizeItem(IMovieElement item, String propertyName, object propertyValue)
        {       
            m_movieAdapter.UpdateElement(item);
            m_undoManager.AddItem(new UndoItem(UndoType.UNDO_UPDATE, item.UniqueID, item.LibraryType, CreatePairs(propertyName, propertyValue)));
            m_isUnsaved = true;
        }

        /// <summary>
        /// Graphic form: the undo entry always uses SAVED_GRAPHIC as its library and holds the
        /// graphic object itself, which UndoSynchronizeItem later asks to Undo.
        /// </summary>
        public void SynchronizeItem(IGraphic graphic)
        {
            m_movieAdapter.UpdateElement(graphic as IMovieElement);
            m_undoManager.AddItem(new UndoItem(UndoType.UNDO_MODIFYIMAGE, (graphic as IMovieElement).UniqueID, LibraryName.SAVED_GRAPHIC, graphic));
            m_isUnsaved = true;
        }

        public void SynchronizeItemWithoutUndo(IMovieElement element)
        {
            m_movieAdapter.UpdateElement(element);   
            m_isUnsaved = true;
        }

        /// <summary>
        /// Only graphics that implement IUndoableObject are reverted. The reverted state is not
        /// pushed to the adapter here, and a null or non-undoable graphic leaves the unsaved flag
        /// as it was.
        /// </summary>
        public void UndoSynchronizeItem(IGraphic graphic)
        {

            if (graphic == null)
            {
                return;
            }
            IUndoableObject item = graphic as IUndoableObject;
            if (item != null)
            {
                item.Undo();                
                m_isUnsaved = true;
            }

        }

        /// <summary>
        /// Stores the element itself as the UNDO_UPDATEIMAGEAREA payload; UndoUpdateTextArea
        /// reverts it by calling the element's own Undo.
        /// </summary>
        public void SynchronizeTextArea(ILiteralMovieElement item)
        {
            m_movieAdapter.UpdateElement(item);
            m_undoManager.AddItem(new UndoItem(UndoType.UNDO_UPDATEIMAGEAREA, item.UniqueID, item.LibraryType, item));
            m_isUnsaved = true;
        }

        public void UndoUpdateTextArea(ILiteralMovieElement element)
        {
            if (element != null)
            {
                element.Undo();
                m_isUnsaved = true;
            }
        }

        /// <summary>
        /// Builds the payload shape that UndoUpdate checks for first. It must stay a List of
        /// KeyValuePair&lt;string, object&gt;; otherwise UndoUpdate falls through to the
        /// IMovieElement branch and skips the property write.
        /// </summary>
        private object CreatePairs(string propertyName, object value)
        {
            KeyValuePair<String, object> pair = new KeyValuePair<string, object>(propertyName, value);
            List<KeyValuePair<String, Object>> pairs = new List<KeyValuePair<string, object>>(1);
            pairs.Add(pair);
            return pairs;

        }

        /// <summary>
        /// Get index of one item.
        /// </summary>
        public Int32 GetIndex(Guid uniqueID, LibraryName libraryName)
        {
            // Position in the library's Items, or -1 when the ID is not found, as
            // Collection.IndexOf gives -1 for a value not in the list.
            ITimeLineLibrary lib = GetLibraryByType(libraryName);
            return lib.Items.IndexOf(lib.GetItem(uniqueID));
        }

        /// <summary>
        /// Latest end time over all three libraries: graphics and clips are compared first, and
        /// sound replaces the result if it is larger. For clips at 50 s, graphics at 40 s and sound
        /// at 55 s, it returns 55 s.
        /// </summary>
        public TimeSpan GetMaxValue()
        {
           TimeSpan timeMax = (m_graphicsLibrary.MaxValue > m_clipsLibrary.MaxValue)
                             ? m_graphicsLibrary.MaxValue
                             : m_clipsLibrary.MaxValue;

            if (timeMax < m_soundLibrary.MaxValue)
            {
                timeMax = m_soundLibrary.MaxValue;
            }

                   return timeMax;
        }

        /// <summary>
        /// Get libirary by its name.. INTERNAL USE ONLY
        /// </summary>
        private ITimeLineLibrary GetLibraryByType(LibraryName libraryName)
        {
            // Every clip-type name, including transitions, intro, outro, title, credit and remote
            // video, maps to the clips library. PHOTO and SAVED_GRAPHIC map to graphics, and the
            // music and audio names map to sound. Any other name, such as VIDEO or SAVED_MOVIE,
            // returns null.
            ITimeLineLibrary lib = null;
            switch (libraryName)
            {
                case LibraryName.COLLECTION_CATEGORY_BACKGROUND:
                case LibraryName.COLLECTION_CATEGORY_LOCATION:
                case LibraryName.ACTIVITY_LOCATION:
                case LibraryName.ACTIVITY_PLAY:
                case LibraryName.ACTIVITY_FOUNDATION:
                case LibraryName.TRANSITION:
                case LibraryName.SAVED_VIDEO:
                case LibraryName.INTRO:
                case LibraryName.OUTRO:
                case LibraryName.TITLE:
                case LibraryName.CREDIT:
                case LibraryName.REMOTE_VIDEO:
                    lib = m_clipsLibrary;
                    break;
                case LibraryName.PHOTO:
                case LibraryName.SAVED_GRAPHIC:
                    lib = m_graphicsLibrary;
                    break;
                case LibraryName.MUSIC_ACTIVITY:
                case LibraryName.MUSIC_COLLECTION:
                case LibraryName.SAVED_MUSIC:
                case LibraryName.AUDIO:
                    lib = m_soundLibrary;
                    break;
            }
            return lib;
        }
        /// <summary>
        /// Set library element by its name. INTERNAL USE ONLY
        /// </summary>
        public void SetLibraryByType(LibraryName libraryName)
        {
            // Copies one library's Items into the matching adapter property. It covers fewer names
            // than GetLibraryByType: TRANSITION, INTRO, OUTRO, REMOTE_VIDEO, PHOTO, AUDIO and
            // other unlisted names leave the adapter unchanged. A change made under those names
            // reaches the adapter only on a later call with a listed name.
            switch (libraryName)
            {
                case LibraryName.SAVED_VIDEO:
                case LibraryName.ACTIVITY_LOCATION:
                case LibraryName.ACTIVITY_PLAY:
                case LibraryName.TITLE:
                case LibraryName.CREDIT:
                    m_movieAdapter.Videos = Clips;
                    break;
                case LibraryName.SAVED_GRAPHIC:
                  m_movieAdapter.Graphics = Graphics; 
                  break;
                case LibraryName.SAVED_MUSIC:
                case LibraryName.MUSIC_COLLECTION:
                    m_movieAdapter.Musics = Sounds;
                    break;
            }
        }

        /// <summary>
        /// True only when none of the three libraries holds an item.
        /// </summary>
        public Boolean IsTimelineEmpty
        {
            get { return !(Graphics.Count > 0 || Clips.Count > 0 || Sounds.Count > 0); }
        }

        /// <summary>
        /// Clips, Sounds and Graphics return the same Items collection object their library holds,
        /// or null while that library is unset. These collections are what get handed to the
        /// adapter and to DAL.SaveMovie.
        /// </summary>
        private ObservableCollection<IMovieElement> Clips
        {
            get
            {
                if (m_clipsLibrary == null)
                {
                    return null;
                }

                return m_clipsLibrary.Items;
            }
        }

        private ObservableCollection<IMovieElement> Sounds
        {
            get
            {
                if (m_soundLibrary == null)
                {
                    return null;
                }

                return m_soundLibrary.Items;
            }
        }

        private ObservableCollection<IMovieElement> Graphics
        {
            get
            {
                if (m_graphicsLibrary == null)
                {
                    return null;
                }
                return m_graphicsLibrary.Items;
            }
        }

        public TimeSpan GetDuration()
        {
            return m_movieAdapter.Duration;
        }

        /// <summary>
        /// exportFileOption is cast to ExportFileOption without a range check, so callers pass that
        /// enum's numeric values.
        /// </summary>
        public void ExportToFile(string destinationFile, Int32 exportFileOption)
        {
            m_movieAdapter.Export(destinationFile, (ExportFileOption)exportFileOption);
        }

        public bool CancelExport()
        {
            return m_movieAdapter.CancelExport();
        }

        /// <summary>
        /// Splits the adapter's progress into two events. Once CurrentPosition reaches Duration,
        /// ExportFinished fires with the export name and no progress event is raised for that tick.
        /// For example, 30 s of 30 s raises ExportFinished, while 29 s of 30 s raises
        /// ExportProgressChanged.
        /// </summary>
        private void OnMovieExportProgressChanged(ExportProgressEventArgs args)
        {
            TimeSpan current = args.CurrentPosition;
            TimeSpan total = args.Duration;
            if (current >= total)
            {
                if (ExportFinished != null)
                    ExportFinished(args.Name);
            }
            else
            {
                if (ExportProgressChanged != null)
                    ExportProgressChanged(args);
            }
        }

        public bool IsUnsaved
        {
            get { return m_isUnsaved; }
        }

        public string CurrentMovieName
        {
            get { return m_movieAdapter.Name; }
        }

        public string CurrentMovieTitle
        {
            get { return m_movieTitle; }
            set { m_movieTitle = value; }
        }

        public string CurrentMovieDirector
        {
            get { return m_movieDirector; }
            set { m_movieDirector = value; }
        }

        /// <summary>
        /// Throws ArgumentException for a null or empty name, or for one the DAL does not know. The
        /// DAL fills the title and director fields directly through ref, along with the three
        /// element lists.
        /// </summary>
        public void LoadMovie(string movieName)
        {
            if (string.IsNullOrEmpty(movieName))
            {
                throw new ArgumentException("Invalid movie name.");
            }

            MovieLibraryDAL DAL = MovieLibraryDAL.GetInstance();

            if (!DAL.IsMovieExists(movieName))
            {
                throw new ArgumentException(string.Format("The movie {0} does not exist.", movieName));
            }

            try
            {
                List<IMovieElement> clips = new List<IMovieElement>();
                List<IMovieElement> sounds = new List<IMovieElement>();
                List<IMovieElement> graphics = new List<IMovieElement>();

                // On success, sound, graphics and clips are loaded and handed to the adapter in
                // that order. Then the name is set, the unsaved flag cleared and the undo history
                // reset before MovieLoaded(true) fires. On failure, no library is reloaded and
                // MovieLoaded(false) fires.
                if (DAL.LoadMovie(movieName, ref m_movieTitle, ref m_movieDirector, ref clips, ref sounds, ref graphics))
                {
                    ITimeLineLibrary lib = GetLibraryByType(LibraryName.SAVED_MUSIC);
                    lib.LoadItems(sounds);
                    m_movieAdapter.Musics = this.Sounds;
                    lib = GetLibraryByType(LibraryName.SAVED_GRAPHIC);
                    lib.LoadItems(graphics);
                    m_movieAdapter.Graphics = Graphics;
                    lib = GetLibraryByType(LibraryName.SAVED_VIDEO);
                    lib.LoadItems(clips);
                    m_movieAdapter.Videos = Clips;
                    m_movieAdapter.Name = movieName;                                                            
                    m_isUnsaved = false;
                    m_undoManager.Reset();
                    MovieLoaded(true, movieName);
                }
                else
                {
                    MovieLoaded(false, movieName);
                }
                GC.Collect();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Created on the first SaveMovie and reused afterwards; m_movieAdapter_GoToCompleted
        /// signals it when the seek to zero finishes.
        /// </summary>
        ManualResetEvent m_sampleWaitEvent;

        /// <summary>
        /// Saves the timeline under movieName with a thumbnail of the frame at zero. Exceptions
        /// outside the thumbnail step are logged and rethrown. A false result from the DAL leaves
        /// the name and the unsaved flag unchanged.
        /// </summary>
        public bool SaveMovie(String movieName)
        {
            if (m_sampleWaitEvent == null)
            {
                m_sampleWaitEvent = new ManualResetEvent(false);
            }

            try
            {
                MovieLibraryDAL DAL = MovieLibraryDAL.GetInstance();

                TimeSpan duration = GetDuration();
                BitmapSource thumbnail = null;
                try
                {

                   
                    
                    if (m_movieAdapter.CurrentPosition != TimeSpan.Zero)
                    {
                       
                        // The handler is attached and the event reset before GoTo, so a completion
                        // that arrives quickly is neither missed nor confused with an earlier
                        // signal. The wait gives up after 8000 ms and saving continues either way.
                        // After a timeout, the handler stays attached until the next
                        // GoToCompleted.
                        m_movieAdapter.GoToCompleted += m_movieAdapter_GoToCompleted;
                        m_sampleWaitEvent.Reset();                        
                        m_movieAdapter.GoTo(TimeSpan.Zero);
                        bool result = m_sampleWaitEvent.WaitOne(8000);
                        Trace.Error("TimelineLibraryManager: Save movie, wait after 8000 "+result);
                    }
                    // GetSampleAt returns a bitmap handle. A zero handle leaves thumbnail null,
                    // and DAL.SaveMovie then receives null; otherwise the handle becomes a Bitmap
                    // that is disposed after conversion.
                    IntPtr bitmap = m_movieAdapter.GetSampleAt(TimeSpan.Zero);                    

                    if (bitmap != IntPtr.Zero)
                    {
                        using (System.Drawing.Bitmap bmp = System.Drawing.Image.FromHbitmap(bitmap))
                        {
                            thumbnail = SelfDefineConvert.ConvertBitmapToBitmapSource(bmp, bmp.Width, bmp.Height);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception while seeking or sampling falls back to a blank 80 by 60
                    // bitmap, so a thumbnail problem does not stop the save.
                    using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(80,60))
                    {
                        thumbnail = SelfDefineConvert.ConvertBitmapToBitmapSource(bmp, bmp.Width, bmp.Height);
                    }
                }

                    
                   

                // A new Guid is generated on every save. On success the adapter takes the name,
                // the unsaved flag is cleared, and the saved-movie collection's thumbnail is
                // refreshed with the one just made.
                if (DAL.SaveMovie(movieName, m_movieTitle, m_movieDirector, string.Empty, duration, Guid.NewGuid() ,thumbnail, Clips, Sounds, Graphics))
                {                  
                    m_movieAdapter.Name = movieName;

                    m_isUnsaved = false;
                    CollectionLibraryManager cm = CollectionLibraryManager.GetInstance();
                    cm.RefreshItemThunmnail(LibraryName.SAVED_MOVIE, movieName, thumbnail);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Trace.Error("TimelineLibraryManager: Failed to save movie.", e);
                throw;
            }
        }

        /// <summary>
        /// One-shot handler: it detaches itself before signalling, so each seek in SaveMovie is
        /// matched by a single Set.
        /// </summary>
        void m_movieAdapter_GoToCompleted(TimeSpan position)
        {
            m_movieAdapter.GoToCompleted -= m_movieAdapter_GoToCompleted;
            m_sampleWaitEvent.Set();
        }

        /// <summary>
        /// The decision is delegated to the library that owns the target, which receives both the
        /// source and target identities.
        /// </summary>
        public DragDropEffects GetDragDropEffectOnItem(LibraryName sourceLibraryType, Guid sourceUniqueID, LibraryName targetLibraryType, Guid targetUniqueID, DragDropEffects allowedEffects)
        {

            return GetLibraryByType(targetLibraryType).GetDragDropEffectOnItem(sourceLibraryType, sourceUniqueID, targetLibraryType, targetUniqueID, allowedEffects);
        }

        /// <summary>
        /// Resets all three libraries with LoadItems(null) and republishes each one through a name
        /// that hits its SetLibraryByType case. The adapter name and the undo history are cleared,
        /// while the unsaved flag keeps its previous value.
        /// </summary>
        public void CreateEmptyMovie()
        {
            m_clipsLibrary.LoadItems(null);
            m_soundLibrary.LoadItems(null);
            m_graphicsLibrary.LoadItems(null);
            SetLibraryByType(LibraryName.SAVED_VIDEO);
            SetLibraryByType(LibraryName.SAVED_GRAPHIC);
            SetLibraryByType(LibraryName.SAVED_MUSIC);
            m_movieAdapter.Name = string.Empty;
            m_undoManager.Reset();
        }

        /// <summary>
        /// Builds a random movie from the collection libraries, with a one-minute budget per track.
        /// The clip track holds background clips framed by the intro, titles and outro; then come
        /// music segments, photos and random transitions between clips. Each collection library is
        /// initialized on first use. Returns false, after the timeline has already been emptied,
        /// when no usable background clip exists; otherwise the movie is unnamed, unsaved and has
        /// no undo history.
        /// </summary>
        public Boolean CreateMyMovie()
        {
            m_clipsLibrary.LoadItems(null);
            m_soundLibrary.LoadItems(null);
            m_graphicsLibrary.LoadItems(null);

            // Per-element caps: clip segments last at most 6 s, music segments at most 5 s, and
            // each graphic is shown for under 5 s.
            TimeSpan clipMaxDuration = TimeSpan.FromMinutes(1);
            TimeSpan clipMaxDurationPerElement = TimeSpan.FromSeconds(6);
            TimeSpan soundMaxDuration = TimeSpan.FromMinutes(1);
            TimeSpan soundMaxDurationPerElement = TimeSpan.FromSeconds(5);

            TimeSpan graphicMaxDuration = TimeSpan.FromMinutes(1);
            TimeSpan graphicMaxDurationPerElement = TimeSpan.FromSeconds(5);


            //Clips
            CollectionLibraryManager cm = CollectionLibraryManager.GetInstance();
            if (!(cm.IsLibraryInitialized(LibraryName.COLLECTION_CATEGORY_BACKGROUND)))
            {
                cm.InitilizeLibrary(LibraryName.COLLECTION_CATEGORY_BACKGROUND);
            }
            // Checked before any clip is placed; when it fails, OnNoValidClips has already been
            // raised.
            if (! CheckIfExistValidClips(cm.GetLibraryItems(LibraryName.COLLECTION_CATEGORY_BACKGROUND))) return false;
            ConstructClipCategory(cm.GetLibraryItems(LibraryName.COLLECTION_CATEGORY_BACKGROUND), clipMaxDuration, clipMaxDurationPerElement); 

            //music
            if (!(cm.IsLibraryInitialized(LibraryName.AUDIO)))
            {
                cm.InitilizeLibrary(LibraryName.AUDIO);
            }
            ConstructSoundCategory(cm.GetLibraryItems(LibraryName.AUDIO), soundMaxDuration, soundMaxDurationPerElement);
            // Music and graphics are handed to the adapter right after they are built; clips wait
            // until the transitions have been added.
            m_movieAdapter.Musics = this.Sounds;

            //graphic
            if (!(cm.IsLibraryInitialized(LibraryName.PHOTO)))
            {
                cm.InitilizeLibrary(LibraryName.PHOTO);
            }
            ConstructGraphicCategory(cm.GetLibraryItems(LibraryName.PHOTO), graphicMaxDuration, graphicMaxDurationPerElement);
            m_movieAdapter.Graphics = Graphics;

            int count = 0;
            // Holds the UniqueIDs of every clip except the first two and the last, so the array is
            // sized Count - 3, and empty for a movie with fewer than three clips.
            Guid[] guidArr = new Guid[Math.Max(Clips.Count - 3, 0)];
            // With six clips the array has three slots. Positions 0 and 1 are skipped, positions
            // 2, 3 and 4 fill slots 0, 1 and 2, and the last clip, found through IndexOf, ends the
            // loop.
            foreach (IMovieElement item in Clips)
            {
                if (count == 0 || count == 1) // skip the first two items.
                {
                    count++;
                    continue;
                }
                else
                {
                    if (Clips.IndexOf(item) == Clips.Count - 1)
                    {
                        break;
                    }
                    guidArr.SetValue(item.UniqueID, count - 2);
                    count++;
                }
            }
            //set transition.
            if (!(cm.IsLibraryInitialized(LibraryName.TRANSITION)))
            {
                cm.InitilizeLibrary(LibraryName.TRANSITION);
            }
            ObservableCollection<ILibraryItem> collection_transition = cm.GetLibraryItems(LibraryName.TRANSITION); //transtion
            Random rnd = new Random();
            foreach (Guid clipItemId in guidArr)
            {
                // Each chosen clip gets a transition picked at random from the whole transition
                // collection, so the same transition can repeat.
                int indx = rnd.Next(0, collection_transition.Count);
                ILibraryItem randTransitionItem = collection_transition[indx]; //random transition

                // Walks the clips in order and stops at the first short one. A clip under 2 s gets
                // no transition, one between 2 and 4 s gets a transition and then ends the loop,
                // and only clips of 4 s or more let the loop continue. For durations 6 s, 3 s and
                // 5 s, the first two get transitions and the third does not.
                if (m_clipsLibrary.GetItem(clipItemId).Duration < TimeSpan.FromSeconds(2))
                {
                    break;
                }
                else if (m_clipsLibrary.GetItem(clipItemId).Duration < TimeSpan.FromSeconds(ValidClipDuration))
                {
                    m_clipsLibrary.AddItem(randTransitionItem, m_clipsLibrary.GetItem(clipItemId));
                    break;
                }
                else
                {
                    m_clipsLibrary.AddItem(randTransitionItem, m_clipsLibrary.GetItem(clipItemId)); 
                }

                
            }
                
            //set empty new movie
            m_movieAdapter.Videos = Clips;
            // The generated movie has no name and counts as unsaved. The undo history left from
            // the previous movie is cleared.
            m_movieAdapter.Name = string.Empty;
            m_isUnsaved = true;
            m_undoManager.Reset();
            GC.Collect();

            return true;
        }
        /// <summary>
        /// A collection is usable when it holds at least one background item of 4 s or longer, or
        /// any location item regardless of length. For example, a lone 3.5 s background clip is not
        /// enough, so OnNoValidClips fires and false is returned.
        /// </summary>
        private bool CheckIfExistValidClips(ObservableCollection<ILibraryItem> collection)
        {
            List<ILibraryItem> items = new List<ILibraryItem>();
            foreach (ILibraryItem item in collection)
            {
                if((item.LibraryType == LibraryName.COLLECTION_CATEGORY_BACKGROUND && (item.StopTime - item.StartTime) >= TimeSpan.FromSeconds(ValidClipDuration))||(item.LibraryType == LibraryName.COLLECTION_CATEGORY_LOCATION))
                {
                    items.Add(item);
                }
            }
            if ((items.Count <= 0))
            {
                if (OnNoValidClips != null) { OnNoValidClips(); }
                return false;
            }
           return true;
        }

        /// <summary>
        /// Fills the clip track in order: the intro, an opening title from a random remote video,
        /// random background segments, a closing title from a random foundation item, and the
        /// outro. A collection with one item or none is left alone, and the intro and outro lengths
        /// are then not updated.
        /// </summary>
        private void ConstructClipCategory(ObservableCollection<ILibraryItem> collection,TimeSpan maxDuration, TimeSpan maxDurationPerElement)
        {
            if (collection.Count <= 1) return;
            TimeSpan duration = TimeSpan.Zero;
            Random rnd = new Random();

            Double position = 0d;
            // Timeline positions are doubles that SelfDefineConvert produces from TimeSpans;
            // placement starts at the value for 5 s.
            position += SelfDefineConvert.ConvertTimeSpanToDouble(TimeSpan.FromMilliseconds(5*1000d));//5000ms for title
            List<ILibraryItem> collection_back = new List<ILibraryItem>();//background
            List<ILibraryItem> collection_remote = new List<ILibraryItem>();//remote video
            List<ILibraryItem> collection_foundation = new List<ILibraryItem>();

            ILibraryItem introItemInCollection = null;
            ILibraryItem outroItemInCollection = null;

            // The intro and outro are set aside, and background items shorter than 4 s and VIDEO
            // items are dropped. The rest are sorted into background/location, remote and
            // foundation lists; any other type is ignored.
            foreach (ILibraryItem item in collection)
            {
                if (item.LibraryType == LibraryName.INTRO)
                {
                    introItemInCollection = item;
                    m_IntroItemDuration = (introItemInCollection.StopTime - introItemInCollection.StartTime).TotalMilliseconds;
                }
                else if (item.LibraryType == LibraryName.OUTRO)
                {
                    outroItemInCollection = item;
                    m_OutroItemDuration = (outroItemInCollection.StopTime - outroItemInCollection.StartTime).TotalMilliseconds;
                }
                else if (item.LibraryType == LibraryName.COLLECTION_CATEGORY_BACKGROUND
                && (item.StopTime - item.StartTime) < TimeSpan.FromSeconds(ValidClipDuration))
                { }
                //only append the valid background clip.lenght > 4s
                else if (item.LibraryType != LibraryName.VIDEO)
                {
                    switch (item.LibraryType)
                    {
                        case LibraryName.COLLECTION_CATEGORY_BACKGROUND:
                        case LibraryName.COLLECTION_CATEGORY_LOCATION:
                            collection_back.Add(item);
                            break;
                        case LibraryName.REMOTE_VIDEO:
                            collection_remote.Add(item);
                            break;
                        case LibraryName.ACTIVITY_FOUNDATION:
                            collection_foundation.Add(item);
                            break;
                    }
                }
            }

            // rnd.Next(0, Count) picks an index from 0 to Count - 1, giving one remote item and
            // one foundation item per movie.
            ILibraryItem remoteItem = collection_remote[rnd.Next(0, collection_remote.Count)];//one from remote clips
            ILibraryItem foundationItem = collection_foundation[rnd.Next(0,collection_foundation.Count)];
            // The background budget is what remains after the intro, the outro and a further 10 s.
            // With 60 s, a 4 s intro and a 3 s outro, 43 s are left.
            maxDuration -= introItemInCollection.StopTime - introItemInCollection.StartTime + outroItemInCollection.StopTime - outroItemInCollection.StartTime + TimeSpan.FromSeconds(10);

            // The intro goes into the library chosen by its own type, which GetLibraryByType maps
            // to clips.
            GetLibraryByType(introItemInCollection.LibraryType).AddItem(introItemInCollection, position);
            
                
                
            BitmapSource thumbNail = Images.GetVideoThumbnail(remoteItem.FullPath, TimeSpan.FromSeconds(0));
            // The opening title shows the first 5 s of the remote item's source; its supported
            // areas come from casting that item to TitleItem.
            TitleItem titleItem = new TitleItem(remoteItem.UniqueID, remoteItem.FullPath, remoteItem.Name, remoteItem.Description, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(5), thumbNail, remoteItem.LibraryType, (remoteItem as TitleItem).SupportedAreas, remoteItem.SourceType, string.Empty);
            m_clipsLibrary.AddItem(titleItem, position);//add title item

            // Each pass picks a random background or location item, possibly one used before, and
            // cuts a segment from it.
            while (duration < maxDuration)
            {
                int index = rnd.Next(0, collection_back.Count);
                ILibraryItem item = collection_back[index];
                TimeSpan clipSource = collection_back[index].StopTime - collection_back[index].StartTime;
                        if (clipSource == TimeSpan.FromSeconds(0))//case image, set the image timespan to 5 seconds.
                        {
                            clipSource = TimeSpan.FromSeconds(5);
                        }
                        double sourceMilliseconds = clipSource.TotalMilliseconds;

                        int bgnMiliSeconds, endMiliSeconds;
                        // A source no longer than the cap is used whole; a longer one gets a
                        // random start that leaves room for a full cap-length segment. A 10 s
                        // source with a 6 s cap starts somewhere from 0 to 3999 ms and runs
                        // exactly 6 s, while a 4.5 s source runs from 0 to 4500 ms.
                        if (sourceMilliseconds <= maxDurationPerElement.TotalMilliseconds ) 
                        {
                            bgnMiliSeconds = 0;
                            endMiliSeconds = bgnMiliSeconds +
                                             Convert.ToInt32(Math.Floor(sourceMilliseconds));
                        }
                        else
                        {
                            bgnMiliSeconds =
                                rnd.Next(0,
                                         Convert.ToInt32(Math.Floor(sourceMilliseconds - maxDurationPerElement.TotalMilliseconds)));
                            endMiliSeconds = bgnMiliSeconds +
                                             Convert.ToInt32(Math.Floor(maxDurationPerElement.TotalMilliseconds));
                        }

                        //make millisecond to timespan seconds.
                        TimeSpan bgn = TimeSpan.FromMilliseconds(bgnMiliSeconds);
                        TimeSpan end = TimeSpan.FromMilliseconds(endMiliSeconds);
                        duration += (end - bgn);

                        // A segment that would overshoot the budget is shortened by the excess and
                        // ends the track. With 40 s used, a 6 s segment and a 43 s budget, end
                        // moves back 3 s, leaving a 3 s final clip. Its thumbnail is taken 1.5 s
                        // after the segment start instead of at it.
                        if (duration > maxDuration)
                        {
                            end -= (duration - maxDuration);
                            thumbNail = Images.GetVideoThumbnail(item.FullPath, bgn + TimeSpan.FromSeconds(1.5));

                            ClipItem lastClip = new ClipItem(item.UniqueID, item.FullPath, item.Name, item.Description, bgn, end,
                                                          thumbNail, item.LibraryType, item.SourceType, string.Empty);
                            m_clipsLibrary.AddItem(lastClip, position);
                            break;
                        }

                        thumbNail = Images.GetVideoThumbnail(item.FullPath, bgn);
                        ClipItem clip = new ClipItem(item.UniqueID, item.FullPath, item.Name, item.Description, bgn, end,
                                                     thumbNail, item.LibraryType, item.SourceType, string.Empty);
                        m_clipsLibrary.AddItem(clip, position);

                

                // Position advances by the full 6 s cap, even when the segment was shorter.
                position += SelfDefineConvert.ConvertTimeSpanToDouble(maxDurationPerElement);
            }
            // The closing title mirrors the opening one, using the first 5 s of the foundation
            // item, and is added at the same position as the outro that follows.
            thumbNail = Images.GetVideoThumbnail(foundationItem.FullPath, TimeSpan.FromSeconds(0));
            TitleItem closingTitleItem = new TitleItem(foundationItem.UniqueID, foundationItem.FullPath, foundationItem.Name, foundationItem.Description, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(5), thumbNail, foundationItem.LibraryType, (foundationItem as TitleItem).SupportedAreas, foundationItem.SourceType, string.Empty);
            m_clipsLibrary.AddItem(closingTitleItem, position);//add title item
            // outro
            m_clipsLibrary.AddItem(outroItemInCollection, position);
        }

        /// <summary>
        /// Construct sound category of a new movie.
        /// </summary>
        private void ConstructSoundCategory(ObservableCollection<ILibraryItem> collection, TimeSpan maxDuration, TimeSpan maxDurationPerElement)
        {
            // Needs at least two items because picks start at index 1, so the first item of the
            // audio collection is never used.
            if (collection.Count <= 1) return;
            TimeSpan duration = TimeSpan.Zero;
            Random rnd = new Random();
            // The first music segment starts between the end of the intro and 2 s after it, and
            // the outro length is taken off the budget. With a 4000 ms intro, the first gap is
            // 4000 to 5999 ms.
            TimeSpan randomSpan = TimeSpan.FromMilliseconds(rnd.Next((int)m_IntroItemDuration, (int)(m_IntroItemDuration) + 2000));
            Double position = SelfDefineConvert.ConvertTimeSpanToDouble(randomSpan);
            maxDuration -= TimeSpan.FromMilliseconds(m_OutroItemDuration);
            while (duration < maxDuration)
            {
                // Adding the gap at the top of the loop keeps duration equal to the start time
                // stored in position, so the budget checks measure from where the segment actually
                // begins on the timeline.
                duration += randomSpan;
                if (duration > maxDuration)
                {
                    return;
                }
                
                

                int index = rnd.Next(1, collection.Count);
                ILibraryItem item = collection[index];
                        TimeSpan end, bgn;
                        TimeSpan clipSource = collection[index].StopTime - collection[index].StartTime;
                        double sourceMilliseconds = clipSource.TotalMilliseconds;

                        int bgnMiliSeconds, endMiliSeconds;
                        // Same segment rule as the clips, with the 5 s music cap: a 12 s track
                        // starts somewhere from 0 to 6999 ms and runs 5 s.
                        if (sourceMilliseconds <= maxDurationPerElement.TotalMilliseconds) 
                        {
                            bgnMiliSeconds = 0;
                            endMiliSeconds = bgnMiliSeconds +
                                             Convert.ToInt32(Math.Floor(sourceMilliseconds));
                        }
                        else
                        {
                            bgnMiliSeconds =
                                rnd.Next(0,
                                         Convert.ToInt32(Math.Floor(sourceMilliseconds - maxDurationPerElement.TotalMilliseconds)));
                            endMiliSeconds = bgnMiliSeconds +
                                             Convert.ToInt32(Math.Floor(maxDurationPerElement.TotalMilliseconds));
                        }

                        //make millisecond to timespan seconds.
                        bgn = TimeSpan.FromMilliseconds(bgnMiliSeconds);
                        end = TimeSpan.FromMilliseconds(endMiliSeconds);

                        MusicItem music = null;
                        // When the segment would run past the budget, a remainder under 2 s ends
                        // the track with nothing added. Otherwise the segment is cut to the
                        // remaining time and becomes the last one. With 55 s used, a 5 s segment
                        // and a 57 s budget, the final segment runs 2 s.
                        if (duration + end - bgn > maxDuration)
                        {
                            if (maxDuration - duration < TimeSpan.FromMilliseconds(2000))
                            {
                                return;
                            }
                            end = bgn + maxDuration - duration;
                            music = new MusicItem(item.UniqueID, item.FullPath, item.Name, item.Description, bgn, end,
                                                  item.ThumbNail, item.LibraryType, item.SourceType);
                            m_soundLibrary.AddItem(music, position);
                            return;
                        }

                        duration += (end - bgn);
                        music = new MusicItem(item.UniqueID, item.FullPath, item.Name, item.Description, bgn, end, item.ThumbNail, item.LibraryType, item.SourceType); 
                        m_soundLibrary.AddItem(music, position);
                    // Later gaps between music segments are 0 to 1999 ms.
                    randomSpan = TimeSpan.FromMilliseconds(rnd.Next(0, 2000));
                    position = SelfDefineConvert.ConvertTimeSpanToDouble(duration + randomSpan);
            }
        }

        /// <summary>
        /// Construct graphic category of a new movie.
        /// </summary>
        private void ConstructGraphicCategory(ObservableCollection<ILibraryItem> collection, TimeSpan maxDuration, TimeSpan maxDurationPerElement)
        {
            if (collection.Count <= 0) return;
            // Returns when the collection has no GraphicItem without text support, so the loop
            // below has at least one candidate it can place.
            if (!collection.OfType<GraphicItem>().Any(g => g.TextType == TextSupportType.NO_SUPPORT_TEXT)) return;
            Int32 scale = 100;
            TimeSpan duration = TimeSpan.Zero;
            Random rnd = new Random();
            // Graphics begin 5 to 7 s after the intro ends, and the budget loses the outro length
            // plus 5 s. With a 4000 ms intro, the first graphic starts between 9000 and 10999 ms.
            TimeSpan randomSpan = TimeSpan.FromMilliseconds(rnd.Next((int)m_IntroItemDuration + 5 * 1000, (int)m_IntroItemDuration + 5 * 1000 + 2000));
            Double position = SelfDefineConvert.ConvertTimeSpanToDouble(randomSpan);
            maxDuration -= TimeSpan.FromMilliseconds(m_OutroItemDuration) + TimeSpan.FromMilliseconds(5 * 1000);
            while (duration < maxDuration)
            {
                duration += randomSpan;
                if (duration > maxDuration)
                {
                    return;
                }

                int index = rnd.Next(0, collection.Count);
                ILibraryItem item = collection[index];
                
                GraphicItem gItem = item as GraphicItem;
                // Graphics that support text are skipped, and the gap just added is taken back
                // out. The cast assumes every item is a GraphicItem; anything else gives a null
                // gItem and throws.
                if (gItem.TextType != TextSupportType.NO_SUPPORT_TEXT)
                {
                    duration -= randomSpan;
                    continue;
                }

                    // Size is a percentage applied after placement: 100 leaves the element as
                    // created, and 50 halves its width and height.
                    scale = gItem.Size;

                        TimeSpan end, bgn;
                        bgn = duration;
                        // Unlike music, bgn here is the start on the timeline, and each
                        // GraphicItem runs from zero for end minus bgn. That display time is
                        // between 1000 ms and one millisecond less than the per-element cap.
                        int total = rnd.Next(1000, Convert.ToInt32(maxDurationPerElement.TotalMilliseconds));
                        end = bgn + TimeSpan.FromMilliseconds(total);
                        
                        IMovieElement added = null;
                        GraphicElement element = null;
                        GraphicItem graphicItem = null;
                        Size itemSize = new Size();
                        // An overshooting graphic is trimmed to the budget. If less than 2 s would
                        // remain, nothing is added; otherwise it becomes the last graphic.
                        if (duration + TimeSpan.FromMilliseconds(total) > maxDuration)
                        {
                            end -= (duration + TimeSpan.FromMilliseconds(total) - maxDuration);
                            if (end -bgn < TimeSpan.FromMilliseconds(2000))
                            {
                                return;
                            }
							graphicItem = new GraphicItem(item.UniqueID, item.FullPath, item.Name, item.Description, TimeSpan.FromSeconds(0), end - bgn, item.ThumbNail, item.SourceType, string.Empty);
                            graphicItem.TextType = gItem.TextType;
                            graphicItem.SupportedAreas = gItem.SupportedAreas;
                            added = m_graphicsLibrary.AddItem(graphicItem, SelfDefineConvert.ConvertTimeSpanToDouble(bgn));
                            element = added as GraphicElement;

                            // If the library does not return a GraphicElement, the loop stops
                            // without positioning the element.
                            if (element == null) break;

                            Point graphicPosition = new Point(0, 0);
                            // Places the element at a random point that keeps its unscaled size
                            // inside 320 by 240. A 100 by 80 element gets X from 0 to 219 and Y
                            // from 0 to 159, and a dimension that does not fit stays at 0.
                            int maxWidth = (int)(320 - element.Size.Width);
                            if (maxWidth > 0)
                            {
                                graphicPosition.X = rnd.Next(0, maxWidth);
                            }
                            int maxHeight = (int)(240 - element.Size.Height);
                            if (maxHeight > 0)
                            {
                                graphicPosition.Y = rnd.Next(0, maxHeight);
                            }
                            element.Position = graphicPosition;

                            if (scale != 100)
                            {
                                itemSize = element.Size;
                                itemSize.Width *= (float)scale / 100;
                                itemSize.Height *= (float)scale / 100;
                                element.Size = itemSize;
                            }
                            return;
                        }

                        graphicItem = new GraphicItem(item.UniqueID, item.FullPath, item.Name, item.Description, TimeSpan.FromSeconds(0), end - bgn, item.ThumbNail, item.SourceType, string.Empty);
                            graphicItem.TextType = gItem.TextType;
                            graphicItem.SupportedAreas = gItem.SupportedAreas;
                            added = m_graphicsLibrary.AddItem(graphicItem, SelfDefineConvert.ConvertTimeSpanToDouble(bgn));
                            element = added as GraphicElement;

                            // Same random placement and scaling as for the final graphic above,
                            // but here the loop goes on.
                            if (element != null)
                            {
                                 Point graphicPosition = new Point(0, 0);
                                int maxWidth = (int)(320 - element.Size.Width);
                                if (maxWidth > 0)
                                {
                                    graphicPosition.X = rnd.Next(0, maxWidth);
                                }
                                int maxHeight = (int)(240 - element.Size.Height);
                                if (maxHeight > 0)
                                {
                                    graphicPosition.Y = rnd.Next(0, maxHeight);
                                }
                                element.Position = graphicPosition;

                                if (scale != 100)
                                {
                                    itemSize = element.Size;
                                    itemSize.Width *= (float)scale / 100;
                                    itemSize.Height *= (float)scale / 100;
                                    element.Size = itemSize;
                                }
                            }

                            // duration advances by the display time, then the next gap is drawn
                            // from 0 to 4999 ms.
                            duration += TimeSpan.FromMilliseconds(total);
                    randomSpan = TimeSpan.FromMilliseconds(rnd.Next(0, 5000));
            }
        }

        /// <summary>
        /// Calls Release on each library, so all three must have been set.
        /// </summary>
        public void Release()
        {
            m_graphicsLibrary.Release();
            m_soundLibrary.Release();
            m_clipsLibrary.Release();
        }

        /// <summary>
        /// Returns the first TITLE element in clip order. It returns null when the clips library is
        /// unset, holds no title, or its first title is not an ILiteralMovieElement.
        /// </summary>
        public ILiteralMovieElement GetFirstTitleElement()
        {
            ILiteralMovieElement item = null;
            if (m_clipsLibrary != null)
            {
                foreach (IMovieElement element in m_clipsLibrary.Items)
                {
                    if (element.LibraryType == LibraryName.TITLE)
                    {
                        item = element as ILiteralMovieElement;
                        break;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Scans the clips from the end, so it returns the last CREDIT element; it returns null in
        /// the same cases as GetFirstTitleElement.
        /// </summary>
        public ILiteralMovieElement GetLastCreditElement()
        {
            ILiteralMovieElement item = null;
            if (m_clipsLibrary != null)
            {
                int count = m_clipsLibrary.Items.Count;
                for (int i = count - 1; i >=0; i--)
                {
                    IMovieElement element = m_clipsLibrary.Items[i];
                    if (element.LibraryType == LibraryName.CREDIT)
                    {
                        item = element as ILiteralMovieElement;
                        break;
                    }
                }
            }
            return item;
        }
        #endregion
    }
}
