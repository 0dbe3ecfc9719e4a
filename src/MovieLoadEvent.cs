namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Delegate of the event that a movie has been loaded.
    /// </summary>
    /// <param name="succeeded">whether the movie could be read</param>
    /// <param name="movieName">the movie's name</param>
    public delegate void MovieLoadEventHandler(bool succeeded, string movieName);
}
