/*
 * Builds, in code, the row template for a price list: each row shows a bound pharmacy name above a
 * horizontal line holding a map-marker icon, a bound distance and a bound price. The icon's style
 * comes from a lookup that checks the page's own resources first and then the application's.
 */
using Newtonsoft.Json;
using Plugin.Iconize;
using GalteNix.Mobile.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Position = Xamarin.Forms.GoogleMaps.Position;
using GalteNix.Mobile.Helpers;

namespace GalteNix.Mobile.Views
{
    public partial class PricePage : ContentPage
    {
        #region fields
        #endregion

        #region templates

        /// <summary>
        /// Creates a fresh ViewCell on each call, so it can serve as a DataTemplate factory; the
        /// bindings resolve against each row's BindingContext, which must expose Pharmacy, Distance
        /// and Price.
        /// </summary>
        private ViewCell CreatePharmacyPriceCell()
        {
            var pharmacyLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            pharmacyLabel.SetBinding(Label.TextProperty, "Pharmacy");

            var markerIcon = new IconLabel
            {
                Text = "fas-map-marker-alt",
                Style = FindStyle("SearchPageCountLabel"),
                FontFamily = "FontAwesome"
            };

            var distanceLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            distanceLabel.SetBinding(Label.TextProperty, "Distance");

            var priceLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // With a culture using comma grouping and a dot decimal, a Price of 1234.5 displays as
            // "$ 1,234.50".
            priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "$ {0:N2}"));

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5d
            };
            detailsLayout.Children.Add(markerIcon);
            detailsLayout.Children.Add(distanceLabel);
            detailsLayout.Children.Add(priceLabel);

            var cellLayout = new StackLayout
            {
                Margin = new Thickness(20d),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            cellLayout.Children.Add(pharmacyLabel);
            cellLayout.Children.Add(detailsLayout);

            return new ViewCell
            {
                View = cellLayout
            };
        }

        private Style FindStyle(string key)
        {
            // A page-level entry wins over an application-level one with the same key; if the key
            // maps to something other than a Style, "as" returns null without checking further.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            return null;
        }

        #endregion
    }
}
