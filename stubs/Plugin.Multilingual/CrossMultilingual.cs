// Stand-in for Plugin.Multilingual (not served here): the device's language.
using System.Globalization;

namespace Plugin.Multilingual
{
    public class CrossMultilingual
    {
        public static CrossMultilingual Current { get; } = new CrossMultilingual();

        /// <summary>
        /// The culture of the language the device is set to.
        /// </summary>
        public CultureInfo DeviceCultureInfo => CultureInfo.CurrentUICulture;
    }
}
