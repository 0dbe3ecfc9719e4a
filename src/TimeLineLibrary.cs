using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.Libraries
{
    /// <summary>
    /// The graphics or sound track: elements sit where they are put, in start order.
    /// </summary>
    public class TimeLineLibrary : ITimeLineLibrary
    {
        #region Fields

        private readonly ObservableCollection<IMovieElement> m_items = new ObservableCollection<IMovieElement>();
        private double m_zoom = 1;

        #endregion

        #region Properties

        public ObservableCollection<IMovieElement> Items
        {
            get { return m_items; }
        }

        public TimeSpan MaxValue
        {
            get { return (m_items.Count == 0) ? TimeSpan.Zero : m_items.Max(element => element.ReferenceStartTime + element.Duration); }
        }

        #endregion

        #region Adding and removing

        public virtual IMovieElement AddItem(ILibraryItem item, double left)
        {
            return Insert(CreateElement(item), ToTime(left));
        }

        /// <summary>
        /// Puts the item at the container's start, or at zero without one.
        /// </summary>
        public virtual IMovieElement AddItem(ILibraryItem item, IMovieElement container)
        {
            return Insert(CreateElement(item), (container == null) ? TimeSpan.Zero : container.ReferenceStartTime);
        }

        /// <summary>
        /// Puts a removed element back at its own start.
        /// </summary>
        public virtual void AddItem(IMovieElement element)
        {
            Insert(element, element.ReferenceStartTime);
        }

        public IMovieElement GetItem(Guid uniqueID)
        {
            return m_items.FirstOrDefault(element => element.UniqueID == uniqueID);
        }

        /// <summary>
        /// Removes the element and returns the elements that left with it.
        /// </summary>
        public virtual IMovieElement[] RemoveItem(IMovieElement element)
        {
            m_items.Remove(element);
            Arrange();
            return new IMovieElement[0];
        }

        /// <summary>
        /// Removes the element and, given a copy from GetOldValues, puts the track back to it.
        /// </summary>
        public void RemoveItem(IMovieElement element, ArrayList oldValues)
        {
            m_items.Remove(element);
            if (oldValues != null)
            {
                Refill(oldValues.Cast<IMovieElement>());
            }
            Arrange();
        }

        public ArrayList GetOldValues()
        {
            return new ArrayList(m_items);
        }

        public void RemoveItemThumbnailByName(string name, string fullPath)
        {
            Refill(m_items.Where(element => element.Name != name || element.FullPath != fullPath));
            Arrange();
        }

        public void LoadItems(IEnumerable<IMovieElement> elements)
        {
            Refill(elements ?? Enumerable.Empty<IMovieElement>());
            Arrange();
        }

        public void Release()
        {
            m_items.Clear();
        }

        #endregion

        #region Moving and trimming

        /// <summary>
        /// Swaps the places of two elements; returns the second's UniqueID, or null when either
        /// is missing or both are one.
        /// </summary>
        public object ExchangeItem(IMovieElement draggedElement, IMovieElement containerElement)
        {
            int draggedIndex = m_items.IndexOf(draggedElement);
            int containerIndex = m_items.IndexOf(containerElement);
            if (draggedIndex < 0 || containerIndex < 0 || draggedIndex == containerIndex)
            {
                return null;
            }
            TimeSpan draggedStart = draggedElement.ReferenceStartTime;
            draggedElement.ReferenceStartTime = containerElement.ReferenceStartTime;
            containerElement.ReferenceStartTime = draggedStart;
            m_items[draggedIndex] = containerElement;
            m_items[containerIndex] = draggedElement;
            Arrange();
            return containerElement.UniqueID;
        }

        /// <summary>
        /// Moves the element to left; returns its old left.
        /// </summary>
        public object ExchangeItem(IMovieElement draggedElement, double left, ArrayList list)
        {
            return MoveTo(draggedElement, ToTime(left), list);
        }

        /// <summary>
        /// Moves the element by offset; returns its old left.
        /// </summary>
        public object MoveItem(IMovieElement element, double offset, ArrayList list)
        {
            return MoveTo(element, element.ReferenceStartTime + ToTime(offset), list);
        }

        public void ChangeMarginLeft(Guid uniqueID, TimeSpan delta)
        {
            IMovieElement element = GetItem(uniqueID);
            MoveTo(element, element.ReferenceStartTime + delta, null);
        }

        public void UpdateItemsWidth(double scale, double multiple)
        {
            m_zoom = scale * multiple;
        }

        /// <summary>
        /// Sets the element's out point so that it lasts the width's time. A drag's list, when
        /// given and empty, gets the width from before the drag.
        /// </summary>
        public IMovieElement UpdateItemWidth(Guid uniqueID, double width, ArrayList list)
        {
            IMovieElement element = GetItem(uniqueID);
            if (list != null && list.Count == 0)
            {
                list.Add(ToPosition(element.Duration));
            }
            element.StopTime = element.StartTime + ToTime(width);
            Arrange();
            return element;
        }

        public IMovieElement SetPropertyValue(Guid uniqueID, string propertyName, object value)
        {
            IMovieElement element = GetItem(uniqueID);
            element.GetType().GetProperty(propertyName).SetValue(element, value, null);
            Arrange();
            return element;
        }

        #endregion

        /// <summary>
        /// None when the target is not on this track; else Move when the source is already on it,
        /// else Copy, as far as allowed.
        /// </summary>
        public virtual DragDropEffects GetDragDropEffectOnItem(LibraryName sourceLibraryType, Guid sourceUniqueID,
                                                               LibraryName targetLibraryType, Guid targetUniqueID,
                                                               DragDropEffects allowedEffects)
        {
            if (GetItem(targetUniqueID) == null)
            {
                return DragDropEffects.None;
            }
            return allowedEffects & ((GetItem(sourceUniqueID) == null) ? DragDropEffects.Copy : DragDropEffects.Move);
        }

        #region Layout

        /// <summary>
        /// Puts the element on the track, starting at start.
        /// </summary>
        protected virtual IMovieElement Insert(IMovieElement element, TimeSpan start)
        {
            element.ReferenceStartTime = start;
            if (!m_items.Contains(element))
            {
                m_items.Add(element);
            }
            Arrange();
            return element;
        }

        /// <summary>
        /// Lays the track out after a change.
        /// </summary>
        protected virtual void Arrange()
        {
            Refill(m_items.OrderBy(element => element.ReferenceStartTime));
        }

        protected void Refill(IEnumerable<IMovieElement> elements)
        {
            List<IMovieElement> list = elements.ToList();
            m_items.Clear();
            foreach (IMovieElement element in list)
            {
                m_items.Add(element);
            }
        }

        /// <summary>
        /// Makes a timeline element of its own kind from a library item.
        /// </summary>
        protected static IMovieElement CreateElement(ILibraryItem item)
        {
            if (item is GraphicItem)
            {
                using (System.Drawing.Image picture = System.Drawing.Image.FromFile(item.FullPath))
                {
                    return new GraphicElement(item, new Size(picture.Width, picture.Height));
                }
            }
            switch (item.LibraryType)
            {
                case LibraryName.TRANSITION:
                    return new TransitionElement(item);
                case LibraryName.TITLE:
                case LibraryName.CREDIT:
                    return new LiteralMovieElement(item);
                default:
                    return new MovieElement(item);
            }
        }

        private object MoveTo(IMovieElement element, TimeSpan start, ArrayList list)
        {
            if (element == null)
            {
                return null;
            }
            double oldLeft = ToPosition(element.ReferenceStartTime);
            if (list != null && list.Count == 0)
            {
                list.Add(oldLeft);
            }
            Insert(element, (start < TimeSpan.Zero) ? TimeSpan.Zero : start);
            return oldLeft;
        }

        private TimeSpan ToTime(double position)
        {
            return SelfDefineConvert.ConvertDoubleToTimeSpan(position / m_zoom);
        }

        private double ToPosition(TimeSpan time)
        {
            return SelfDefineConvert.ConvertTimeSpanToDouble(time) * m_zoom;
        }

        #endregion
    }
}
