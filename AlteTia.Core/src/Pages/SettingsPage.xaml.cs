/*
 * Builds the settings table from XAML, then removes cells and sections for features this device or
 * data set cannot use, asking services and repositories resolved from the MvvmCross IoC container.
 * The map section is pruned and then removed from the table root.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using AlteTia.Core.ViewModels;
using AlteTia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
	public partial class SettingsPage : MvxContentPage<SettingsViewModel>
	{
		public SettingsPage()
		{
			// Must run first, since the named sections and cells below exist only after the XAML
			// loads.
			InitializeComponent();

            if (Device.RuntimePlatform == "Android")
            {
                // On Android, every section with a non-empty title gets a disabled, empty text
                // cell at its end.
                foreach (var section in SettingsTable.Root.Where(s => !string.IsNullOrEmpty(s.Title)))
                {
                    var cell = new TextCell { Text = string.Empty };
                    cell.IsEnabled = false;
                    section.Add(cell);
                }
            }

            if (!Mvx.IoCProvider.Resolve<ICloudSyncService>().SupportCloudSync)
            {
                CloudSection.Remove(CloudSyncCell);
            }
            // The icon cell goes if the feature is unavailable or all three icon lists are empty.
            if (!Mvx.IoCProvider.Resolve<ICoreService>().IsFeatureAvailable(Feature.ChangeAppIcon)
                || (!Metadata.AlternativeAppIconsFree.Any()
                && !Metadata.AlternativeAppIconsWithUnlockRequirement.Any()
                && !Metadata.AlternativeAppIconsWithSpecificUnlockRequirement.Any()))
            {
                GeneralSection.Remove(ChangeIconCell);
            }

            var maps = Mvx.IoCProvider.Resolve<IMapDatabaseRepository>().GetAll().ToArray();
            // All is true on an empty sequence, so with no maps the selector is removed.
            if (maps.All(m => string.IsNullOrEmpty(m.LevelDown)) && maps.All(m => string.IsNullOrEmpty(m.LevelUp)))
            {
                MapSection.Remove(MapLevelSelectorCell);
            }

            // With zero or one mode there is nothing to choose, so three mode cells go.
            if (Mvx.IoCProvider.Resolve<IModeDatabaseRepository>().GetAll().ToArray().Length < 2)
            {
                GeneralSection.Remove(ActiveModeCell);
                MapSection.Remove(ActiveModeOnMapCell);
                OtherSection.Remove(ModeSaveSyncCell);
            }
            if (!Mvx.IoCProvider.Resolve<IVersionService>().CanUseInAppPurchases())
            {
                TableRoot.Remove(PurchasesSection);
            }
            TableRoot.Remove(MapSection);
		}
	}
}
