/*
 * Drives the first-time profile screen, where the user picks a name, an app language and an
 * optional photo before entering the app. Load must run first: it disables the save button, shows
 * the bundled default image and fills the language list. Typing a name turns the save button on or
 * off. A photo from the camera or gallery is kept twice, once as a displayable source and once as
 * a base64 data URI for upload. Saving checks the name, asks DataManager whether it is taken,
 * sends the profile with a two-letter language code, then switches the app language and logs in.
 */
using BrilaTra.Resources;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Managers;
using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Supports;
using SilentiumApps.Xamarin.Base.Support;
using BrilaTra.Library.Managers;
using BrilaTra.Managers;
using Xamarin.Forms;

#pragma warning disable AvoidAsyncVoid // Async methods should return a Task instead of void

namespace BrilaTra.ViewModels.Pages
{
    /// <summary>
    /// Of the IViewModel hooks, only Load does any work here; back, notification, resume and
    /// refresh are left empty.
    /// </summary>
    public class FirstProfilePageViewModel : BaseViewModel, IViewModel
    {
        public LocalizedResources Resources { get; private set; }


        #region CONSTRUCTOR
        public FirstProfilePageViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }
        #endregion

        #region PROPERTIES
        public string TitlePage { get; set; }
        /// <summary>
        /// Stays null until the user picks from Languages; in that case OnSaveProfileTapped falls
        /// back to GetCurrentLanguage.
        /// </summary>
        public string CurrentLanguage
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
        public List<string> Languages
        {
            get { return GetValue<List<string>>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Every assignment re-runs CheckUserName, including the trimmed value written back during
        /// save.
        /// </summary>
        public string Name
        {
            get { return GetValue<string>(); }
            set
            {
                SetValue(value);
                CheckUserName();
            }
        }
        public ImageSource Photo { get { return GetValue<ImageSource>(); } set { SetValue(value); } }
        /// <summary>
        /// Null until a photo is picked, and passed unchanged to SaveProfileChanges, so a profile
        /// can be saved without an image.
        /// </summary>
        public string NewProfileImage { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsSaveButtonEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsSavingData { get { return GetValue<bool>(); } set { SetValue(value); } }
        #endregion

        #region METHODS

        /// <summary>
        /// The save button starts disabled because no name has been typed yet.
        /// </summary>
        public void Load(BasePageArgs args = null)
        {
            IsLoading = true;
            IsSaveButtonEnabled = false;
            Photo = ImageSource.FromResource("default_profile_image.png");
            Languages = GetAppLanguages();
            IsLoading = false;
        }

        public void OnBackAction()
        {
        }

        public void OnNotificationReceived()
        {
        }

        public void OnResume()
        {
        }

        public void Refresh(BasePageArgs args = null)
        {
        }

        /// <summary>
        /// These entries are compared by exact string equality in OnSaveProfileTapped, so the items
        /// bound to CurrentLanguage must be these same resource values.
        /// </summary>
        List<string> GetAppLanguages()
        {
            return new List<string> {
            Resource.settings_englishlanguage_enum,
            Resource.settings_spanishlanguage_enum,
            };
        }

        /// <summary>
        /// Only a blank name disables the button; a name with inner spaces still enables it and is
        /// rejected later by OnSaveProfileTapped.
        /// </summary>
        void CheckUserName()
        {
            if (!string.IsNullOrWhiteSpace(Name))
            {
                IsSaveButtonEnabled = true;
            }
            else
            {
                IsSaveButtonEnabled = false;
            }
        }
        #endregion


        #region COMMANDS
        [CommandViewModel]
        public async void OnEditProfileImageTapped(object state)
        {
            // The sheet returns the text of the button that was tapped, so the branches compare
            // against the same localized labels; cancel or any other answer does nothing.
            var result = await BaseSingleton<PageManager>.Instance.DisplayAlertSheet(null, Resources["first_profile_get_photo_cancel"], null, Resources["first_profile_get_photo_camera"], Resources["first_profile_get_photo_gallery"]);
            if (result.Equals(Resources["first_profile_get_photo_camera"]))
            {
                // The picture service hands the image bytes back through the callback sender, not
                // through the event args.
                DependencyService.Get<IPictureService>().TakePhoto((s, e) =>
                {
                    byte[] photo = (byte[])s;
                    // A null array: the picture could not be read.
                    if (photo == null)
                    {
                        return;
                    }
                    // Each read of the source gets a stream of its own.
                    Photo = ImageSource.FromStream(() => {
                        return new System.IO.MemoryStream(photo);
                    });
                    // Base64 turns every 3 bytes into 4 characters, so a 300 KB photo gives about
                    // 400 KB of text; the prefix says jpg whatever the source format was.
                    NewProfileImage = "data:image/jpg;base64," + System.Convert.ToBase64String(photo, 0, photo.Length);

                });
            }
            else if (result.Equals(Resources["first_profile_get_photo_gallery"]))
            {
                // Same handling as the camera branch, with the gallery as the source.
                DependencyService.Get<IPictureService>().ChoosePhotoFromGallery((s, e) =>
                {
                    byte[] photo = (byte[])s;
                    if (photo == null)
                    {
                        return;
                    }

                    Photo = ImageSource.FromStream(() => {
                        return new System.IO.MemoryStream(photo);
                    });

                    NewProfileImage = "data:image/jpg;base64," + System.Convert.ToBase64String(photo, 0, photo.Length);
                });
            }
        }

        /// <summary>
        /// Shows an alert for each way the save can fail and clears IsSavingData on every path.
        /// </summary>
        [CommandViewModel]
        public async void OnSaveProfileTapped(object state)
        {
            IsSavingData = true;
            try
            {
                string currentLanguage;
                if (CurrentLanguage == null)
                {
                    currentLanguage = GetCurrentLanguage();
                }
                else
                {
                    currentLanguage = CurrentLanguage;
                }

                // Only the Spanish label maps to "es"; any other value, including an unknown one,
                // is sent as "en".
                var serverLanguage = "en";
                if (currentLanguage == Resource.settings_spanishlanguage_enum)
                {
                    serverLanguage = "es";
                }

                // All three must hold: a name that is not blank, no whitespace as judged by
                // StringAnalyzer.HasWhiteSpace, and a language. For example "   " fails the first
                // test.
                if (!string.IsNullOrWhiteSpace(Name) && !StringAnalyzer.HasWhiteSpace(Name) && !string.IsNullOrWhiteSpace(currentLanguage))
                {
                    try
                    {
                        // Writing the trimmed name back also re-runs CheckUserName, and the
                        // trimmed form is what gets checked and saved.
                        Name = Name.Trim();
                        var exist = await BaseSingleton<DataManager>.Instance.VerifyUserName(Name);
                        if (exist)
                        {
                            BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_user_exist"], Resources["title_error"], Resources["exception_accept_button_text"]);
                            // Reset here because the early return skips the reset at the end of
                            // the method.
                            IsSavingData = false;
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        // Without the check the name may be taken, so nothing is saved.
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                        IsSavingData = false;
                        return;
                    }

                    // A false result shows no alert; the user stays on the page, and IsSavingData
                    // is cleared at the end.
                    var result = await BaseSingleton<DataManager>.Instance.SaveProfileChanges(NewProfileImage, Name, serverLanguage);

                    if (result)
                    {
                        // The profile flag and the new language are set before DoLogin is called.
                        BaseSingleton<DataManager>.Instance.HasProfile = true;
                        BaseSingleton<DataManager>.Instance.ChangeAppLanguage(serverLanguage);
                        BaseSingleton<PageManager>.Instance.DoLogin(true, null, false);
                    }
                }
                else
                {
                    // This branch also runs when the language is blank; with no whitespace in the
                    // name, that case shows the empty-name message.
                    if (StringAnalyzer.HasWhiteSpace(Name))
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_profilenamewhitespace_alert_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                    }
                    else
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_profilenameempty_alert_message"], Resources["settings_profilenameempty_alert_title"], Resources["exception_accept_button_text"]);
                    }
                }
            }
            catch (ServerException e)
            {
                // Server errors show their own message text; any other exception gets the generic
                // localized message.
                BaseSingleton<AlertManager>.Instance.ShowAlert(e.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            IsSavingData = false;
        }

        [CommandViewModel]
        public void OnCloseSessionTapped(object state)
        {
            BaseSingleton<PageManager>.Instance.DoLogout();
        }

        /// <summary>
        /// Uses a substring test, so "es" or "es-CO" picks Spanish and anything else, for example
        /// "en-US", picks English.
        /// </summary>
        string GetCurrentLanguage()
        {
            if (BaseSingleton<DataManager>.Instance.AppLanguage.Contains("es"))
            {
                return Resource.settings_spanishlanguage_enum;
            }

            return Resource.settings_englishlanguage_enum;
        }
        #endregion
    }
}
