/*
 * Connects the item list view to its view model, binding the filter both ways and the search
 * command, then adds a transparent footer as tall as the iOS bottom safe-area inset so the last
 * rows can scroll clear of it.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxTabbedPagePresentation(Position = TabbedPosition.Tab, WrapInNavigationPage = false)]
	public partial class ItemListPage : MvxContentPage<ItemListViewModel>
	{
		public ItemListPage()
		{
			InitializeComponent();

			// TwoWay lets filter text typed into the list view flow back to the view model's
			// Filter.
			DataListView.SetBinding(Controls.ExtendedFlowListView.FilterProperty, nameof(ItemListViewModel.Filter), BindingMode.TwoWay);
			DataListView.SetBinding(Controls.ExtendedFlowListView.SearchCommandProperty, nameof(ItemListViewModel.SearchCommand));

			// The insets are read once here, so the footer keeps the height they have when the
			// page is built.
			var deviceMargins = On<iOS>().SafeAreaInsets();
			DataListView.FooterTemplate = new DataTemplate(() => new Grid { HeightRequest = deviceMargins.Bottom, BackgroundColor = Color.Transparent });
		}
	}
}
