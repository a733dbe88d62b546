/*
 * Holds the event handlers for a resource dictionary of map-entry templates. Tapping an entry's
 * frame walks up the visual tree to the first ancestor whose binding context is an
 * ICollectableTabViewModel, then selects the entry there and opens its popup. The map button
 * navigates to MapViewModel with the entry's map, waits until it reports loaded, and asks the
 * active map view model to show the entry. The guide button opens guides starting with "http" in
 * the system browser and passes any other guide to MvvmCross navigation.
 */
using MvvmCross;
using MvvmCross.Navigation;
using AlteTia.Core.Model.Data;
using AlteTia.Core.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MapEntryTemplate : ResourceDictionary
    {
        public MapEntryTemplate()
        {
            InitializeComponent();
        }

		private void OnChecklistElementTapped(object sender, EventArgs e)
		{
			if (sender is Frame frame)
			{
				var context = frame.BindingContext;
				var element = context as MapEntry;

				// The recursion stops at the first matching ancestor or at the root, so if no
				// ancestor matches, the tap changes nothing.
				void FindPageParent(Element current)
				{
					if (current.BindingContext is ICollectableTabViewModel viewModel)
					{
						viewModel.SelectedEntry = element;
						viewModel.ShowEntryPopup = true;
					}
					else
					{
						var parent = current.Parent;
						if (parent != null)
						{
							FindPageParent(parent);
						}
					}
				}

				// A frame whose binding context is not a MapEntry is ignored.
				if (element != null)
				{
					var parent = frame.Parent;
					if (parent != null)
					{
						FindPageParent(parent);
					}
				}
			}
		}

		private async void OnNavigateToMapButtonClicked(object sender, EventArgs e)
		{
			if (sender is Controls.TintedImageButton button)
			{
				var context = button.BindingContext;
				if (context is MapEntry element)
				{
					await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<MapViewModel, string>(element.Map);
					// Because this is a do-while loop, it always waits at least 250 ms, then keeps
					// polling the static IsLoaded flag with no upper bound.
					do
					{
						await Task.Delay(250);
					} while (!MapViewModel.IsLoaded);

					// A further 250 ms pass before the active MapViewModel is looked up; if none
					// is found, the entry is not shown.
					await Task.Delay(250);
					var viewModel = FormsApp.GetCurrentActiveViewModel<MapViewModel>();
					if (viewModel != null)
					{
						await viewModel.ShowEntryAsync(element, true, true);
					}
				}
			}
		}

		private async void OnNavigateToGuideButtonClicked(object sender, EventArgs e)
		{
			if (sender is Controls.TintedImageButton button)
			{
				var context = button.BindingContext;
				if (context is MapEntry element && !string.IsNullOrEmpty(element.Guide))
				{
					// The check is case-sensitive, and "https" links match too; null or empty
					// guides were already excluded above.
					if (element.Guide.StartsWith("http"))
					{
						await Xamarin.Essentials.Browser.OpenAsync(element.Guide,
							new Xamarin.Essentials.BrowserLaunchOptions
							{
								LaunchMode = Xamarin.Essentials.BrowserLaunchMode.SystemPreferred,
								TitleMode = Xamarin.Essentials.BrowserTitleMode.Show,
								PreferredToolbarColor = (Color?) Application.Current.Resources["PrimaryDarkColor"],
								PreferredControlColor = (Color?) Application.Current.Resources["DefaultTextColor"]
							});
					}
					else
					{
						// Here the guide string is used as an MvvmCross navigation path.
						await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate(element.Guide);
					}
				}
			}
		}
	}
}
