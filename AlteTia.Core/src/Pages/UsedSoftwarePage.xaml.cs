/*
 * Builds a page that lists the libraries returned by the core service as tappable cells. Each
 * cell's command is bound to OpenUrlCommand, and the library's project URL is passed as the
 * command parameter. On Android, a disabled empty cell is also appended to every titled section of
 * the content table.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using AlteTia.Core.Controls;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.ViewModels;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class UsedSoftwarePage : MvxContentPage<UsedSoftwareViewModel>
    {
        public UsedSoftwarePage()
        {
            InitializeComponent();
            foreach (UsedLibrary library in MvvmCross.Mvx.IoCProvider.Resolve<ICoreService>().GetUsedLibraries())
            {
                SettingsActionCell libraryCell = new SettingsActionCell()
                {
                    Text = GetLibraryName(library.Name, library.UsedVersion),
                    Detail = library.Description,
                    CommandParameter = library.ProjectUrl
                };
                // The binding has no explicit source, so it resolves against the binding context
                // the cell inherits once it is added to the table.
                libraryCell.SetBinding(TextCell.CommandProperty, new Binding("OpenUrlCommand"));
                LibrariesTable.Add(libraryCell);
            }
            if (Device.RuntimePlatform == Device.Android)
            {
                foreach (TableSection section in ContentTable.Root.Where(s => !string.IsNullOrEmpty(s.Title)))
                {
                    TextCell androidSpacingCell = new TextCell() { Text = string.Empty };
                    androidSpacingCell.IsEnabled = false;
                    section.Add(androidSpacingCell);
                }
            }
        }

        private string GetLibraryName(string name, string version)
        {
            // This takes the first run of dot-separated digits, so "v2.4.1-beta" yields "Name
            // (2.4.1)". A version string without digits leaves the name unchanged.
            Match versionMatch = Regex.Match(version, @"(?<version>\d+(\.\d+)*)");
            if (versionMatch.Success)
            {
                return name + " (" + versionMatch.Groups["version"].Value + ")";
            }
            return name;
        }
    }
}
