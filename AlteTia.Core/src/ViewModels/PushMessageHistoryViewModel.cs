/*
 * Shows the stored push messages as a list that can be filtered, and lets the user open, pin or
 * delete a message. The list is rebuilt from the repository whenever a search runs or an AppEvent
 * reports PushDataChanged. That subscription lives only between ViewAppeared and ViewDisappeared.
 * Pinning and deleting only update the repository; the displayed array changes only through one of
 * those two refresh paths.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using AlteTia.Resources;

namespace AlteTia.Core.ViewModels
{
    public class PushMessageHistoryViewModel : MvxViewModel
    {
        private readonly IMvxMessenger _messenger;
        private readonly IMvxNavigationService _navigationService;
        private readonly IPushDataFileRepository _pushDataRepository;
        private readonly IProgressDialog _progressDialog;
        /// <summary>
        /// Non-null only while the view is visible; a later ViewAppeared stores a fresh
        /// subscription here.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;

        private string _filter;

        public string Filter
        {
            get => _filter;
            set
            {
                if (string.Equals(_filter, value, StringComparison.Ordinal))
                {
                    return;
                }
                _filter = value;
                RaisePropertyChanged(nameof(Filter));

                // Clearing the filter reruns the search at once so the full list comes back. A
                // non-empty filter is applied only when SearchCommand is executed.
                if (string.IsNullOrEmpty(_filter))
                {
                    SearchCommand.Execute();
                }
            }
        }

        private PushData[] _data;

        public PushData[] Data
        {
            get => _data;

            private set
            {
                if (Equals(Data, value))
                {
                    return;
                }
                _data = value;
                RaisePropertyChanged(nameof(Data));
            }
        }

        public MvxCommand SearchCommand { get; }

        public MvxCommand<PushData> NavigateToCommand { get; }

        public MvxCommand<PushData> ToggleStickyCommand { get; }

        public MvxCommand<PushData> DeleteCommand { get; }

        public PushMessageHistoryViewModel(IUserDialogs userDialogs, IMvxMessenger messenger, IMvxNavigationService navigationService, IPushDataFileRepository pushDataRepository)
        {
            _messenger = messenger;
            _navigationService = navigationService;
            _pushDataRepository = pushDataRepository;

            // The dialog is created once with AutoShow off and reused by every search; an
            // indeterminate spinner is shown instead of a percentage.
            _progressDialog = userDialogs.Progress(new ProgressDialogConfig
            {
                Title = AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false
            });

            SearchCommand = new MvxCommand(OnSearchCommandExecute);

            NavigateToCommand = new MvxCommand<PushData>(OnNavigateToCommandExecute);

            ToggleStickyCommand = new MvxCommand<PushData>(OnToggleStickyCommandExecute);

            DeleteCommand = new MvxCommand<PushData>(OnDeleteCommandExecute);

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Show ViewModel", new System.Collections.Generic.Dictionary<string, string>
            {
                { "viewModel", GetType().Name }
            });
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // A strong reference keeps the handler alive until it is unsubscribed, so
            // ViewDisappeared must remove it. Change events refresh the list directly, without
            // showing the progress dialog.
            _subscriptionToken = _messenger.Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.PushDataChanged)
                {
                    UpdateData();
                }
            }, MvxReference.Strong);

            // Each time the view appears, the list is loaded with the current filter.
            SearchCommand.Execute();
        }

        public override void ViewDisappeared()
        {
            if (_subscriptionToken != null)
            {
                _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                _subscriptionToken = null;
            }

            base.ViewDisappeared();
        }

        private void OnSearchCommandExecute()
        {
            try
            {
                // The dialog is shown only once the application has finished loading.
                if (FormsApp.ApplicationLoaded)
                {
                    _progressDialog.Show();
                }

                // Only non-empty filters are reported to analytics, and the filter text itself is
                // sent.
                if (!string.IsNullOrEmpty(Filter))
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Search request", new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "type", typeof(PushData).Name },
                        { "filter", Filter }
                    });
                }

                UpdateData();
            }
            finally
            {
                // The finally block runs even if UpdateData throws, so a shown spinner is always
                // hidden again.
                if (_progressDialog.IsShowing)
                {
                    _progressDialog.Hide();
                }
            }
        }

        private void OnNavigateToCommandExecute(PushData data)
        {
            _navigationService.Navigate<PushMessageViewModel, PushData>(data);
        }

        private void OnToggleStickyCommandExecute(PushData data)
        {
            // The item is changed in place and then handed to the repository to persist.
            data.Sticky = !data.Sticky;
            _pushDataRepository.ModifyData(data);
        }

        private void OnDeleteCommandExecute(PushData data)
        {
            _pushDataRepository.RemoveData(data);
        }

        private void UpdateData()
        {
            var rawData = _pushDataRepository.GetAll();

            // Sticky items come first, because true sorts above false in descending order, and the
            // newest come first within each group. For example, a pinned message from last week is
            // listed above an unpinned one from today.
            Data = rawData
                .Where(d => d.DoesMatch(Filter))
                .OrderByDescending(d => d.Sticky)
                .ThenByDescending(d => d.Received)
                .ToArray();
        }
    }
}
