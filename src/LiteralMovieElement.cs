using System.Runtime.Serialization;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A title or credit on the clip track; each change of its text can be undone.
    /// </summary>
    [DataContract]
    public class LiteralMovieElement : MovieElement, ILiteralMovieElement
    {
        [DataMember]
        private string m_text;

        public LiteralMovieElement(ILibraryItem item)
            : base(item)
        {
            ILiteralMovieElement literal = item as ILiteralMovieElement;
            m_text = (literal == null) ? string.Empty : literal.Text;
        }

        public string Text
        {
            get { return m_text; }
            set
            {
                string oldText = m_text;
                PushUndo(() => m_text = oldText);
                m_text = value;
            }
        }

        public void Undo()
        {
            PopUndo();
        }
    }
}
