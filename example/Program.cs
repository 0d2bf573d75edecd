// Plays the phone's part and no more: turns on the stand-in phone, lets its launcher start the
// app's MainLauncher activity, prints what the screen shows and ends.
using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using Xamarin.Forms;

var dataDirectory = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "galtenix-phone");
Phone.Start(dataDirectory);
Phone.Launch("GalteNix.Mobile.Droid");
Phone.RunUntil(() => (Application.Current?.MainPage as NavigationPage)?.CurrentPage is TabbedPage);

var mainPage = (TabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage;
var visibleTab = (NavigationPage)mainPage.CurrentPage;
Console.WriteLine($"Page: {mainPage.GetType().Name}");
Console.WriteLine($"Tabs: {string.Join(" | ", mainPage.Children.Select(tab => tab.Title))}");
Console.WriteLine($"Showing the {visibleTab.Title} tab ({visibleTab.CurrentPage.GetType().Name}):");
foreach (var label in visibleTab.CurrentPage.Descendants().OfType<Label>())
    Console.WriteLine($"  {label.Text}");
