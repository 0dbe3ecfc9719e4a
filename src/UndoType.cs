namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// The kind of edit that an undo item takes back.
    /// </summary>
    public enum UndoType
    {
        UNDO_ADD,
        UNDO_ADD_Transition,
        UNDO_SWITCH,
        UNDO_REMOVE,
        UNDO_UPDATEWIDTH,
        UNDO_UPDATELEFT,
        UNDO_SPLIT,
        UNDO_UPDATE,
        UNDO_MODIFYIMAGE,
        UNDO_UPDATEIMAGEAREA
    }
}
