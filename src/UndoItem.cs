using System;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// One recorded edit: what changed, and the value that takes it back.
    /// </summary>
    public class UndoItem
    {
        public UndoItem(UndoType undoType, Guid uniqueID, LibraryName libraryType, object changedValue)
        {
            UndoType = undoType;
            UniqueID = uniqueID;
            LibraryType = libraryType;
            ChangedValue = changedValue;
        }

        public UndoType UndoType { get; private set; }

        public Guid UniqueID { get; private set; }

        public LibraryName LibraryType { get; private set; }

        public object ChangedValue { get; private set; }
    }
}
