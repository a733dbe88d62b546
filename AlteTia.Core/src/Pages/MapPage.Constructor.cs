/*
 * Code-behind for a map page bound to MapViewModel, shown in the detail area of a master-detail
 * layout inside a navigation page, with its XAML compiled at build time.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms.Xaml;

using AlteTia.Core.ViewModels;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        public MapPage ()
        {
            // Builds the controls declared in XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
