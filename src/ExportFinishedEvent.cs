namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Delegate of the event that an export has finished.
    /// </summary>
    /// <param name="name">the exported file</param>
    public delegate void ExportFinishedEventHandler(string name);
}
