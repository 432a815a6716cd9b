/*
 * Backs the app-update prompt. PrepareImpl reads the version details passed at navigation and
 * picks the message text for an optional or a mandatory update. UpdateAppCommand then opens that
 * version's Android or iOS link, depending on the device platform.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.CommonBusiness.DataObject;
using MelneTix.Core.ViewModels.Common;
using Xamarin.Essentials;

namespace MelneTix.Core.ViewModels.Employee
{
    public class UpdateAppViewModel : BaseViewModel<Dictionary<string, object>>
    {
        private VersionDto _appVersion;
        public UpdateAppViewModel()
        {
        }

        /// <summary>
        /// Without parameters or an AppVersion entry, AppVersion and DisplayMessage stay null. The
        /// direct cast throws if the entry is not a VersionDto. IsOptionalUpdate true gives the
        /// question text; false gives the no-longer-supported text.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null
                && parameters.TryGetValue("AppVersion", out var objAppVersion))
            {
                AppVersion = (VersionDto)objAppVersion;
                DisplayMessage =  AppVersion.IsOptionalUpdate ? "An update is available for this app. Do you want to update?" :
                    "The current version of the application is no longer supported";

            }
        }

        public string DisplayMessage { get; set; }

        public VersionDto AppVersion
        {
            get => _appVersion;
            set
            {
                _appVersion = value;
                RaisePropertyChanged(() => AppVersion);
            }
        }

        private ICommand _updateAppCommand;

        public ICommand UpdateAppCommand
        {
            get
            {
                _updateAppCommand =
                    _updateAppCommand ?? new MvxCommand(DoUpdateAppCommand);
                return _updateAppCommand;
            }
        }

        /// <summary>
        /// Picks the link by device platform: Android opens AndroidUrl, and iOS opens IosUrl in a
        /// Safari view controller. On any other platform nothing happens. AppVersion must already
        /// have been set by PrepareImpl.
        /// </summary>
        public async void DoUpdateAppCommand()
        {
            var device = Plugin.DeviceInfo.CrossDeviceInfo.Current;

            if (device.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
            {
                await Plugin.Share.CrossShare.Current.OpenBrowser(AppVersion.AndroidUrl);
            }
            else if (device.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
            {
                await Plugin.Share.CrossShare.Current.OpenBrowser(AppVersion.IosUrl, new Plugin.Share.Abstractions.BrowserOptions
                {
                    UseSafariWebViewController = true
                });
            }
        }
    }
}
