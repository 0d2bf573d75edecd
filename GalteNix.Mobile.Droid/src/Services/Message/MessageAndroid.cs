/*
 * Shows IMessage text as a long Android toast on the activity that the current-activity plugin
 * holds.
 */
using Android.Widget;
using GalteNix.Mobile.Services.Message;
using Plugin.CurrentActivity;

namespace GalteNix.Mobile.Droid.Services.Message
{
    /// <summary>
    /// Shows messages as Android toasts.
    /// </summary>
    public class MessageAndroid : IMessage
    {
        public void LongAlert(string message)
        {
            Toast.MakeText(CrossCurrentActivity.Current.Activity, message, ToastLength.Long).Show();
        }
    }
}
