/*
 * Tracks which equipment the user has completed, per game mode, on top of a grouping, searchable
 * base view model. While the view is visible it listens to each item's IsDone changes and to
 * ProgressChanged app events. An IsDone change cascades to related items, saves the active mode's
 * progress as JSON in the app settings and refreshes ProgressText. LoadProgress works the other
 * way, copying the stored flags for the active mode onto the items. Two flags keep loading and
 * cascading from triggering saves part-way through.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.ViewModels.Base;
using Xamarin.Forms;

#endregion

namespace AlteTia.Core.ViewModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    /// <summary>
    /// Defines the <see cref="EquipmentMainViewModel" />
    /// </summary>
    public class EquipmentMainViewModel : GroupingSearchableRepositoryDataViewModel<EquipmentGroup, Equipment>
    {
        #region Private Data Members

        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Held only between ViewAppeared and ViewDisappeared; a non-null token also tells
        /// DataLoaded that the view is visible.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;
        /// <summary>
        /// True while LoadProgress sets IsDone flags, so the handler skips saving changes that come
        /// from storage.
        /// </summary>
        private bool _isProgressLoading;
        /// <summary>
        /// True while OnDataPropertyChanged cascades IsDone to related items; StoreProgress returns
        /// early while it is set.
        /// </summary>
        private bool _isChangingChilds;
        /// <summary>
        /// Records whether handlers are attached to the AllData items, so they are attached only
        /// once and detached only if they were attached.
        /// </summary>
        private bool _propertyChangedRegistered;

        #endregion

        #region Public Properties

        /// <summary>
        /// Pads both numbers to the digit count of the total. With 120 items and 7 done, the format
        /// is {0:D3} / {1:D3} and the text is 007 / 120. With no data it is 0 / 0.
        /// </summary>
        public string ProgressText
        {
            get
            {
                var all = this.AllData?.Length ?? 0;
                var digits = all.ToString().Length;

                return string.Format($"{{0:D{digits}}} / {{1:D{digits}}}",
                    this.AllData?.Count(d => d.IsDone) ?? 0, all);
            }
        }

        #endregion

        /// <inheritdoc />
        public EquipmentMainViewModel(IAppSettings settings, IMvxMessenger messenger, IEquipmentDatabaseRepository databaseRepository) : base(settings, databaseRepository)
        {
            this._messenger = messenger;
        }

        /// <inheritdoc />
        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Handlers can only be attached once AllData exists; if it is still null here,
            // DataLoaded repeats this setup later.
            if (this.AllData != null && !this._propertyChangedRegistered)
            {
                this._propertyChangedRegistered = true;
                foreach (Equipment data in this.AllData)
                {
                    data.PropertyChanged += this.OnDataPropertyChanged;
                }
            }

            // A strong reference keeps the subscription alive until ViewDisappeared unsubscribes.
            // Each ProgressChanged event reloads the stored flags.
            this._subscriptionToken = this._messenger.Subscribe<AppEvent>(e =>
                {
                    if (e.Event == AppEvent.OccuredEvent.ProgressChanged)
                    {
                        this.LoadProgress();
                    }
                },
                MvxReference.Strong
            );

            this.LoadProgress();
        }

        /// <inheritdoc />
        public override void ViewDisappeared()
        {
            if (this._subscriptionToken != null)
            {
                this._messenger.Unsubscribe<AppEvent>(this._subscriptionToken);
                this._subscriptionToken = null;
            }

            if (this._propertyChangedRegistered)
            {
                this._propertyChangedRegistered = false;
                // The flag is set only when AllData was non-null at registration, so this loop has
                // data to walk.
                foreach (Equipment data in this.AllData)
                {
                    data.PropertyChanged -= this.OnDataPropertyChanged;
                }
            }

            base.ViewDisappeared();
        }

        /// <inheritdoc />
        protected override Task DataLoaded()
        {
            // The view may have appeared before the data loaded: it is then set up again with the data.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (this._subscriptionToken != null && !this._propertyChangedRegistered)
                {
                    this.ViewDisappeared();
                    this.ViewAppeared();
                }
            });
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        protected override IEnumerable<EquipmentGroup> GroupData(IEnumerable<Equipment> data)
        {
            // Groups are built eagerly, in the order their categories first appear, and items keep
            // their incoming order within each group.
            var result = new List<EquipmentGroup>();

            foreach (var group in data.GroupBy(d => d.Category))
            {
                EquipmentGroup groupData = new EquipmentGroup();

                foreach (Equipment item in group)
                {
                    groupData.Add(item);
                }

                result.Add(groupData);
            }

            return result;
        }

        /// <inheritdoc />
        protected override IOrderedEnumerable<Equipment> OrderUngroupData(IEnumerable<Equipment> data)
        {
            // A constant key gives an ordered sequence that keeps the input order, since OrderBy
            // is stable.
            return data.OrderBy(d => 1);
        }

        /// <inheritdoc />
        protected override IOrderedEnumerable<EquipmentGroup> OrderGroupData(IEnumerable<EquipmentGroup> group)
        {
            // The same constant-key ordering keeps groups in the order GroupData produced them.
            return group.OrderBy(g => 1);
        }

        private void LoadProgress()
        {
            try
            {
                this._isProgressLoading = true;

                if (this.AllData == null)
                {
                    return;
                }

                // The setting holds one JSON object per mode, mapping each item key to its done
                // flag. A JSON null gives a null result, which is replaced by an empty dictionary.
                var progress = JsonConvert.DeserializeObject<IDictionary<string, IDictionary<string, bool>>>(this.appSettings.EquipmentProgress) ??
                               new Dictionary<string, IDictionary<string, bool>>();

                if (progress.ContainsKey(this.appSettings.ActiveMode))
                {
                    foreach (Equipment data in this.AllData)
                    {
                        // An item whose key is missing for the active mode counts as not done.
                        data.IsDone = progress[this.appSettings.ActiveMode].ContainsKey(data.Key) && 
                                      progress[this.appSettings.ActiveMode][data.Key];
                    }
                }
                else
                {
                    // With no entry for the active mode, every item is reset, so a mode without
                    // stored progress shows zero done.
                    foreach (Equipment data in this.AllData)
                    {
                        data.IsDone = false;
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early return, so ProgressText is refreshed
                // even without data.
                this._isProgressLoading = false;
                RaisePropertyChanged(nameof(this.ProgressText));
            }
        }

        private void StoreProgress()
        {
            if (this._isProgressLoading || this._isChangingChilds)
            {
                return;
            }

            // If several items share a key, the flag of the last one is kept.
            Dictionary<string, bool> progress = new Dictionary<string, bool>();

            foreach (Equipment data in this.AllData)
            {
                if (progress.ContainsKey(data.Key))
                {
                    progress[data.Key] = data.IsDone;
                }
                else
                {
                    progress.Add(data.Key, data.IsDone);
                }
            }

            // The stored JSON is read again so that entries for other modes are kept; only the
            // active mode's entry is replaced.
            var storeData = JsonConvert.DeserializeObject<IDictionary<string, IDictionary<string, bool>>>(this.appSettings.EquipmentProgress) ??
                            new Dictionary<string, IDictionary<string, bool>>();

            string storeMode = this.appSettings.ActiveMode;

            if (storeData.ContainsKey(storeMode))
            {
                storeData[storeMode] = progress;
            }
            else
            {
                storeData.Add(storeMode, progress);
            }

            string json = JsonConvert.SerializeObject(storeData);

            this.appSettings.EquipmentProgress = json;
        }

        private void OnDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Equipment.IsDone))
            {
                try
                {
                    this._isChangingChilds = true;
                    // Marking an item done also marks each of its equipment materials done. For
                    // items in AllData that change raises this handler again, so it follows chains
                    // of materials.
                    if (sender is Equipment equipment && equipment.UpgradeMaterials != null)
                    {
                        if (equipment.IsDone)
                        {
                            foreach (EquipmentUpgrade data in equipment.UpgradeMaterials)
                            {
                                if (data.Item is Equipment equip && !equip.IsDone)
                                {
                                    equip.IsDone = true;
                                }
                            }
                        }
                        else
                        {
                            // Unmarking an item clears the done flag of every item that lists it
                            // as a material, matched on both Key and ID.
                            foreach (Equipment data in this.AllData)
                            {
                                if (data.UpgradeMaterials != null)
                                {
                                    if (data.UpgradeMaterials.Any(m => m.Item.Key == equipment.Key && m.Item.ID == equipment.ID))
                                    {
                                        if (data.IsDone == true)
                                        {
                                            data.IsDone = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    this._isChangingChilds = false;
                }

                // Saved after the cascade and with the cascade flag cleared, so the stored state
                // includes the related items that changed.
                this.StoreProgress();
                RaisePropertyChanged(nameof(this.ProgressText));
            }
        }
    }
}
