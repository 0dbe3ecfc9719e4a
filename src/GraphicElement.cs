/*
 * Holds a picture's place and size on the graphics track as serialized fields. Each setter pushes
 * an action that restores the old value before storing the new one, so Undo reverts the latest
 * change first. Position and Size changes share one stack, and Position starts at (0,0).
 */
using System.Runtime.Serialization;
using System.Windows;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A picture on the graphics track; each change of its position or size can be undone.
    /// </summary>
    [DataContract]
    public class GraphicElement : MovieElement, IGraphic, IUndoableObject
    {
        [DataMember]
        private Point m_position;
        [DataMember]
        private Size m_size;

        public GraphicElement(ILibraryItem item, Size size)
            : base(item)
        {
            m_size = size;
        }

        public Point Position
        {
            get { return m_position; }
            set
            {
                Point oldPosition = m_position;
                PushUndo(() => m_position = oldPosition);
                m_position = value;
            }
        }

        public Size Size
        {
            get { return m_size; }
            set
            {
                Size oldSize = m_size;
                PushUndo(() => m_size = oldSize);
                m_size = value;
            }
        }

        /// <summary>
        /// The undo stack is not a data member, so an element read back from a saved movie has no
        /// history, and this call does nothing until it is changed again.
        /// </summary>
        public void Undo()
        {
            PopUndo();
        }
    }
}
