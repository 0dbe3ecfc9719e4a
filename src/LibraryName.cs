namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// The library that an item comes from or belongs to.
    /// </summary>
    public enum LibraryName
    {
        COLLECTION_CATEGORY_BACKGROUND,
        COLLECTION_CATEGORY_LOCATION,
        ACTIVITY_LOCATION,
        ACTIVITY_PLAY,
        ACTIVITY_FOUNDATION,
        TRANSITION,
        SAVED_VIDEO,
        INTRO,
        OUTRO,
        TITLE,
        CREDIT,
        REMOTE_VIDEO,
        PHOTO,
        SAVED_GRAPHIC,
        MUSIC_ACTIVITY,
        MUSIC_COLLECTION,
        SAVED_MUSIC,
        AUDIO,
        VIDEO,
        SAVED_MOVIE
    }
}
