/*
 * Offers a command that opens a given URL in the device's handler and records an analytics event
 * with this class's name whenever an instance is created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
	[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
	public class UsedSoftwareViewModel : MvxViewModel
	{
		public MvxCommand<string> OpenUrlCommand { get; }

		public UsedSoftwareViewModel()
		{
			// The URL string goes straight to the Uri constructor, so a malformed value throws
			// when the command runs.
			OpenUrlCommand = new MvxCommand<string>(url => Device.OpenUri(new Uri(url)));

			Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>
			{
				{ "viewModel", GetType().Name }
			});
		}
	}
}
