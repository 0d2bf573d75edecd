using System;
using GalteNix.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalteNix.Mobile.Helpers
{
    /// <summary>
    /// <c>{i18n:Translate Text=Key}</c> or <c>{i18n:Translate Key}</c>: the AppResources text of
    /// the key in the app's culture, or the key itself when there is none.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) =>
            AppResources.ResourceManager.GetString(Text, AppResources.Culture) ?? Text;
    }
}
