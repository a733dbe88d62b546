/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time and loaded into each
 * new instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnemyTemplate : ResourceDictionary
	{
		public EnemyTemplate()
		{
			InitializeComponent();
		}
	}
}
