// Stand-in for Prism.Forms (not served here): view-model autowiring by naming convention.
using System;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    /// <summary>
    /// Setting <c>AutowireViewModel</c> to true on a view makes <c>Views.XPage</c> get a
    /// <c>ViewModels.XPageViewModel</c> from the same assembly as its binding context.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: OnAutowireViewModelChanged);

        internal static Func<object, Type, object> ViewModelFactory { get; set; } = (view, type) => Activator.CreateInstance(type);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue != true)
                return;

            var viewType = bindable.GetType();
            var viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModelType != null)
                bindable.BindingContext = ViewModelFactory(bindable, viewModelType);
        }
    }
}
