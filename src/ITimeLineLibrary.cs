/*
 * Declares one timeline track: its elements, adding, removing, swapping, moving and trimming them,
 * and loading or clearing the whole track. The list parameters carry state across a drag: an empty
 * list receives the value from before the drag, and later calls with the now-filled list leave it
 * alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.Libraries
{
    /// <summary>
    /// One track of the timeline. Doubles (left, offset, widths) are timeline positions:
    /// milliseconds times the track's zoom.
    /// </summary>
    public interface ITimeLineLibrary
    {
        /// <summary>
        /// TimeLineLibrary keeps these in start order by rebuilding the collection after every
        /// change.
        /// </summary>
        ObservableCollection<IMovieElement> Items { get; }
        /// <summary>
        /// The latest end of an element; zero when the track is empty.
        /// </summary>
        TimeSpan MaxValue { get; }
        IMovieElement AddItem(ILibraryItem item, double left);
        IMovieElement AddItem(ILibraryItem item, IMovieElement container);
        void AddItem(IMovieElement element);
        IMovieElement GetItem(Guid uniqueID);
        /// <summary>
        /// Returns the elements removed along with the given one; TimeLineLibrary returns an empty
        /// array.
        /// </summary>
        IMovieElement[] RemoveItem(IMovieElement element);
        void RemoveItem(IMovieElement element, ArrayList oldValues);
        /// <summary>
        /// A snapshot of the current elements that RemoveItem(element, oldValues) can restore.
        /// </summary>
        ArrayList GetOldValues();
        object ExchangeItem(IMovieElement draggedElement, IMovieElement containerElement);
        object ExchangeItem(IMovieElement draggedElement, double left, ArrayList list);
        object MoveItem(IMovieElement element, double offset, ArrayList list);
        void ChangeMarginLeft(Guid uniqueID, TimeSpan delta);
        /// <summary>
        /// TimeLineLibrary takes zoom = scale × multiple; with scale 0.5 and multiple 4, one second
        /// is position 2000.
        /// </summary>
        void UpdateItemsWidth(double scale, double multiple);
        IMovieElement UpdateItemWidth(Guid uniqueID, double width, ArrayList list);
        IMovieElement SetPropertyValue(Guid uniqueID, string propertyName, object value);
        void RemoveItemThumbnailByName(string name, string fullPath);
        void LoadItems(IEnumerable<IMovieElement> elements);
        DragDropEffects GetDragDropEffectOnItem(LibraryName sourceLibraryType, Guid sourceUniqueID, LibraryName targetLibraryType,
                                                Guid targetUniqueID, DragDropEffects allowedEffects);
        void Release();
    }
}
