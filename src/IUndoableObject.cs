namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// An object that takes back its own latest change.
    /// </summary>
    public interface IUndoableObject
    {
        void Undo();
    }
}
