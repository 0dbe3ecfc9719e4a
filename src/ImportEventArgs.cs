using System;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Arguments of the Import event.
    /// </summary>
    public class ImportEventArgs : EventArgs
    {
        public ImportStatus Status { get; set; }
    }
}
