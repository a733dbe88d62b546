/*
 * A collectable view model shown in the overflow slot of the tabbed page that puts the overflow
 * list back once the user leaves it. Each time the view appears, it subscribes to the tabbed
 * page's CurrentPageChanged. When the newly current page has a different view model, the handler
 * unsubscribes itself and replaces the last child with a freshly loaded overflow list page. The
 * grouped overflow page reuses WatchTabChange, so both variants restore the list the same way.
 */
using Acr.UserDialogs;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    public class CollectableMoreViewModel : CollectableViewModel
    {
        private readonly IMvxFormsPagePresenter _formsPagePresenter;

        public CollectableMoreViewModel(IMvxFormsPagePresenter formsPagePresenter, IUserDialogs userDialogs, IAppSettings appSettings, IMvxNavigationService navigationService) : base(userDialogs, appSettings, navigationService)
        {
            _formsPagePresenter = formsPagePresenter;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Subscribes each time the view appears; the handler removes itself once a different
            // tab is shown.
            WatchTabChange(_formsPagePresenter, this);
        }

        /// <summary>
        /// Also used by the grouped page of the overflow tab.
        /// </summary>
        internal static void WatchTabChange(IMvxFormsPagePresenter formsPagePresenter, IMvxViewModel viewModel)
        {
            if (!(formsPagePresenter.CurrentPageTree[2] is TabbedPage tab))
                return;

            // Declared before it is assigned so that the lambda can pass its own reference on,
            // which lets the handler unsubscribe itself.
            EventHandler handler = null;
            handler = (sender, e) => OnTabbedPageCurrentPageChanged(formsPagePresenter, viewModel, handler);
            tab.CurrentPageChanged += handler;
        }

        private static void OnTabbedPageCurrentPageChanged(IMvxFormsPagePresenter formsPagePresenter, IMvxViewModel viewModel, EventHandler handler)
        {
            if (!(formsPagePresenter.CurrentPageTree[2] is TabbedPage tab))
                return;


            // Only MvxContentPage tabs are compared; other page types leave the slot and the
            // subscription unchanged.
            if(tab.CurrentPage is MvvmCross.Forms.Views.MvxContentPage contentPage)
            {
                if(contentPage.ViewModel != viewModel)
                {
                    // Unsubscribing before the children are changed means this handler does its
                    // swap only once per subscription.
                    tab.CurrentPageChanged -= handler;

                    var currentPage = tab.Children.Last();

                    tab.Children.Remove(currentPage);

                    var instanceRequest = new MvxViewModelInstanceRequest(typeof(CollectableMoreTabViewModel));
                    // A null parameter makes CollectableMoreTabViewModel.Prepare keep its static
                    // rows, so the restored list shows the same categories as before.
                    instanceRequest.ViewModelInstance = formsPagePresenter.ViewModelLoader.LoadViewModel<IEnumerable<CollectableRootViewModel.CollectableDataModel>>(
                        instanceRequest, null, null, null);

                    var page = formsPagePresenter.CreatePage(typeof(CollectableMoreTabPage), instanceRequest,
                        new MvxTabbedPagePresentationAttribute(TabbedPosition.Tab));

                    tab.Children.Add(page);
                }
            }
        }
    }
}
