namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A title or credit element that carries text.
    /// </summary>
    public interface ILiteralMovieElement : IMovieElement, IUndoableObject
    {
        string Text { get; set; }
    }
}
