/*
 * Backs the help page. Initialize builds the list of contact options, each a HelpEntry that pairs
 * a title, an icon and a command; mail and WhatsApp are added only when the device can open them.
 * Every contact command first calls GenerateTicketID, which makes a short code from random GUIDs.
 * While UploadExtendedReport is set, it also uploads support data under that code behind a shared
 * progress dialog, before the browser, mail composer or WhatsApp opens with the code attached.
 * ViewAppeared offers the FAQ until the FAQ command has run, since that command sets the
 * FaqOpenedOnce setting that suppresses the prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

using Acr.UserDialogs;

using Microsoft.AppCenter.Analytics;

using MvvmCross.Commands;
using MvvmCross.ViewModels;

using AlteTia.Core.Repositories;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Resources;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    public class HelpViewModel : MvxViewModel
    {
        /// <summary>
        /// Immutable row model for the help list; Color and Foreground are typed as object so they
        /// can hold either a resource value or a Color.
        /// </summary>
        public class HelpEntry
        {
            public string Title { get; }
            public string Icon { get; }
            public System.Windows.Input.ICommand Command { get; }
            public object Color { get; }
            public object Foreground { get; }

            public HelpEntry(string title, string icon, System.Windows.Input.ICommand command, object color = null, object foreground = null)
            {
                Title = title;
                Icon = icon;
                Command = command;

                // Null colours fall back to theme resources read at construction. In Initialize
                // only the bug-report entry passes its own colours: an error background and white
                // text.
                if (color == null) color = Xamarin.Forms.Application.Current.Resources["DarkerBackgroundColor"];
                if (foreground == null) foreground = Xamarin.Forms.Application.Current.Resources["DefaultTextColor"];

                Color = color;
                Foreground = foreground;
            }
        }

        private const string WHATSAPP_BASE_URL = "whatsapp://send?phone=4900000000000&text={0}&source=&data=";

        private readonly IAppSettings _appSettings;
        private readonly ICoreService _coreService;
        private readonly IVersionService _versionService;
        private readonly IHttpClientService _httpClientService;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Created once in the constructor with AutoShow off and reused by every upload; its title
        /// is set again before each Show.
        /// </summary>
        private readonly IProgressDialog _progressDialog;

        /// <summary>
        /// Starts on, so each contact action uploads support data unless the user turns it off.
        /// </summary>
        private bool _uploadExtendedReport = true;
        public bool UploadExtendedReport
        {
            get => _uploadExtendedReport;
            set
            {
                if (_uploadExtendedReport == value)
                {
                    return;
                }

                _uploadExtendedReport = value;

                RaisePropertyChanged(() => UploadExtendedReport);
            }
        }

        private HelpEntry[] _entries;

        public HelpEntry[] Entries
        {
            get => _entries;
            private set
            {
                // Arrays compare by reference here, so assigning a new array always notifies, even
                // when its contents are equal.
                if (Equals(Entries, value))
                {
                    return;
                }

                _entries = value;

                RaisePropertyChanged(() => Entries);
            }
        }

        public MvxCommand<CheckBox> ToggleCheckboxCommand { get; }

        public HelpViewModel(IAppSettings appSettings, IUserDialogs userDialogs, ICoreService coreService, IVersionService versionService, IHttpClientService httpClientService)
        {
            _appSettings = appSettings;
            _coreService = coreService;
            _versionService = versionService;
            _httpClientService = httpClientService;
            _userDialogs = userDialogs;

            _progressDialog = userDialogs.Progress(new ProgressDialogConfig
            {
                Title = AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false
            });

            ToggleCheckboxCommand = new MvxCommand<CheckBox>(OnToggleCheckboxCommandExecute);

            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>
            {
                {"viewModel", GetType().Name}
            });
        }

        /// <summary>
        /// Entries are added in display order: bug report, contact form, mail and WhatsApp when
        /// available, then FAQ. Entries is assigned once, after both availability checks finish, so
        /// the list never appears half built.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            var entries = new List<HelpEntry>();

            {
                entries.Add(new HelpEntry(AppResources.BugreportPage_Title, "Bugreport.png", new MvxAsyncCommand(OnShowBugReportCommandExecute),
                                          Application.Current.Resources["ErrorColor"], Color.White));
            }

            {
                entries.Add(new HelpEntry(AppResources.ContactFormPage_Title, "Chat.png", new MvxAsyncCommand(OnShowContactFormCommandExecute)));
            }

            // Mail is offered only if some app handles the mailto scheme; ICoreService decides
            // WhatsApp availability from a package name and a URL scheme.
            var couldOpenMailApp = await Launcher.CanOpenAsync("mailto:");
            var couldOpenWhatsAppApp = _coreService.AppIsAvailable("com.whatsapp", "whatsapp://");

            if (couldOpenMailApp)
            {
                entries.Add(new HelpEntry(AppResources.Mail, "Mail.png", new MvxAsyncCommand(OnSendMailCommandExecute)));
            }

            if (couldOpenWhatsAppApp)
            {
                entries.Add(new HelpEntry(AppResources.WhatsApp, "WhatsApp.png", new MvxAsyncCommand(OnSendWhatsAppCommandExecute)));
            }

            entries.Add(new HelpEntry(AppResources.FAQ, "Faq.png", new MvxAsyncCommand(OnShowFaqSectionCommandExecute)));

            Entries = entries.ToArray();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // The prompt repeats on every appearance until the FAQ has been opened; the NeedHelp
            // option has no action and leaves the flag unset.
            if (_appSettings.FaqOpenedOnce)
            {
                return;
            }

            var actionSheetConfig = new ActionSheetConfig
            {
                Title = AppResources.FaqPrompt_Title,
                Message = AppResources.FaqPrompt_Message,
                Options = new List<ActionSheetOption>
                {
                    new ActionSheetOption(AppResources.FaqPrompt_Open, async () => await OnShowFaqSectionCommandExecute()),
                    new ActionSheetOption(AppResources.FaqPrompt_NeedHelp)
                }
            };

            _userDialogs.ActionSheet(actionSheetConfig);
        }

        private async Task OnShowBugReportCommandExecute()
        {
            // The code is generated, and any upload completed, before the browser opens; if the
            // upload throws, the exception leaves this command and the page is not opened.
            var ticketID = await GenerateTicketID("Bugreport");

            var url = $"https://helpdesk.example/bugreport/?appName=AlteTia&appVersion={_versionService.GetAppVersion()}&mobileOS={Device.RuntimePlatform} {_versionService.GetOSVersion()}&identifier={_coreService.GetIdentifier()}&ticketID={ticketID}";

            await Browser.OpenAsync(url, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = (System.Drawing.Color)(Color)Application.Current.Resources["PrimaryDarkColor"],
                PreferredControlColor = (System.Drawing.Color)(Color)Application.Current.Resources["DefaultTextColor"]
            });
        }

        private async Task OnShowContactFormCommandExecute()
        {
            var ticketID = await GenerateTicketID("Contact");

            // This subject has no ticket suffix, because the code travels in its own ticketID
            // parameter.
            var url = $"https://helpdesk.example/contact/?subject={GetDefaultSubject()}&ticketID={ticketID}";

            await Browser.OpenAsync(url, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = (System.Drawing.Color)(Color)Application.Current.Resources["PrimaryDarkColor"],
                PreferredControlColor = (System.Drawing.Color)(Color)Application.Current.Resources["DefaultTextColor"]
            });
        }

        private async Task OnSendMailCommandExecute()
        {
            var ticketID = await GenerateTicketID("Mail");

            // The subject carries the code in brackets, and the body is empty.
            await Email.ComposeAsync(new EmailMessage(GetDefaultSubject(ticketID), string.Empty, "support@helpdesk.example"));
        }

        private async Task OnSendWhatsAppCommandExecute()
        {
            var ticketID = await GenerateTicketID("WhatsApp");

            var localizedMessage = string.Format(AppResources.WhatsAppSupportRequest, GetDefaultSubject(ticketID));

            // The localized message embeds the subject with the code and is URL-encoded before it
            // fills the {0} text parameter of the WhatsApp URL.
            await Launcher.OpenAsync(string.Format(WHATSAPP_BASE_URL, HttpUtility.UrlEncode(localizedMessage)));
        }

        private async Task OnShowFaqSectionCommandExecute()
        {
            // The flag is set before the browser opens, so it is saved even if that call fails,
            // and ViewAppeared stops prompting.
            _appSettings.FaqOpenedOnce = true;

            var url = "https://helpdesk.example/faq";

            await Browser.OpenAsync(url, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = (System.Drawing.Color)(Color)Application.Current.Resources["PrimaryDarkColor"],
                PreferredControlColor = (System.Drawing.Color)(Color)Application.Current.Resources["DefaultTextColor"]
            });
        }

        private void OnToggleCheckboxCommandExecute(CheckBox checkBox)
        {
            // Flips whichever check box is passed as the command parameter.
            checkBox.IsChecked = !checkBox.IsChecked;
        }

        private string GetDefaultSubject(string ticketID = null)
        {
            if (string.IsNullOrEmpty(ticketID))
            {
                // With a ticket, the same app version, platform and OS text gains a trailing " -
                // [CODE]".
                return $"AlteTia ({_versionService.GetAppVersion()}) - {Device.RuntimePlatform} {_versionService.GetOSVersion()}";
            }
            else
            {
                return $"AlteTia ({_versionService.GetAppVersion()}) - {Device.RuntimePlatform} {_versionService.GetOSVersion()} - [{ticketID}]";
            }
        }

        private async Task<string> GenerateTicketID(string contactType, int codeLength = 8)
        {
            var ticketID = "";

            // One cleaned GUID code normally supplies more than the default 8 characters; the loop
            // repeats only if cleaning left fewer characters than codeLength.
            while (ticketID.Length < codeLength)
            {
                ticketID += GetNewGuidCode();
            }

            // Keeps the first codeLength characters; ToUpper repeats what CleanCode already did.
            ticketID = ticketID.Substring(0, codeLength).ToUpper();

            // The upload happens only when the extended report option is on; otherwise the code is
            // returned without any network call.
            if (UploadExtendedReport)
            {
                try
                {
                    _progressDialog.Title = AppResources.ProgressDialog_UploadingData;
                    _progressDialog.Show();

                    await _httpClientService.SubmitSupportRequestDataAsync(ticketID, contactType);
                }
                finally
                {
                    // The finally hides the dialog whether the upload succeeds or throws; any
                    // exception still propagates to the calling command.
                    if (_progressDialog.IsShowing)
                    {
                        _progressDialog.Hide();
                    }
                }
            }

            return ticketID;
        }

        private string CleanCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return code;
            }

            // Uppercasing first turns lowercase Base64 letters into capitals rather than letting
            // the regex drop them, so only '+', '/' and '=' are removed; "a+B/9==" becomes "AB9".
            return Regex.Replace(code.ToUpper(), @"[^A-Z0-9]+", string.Empty);
        }

        private string GetNewGuidCode()
        {
            var guid = Guid.NewGuid();
            // A GUID's 16 bytes encode as 24 Base64 characters ending in "==", so at most 22
            // characters survive cleaning.
            var base64 = Convert.ToBase64String(guid.ToByteArray());

            return CleanCode(base64.ToUpper());
        }
    }
}
