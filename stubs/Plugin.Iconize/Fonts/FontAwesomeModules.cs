// Stand-in for Plugin.Iconize's FontAwesome modules (not served here): the FontAwesome 5 code
// points of the icons that GalteNix Mobile names.
using System.Collections.Generic;

namespace Plugin.Iconize.Fonts
{
    public abstract class FontAwesomeModule : IIconModule
    {
        protected FontAwesomeModule(string fontFamily, IReadOnlyDictionary<string, char> icons)
        {
            FontFamily = fontFamily;
            Icons = icons;
        }

        public string FontFamily { get; }

        public IReadOnlyDictionary<string, char> Icons { get; }
    }

    public class FontAwesomeSolidModule : FontAwesomeModule
    {
        /// <summary>
        /// Only the icons listed here exist, while the plugin's module covers the whole font. A key
        /// that is not in this table is not found.
        /// </summary>
        public FontAwesomeSolidModule() : base("FontAwesome5Free-Solid", new Dictionary<string, char>
        {
            ["fas-bell"] = '\uf0f3',
            ["fas-capsules"] = '\uf46b',
            ["fas-credit-card"] = '\uf09d',
            ["fas-ellipsis-v"] = '\uf142',
            ["fas-exclamation-triangle"] = '\uf071',
            ["fas-info-circle"] = '\uf05a',
            ["fas-location-arrow"] = '\uf124',
            ["fas-map-marker-alt"] = '\uf3c5',
            ["fas-pen"] = '\uf304',
            ["fas-phone"] = '\uf095',
            ["fas-pills"] = '\uf484',
            ["fas-prescription"] = '\uf5b1',
            ["fas-search"] = '\uf002',
            ["fas-sort"] = '\uf0dc',
            ["fas-times"] = '\uf00d',
            ["fas-trash-alt"] = '\uf2ed',
        })
        {
        }
    }

    public class FontAwesomeRegularModule : FontAwesomeModule
    {
        public FontAwesomeRegularModule() : base("FontAwesome5Free-Regular", new Dictionary<string, char>
        {
            ["far-map"] = '\uf279',
        })
        {
        }
    }

    public class FontAwesomeBrandsModule : FontAwesomeModule
    {
        public FontAwesomeBrandsModule() : base("FontAwesome5Brands-Regular", new Dictionary<string, char>
        {
            ["fab-google"] = '\uf1a0',
        })
        {
        }
    }
}
