namespace GalteNix.Mobile.Enums
{
    /// <summary>
    /// What the loading page fetches before it replaces itself.
    /// </summary>
    public enum LoadingType
    {
        PrescriptionSettingsPage,
        PricePage
    }
}
