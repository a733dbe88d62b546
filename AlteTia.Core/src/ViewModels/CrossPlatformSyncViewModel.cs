/*
 * Moves the user's cloud-syncable settings between devices through the HTTP client service. Upload
 * reads every key in CloudSyncKeys.AllSyncKeys, encodes each one as a "key::base64" line of UTF-8
 * text, and stores the sync ID the service returns. Download sends the current sync ID and writes
 * each returned line back through the app settings. Replies beginning with "ERROR" are shown as
 * alerts instead, and any exception is tracked and shown, leaving the view open.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AlteTia.Core.ViewModels
{
    public class CrossPlatformSyncViewModel : MvxViewModel
    {
        #region Private Fields
        readonly IAppSettings _appSettings;

        readonly IUserDialogs _userDialogs;

        readonly IHttpClientService _httpClientService;

        /// <summary>
        /// Set at the start of an upload and never cleared, so upload is offered once per view
        /// model instance, even if that upload fails.
        /// </summary>
        bool _hasAlreadyUploaded = false;
        #endregion

        #region Public Properties
        public string SyncID
        {
            get => _appSettings.CrossPlatformSyncID;
            set
            {
                if (string.Equals(SyncID, value, StringComparison.Ordinal))
                    return;
                // The incoming value is compared before cleaning but stored after CleanUpCode, and
                // both command availabilities depend on the stored ID.
                _appSettings.CrossPlatformSyncID = CleanUpCode(value);
                RaisePropertyChanged(nameof(DownloadAllowed));
                RaisePropertyChanged(nameof(UploadAllowed));
                RaisePropertyChanged(nameof(SyncID));
            }
        }

        public bool DownloadAllowed => SyncIDIsValid();

        public bool UploadAllowed => !_hasAlreadyUploaded;

        public MvxAsyncCommand DownloadCommand { get; }

        public MvxAsyncCommand UploadCommand { get; }

        public MvxCommand CloseCommand { get; }
        #endregion

        #region Constructors
        public CrossPlatformSyncViewModel(IAppSettings appSettings, IUserDialogs userDialogs,
            IHttpClientService httpClientService, IMvxNavigationService navigationService) : base()
        {
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _httpClientService = httpClientService;

            DownloadCommand = new MvxAsyncCommand(OnDownloadCommandExecute);
            UploadCommand = new MvxAsyncCommand(OnUploadCommandExecute);
            CloseCommand = new MvxCommand(() => navigationService.Close(this));

            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>() {
                { "viewModel", this.GetType().Name },
            });
        }
        #endregion

        #region Private Methods
        async Task OnDownloadCommandExecute()
        {
            try
            {
                string syncID = null;
                // An invalid or empty sync ID is sent as null.
                if (SyncIDIsValid())
                    syncID = SyncID.Trim();

                var message = await _httpClientService.DownloadProgressDataAsync(syncID);

                if (message.StartsWith("ERROR", StringComparison.Ordinal))
                {
                    await _userDialogs.AlertAsync(
                        message.Replace("ERROR:", string.Empty).Trim(),
                        AppResources.AlertDialog_Title_Error,
                        AppResources.AlertDialog_Action_OK);
                    return;
                }

                var encoding = new UTF8Encoding();
                // Each line splits on its first "::" into key and base64 value, and the value is
                // decoded as UTF-8 before being stored. A malformed line throws into the catch
                // block after earlier lines are already stored.
                foreach (string line in message.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var split = line.Split(new[] { "::" }, 2, StringSplitOptions.RemoveEmptyEntries);
                    var key = split[0];
                    var bytes = Convert.FromBase64String(split[1]);
                    var value = encoding.GetString(bytes, 0, bytes.Length);

                    _appSettings.SetValueForCloudSyncKey(key, value);
                }

                await _userDialogs.AlertAsync(AppResources.CrossPlatformSyncViewModel_AlertMessage_ProgressRestored,
                                              AppResources.AlertDialog_Title_Success, AppResources.AlertDialog_Action_OK);
                CloseCommand.Execute();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                _userDialogs.Alert(e.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
            }
        }

        async Task OnUploadCommandExecute()
        {
            try
            {
                _hasAlreadyUploaded = true;
                await RaisePropertyChanged(nameof(UploadAllowed));

                string syncID = null;
                if (SyncIDIsValid())
                    syncID = SyncID.Trim();

                var components = new Dictionary<string, string>();
                foreach (var key in CloudSyncKeys.AllSyncKeys)
                {
                    components.Add(key, _appSettings.GetValueForCloudSyncKey(key));
                }

                var encoding = new UTF8Encoding();
                // Empty values are sent as "{}" so that no line carries an empty payload.
                var data = string.Join("\n", components.Select(p
                    => p.Key + "::" + Convert.ToBase64String(encoding.GetBytes(string.IsNullOrEmpty(p.Value) ? "{}" : p.Value))));
                var message = await _httpClientService.UploadProgressDataAsync(data, syncID);

                if (message.StartsWith("ERROR", StringComparison.Ordinal))
                {
                    await _userDialogs.AlertAsync(
                        message.Replace("ERROR:", string.Empty).Trim(),
                        AppResources.AlertDialog_Title_Error,
                        AppResources.AlertDialog_Action_OK);
                    return;
                }

                // The reply is the new sync ID; assigning it through the property formats it with
                // CleanUpCode before it is shown to the user.
                SyncID = message;
                await _userDialogs.AlertAsync(string.Format(
                    AppResources.CrossPlatformSyncViewModel_AlertMessage_KeepTrackOfYourSyncIDInfo, SyncID),
                    AppResources.AlertDialog_Title_Success, AppResources.AlertDialog_Action_OK);
                CloseCommand.Execute();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                _userDialogs.Alert(e.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Uppercases the code, strips everything but A-Z and 0-9, then inserts hyphens from the
        /// end in groups of 5, else 4, else 3, taking the first size that divides the length. For
        /// example, "ab12-cd34e" becomes "AB12CD34E" (9 chars, not divisible by 5 or 4, so 3), then
        /// "AB1-2CD-34E".
        /// </summary>
        string CleanUpCode(string code)
        {
            var cleanCode = Regex.Replace(code.ToUpper(), "[^A-Z0-9]+", string.Empty);

            int chunkSize;
            for (chunkSize = 5; chunkSize > 3; chunkSize--)
            {
                if (cleanCode.Length % chunkSize == 0)
                    break;
            }

            // Inserting from the end backwards keeps the earlier insertion positions valid.
            var pos = cleanCode.Length - chunkSize;
            while (pos > 0)
            {
                cleanCode = cleanCode.Insert(pos, "-");
                pos -= chunkSize;
            }
            return cleanCode;
        }

        /// <summary>
        /// True when the trimmed ID contains a run of at least six letters, digits or hyphens
        /// anywhere in it.
        /// </summary>
        bool SyncIDIsValid()
        {
            if (string.IsNullOrEmpty(SyncID))
                return false;
            var trimmedSyncId = SyncID?.Trim();
            return Regex.IsMatch(trimmedSyncId, @"[A-Za-z0-9\-]{6,}");
        }
        #endregion
    }
}
