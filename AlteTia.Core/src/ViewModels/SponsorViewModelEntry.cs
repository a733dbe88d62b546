/*
 * Adds ranking display data to a sponsor: a 1-based placement, an optional rank icon, a localized
 * count of its Data entries, and a 10-unit bottom margin only when an icon is set.
 */
using AlteTia.Core.Model.Data;
using AlteTia.Core.Resources;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
	public class SponsorViewModelEntry : Sponsor
	{
		public int Placement { get; set; }

		public string Icon { get; set; }

		public string Count => string.Format(AppResources.SponsorViewModelEntry_SinglePurchasesCount, Data.Length);

		public Thickness PlacementOffset
		{
			get
			{
				if (string.IsNullOrEmpty(Icon))
				{
					return new Thickness(0);
				}

				return new Thickness(0, 0, 0, 10);
			}
		}
	}
}
