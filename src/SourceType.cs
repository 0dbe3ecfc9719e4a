namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Where a library item comes from.
    /// </summary>
    public enum SourceType
    {
        /// <summary>
        /// A stock collection.
        /// </summary>
        COLLECTION,
        /// <summary>
        /// The user's own media.
        /// </summary>
        USER
    }
}
