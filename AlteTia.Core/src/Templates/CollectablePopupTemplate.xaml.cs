using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Templates
{
	/// <summary>
	/// Popup contents shared by the checklist and list pages.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CollectablePopupTemplate : ResourceDictionary
	{
		public CollectablePopupTemplate()
		{
			InitializeComponent();
		}
	}
}
