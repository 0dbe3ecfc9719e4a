namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Whether a graphic may carry text.
    /// </summary>
    public enum TextSupportType
    {
        NO_SUPPORT_TEXT,
        SUPPORT_TEXT
    }
}
