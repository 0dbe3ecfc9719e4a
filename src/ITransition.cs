using System;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A transition on the clip track.
    /// </summary>
    public interface ITransition
    {
        /// <summary>
        /// The stock transition it was made from.
        /// </summary>
        Guid TransitionID { get; }
    }
}
