using System.Windows;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A graphic laid over the movie's frame.
    /// </summary>
    public interface IGraphic
    {
        Point Position { get; set; }
        Size Size { get; set; }
    }
}
