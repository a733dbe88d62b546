using MvvmCross.Navigation.EventArguments;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// A tab whose title the tabbed root shows as its own.
    /// </summary>
    public interface ITitleTabViewModel
    {
        string ParentTitle { get; }
    }

    /// <summary>
    /// A checklist tab of the collectable root.
    /// </summary>
    public interface ICollectableTabViewModel
    {
        string GroupKey { get; }
        MapEntry SelectedEntry { get; set; }
        bool ShowEntryPopup { get; set; }
        void ShowEntry(MapEntry entry);
        void ProgressChanged();
    }

    /// <summary>
    /// A screen that asks before it is left while it holds unsaved state.
    /// </summary>
    public interface IInterceptNavigationViewModel
    {
        bool InterceptNewPageNavigation { get; }
        bool InterceptBackNavigation { get; }
        bool IsDirty { get; }
        void ShouldNavigateNewPage(IMvxNavigateEventArgs args);
        void ShouldNavigateBack();
    }
}
