/*
 * Backs the settings page. Load fills the language list, the profile name and photo, and the two
 * notification toggles, and also keeps private copies of the notification values the server
 * returned. Picking a photo goes through IPictureService: it updates the preview Photo and builds
 * NewProfileImage as a base64 data URI. OnSaveChanges validates the name and checks that a changed
 * name is free. It then saves the profile and language, creates or deletes only the notification
 * settings whose toggle differs from the stored copy, and calls Load again. The remaining commands
 * open configured URLs, go to the contact page or log out.
 */
using System;
using BrilaTra.Managers;
using BrilaTra.Library.Managers;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Support;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using BrilaTra.Resources;
using Xamarin.Forms;
using System.Collections.Generic;
using BrilaTra.Models;
using BrilaTra.Library.Supports;
using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Support;
using System.IO;

namespace BrilaTra.ViewModels.Views
{
    public class SettingsViewModel : BaseViewModel, IViewModel
    {
        #region Constructors
        public SettingsViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }
        #endregion

        #region Local Properties
        /// <summary>
        /// These hold the notification values from the last Load. OnSaveChanges compares the
        /// toggles against them, so only settings the user actually flipped cause a server call.
        /// </summary>
        Boolean currentSettingPushNotification { get; set; }
        Boolean currentSettingEmailNotification { get; set; }
        #endregion

        #region Properties
        public Resources.LocalizedResources Resources { get; private set; }
        public String TitlePage { get; set; }
        public List<string> Languages {
            get { return GetValue<List<string>>(); }
            set { SetValue(value); }
        }
        public String ProfileName {
            get { return GetValue<String>(); }
            set { SetValue(value); }
        }
        /// <summary>
        /// Holds either a data URI built from a picked photo or the value left from earlier. It is
        /// passed unchanged to SaveProfileChanges.
        /// </summary>
        public String NewProfileImage {
            get { return GetValue<String>(); }
            set { SetValue(value); }
        }
        /// <summary>
        /// Load assigns the profile's string Photo here through the Xamarin.Forms implicit
        /// conversion from string to ImageSource. A picked photo is assigned as a stream source
        /// instead.
        /// </summary>
        public ImageSource Photo {
            get { return GetValue<ImageSource>(); }
            set { SetValue(value); }  
        }
		public bool HasPushNotification {
			get { return GetValue<bool>(); }
			set { SetValue(value); }
		}
		public bool HasEmailNotification {
			get { return GetValue<bool>(); }
			set { SetValue(value); }
		}
		public bool IsSavingData {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }
		public string CurrentLanguage {
			get { return GetValue<string>(); }
			set { SetValue(value); }
		}
        /// <summary>
        /// The profile from the last Load. OnSaveChanges compares the entered name with its
        /// ProfileName to decide whether a uniqueness check is needed.
        /// </summary>
        ProfileModel Profile {
            get;
            set;
        }

        #endregion

        #region Base Implementation

        /// <summary>
        /// Async void, so it cannot be awaited, including when OnSaveChanges calls it to refresh.
        /// Every error is shown as an alert.
        /// </summary>
        public async void Load(BasePageArgs args = null)
		{
			IsLoading = true;
            // Cleared here as well because the reload at the end of a save runs without being
            // awaited.
            IsSavingData = false;
            TitlePage = this.Resources["settings_title_text"];
			try
			{
                // Languages
                Languages = GetAppLanguages();
                CurrentLanguage = GetCurrentLanguage();
                // Profile
                Profile = await BaseSingleton<DataManager>.Instance.GetProfile();
                ProfileName = Profile.Name;
				Photo = Profile.Photo;
                // If has notifications
                currentSettingPushNotification = await BaseSingleton<DataManager>.Instance.HasMobileNotification();
                currentSettingEmailNotification = await BaseSingleton<DataManager>.Instance.HasEmailNotification();
                // The toggles start equal to the stored copies, so a save with nothing flipped
                // makes no notification calls.
                HasPushNotification = currentSettingPushNotification;
                HasEmailNotification = currentSettingEmailNotification;
			}
			catch (ServerException exception)
			{
				BaseSingleton<AlertManager>.Instance.ShowAlert(exception.Message, this.Resources["exception_error_title"], this.Resources["exception_accept_button_text"]);
			}
			catch (Exception)
			{
				BaseSingleton<AlertManager>.Instance.ShowAlert(this.Resources["exception_message"], this.Resources["exception_error_title"], this.Resources["exception_accept_button_text"]);
			}
			IsLoading = false;
		}
		public void OnBackAction() { }
		public void OnNotificationReceived() { }
		public void OnResume() { }
		public void Refresh(BasePageArgs args = null) { }

        [CommandViewModel]
        public async void OnEditProfileImageTapped(Object state) {
            try {
                // The sheet returns the text of the button pressed, and the branches compare it
                // with the same localized strings. Cancel or any other result matches neither
                // branch, and nothing happens.
                String option = await BaseSingleton<PageManager>.Instance.DisplayAlertSheet(null , Resources["first_profile_get_photo_cancel"], 
                    null, Resources["first_profile_get_photo_camera"], Resources["first_profile_get_photo_gallery"]);
                if (option.Equals(Resources["first_profile_get_photo_camera"])) {
                    // The callback receives the image as a byte[] in the sender argument, null when
                    // the picture could not be read. Every call to the FromStream factory gets a
                    // stream of its own. NewProfileImage stays unchanged, null after Load, unless a
                    // photo is picked, and it is sent as-is to SaveProfileChanges.
                    DependencyService.Get<IPictureService>().TakePhoto((s, e) => {
                        var photo = (byte[])s;
                        if (photo == null) {
                            return;
                        }
                        Photo = ImageSource.FromStream(() => new MemoryStream(photo));
                        // The prefix always says image/jpg. The base64 part grows by 4/3; for
                        // example, 3 bytes encode to 4 characters.
                        NewProfileImage = "data:image/jpg;base64," + Convert.ToBase64String(photo, 0, photo.Length);
                    });
                } else if (option.Equals(Resources["first_profile_get_photo_gallery"])) {
                    // The gallery callback is handled exactly like the camera callback above.
                    DependencyService.Get<IPictureService>().ChoosePhotoFromGallery((s, e) => {
                        var photo = (byte[])s;
                        if (photo == null) {
                            return;
                        }
                        Photo = ImageSource.FromStream(() => new MemoryStream(photo));
                        NewProfileImage = "data:image/jpg;base64," + Convert.ToBase64String(photo, 0, photo.Length);
                    });
                }
            } catch (Exception) {
                
            }
            
        }

		[CommandViewModel]
		public void OnAboutTapped(Object state)
		{
			// Each link command builds a Uri from a ConfigValues string, and the Uri constructor
			// throws if the string is not a valid absolute URI. These commands have no catch of
			// their own.
			Device.OpenUri(new Uri(ConfigValues.AboutUrl));
		}
		[CommandViewModel]
		public void OnHelpTapped(Object state)
		{
            Device.OpenUri(new Uri(ConfigValues.HelpUrl));
		}
        [CommandViewModel]
        public void OnPrivacyPolicyTapped(Object state) {
            Device.OpenUri(new Uri(ConfigValues.PrivacyPolicyUrl));
        }
        [CommandViewModel]
        public void OnTermsOfServiceTapped(Object state) {
            Device.OpenUri(new Uri(ConfigValues.TermsOfServiceUrl));
        }
        [CommandViewModel]
        public void OnContactTapped(Object state) {
            BaseSingleton<PageManager>.Instance.GoContactPage();
        }
        [CommandViewModel]
        public void OnRestorePurchasesTapped(Object state) {
            Device.OpenUri(new Uri(ConfigValues.RestorePurchasesUrl));
        }
        [CommandViewModel]
        public async void OnSaveChanges(Object state) {
            this.IsSavingData = true;
            try {
                // Language 
                var serverLanguage = CurrentLanguage == Resource.settings_spanishlanguage_enum ? "es" : "en";
                // The name must not be blank and must contain no whitespace according to
                // StringAnalyzer. For example, "ab c" fails and goes to the whitespace alert in
                // the else branch.
                if (!String.IsNullOrWhiteSpace(ProfileName) && !StringAnalyzer.HasWhiteSpace(ProfileName)) {
                    // If the name changed, verify if user exists
                    if (!ProfileName.Equals(Profile.ProfileName)) {
						try
						{
							// A true result means the name is taken, so the save stops with an
							// alert.
							var userExist = await BaseSingleton<DataManager>.Instance.VerifyUserName(ProfileName);
							if (userExist)
							{
								BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_user_exist"], this.Resources["title_error"], this.Resources["exception_accept_button_text"]);
                                // The early return skips the final reset, so IsSavingData is
                                // cleared here.
                                this.IsSavingData = false;
                      			return;
							}
						}
						catch (Exception)
						{
							// Without the check the name may be taken, so nothing is saved.
							BaseSingleton<AlertManager>.Instance.ShowAlert(this.Resources["exception_message"], this.Resources["exception_error_title"], this.Resources["exception_accept_button_text"]);
							this.IsSavingData = false;
							return;
						}
                    }

					// Profile changes
					if (await BaseSingleton<DataManager>.Instance.SaveProfileChanges(NewProfileImage, ProfileName, serverLanguage))
					{
                        
						// Runs only after the server accepts the profile. The title is read from
						// Resources again after the language switch.
						BaseSingleton<DataManager>.Instance.ChangeAppLanguage(serverLanguage);
                        BaseSingleton<PageManager>.Instance.ChangeTitle(this.Resources["settings_title_text"]);
                        // The notification changes have their own try block. If one fails, the
                        // user gets an error alert, but the profile save has already gone through
                        // and the reload still runs.
                        try
                        {
                            // For example, a stored false and a toggle set to true create the push
                            // notification; a stored true and a toggle set to false delete it.
                            if (this.currentSettingPushNotification != this.HasPushNotification)
                            {
                                // Save notifications
                                if (HasPushNotification)
                                {
                                    await BaseSingleton<DataManager>.Instance.CreateMobilePushNotfication();
                                }
                                else
                                {
                                    await BaseSingleton<DataManager>.Instance.DeleteMobilePushNotfication();
                                }
                            }
                            // Handled separately from push. However, if a push call throws, this
                            // block is skipped.
                            if (this.currentSettingEmailNotification != this.HasEmailNotification)
                            {
                                if (HasEmailNotification)
                                {
                                    await BaseSingleton<DataManager>.Instance.CreateEmailNotfication();
                                }
                                else
                                {
                                    await BaseSingleton<DataManager>.Instance.DeleteEmailNotfication();
                                }
                            }
                            
							BaseSingleton<AlertManager>.Instance.ShowAlert(this.Resources["settings_succesmessage_message_text"], this.Resources["settings_succesmessage_title_text"], this.Resources["exception_accept_button_text"]);
                        }
                        catch (Exception)
                        {
                            BaseSingleton<AlertManager>.Instance.ShowAlert(this.Resources["message_error"], this.Resources["title_error"], this.Resources["exception_accept_button_text"]);
                        }
                        // Refresh the data
                        this.Load();
					}
					else
					{
						// A false result from SaveProfileChanges shows the generic alert. In that
						// case the language is not switched and no notification changes are made.
						BaseSingleton<AlertManager>.Instance.ShowAlert(this.Resources["exception_message"], this.Resources["exception_error_title"], this.Resources["exception_accept_button_text"]);
					}

                } else {
                    // Whitespace in the name shows its own message; anything else reaching this
                    // branch is reported as an empty name.
                    if (StringAnalyzer.HasWhiteSpace(ProfileName)) {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_profilenamewhitespace_alert_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                    } else {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_profilenameempty_alert_message"], Resources["settings_profilenameempty_alert_title"], Resources["exception_accept_button_text"]);
                    }
                }
            } catch (ServerException) {
                // Unlike in Load, a ServerException here shows the generic message and not the
                // server's own text.
                BaseSingleton<AlertManager>.Instance.ShowAlert(this.Resources["exception_message"], this.Resources["exception_error_title"], this.Resources["exception_accept_button_text"]);
            } catch (Exception) {
                BaseSingleton<AlertManager>.Instance.ShowAlert(this.Resources["exception_message"], this.Resources["exception_error_title"], this.Resources["exception_accept_button_text"]);
            }
            // Reached on every path except the two early returns, which clear the flag themselves.
            this.IsSavingData = false;
        }

        [CommandViewModel]
        public void OnLogoutTapped(Object state) {
            BaseSingleton<PageManager>.Instance.DoLogout();
        }

        /// <summary>
        /// The localized labels serve as both display text and values. CurrentLanguage holds one of
        /// them, and OnSaveChanges maps it back to a code.
        /// </summary>
        List<String> GetAppLanguages() {
            return new List<string>() { Resource.settings_englishlanguage_enum, Resource.settings_spanishlanguage_enum };
        }
        String GetCurrentLanguage() {
            // Substring check: any AppLanguage containing "es", such as "es" or "es-MX", selects
            // Spanish, and every other value selects English.
            if (BaseSingleton<DataManager>.Instance.AppLanguage.Contains("es")) {
                return Resource.settings_spanishlanguage_enum;
            }
            return Resource.settings_englishlanguage_enum;
        }
		#endregion
	}
}
