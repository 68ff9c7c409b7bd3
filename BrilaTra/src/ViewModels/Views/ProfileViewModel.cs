/*
 * Loads the profile from DataManager and copies it into bindable properties for the profile page:
 * the name, the photo, an empty-state flag and, when there is a valid subscription, a localized
 * sentence about when it started and when it renews or expires. Load is the only method that fills
 * these properties. It also tells PageManager whether the profile has subscriptions. IsLoading
 * stays true while the data is fetched. Any failure becomes an alert instead of an exception. The
 * edit command only navigates to the settings page.
 */
using System;
using BrilaTra.Managers;
using BrilaTra.Library.Managers;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Support;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using BrilaTra.Models;

namespace BrilaTra.ViewModels.Views
{
    /// <summary>
    /// Implements IViewModel. Only Load and the edit command do any work; the other interface
    /// members are empty.
    /// </summary>
    public class ProfileViewModel : BaseViewModel, IViewModel
    {
        #region Constructors
        public ProfileViewModel() {
            // Every localized string used below, in the subscription sentences and in the alerts,
            // is read from this shared LocalizedResources instance by key.
            Resources = BaseSingleton<Resources.LocalizedResources>.Instance;
        }
        #endregion

        #region Properties
        public Resources.LocalizedResources Resources { get; private set; }
        public String TitlePage { get; set; }
        /// <summary>
        /// Stays false until a Load finds no profile, and is set back to false by a later Load that
        /// finds one.
        /// </summary>
        public Boolean EmptyData {
            get {return GetValue<Boolean>();}
            set { SetValue(value);}
        }
        public String Name {
            get { return GetValue<String>();}
            set{ SetValue(value);}
        }
        public String Photo {
            get { return GetValue<String>();}
            set{ SetValue(value);}
        }
        public SubscriptionModel Subscription {
            get { return GetValue<SubscriptionModel>();}
            set{ SetValue(value);}
        }
        public Boolean HasSubscription {
            get { return GetValue<Boolean>();}
            set{ SetValue(value);}
        }
        public String SubscriptionLengthReminder {
            get { return GetValue<String>();}
            set{ SetValue(value);}
        }
		#endregion

		#region Base Implementation
		/// <summary>
		/// Declared async void, so callers cannot await it or catch its errors. It catches every
		/// exception itself and clears IsLoading on each path that ends normally.
		/// </summary>
		public async void Load(BasePageArgs args = null) {
			TitlePage = Resources["profile_title"];
			IsLoading = true;
			try {
				var profile = await BaseSingleton<DataManager>.Instance.GetProfile();
				// Without a profile the empty state shows, and none of its fields are read.
				EmptyData = profile == null;
				if (EmptyData)
				{
					// The early return skips the final IsLoading reset, so the flag has to be
					// cleared here.
					IsLoading = false;
					return;
				}
                // This runs before the subscription check, so PageManager gets HasSubcriptions
                // even when ValidSubscription is null.
                BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(profile.HasSubcriptions);
				Name = profile.Name;
				Photo = profile.Photo;
                var subscription = profile.ValidSubscription;
                // Subscription information
                HasSubscription = (subscription != null);
                if (subscription != null)
                {
                    // Subscription is only assigned when a valid one exists, so after a Load that
                    // finds none it keeps any earlier value. The view should therefore go by
                    // HasSubscription.
                    Subscription = subscription;
                    var untilText = "";
                    // Only an auto-renewing subscription that is not a trial gets the renew
                    // wording. Trials and non-renewing subscriptions get the expiry wording.
                    if (Subscription.AutoRenew && !Subscription.IsTrial)
                    {
                        // The date is formatted in the current culture, lowercased, then
                        // title-cased. ToTitleCase leaves all-uppercase words unchanged, so
                        // lowercasing first makes every word start with a capital in the same way.
                        untilText = String.Format(Resources["profile_subscription_renew_label_text"], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(
                            Subscription.Until.ToString("MMMM dd, yyyy").ToLower()));
                    }
                    else
                    {
                        untilText = String.Format(Resources["profile_subscription_expiredate_label_text"], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(
                            Subscription.Until.ToString("MMMM dd, yyyy").ToLower()));
                    }
                    if (Subscription.IsTrial)
                    {
                        // Since shows only month and year. untilText, the renew or expiry
                        // sentence, fills the second placeholder of the resource string.
                        SubscriptionLengthReminder = String.Format(Resources["profile_trialsubscriptions_label_text"], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(
                            Subscription.Since.ToString("MMMM yyyy").ToLower()), untilText);
                    }
                    else
                    {
                        // Same layout as the trial sentence: the first placeholder is the start
                        // month and year, the second is untilText.
                        SubscriptionLengthReminder = String.Format(Resources["profile_subscriptions_label_text"], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(
                            Subscription.Since.ToString("MMMM yyyy").ToLower()), untilText);
                    }
                }
			}
			catch (ServerException exception)
			{
				// A ServerException shows its own message. Any other exception falls to the next
				// catch and shows the generic localized message.
				BaseSingleton<AlertManager>.Instance.ShowAlert(exception.Message, this.Resources["exception_error_title"], this.Resources["exception_accept_button_text"]);
			} catch (Exception)
			{
				BaseSingleton<AlertManager>.Instance.ShowAlert(this.Resources["exception_message"], this.Resources["exception_error_title"], this.Resources["exception_accept_button_text"]);
			}
			// Reached after a successful load and after either catch.
			IsLoading = false;
		}
		/// <summary>
		/// This and the next three members do nothing and exist only to satisfy IViewModel.
		/// </summary>
		public void OnBackAction() { }
		public void OnNotificationReceived() { }
		public void OnResume() { }
		public void Refresh(BasePageArgs args = null) { }

        /// <summary>
        /// Bound as a command through the attribute. The state argument is ignored.
        /// </summary>
        [CommandViewModel]
        public void OnEditProfile(Object state) {
            BaseSingleton<PageManager>.Instance.GoSettingsPage(null, true);
        }
        #endregion
    }
}
