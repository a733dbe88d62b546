using Mapsui;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.Widgets.ScaleBar;
using MvvmCross.Base;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Messages;
using AlteTia.Core.Model.Data;
using AlteTia.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        
    }
}
