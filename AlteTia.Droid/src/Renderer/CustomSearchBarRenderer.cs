/*
 * SearchBar renderer that tints the platform search magnifier icon with the app's DefaultTextColor
 * resource.
 */
using System;
using Android.Content;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XColor = Xamarin.Forms.Color;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;

[assembly: ExportRenderer(typeof(SearchBar), typeof(AlteTia.Droid.Renderer.CustomSearchBarRenderer))]

namespace AlteTia.Droid.Renderer
{
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        public CustomSearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            try
            {
                base.OnElementChanged(e);

                // Finds the framework's search_mag_icon by resource name. If it is missing or is
                // not an ImageView, nothing is tinted.
                if (Control?.FindViewById(Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null)) is ImageView icon)
                    icon.SetColorFilter(ColorExtensions.ToAndroid((XColor)Application.Current.Resources["DefaultTextColor"]));
            }
            catch (Exception ex)
            {
                // Any failure, including one from the base renderer or a missing DefaultTextColor
                // resource, is reported to App Center instead of being thrown.
                Crashes.TrackError(ex);
            }
        }
    }
}
