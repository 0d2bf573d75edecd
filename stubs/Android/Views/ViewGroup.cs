// Plain stand-in for the phone: native views, as far as the tab effect looks into them.
using System.Collections.Generic;
using System.Linq;

namespace Android.Views
{
    public class View
    {
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children;

        public ViewGroup(params View[] children)
        {
            _children = children.ToList();
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index < _children.Count ? _children[index] : null;
    }
}

namespace Android.Support.Design.Widget
{
    public enum LabelVisibilityMode
    {
        LabelVisibilityAuto = -1,
        LabelVisibilitySelected = 0,
        LabelVisibilityLabeled = 1,
        LabelVisibilityUnlabeled = 2
    }

    /// <summary>
    /// The bottom tab bar. In auto mode a bar of more than three items shifts: only the selected
    /// item shows its label.
    /// </summary>
    public class BottomNavigationView : Android.Views.ViewGroup
    {
        private readonly IReadOnlyList<string> _titles;

        public BottomNavigationView(IEnumerable<string> titles)
        {
            _titles = titles.ToList();
        }

        public LabelVisibilityMode LabelVisibilityMode { get; set; } = LabelVisibilityMode.LabelVisibilityAuto;

        public int SelectedIndex { get; set; }

        public IEnumerable<string> ShownLabels =>
            LabelVisibilityMode == LabelVisibilityMode.LabelVisibilityLabeled
            || (LabelVisibilityMode == LabelVisibilityMode.LabelVisibilityAuto && _titles.Count <= 3)
                ? _titles
                : LabelVisibilityMode == LabelVisibilityMode.LabelVisibilityUnlabeled ? Enumerable.Empty<string>() : new[] { _titles[SelectedIndex] };
    }
}
