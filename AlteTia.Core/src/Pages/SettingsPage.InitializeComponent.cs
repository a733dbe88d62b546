/*
 * Loads the settings page's compiled XAML, then looks up each named table, section and cell to
 * fill its field.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlFilePath("Pages\\SettingsPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : MvxContentPage<SettingsViewModel>
    {
        /// <summary>
        /// The XAML must load first, because the lookups search the name scope that loading
        /// creates.
        /// </summary>
        void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::AlteTia.Core.Pages.SettingsPage));
            SettingsTable = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::AlteTia.Core.Controls.CustomTableView>((global::Xamarin.Forms.Element)this, "SettingsTable");
            TableRoot = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TableRoot>((global::Xamarin.Forms.Element)this, "TableRoot");
            GeneralSection = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TableSection>((global::Xamarin.Forms.Element)this, "GeneralSection");
            ChangeIconCell = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::AlteTia.Core.Controls.SettingsTextCell>((global::Xamarin.Forms.Element)this, "ChangeIconCell");
            ActiveModeCell = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::AlteTia.Core.Controls.SettingsTextCell>((global::Xamarin.Forms.Element)this, "ActiveModeCell");
            MapSection = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TableSection>((global::Xamarin.Forms.Element)this, "MapSection");
            MapLevelSelectorCell = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::AlteTia.Core.Controls.SettingsTextCell>((global::Xamarin.Forms.Element)this, "MapLevelSelectorCell");
            ActiveModeOnMapCell = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::AlteTia.Core.Controls.SettingsSwitchCell>((global::Xamarin.Forms.Element)this, "ActiveModeOnMapCell");
            OtherSection = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TableSection>((global::Xamarin.Forms.Element)this, "OtherSection");
            ModeSaveSyncCell = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::AlteTia.Core.Controls.SettingsTextCell>((global::Xamarin.Forms.Element)this, "ModeSaveSyncCell");
            CloudSection = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TableSection>((global::Xamarin.Forms.Element)this, "CloudSection");
            CloudSyncCell = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::AlteTia.Core.Controls.SettingsSwitchCell>((global::Xamarin.Forms.Element)this, "CloudSyncCell");
            PurchasesSection = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TableSection>((global::Xamarin.Forms.Element)this, "PurchasesSection");
        }
    }
}
