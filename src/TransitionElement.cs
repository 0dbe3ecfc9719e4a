using System;
using System.Runtime.Serialization;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A transition sitting on the end of a clip.
    /// </summary>
    [DataContract]
    public class TransitionElement : MovieElement, ITransition
    {
        public TransitionElement(ILibraryItem item)
            : base(item)
        {
            TransitionID = item.UniqueID;
        }

        [DataMember]
        public Guid TransitionID { get; private set; }

        /// <summary>
        /// The clip it sits on.
        /// </summary>
        [DataMember]
        public Guid ContainerID { get; set; }
    }
}
