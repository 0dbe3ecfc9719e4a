using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A library item placed on the timeline, with a UniqueID of its own.
    /// </summary>
    [DataContract]
    public class MovieElement : LibraryItem, IMovieElement
    {
        private Stack<Action> m_undoStack;

        public MovieElement(ILibraryItem item)
            : base(Guid.NewGuid(), item.FullPath, item.Name, item.Description, item.StartTime, item.StopTime,
                   item.ThumbNail, item.LibraryType, item.SourceType)
        {
        }

        [DataMember]
        public TimeSpan ReferenceStartTime { get; set; }

        public TimeSpan Duration
        {
            get { return StopTime - StartTime; }
        }

        /// <summary>
        /// Keeps what restores a value before it is changed, for an undoable element.
        /// </summary>
        protected void PushUndo(Action restore)
        {
            if (m_undoStack == null)
            {
                m_undoStack = new Stack<Action>();
            }
            m_undoStack.Push(restore);
        }

        /// <summary>
        /// Restores the latest value kept; nothing happens when none is.
        /// </summary>
        protected void PopUndo()
        {
            if (m_undoStack != null && m_undoStack.Count > 0)
            {
                m_undoStack.Pop()();
            }
        }
    }
}
