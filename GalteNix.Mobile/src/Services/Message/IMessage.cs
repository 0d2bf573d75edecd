namespace GalteNix.Mobile.Services.Message
{
    /// <summary>
    /// A short message shown over the app by the phone.
    /// </summary>
    public interface IMessage
    {
        void LongAlert(string message);
    }
}
