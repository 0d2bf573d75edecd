namespace GalteNix.Mobile.ViewModels.Enums
{
    /// <summary>
    /// The last change made to a reminder; Insert is the default value.
    /// </summary>
    public enum Action
    {
        Insert,
        Update,
        Delete
    }
}
