/*
 * Code-behind for a XAML resource dictionary, whose constructor loads its build-time compiled
 * resources through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightThemeResources : ResourceDictionary
    {
        public LightThemeResources()
        {
            InitializeComponent();
        }
    }
}
