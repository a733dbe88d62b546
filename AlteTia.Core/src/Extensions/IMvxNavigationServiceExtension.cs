/*
 * Replaces the calling page with a new view model's page. Each overload navigates first and then
 * removes the caller's page from the current navigation stack, so going back skips it. The two
 * overloads differ only in that the second passes a navigation parameter.
 */
using System.Threading.Tasks;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Linq;
using Xamarin.Forms;

namespace AlteTia.Core.Extensions
{
    internal static class IMvxNavigationServiceExtension
    {
        internal static async Task RemoveFromStackAndNavigate<TViewModel>(this IMvxNavigationService navigationService, MvxViewModel callerViewModel)
            where TViewModel : MvxViewModel
        {
            await navigationService.Navigate<TViewModel>();
            // Removal happens after the await, so the new page is already on the stack when the
            // old one is taken off. If there is no current navigation page, nothing is removed.
            NavigationPage currentNavigation = FormsApp.GetCurrentNavigationPage();
            if (currentNavigation != null)
            {
                // Every page on the stack is cast to MvxContentPage, so any other page type throws
                // here. LastOrDefault takes the topmost page bound to the caller's view model.
                Page pageForRemove =
                    currentNavigation.Navigation.NavigationStack.LastOrDefault(p => ((MvxContentPage) p).ViewModel == callerViewModel);
                if (pageForRemove != null)
                {
                    currentNavigation.Navigation.RemovePage(pageForRemove);
                }
            }
        }
        
        internal static async Task RemoveFromStackAndNavigate<TViewModel, TParameter>(this IMvxNavigationService navigationService, MvxViewModel callerViewModel, TParameter parameter)
            where TViewModel : MvxViewModel<TParameter>
        {
            await navigationService.Navigate<TViewModel, TParameter>(parameter);
            NavigationPage currentNavigation = FormsApp.GetCurrentNavigationPage();
            if (currentNavigation != null)
            {
                Page pageForRemove =
                    currentNavigation.Navigation.NavigationStack.LastOrDefault(p => ((MvxContentPage) p).ViewModel == callerViewModel);
                if (pageForRemove != null)
                {
                    currentNavigation.Navigation.RemovePage(pageForRemove);
                }
            }
        }
    }
}
