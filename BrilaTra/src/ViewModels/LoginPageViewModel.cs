/*
 * Runs the login screen: it opens the username/password and registration pop-ups and signs in
 * through Facebook or Apple. Every route that yields a credential ends in one of three private
 * methods. Each calls the matching DataManager login and shows an alert on failure. On success it
 * either opens the welcome pop-up first, when DataManager reports no profile, or goes straight to
 * Start, which hands over to PageManager.DoLogin. The two pop-up flags keep the login and
 * registration pop-ups from being open at the same time, and the shared close handler
 * OnPopUpLoginClosed clears both.
 */
using Plugin.FacebookClient;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using System;
using System.Collections.Generic;
using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using BrilaTra.Library.Supports;
using BrilaTra.Managers;
using BrilaTra.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrilaTra.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Set when the login or registration pop-up opens and cleared together in
        /// OnPopUpLoginClosed; while either is true, DoLogin and DoRegister do nothing.
        /// </summary>
        bool IsPopUpLoginOpen { get; set; }
        bool IsPopUpRegistrationOpen { get; set; }

        public string UserName
        {
            get { return GetValue<string>("UserName"); }
            set { SetValue<string>(value, "UserName"); }
        }

        public LocalizedResources Resources { get; private set; }

        public List<ContentView> FirstLoginViews
        {
            get
            {
                return GetValue<List<ContentView>>("FirstLoginViews");
            }
            set
            {
                SetValue<List<ContentView>>(value, "FirstLoginViews");
            }
        }

        public bool IsAppleSignInAvailable
        {
            get
            {
                return GetValue<bool>("IsAppleSignInAvailable");
            }
            set
            {
                SetValue<bool>(value, "IsAppleSignInAvailable");
            }
        }

        public string Password
        {
            get { return GetValue<string>("Password"); }
            set { SetValue<string>(value, "Password"); }
        }

        public bool LoginIsVisible
        {
            get { return GetValue<bool>("LoginIsVisible"); }
            set { SetValue<bool>(value, "LoginIsVisible"); }
        }

        public LoginPageViewModel() : base()
        {
            IsPopUpLoginOpen = false;
            IsPopUpRegistrationOpen = false;
            LoginIsVisible = true;
            Resources = BaseSingleton<LocalizedResources>.Instance;
            // If the Apple sign-in service lookup or its IsAvailable read throws, for example
            // where no implementation is registered, the exception is swallowed and
            // IsAppleSignInAvailable is left unset.
            try
            {
                IsAppleSignInAvailable = DependencyService.Get<IAppleSignInService>().IsAvailable;
            }
            catch
            {

            }
        }

        [CommandViewModel]
        public void DoLogin(object state)
        {
            // The opener is not awaited, so IsLoading goes back to false as soon as OpenLoginPopUp
            // returns; the result arrives later through OnPopUpLoginClosed.
            if (IsPopUpLoginOpen.Equals(false) && IsPopUpRegistrationOpen.Equals(false))
            {
                IsLoading = true;
                IsPopUpLoginOpen = true;
                BaseSingleton<PageManager>.Instance.OpenLoginPopUp(new EventHandler(OnPopUpLoginClosed));
                IsLoading = false;
            }
        }

        [CommandViewModel]
        public async void DoFacebookLogin(object state)
        {
            try
            {
                IsLoading = true;

                var response = await CrossFacebookClient.Current.LoginAsync(ConfigValues.FacebookPermisions, FacebookPermissionType.Read);

                // Only Completed continues to the server login; Unauthorized, Canceled and Error
                // just clear the busy flag. On Completed, IsLoading stays true because
                // DoLoginFacebookAction sets and clears it itself.
                switch (response.Status)
                {
                    case FacebookActionStatus.Completed:
                        // The token is read from the client's ActiveToken rather than from the
                        // response object.
                        string accessToken = LoadFacebookData();
                        // DoLoginFacebookAction is async void and not awaited, so failures during
                        // the server login are handled inside it, not by the catch blocks below.
                        DoLoginFacebookAction(accessToken);
                        break;
                    case FacebookActionStatus.Unauthorized:
                        IsLoading = false;
                        break;
                    case FacebookActionStatus.Canceled:
                        IsLoading = false;
                        break;
                    case FacebookActionStatus.Error:
                        IsLoading = false;
                        break;
                }
            }
            catch (ServerException serverException)
            {
                // A ServerException shows its own message, while any other exception shows the
                // generic localized message; the private login methods below follow the same
                // split.
                BaseSingleton<AlertManager>.Instance.ShowAlert(serverException.Message, BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
                IsLoading = false;
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["exception_message"], BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
                IsLoading = false;
            }
        }

        [CommandViewModel]
        public async void DoAppleLogin(object state)
        {
            // Nothing here catches exceptions or sets IsLoading. A null account ends the command
            // silently, and DoLoginApple handles the busy flag.
            var account = await DependencyService.Get<IAppleSignInService>().SignInAsync();
            if (account != null)
            {
                // The LoggedInKey preference marks that Apple account details were stored on an
                // earlier sign-in. In that case the user id, name, last name and email read back
                // from SecureStorage replace the values the service returned.
                var alreadyLoggedIn = Preferences.Get("LoggedInKey", defaultValue: false);

                if (alreadyLoggedIn)
                {
                    account.UserId = await SecureStorage.GetAsync("AppleUserIdKey");
                    account.Name = await SecureStorage.GetAsync("AppleNameKey");
                    account.LastName = await SecureStorage.GetAsync("AppleLastNameKey");
                    account.Email = await SecureStorage.GetAsync("AppleEmailKey");

                    DoLoginApple(account);
                }
                else
                {
                    // A first sign-in is accepted only with a non-empty email. The preference flag
                    // is written before the four secure values, and then the account is logged in.
                    // Without an email, the Apple login error alert is shown and nothing is
                    // stored.
                    if (!string.IsNullOrEmpty(account.Email))
                    {
                        Preferences.Set("LoggedInKey", true);
                        await SecureStorage.SetAsync("AppleUserIdKey", account.UserId);
                        await SecureStorage.SetAsync("AppleNameKey", account.Name);
                        await SecureStorage.SetAsync("AppleLastNameKey", account.LastName);
                        await SecureStorage.SetAsync("AppleEmailKey", account.Email);

                        DoLoginApple(account);
                    }
                    else
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["login_applelogin_error_text"], BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
                    }

                }
            }
        }

        [CommandViewModel]
        public void DoRegister(object state)
        {
            if (IsPopUpRegistrationOpen.Equals(false) && IsPopUpLoginOpen.Equals(false))
            {
                IsLoading = true;
                IsPopUpRegistrationOpen = true;
                // Registration reuses OnPopUpLoginClosed as its close handler, so a code returned
                // by the registration pop-up logs in the same way as one from the login pop-up.
                BaseSingleton<PageManager>.Instance.OpenRegistrationPopUp(new EventHandler(OnPopUpLoginClosed));
                IsLoading = false;
            }
        }

        /// <summary>
        /// Resets the visible form by clearing both text fields and the busy flag and showing the
        /// login controls again; the pop-up flags are left as they are.
        /// </summary>
        public void ClearData()
        {
            IsLoading = false;
            UserName = "";
            Password = "";
            LoginIsVisible = true;
        }

        #region Private members

        string LoadFacebookData()
        {
            return CrossFacebookClient.Current.ActiveToken;
        }

        void OnPopUpLoginClosed(object sender, EventArgs args)
        {
            IsPopUpRegistrationOpen = false;
            IsPopUpLoginOpen = false;
            // A non-null sender is taken as the login code. The cast to string selects the private
            // DoLogin(string) overload instead of the DoLogin(object) command, and it throws if
            // the sender is any other type. A null sender only reopens the way for a new pop-up.
            if (sender != null)
            {
                DoLogin((string)sender);
            }
        }

        /// <summary>
        /// Logs in with a code through DataManager.Login. On success, LoginIsVisible is set false;
        /// when HasProfile is false, Start runs only after the welcome pop-up closes, and otherwise
        /// it runs at once. A false result shows the login failed alert. IsLoading is cleared at
        /// the end of each handled case, while a deferred Start sets and clears it again on its
        /// own.
        /// </summary>
        async void DoLogin(string code)
        {
            IsLoading = true;
            try
            {
                var dm = BaseSingleton<DataManager>.Instance;
                if (await dm.Login(code))
                {
                    var hasProfile = dm.HasProfile;
                    LoginIsVisible = false;
                    if (!hasProfile)
                    {
                        BaseSingleton<PageManager>.Instance.OpenWelcomePopUp(new EventHandler((s, e) =>
                        {
                            Start();
                        }));
                    }
                    else
                        Start();
                }
                else
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["login_failed_message_text"], BaseSingleton<LocalizedResources>.Instance["login_failed_message_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
                }
            }
            catch (ServerException exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(exception.Message, BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["exception_message"], BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
            }
            IsLoading = false;
        }

        /// <summary>
        /// Same flow as DoLogin(string), using DataManager.LoginWithFacebook with the access token
        /// as the credential.
        /// </summary>
        async void DoLoginFacebookAction(string token)
        {
            IsLoading = true;
            try
            {
                var dm = BaseSingleton<DataManager>.Instance;
                if (await dm.LoginWithFacebook(token))
                {
                    var hasProfile = dm.HasProfile;
                    LoginIsVisible = false;
                    if (!hasProfile)
                    {
                        BaseSingleton<PageManager>.Instance.OpenWelcomePopUp(new EventHandler((s, e) =>
                        {
                            Start();
                        }));
                    }
                    else
                        Start();
                }
                else
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["login_failed_message_text"], BaseSingleton<LocalizedResources>.Instance["login_failed_message_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
                }
            }
            catch (ServerException exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(exception.Message, BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["exception_message"], BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
            }
            IsLoading = false;
        }

        /// <summary>
        /// Same flow as DoLogin(string), using DataManager.LoginWithApple with the account as the
        /// credential; DoAppleLogin has already filled it from SecureStorage or stored it there.
        /// </summary>
        async void DoLoginApple(AppleAccount account)
        {
            IsLoading = true;
            try
            {
                var dm = BaseSingleton<DataManager>.Instance;
                if (await dm.LoginWithApple(account))
                {
                    var hasProfile = dm.HasProfile;
                    LoginIsVisible = false;
                    if (!hasProfile)
                    {
                        BaseSingleton<PageManager>.Instance.OpenWelcomePopUp(new EventHandler((s, e) =>
                        {
                            Start();
                        }));
                    }
                    else
                        Start();
                }
                else
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["login_failed_message_text"], BaseSingleton<LocalizedResources>.Instance["login_failed_message_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
                }
            }
            catch (ServerException exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(exception.Message, BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["exception_message"], BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"], null);
            }
            IsLoading = false;
        }

        /// <summary>
        /// Hands over to PageManager.DoLogin, reading HasProfile again rather than reusing the
        /// value seen at login. LoginIsVisible is set back to true first, undoing the false set on
        /// a successful login.
        /// </summary>
        void Start()
        {
            LoginIsVisible = true;
            IsLoading = true;
            BaseSingleton<PageManager>.Instance.DoLogin(BaseSingleton<DataManager>.Instance.HasProfile, null, false);
            IsLoading = false;
        }

        #endregion
    }
}
