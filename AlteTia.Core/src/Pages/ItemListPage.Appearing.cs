/*
 * Each time the item list tab appears, this page hands itself to its view model, then awaits an
 * item refresh, routing any failure to an error dialog.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using AlteTia.Core.Adapters;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Utils;
using AlteTia.Core.ViewModels;
using AlteTia.Core.ViewModels.Interfaces;
using AlteTia.Core.ViewModels.Utilities;
using AlteTia.Core.ViewModels.Wrappers;
using AlteTia.Resources;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class ItemListPage : MvxContentPage<ItemListViewModel>
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Set before the await, so the view model can already reach this page while the update
            // runs.
            ViewModel.View = this;

            // OnAppearing is async void, so no caller can observe an exception; it must be caught
            // here.
            try
            {
                await ViewModel.UpdateItem(true, true);
            }
            catch (Exception e)
            {
                await Settings.App.ErrorDialog(e);
            }
        }
    }
}
