namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Delegate of Import event
    /// </summary>
    /// <param name="sender">owner of this event</param>
    /// <param name="e">an instance of ImportEventArgs</param>
    public delegate void ImportEventHandler(object sender, ImportEventArgs e);
}
