/*
 * Loads the terms-of-service text for the current language from legal resources, falling back to a
 * language-neutral file, and exposes only the HTML body content. Accepting the terms records that
 * in the app settings and then closes this view model.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using AlteTia.Core.Model.Settings;
using AlteTia.Resources;
using sf = AlteTia.Core.Properties.PropertyNamesOf<AlteTia.Core.ViewModels.TermsOfServiceViewModel>;

namespace AlteTia.Core.ViewModels
{
	public class TermsOfServiceViewModel : MvvmCross.ViewModels.MvxViewModel
	{
		private readonly IMvxNavigationService _navigationService;
		private IAppSettings _settings;

		private string content;
		public string Content
		{
			get => content;
			private set
			{
				if (string.Equals(content, value, StringComparison.Ordinal))
				{
					return;
				}

				content = value;
				RaisePropertyChanged(sf.Content);
			}
		}

		public MvxAsyncCommand AcceptTermsCommand { get; }

		public TermsOfServiceViewModel(IAppSettings settings, IMvxNavigationService navigationService)
		{
			_navigationService = navigationService;
			_settings = settings;

			AcceptTermsCommand = new MvxAsyncCommand(OnAcceptTermsCommandExecute);
		}

		public override void Prepare()
		{
			// For a culture whose two-letter code is "de" this asks for "de.TermsOfService" before
			// the neutral "TermsOfService".
			var file = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() + ".TermsOfService";
			var content = GetContent(file);
			content = !string.IsNullOrEmpty(content)
				? content
				: GetContent("TermsOfService");
			// The app-name placeholder is filled before trimming; if neither resource exists,
			// content stays null and Content is never set.
			content = content?.Replace("%AppName%", Xamarin.Essentials.AppInfo.Name);

			if (!string.IsNullOrEmpty(content))
			{
				// Keeps only the text between the body tags, so the view can embed it without a
				// second document wrapper.
				if (content.Contains("<body>"))
				{
					content = content.Substring(content.IndexOf("<body>", StringComparison.Ordinal) + "<body>".Length);
				}

				if (content.Contains("</body>"))
				{
					content = content.Substring(0, content.IndexOf("</body>", StringComparison.Ordinal));
				}

				Content = content;
			}
		}
		
		private async Task OnAcceptTermsCommandExecute()
		{
			// The flag is set before closing, so it is recorded even if navigation fails.
			_settings.TermsOfServiceAccepted = true;

			await _navigationService.Close(this);
		}

		private string GetContent(string file)
		{
			var stream = ResourceAccess.GetLegalStreamForName(file);

			// A missing resource yields null, which Prepare treats as a cue to try the fallback
			// file.
			if (stream == null)
			{
				return null;
			}

			using (var reader = new System.IO.StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
