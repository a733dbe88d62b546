/*
 * Backs an overflow tab that lists collectable categories and, when one is picked, replaces the
 * last child of the tabbed page with a page for that category. Prepare turns the passed data
 * models into ListEntryData rows and keeps them in a static array. ShowTabCommand finds the tabbed
 * page at index 2 of the presenter's page tree, removes its last child, and builds either a
 * grouped or a plain page depending on GroupBy. It then adds that page and selects it. Each row
 * raises a change for Detail whenever one of its entries' IsDone changes.
 */
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Pages;
using AlteTia.Core.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    public class CollectableMoreTabViewModel : MvxViewModel<IEnumerable<CollectableRootViewModel.CollectableDataModel>>
    {
        public ListEntryData[] Data => _data;

        /// <summary>
        /// Static, so every instance shares one array. A null parameter in Prepare leaves it as it
        /// was, so an instance prepared with null shows the rows from the last non-null call.
        /// </summary>
        private static ListEntryData[] _data;

        public MvxCommand<ListEntryData> ShowTabCommand { get; }

        private readonly IMvxFormsPagePresenter _formsPagePresenter;

        public CollectableMoreTabViewModel(IMvxFormsPagePresenter formsPagePresenter)
        {
            _formsPagePresenter = formsPagePresenter;

            ShowTabCommand = new MvxCommand<ListEntryData>(OnShowTabCommandExecute);
        }

        public override void Prepare(IEnumerable<CollectableRootViewModel.CollectableDataModel> parameter)
        {
            if (parameter != null)
                _data = (from d in parameter
                         select new ListEntryData(d)).ToArray();
        }

        private void OnShowTabCommandExecute(ListEntryData data)
        {
            if (data == null)
                return;

            // Index 2 needs at least three pages in the tree; with fewer, there is no tabbed page
            // to change and the command does nothing.
            if (_formsPagePresenter.CurrentPageTree.Length <= 2)
                return;

            if (!(_formsPagePresenter.CurrentPageTree[2] is TabbedPage tab))
                return;

            // The last child is treated as the overflow slot: it is removed and the new page takes
            // its place, so the tab count stays the same.
            var currentPage = tab.Children.Last();

            tab.Children.Remove(currentPage);

            // A non-empty GroupBy picks the grouped page; null or empty picks the plain list.
            if (!String.IsNullOrEmpty(data.Data.GroupBy))
            {
                var instanceRequest = new MvxViewModelInstanceRequest(typeof(CollectableGroupingMoreViewModel));
                // The view model is loaded with the selected data model as its parameter before
                // the page is created, so the page is built around a prepared view model.
                instanceRequest.ViewModelInstance = _formsPagePresenter.ViewModelLoader
                    .LoadViewModel(instanceRequest, data.Data, null, null);

                var page = _formsPagePresenter.CreatePage(typeof(CollectableGroupingMorePage), instanceRequest,
                    new MvxTabbedPagePresentationAttribute(TabbedPosition.Tab));

                tab.Children.Add(page);
            }
            else
            {
                var instanceRequest = new MvxViewModelInstanceRequest(typeof(CollectableMoreViewModel));
                instanceRequest.ViewModelInstance = _formsPagePresenter.ViewModelLoader
                    .LoadViewModel(instanceRequest, data.Data, null, null);

                var page = _formsPagePresenter.CreatePage(typeof(CollectableMorePage), instanceRequest,
                    new MvxTabbedPagePresentationAttribute(TabbedPosition.Tab));

                tab.Children.Add(page);
            }

            // Selects the page just added, so the tabbed page switches to it at once.
            tab.SelectedItem = tab.Children.Last();
        }


        public class ListEntryData : INotifyPropertyChanged
        {
            /// <summary>
            /// The file name comes from the key; for a key "Maps" this gives "Tab_Maps.png".
            /// </summary>
            public string Icon => "Tab_" + Data.Key + ".png";

            /// <summary>
            /// ResourceManager.GetString returns null when no resource with that name exists,
            /// leaving the title empty.
            /// </summary>
            public string Title => AppResources.ResourceManager.GetString($"CollectablePage_{Data.Key}_Title");

            /// <summary>
            /// With 3 of 10 entries done, this reads "3 / 10".
            /// </summary>
            public string Detail => $"{Data.Data.Count(e => e.IsDone)} / {Data.Data.Count()}";

            public CollectableRootViewModel.CollectableDataModel Data { get; }

            public ListEntryData(CollectableRootViewModel.CollectableDataModel data)
            {
                Data = data;

                foreach (var d in Data.Data)
                {
                    d.PropertyChanged += (sender, e) =>
                    {
                        // Only IsDone is forwarded, because Detail is the only property of this
                        // row that depends on entry state.
                        if (e.PropertyName == nameof(MapEntry.IsDone))
                            OnPropertyChanged(nameof(Detail));
                    };
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
