// Stand-in for Plugin.Iconize (not served here): the registry of icon fonts and the controls that
// turn an icon key such as "fas-pills" into its glyph.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Plugin.Iconize
{
    /// <summary>
    /// An icon font: its family and the glyph of each key it holds.
    /// </summary>
    public interface IIconModule
    {
        string FontFamily { get; }

        IReadOnlyDictionary<string, char> Icons { get; }
    }

    public static class Iconize
    {
        private static readonly Dictionary<string, IIconModule> _modules = new Dictionary<string, IIconModule>();

        /// <summary>
        /// Registers a module; registering the same module again replaces it.
        /// </summary>
        public static IconizeModules With(IIconModule module) => new IconizeModules().With(module);

        /// <summary>
        /// The module holding the key and its glyph, or null when no registered module has it.
        /// </summary>
        public static (IIconModule Module, char Glyph)? FindIcon(string key)
        {
            var module = _modules.Values.FirstOrDefault(m => key != null && m.Icons.ContainsKey(key));
            return module == null ? ((IIconModule, char)?)null : (module, module.Icons[key]);
        }

        public class IconizeModules
        {
            public IconizeModules With(IIconModule module)
            {
                _modules[module.GetType().FullName] = module;
                return this;
            }
        }
    }

    /// <summary>
    /// A label whose text is an icon key; <see cref="Glyph"/> is what it draws.
    /// </summary>
    public class IconLabel : Label
    {
        public string Glyph => Iconize.FindIcon(Text)?.Glyph.ToString();
    }

    /// <summary>
    /// A tabbed page whose tabs name their icon by key; each key becomes the font glyph the tab
    /// bar draws.
    /// </summary>
    public class IconTabbedPage : TabbedPage
    {
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (!(child is Page page) || !(page.IconImageSource is FileImageSource file))
                return;

            var icon = Iconize.FindIcon(file.File);
            if (icon != null)
                page.IconImageSource = new FontImageSource { Glyph = icon.Value.Glyph.ToString(), FontFamily = icon.Value.Module.FontFamily };
        }
    }
}
