/*
 * Lets the user copy, move or swap saved progress from one mode to another, where progress is a
 * JSON settings string that maps each mode key to a table of named boolean flags. Initialize loads
 * every mode from the repository and preselects the active mode as SourceMode and another mode as
 * TargetMode. Each of the three commands asks for confirmation first. Only after a Yes does it
 * parse the Progress string, rewrite the source and target entries, serialize the whole map back
 * into the settings and close the view model. A No leaves the settings untouched and the view
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.Resources;
using AlteTia.Resources;

namespace AlteTia.Core.ViewModels
{
    public class ModeSaveSyncViewModel : MvxViewModel
    {
        private readonly IAppSettings _settings;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxNavigationService _navigationService;
        private readonly IModeDatabaseRepository _databaseRepository;
        
        /// <summary>
        /// Replaced as a whole array once Initialize has loaded the modes; the setter raises a
        /// change notification only when a different array reference is assigned.
        /// </summary>
        private Mode[] _allModes;

        public Mode[] AllModes
        {
            get => _allModes;

            private set
            {
                if (Equals(AllModes, value))
                {
                    return;
                }
                _allModes = value;
                RaisePropertyChanged(nameof(AllModes));
            }
        }

        private Mode _sourceMode;

        public Mode SourceMode
        {
            get => _sourceMode;

            set
            {
                if (Equals(_sourceMode, value))
                {
                    return;
                }
                _sourceMode = value;
                RaisePropertyChanged(nameof(SourceMode));
            }
        }

        private Mode _targetMode;

        public Mode TargetMode
        {
            get => _targetMode;

            set
            {
                if (Equals(_targetMode, value))
                {
                    return;
                }
                _targetMode = value;
                RaisePropertyChanged(nameof(TargetMode));
            }
        }

        public MvxCommand CopySaveDataCommand { get; }
        public MvxCommand MoveSaveDataCommand { get; }
        public MvxCommand SwapSaveDataCommand { get; }
        public MvxCommand CloseCommand { get; }

        public ModeSaveSyncViewModel(IAppSettings settings, IUserDialogs userDialogs, IMvxNavigationService navigationService, IModeDatabaseRepository databaseRepository)
        {
            _settings = settings;
            _userDialogs = userDialogs;
            _navigationService = navigationService;
            _databaseRepository = databaseRepository;

            CopySaveDataCommand = new MvxCommand(OnCopySaveDataCommandExecute);
            MoveSaveDataCommand = new MvxCommand(OnMoveSaveDataCommandExecute);
            SwapSaveDataCommand = new MvxCommand(OnSwapSaveDataCommandExecute);
            // Closes without touching the settings, so any source or target selection made in the
            // view is discarded.
            CloseCommand = new MvxCommand(() => navigationService.Close(this));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Because of ConfigureAwait(false), the property assignments below may run on a thread
            // other than the one that called Initialize.
            var modesRaw = await _databaseRepository.GetAllAsync().ConfigureAwait(false);
            AllModes = modesRaw.ToArray();

            // FirstOrDefault yields null when nothing matches. With modes A, B and C and active
            // mode B, SourceMode becomes B and TargetMode becomes A, the first mode whose key
            // differs from the active one.
            SourceMode = AllModes.FirstOrDefault(m => m.Key == _settings.ActiveMode);
            TargetMode = AllModes.FirstOrDefault(m => m.Key != _settings.ActiveMode);
        }

        private void OnCopySaveDataCommandExecute()
        {
            // The message format receives the target name as argument 0 and the source name as
            // argument 1; the other two commands build the same dialog.
            var config = new ConfirmConfig
            {
                Title = AppResources.AlertDialog_Title_SecurityQuestion,
                Message = string.Format(AppResources.ModeSaveSyncViewModel_SecurityQuestion_Message, TargetMode.Name, SourceMode.Name),
                OkText = AppResources.AlertDialog_Action_Yes,
                CancelText = AppResources.AlertDialog_Action_No,
                OnAction = result =>
                {
                    if (!result)
                    {
                        return;
                    }

                    // Progress is read again on every confirmation rather than cached, so the
                    // rewrite starts from the value currently stored in the settings.
                    var data = JsonConvert.DeserializeObject<IDictionary<string, IDictionary<string, bool>>>(_settings.Progress);

                    var sourceKey = SourceMode.Key;
                    var targetKey = TargetMode.Key;

                    // When the source has an entry, the target receives it, whether or not the
                    // target already existed. When the source has none, the target ends up with an
                    // empty table, so a copy from a mode without progress clears the target.
                    if (data.ContainsKey(sourceKey))
                    {
                        if (data.ContainsKey(targetKey))
                        {
                            // Both keys now point to the same inner dictionary object.
                            // Serialization writes that object out twice, so after the next parse
                            // the two modes hold independent copies.
                            data[targetKey] = data[sourceKey];
                        }
                        else
                        {
                            data.Add(targetKey, data[sourceKey]);
                        }
                    }
                    else
                    {
                        if (data.ContainsKey(targetKey))
                        {
                            data[targetKey] = new Dictionary<string, bool>();
                        }
                        else
                        {
                            data.Add(targetKey, new Dictionary<string, bool>());
                        }
                    }

                    // The whole map is written back with BooleanJsonConverter, including the
                    // entries for modes that this command did not touch.
                    var progressValue = JsonConvert.SerializeObject(data, new BooleanJsonConverter());
                    _settings.Progress = progressValue;

                    // The view closes only on the confirmed path; on No the lambda returns earlier
                    // and the view stays open.
                    _navigationService.Close(this);
                }
            };
            _userDialogs.Confirm(config);
        }

        private void OnMoveSaveDataCommandExecute()
        {
            var config = new ConfirmConfig
            {
                Title = AppResources.AlertDialog_Title_SecurityQuestion,
                Message = string.Format(AppResources.ModeSaveSyncViewModel_SecurityQuestion_Message, TargetMode.Name, SourceMode.Name),
                OkText = AppResources.AlertDialog_Action_Yes,
                CancelText = AppResources.AlertDialog_Action_No,
                OnAction = result =>
                {
                    if (!result)
                    {
                        return;
                    }

                    var data = JsonConvert.DeserializeObject<IDictionary<string, IDictionary<string, bool>>>(_settings.Progress);

                    var sourceKey = SourceMode.Key;
                    var targetKey = TargetMode.Key;

                    // Moving a mode onto itself would clear its own progress in the branch below,
                    // so the command closes here without writing anything.
                    if (sourceKey == targetKey)
                    {
                        _navigationService.Close(this);
                        return;
                    }

                    // Example: with source A = {x:true} and target B = {y:true}, B becomes
                    // {x:true} and A becomes empty. If A has no entry at all, B is emptied and A
                    // is added with an empty table.
                    if (data.ContainsKey(sourceKey))
                    {
                        if (data.ContainsKey(targetKey))
                        {
                            data[targetKey] = data[sourceKey];
                        }
                        else
                        {
                            data.Add(targetKey, data[sourceKey]);
                        }
                        // The source key gets a new empty dictionary. The target keeps the old
                        // source object, so the move does not clear the target's flags.
                        data[sourceKey] = new Dictionary<string, bool>();
                    }
                    else
                    {
                        if (data.ContainsKey(targetKey))
                        {
                            data[targetKey] = new Dictionary<string, bool>();
                        }
                        else
                        {
                            data.Add(targetKey, new Dictionary<string, bool>());
                        }
                        // Add throws if the source key already exists; in this branch it does not,
                        // and source and target never share a key here.
                        data.Add(sourceKey, new Dictionary<string, bool>());
                    }

                    var progressValue = JsonConvert.SerializeObject(data, new BooleanJsonConverter());
                    _settings.Progress = progressValue;

                    _navigationService.Close(this);
                }
            };
            _userDialogs.Confirm(config);
        }

        private void OnSwapSaveDataCommandExecute()
        {
            var config = new ConfirmConfig
            {
                Title = AppResources.AlertDialog_Title_SecurityQuestion,
                Message = string.Format(AppResources.ModeSaveSyncViewModel_SecurityQuestion_Message, TargetMode.Name, SourceMode.Name),
                OkText = AppResources.AlertDialog_Action_Yes,
                CancelText = AppResources.AlertDialog_Action_No,
                OnAction = result =>
                {
                    if (!result)
                    {
                        return;
                    }

                    var data = JsonConvert.DeserializeObject<IDictionary<string, IDictionary<string, bool>>>(_settings.Progress);

                    var sourceKey = SourceMode.Key;
                    var targetKey = TargetMode.Key;

                    // Starts as an empty table, so a target without an entry hands an empty table
                    // to the source.
                    IDictionary<string, bool> temp = new Dictionary<string, bool>();

                    // The target's table must be captured before the next block overwrites
                    // data[targetKey]; without this the source would receive its own data back.
                    if (data.ContainsKey(targetKey))
                    {
                        temp = data[targetKey];
                    }

                    // Example: A = {x:true} and B = {y:true} end as A = {y:true} and B = {x:true}.
                    // If only B exists, A receives B's table and B becomes empty. If neither
                    // exists, both end with empty tables.
                    if (data.ContainsKey(sourceKey))
                    {
                        if (data.ContainsKey(targetKey))
                        {
                            data[targetKey] = data[sourceKey];
                        }
                        else
                        {
                            data.Add(targetKey, data[sourceKey]);
                        }
                        data[sourceKey] = temp;
                    }
                    else
                    {
                        if (data.ContainsKey(targetKey))
                        {
                            data[targetKey] = new Dictionary<string, bool>();
                        }
                        else
                        {
                            data.Add(targetKey, new Dictionary<string, bool>());
                        }
                        // The indexer adds sourceKey here, because in this branch the key is known
                        // to be missing from the map.
                        data[sourceKey] = temp;
                    }

                    var progressValue = JsonConvert.SerializeObject(data, new BooleanJsonConverter());
                    _settings.Progress = progressValue;

                    _navigationService.Close(this);
                }
            };
            _userDialogs.Confirm(config);
        }
    }
}
