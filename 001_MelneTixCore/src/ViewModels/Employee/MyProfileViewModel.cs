/*
 * Edits the signed-in user's profile: the constructor copies name, email and phone from
 * CurrentUser into bound fields, ChangeImageCommand stores a picked picture in Image, and
 * DoSaveCommand validates, writes the fields and any new picture bytes onto the user from
 * CurrentUser, sends it, and on success replaces CurrentUser with the returned user. The busy
 * indicator and the success banner travel as BackgroundActivityMessage on the messenger.
 * ProfileImageUrl has no field of its own and is read from CurrentUser each time, so bindings see
 * a new picture only after its change is raised.
 */
using System;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee
{
    /// <summary>
    /// The signed-in user's profile: name, email, phone and picture. Saving sends the stored user
    /// with these changes through "User.UpdateUserProfile" and keeps what the server returns.
    /// </summary>
    public class MyProfileViewModel : BaseViewModel
    {
        private string _name;
        private string _email;
        private string _phoneNo;
        private ImageDto _image;
        private MvxCommand _changeImageCommand;
        private MvxCommand _saveCommand;

        public MyProfileViewModel()
        {
            Title = "Your Profile";
            var user = CurrentUser;
            // With no signed-in user the three fields stay null, and a save then stops at the
            // empty-name check.
            if (user != null)
            {
                _name = user.Name;
                _email = user.Email;
                _phoneNo = user.PhoneNo;
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        public string PhoneNo
        {
            get => _phoneNo;
            set
            {
                _phoneNo = value;
                RaisePropertyChanged(() => PhoneNo);
            }
        }

        /// <summary>
        /// DoSaveCommand raises this property's change after CurrentUser is replaced so bindings
        /// fetch the new URL.
        /// </summary>
        public string ProfileImageUrl => CurrentUser?.ProfileImageUrl;

        /// <summary>
        /// A newly picked picture, not yet saved; null when the picture is unchanged.
        /// </summary>
        public ImageDto Image
        {
            get => _image;
            set
            {
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public ICommand ChangeImageCommand
        {
            get
            {
                // Created on the first get and reused by every later one.
                _changeImageCommand = _changeImageCommand ?? new MvxCommand(DoChangeImageCommand);
                return _changeImageCommand;
            }
        }

        private async void DoChangeImageCommand()
        {
            // Without storage permission an alert is shown and the picker never opens.
            if (!await PermissionHelper.CheckStoragePermissionAsync())
            {
                await Prompt.AlertAsync(TextSource.GetText("msgStoragePermissionForPhotoGallery"));
                return;
            }
            var file = await FilePicker.PickImage();
            // A cancelled pick or a file with no bytes leaves Image as it was, so the saved
            // picture does not change.
            if (file == null || file.Bytes == null)
            {
                return;
            }
            Image = new ImageDto
            {
                Bytes = file.Bytes,
                FileName = file.FileName,
                Extension = file.Extension
            };
        }

        public ICommand SaveCommand
        {
            get
            {
                _saveCommand = _saveCommand ?? new MvxCommand(DoSaveCommand);
                return _saveCommand;
            }
        }

        /// <summary>
        /// Validation alerts return before the busy indicator is raised. After a save with a new
        /// picture, ProfileImageUpdatedMessage makes the main screen reload the picture.
        /// </summary>
        public async void DoSaveCommand()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                Prompt.Alert(TextSource.GetText("msgEnterName"), null, "", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(Email))
            {
                Prompt.Alert(TextSource.GetText("msgEnterEmail"), null, "", "OK");
                return;
            }
            if (!MelneTixHelper.IsValidEmail(Email))
            {
                Prompt.Alert(TextSource.GetText("msgEmailInvalid"), null, "", "OK");
                return;
            }

            // Raised only once all three checks pass; the matching IsActive = false at the end
            // runs on the success, error and exception paths alike, because the catch does not
            // rethrow.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            try
            {
                // The edited values are written onto the user returned by CurrentUser before the
                // server call is made.
                var user = CurrentUser;
                user.Name = Name;
                user.Email = Email;
                user.PhoneNo = PhoneNo;
                // Captured before the call because Image is cleared on success, and the flag is
                // still needed afterwards to decide on ProfileImageUpdatedMessage.
                bool imageChanged = Image != null;
                if (imageChanged)
                {
                    // Bytes and Extension are set only for a new picture; otherwise the user keeps
                    // whatever values it already has there.
                    user.Bytes = Image.Bytes;
                    user.Extension = Image.Extension;
                }

                var result = await SecurityDelegate.UpdateUserProfile(user);
                if (result.IsValid)
                {
                    // A valid result with no data keeps the locally edited user as CurrentUser.
                    if (result.Data != null)
                    {
                        CurrentUser = result.Data;
                    }
                    // Clearing Image means a later save counts as having no picture change unless
                    // another one is picked.
                    Image = null;
                    await RaisePropertyChanged(() => ProfileImageUrl);
                    if (imageChanged)
                    {
                        Messenger.Publish(new ProfileImageUpdatedMessage(this));
                    }
                    Messenger.Publish(new BackgroundActivityMessage(this)
                    {
                        MessageType = MessageType.Success,
                        IsActive = true,
                        Message = "Profile updated successfully.",
                    });
                }
                else
                {
                    // A refused save shows the server's errors in an alert and publishes no
                    // success banner.
                    var errMsg = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errMsg);
                }
            }
            catch (Exception ex)
            {
                // Network and other exceptions go to the shared handler with the connection-error
                // text.
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }
    }
}
