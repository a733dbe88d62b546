/*
 * A SearchBar that carries an array of SearchConfig entries. Each entry pairs an icon string with
 * its search terms. Without a value, the bar uses a one-element array holding
 * FlagHelper.ProgressSearchConfig.
 */
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    public class DoneSearchBar : SearchBar
    {
        /// <summary>
        /// A bindable property's default value is one object, so every bar without its own value
        /// shares this same array.
        /// </summary>
        public static readonly BindableProperty ConfigProperty = BindableProperty.Create(
            nameof(Config), typeof(SearchConfig[]), typeof(DoneSearchBar), new []{ Helpers.FlagHelper.ProgressSearchConfig });

        public SearchConfig[] Config
        {
            get => (SearchConfig[]) GetValue(ConfigProperty);
            set
            {
                // Equals on arrays compares references, so a new array with the same items is
                // still stored.
                if (Equals(Config, value)) return;
                SetValue(ConfigProperty, value);
                OnPropertyChanged();
            }
        }
    }

    public class SearchConfig
    {
        public string Icon { get; }
        public string[] Terms { get; }

        public SearchConfig(string icon, params string[] terms)
        {
            Icon = icon;
            Terms = terms;
        }
    }
}
