namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Import status enum.
    /// </summary>
    public enum ImportStatus
    {
        /// <summary>
        /// To tell the import progress that importing file has been completed.
        /// </summary>
        Completed,
        /// <summary>
        /// To tell the import progress that importing file does not existing.
        /// </summary>
        SourceNotFound,
        /// <summary>
        /// To tell the import progress that it got error.
        /// </summary>
        Error
    }
}
