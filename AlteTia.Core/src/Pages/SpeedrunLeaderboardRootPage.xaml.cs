/*
 * Tabbed page bound to SpeedrunLeaderboardRootViewModel; MvvmCross shows it in the detail area of
 * the master-detail layout, wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    /// <summary>
    /// One leaderboard tab per speedrun category.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class SpeedrunLeaderboardRootPage : MvxTabbedPage<SpeedrunLeaderboardRootViewModel>
    {
        public SpeedrunLeaderboardRootPage()
        {
            // Loads the compiled XAML, which must happen before any element of the page is used.
            InitializeComponent();
        }
    }
}
