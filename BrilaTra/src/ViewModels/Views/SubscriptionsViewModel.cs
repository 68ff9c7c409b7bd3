/*
 * Drives the subscription screen. Load fetches the profile from DataManager and works out what to
 * show: whether a subscription exists, whether the purchase buttons appear, and a localized
 * reminder of the trial length or of the renewal or expiry date. The monthly and yearly commands
 * buy through PurchaseManager. On a non-null transaction they thank the user, switch the app into
 * subscribed mode, then verify the receipt and set up push and email notifications, each attempt
 * on its own, and finally run Load again. Cancelling goes through the store for mobile
 * subscriptions and otherwise opens a web page for the profile's subscription, while the remaining
 * commands open contact, legal and phone links.
 */
using System;
using Xamarin.Essentials;
using System.Globalization;
using BrilaTra.Models;
using System.Threading.Tasks;
using Xamarin.Forms;
using BrilaTra.Library.Enums;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using SilentiumApps.Xamarin.Base.Support;
using Plugin.SimpleAudioPlayer;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using BrilaTra.Resources;
using SilentiumApps.Xamarin.Base.Managers;
using BrilaTra.Managers;
using SilentiumApps.Xamarin.Base.Attributes;
#pragma warning disable AvoidAsyncVoid // Async methods should return a Task instead of void

namespace BrilaTra.ViewModels.Views
{
    /// <summary>
    /// As in the profile page, only Load does work among the IViewModel hooks; back, notification,
    /// resume and refresh are empty.
    /// </summary>
    public class SubscriptionsViewModel : BaseViewModel, IViewModel
    {
        public LocalizedResources Resources { get; private set; }


        #region CONSTRUCTOR
        public SubscriptionsViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }
        #endregion


        #region PROPERTIES
        public SubscriptionModel Subscription
        {
            get { return GetValue<SubscriptionModel>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Holds either the trial text or the interval plus the renewal or expiry date, as built in
        /// Load.
        /// </summary>
        public string SubscriptionLengthReminder
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public bool HasSubscription
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// True when there is no subscription or the current one is a trial, so trial users can
        /// still buy a paid plan.
        /// </summary>
        public bool ShowPaymentsButtons
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsMobileSubscription
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// True when no profile has been loaded, including after the logout path in Load.
        /// </summary>
        public bool EmptyData
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }
        #endregion

        #region VARIABLES
        public string TitlePage { get; set; }

        /// <summary>
        /// Set only when GetProfile returns a profile; a null result leaves the earlier value in
        /// place. OnSubscriptionCancelTapped reads it.
        /// </summary>
        private ProfileModel Profile { get; set; }
        #endregion

        #region METHODS

        /// <summary>
        /// Async void, so callers cannot await it. The purchase commands call it again after
        /// buying, and IsLoading is cleared at the end whether the load succeeded or failed.
        /// </summary>
        public async void Load(BasePageArgs args = null)
        {
            TitlePage = Resources["subscription_page_title"];

            IsLoading = true;

            try
            {
                var profile = await BaseSingleton<DataManager>.Instance.GetProfile(true);

                if (profile != null)
                {
                    Profile = profile;
                    // Brings the app's subscribed mode in line with the server's view of the
                    // profile on every load.
                    BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(Profile.HasSubcriptions);
                }
                else
                {
                    // Logging out does not stop the method; the rest runs with whatever Profile
                    // holds, and EmptyData reports a missing profile.
                    BaseSingleton<PageManager>.Instance.DoLogout();
                }

                // A null Profile gives a null subscription, so HasSubscription becomes false and
                // the purchase buttons show.
                var subscription = Profile?.ValidSubscription;
                HasSubscription = subscription != null;
                // Cases: no subscription gives true, a trial gives true, and a paid subscription
                // gives false.
                ShowPaymentsButtons = (subscription != null && subscription.IsTrial) || !HasSubscription;

                if (subscription != null)
                {
                    IsMobileSubscription = subscription.MobileSubscription;

                    Subscription = subscription;

                    if (Subscription.IsTrial)
                    {
                        // Days is the whole-day part of the span, so a trial from the 1st to the
                        // 15th of a month reads 14. The price fills the second placeholder.
                        SubscriptionLengthReminder = string.Format(Resources["subscription_description_trial_text"], (Subscription.Until - Subscription.Since).Days, Subscription.Price);
                    }
                    else
                    {
                        var interval = "";

                        // An interval other than these three leaves the interval text empty in the
                        // final string.
                        switch (Subscription.Interval)
                        {
                            case SubscriptionInterval.Yearly:
                                interval = Resources["subscription_interval_yearly"];
                                break;

                            case SubscriptionInterval.Monthly:
                                interval = Resources["subscription_interval_monthly"];
                                break;

                            case SubscriptionInterval.Weekly:
                                interval = Resources["subscription_interval_weekly"];
                                break;
                        }

                        var untilText = "";
                        // An auto-renewing plan shows "renews on"; otherwise the same date is
                        // shown as the expiry date.
                        if (Subscription.AutoRenew)
                        {
                            // The month name comes from the current culture; lowercasing and then
                            // title-casing gives a capitalized month, so "marzo" reads "Marzo".
                            untilText = string.Format(Resources["subscription_subscription_renew_label_text"], CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Subscription.Until.ToString("MMMM dd, yyyy").ToLower()));
                        }
                        else
                        {
                            untilText = string.Format(Resources["subscription_subscription_expiredate_label_text"], CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Subscription.Until.ToString("MMMM dd, yyyy").ToLower()));
                        }

                        SubscriptionLengthReminder = string.Format(Resources["subscription_subscriptions_label_text"], interval, untilText);
                    }
                }

                EmptyData = Profile == null;
            }
            catch (ServerException e)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(e.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }

            // Cleared through the main thread on both the success and the exception paths.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsLoading = false;
            });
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
        #endregion

        #region COMMANDS
        /// <summary>
        /// IsLoading is raised here and lowered on every exit, including both catch blocks.
        /// </summary>
        [CommandViewModel]
        public async void OnSubscriptionMonthlyTapped(object state)
        {
            IsLoading = true;
            BaseSingleton<DataManager>.Instance.AddEvent("OnSubscriptionMonthlyTapped", "Tapped SubscriptionMonthly");

            try
            {
                // A null transaction skips everything below, with no alert and no reload.
                var transaction = await BaseSingleton<PurchaseManager>.Instance.PurchaseSubsriptionMonthly();
                try
                {
                    if (transaction != null)
                    {
                        // The thanks alert and the subscribed mode come before receipt
                        // verification, so the user sees the result even if verification fails.
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["subscription_thanks"], "", Resources["exception_accept_button_text"]);
                        BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(true);

                        // Verification and the two notification setups each have their own empty
                        // catch, so one failure does not stop the others or the reload.
                        try
                        {
                            await BaseSingleton<DataManager>.Instance.VerifyReceipt(transaction);
                        }
                        catch
                        {
                        }

                        try
                        {
                            await BaseSingleton<DataManager>.Instance.CreateMobilePushNotfication();
                        }
                        catch
                        {
                        }

                        try
                        {
                            await BaseSingleton<DataManager>.Instance.CreateEmailNotfication();
                        }
                        catch
                        {
                        }

                        // Runs Load without awaiting it, so the profile and reminder text are
                        // fetched again in the background.
                        Load();
                    }
                }
                catch (Exception f)
                {
                    IsLoading = false;
                    BaseSingleton<DataManager>.Instance.AddError("OnSubscriptionMonthlyTapped 1", f.Message);
                }
            }
            catch (Exception e)
            {
                IsLoading = false;
                BaseSingleton<DataManager>.Instance.AddError("OnSubscriptionMonthlyTapped 2", e.Message);
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }

            IsLoading = false;
        }


        /// <summary>
        /// Follows the same steps as the monthly command, using the yearly purchase.
        /// </summary>
        [CommandViewModel]
        public async void OnSubscriptionYearlyTapped(object state)
        {
            IsLoading = true;
            BaseSingleton<DataManager>.Instance.AddEvent("OnSubscriptionYearlyTapped", "Tapped SubscriptionYearly");

            try
            {
                var transaction = await BaseSingleton<PurchaseManager>.Instance.PurchaseSubsriptionYearly();
                try
                {
                    if (transaction != null)
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["subscription_thanks"], "", Resources["exception_accept_button_text"]);
                        BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(true);

                        try
                        {
                            await BaseSingleton<DataManager>.Instance.VerifyReceipt(transaction);
                        }
                        catch
                        {

                        }

                        try
                        {
                            await BaseSingleton<DataManager>.Instance.CreateMobilePushNotfication();
                        }
                        catch
                        {
                        }

                        try
                        {
                            await BaseSingleton<DataManager>.Instance.CreateEmailNotfication();
                        }
                        catch
                        {
                        }

                        Load();
                    }
                }
                catch (Exception f)
                {
                    IsLoading = false;
                    BaseSingleton<DataManager>.Instance.AddError("OnSubscriptionMonthlyTapped 1", f.Message);
                }
            }
            catch (Exception e)
            {
                IsLoading = false;
                BaseSingleton<DataManager>.Instance.AddError("OnSubscriptionMonthlyTapped 2", e.Message);
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }

            IsLoading = false;
        }


        [CommandViewModel]
        public void OnSubscriptionCancelTapped(object state)
        {
            BaseSingleton<DataManager>.Instance.AddEvent("OnSubscriptionCancelTapped", "Tapped in Subscription cancel");

            // Mobile subscriptions are cancelled through PurchaseManager. Otherwise a subscription
            // on the profile opens a web page built from the profile and subscription ids, and
            // with neither nothing happens.
            if (IsMobileSubscription)
            {
                BaseSingleton<PurchaseManager>.Instance.CancelSubscription();
            }
            else if (Profile != null && Profile.ValidSubscription != null)
            {
                Device.OpenUri(new Uri(string.Format(ConfigValues.ManagerSubscriptionIosUrl, Profile.ProfileId, Profile.ValidSubscription.SubscriptionId)));
            }

            IsLoading = false;
        }

        /// <summary>
        /// Opens the contact page through PageManager.
        /// </summary>
        [CommandViewModel]
        public void OnContactTapped(object state)
        {
            BaseSingleton<PageManager>.Instance.GoContactPage(null, false);
        }

        [CommandViewModel]
        public void OnTermOfUseTapped(object state)
        {
            // The configured address is opened in the system browser.
            Device.OpenUri(new Uri(ConfigValues.TermOfUseUrl));
        }

        [CommandViewModel]
        public void OnPrivacyTapped(object state)
        {
            Device.OpenUri(new Uri(ConfigValues.PrivacyPolicyUrl));
        }

        [CommandViewModel]
        public void OnCallTapped(object state)
        {
            // The Uri constructor throws on a relative string, so ConfigValues.Number must hold an
            // absolute URI with a scheme.
            Device.OpenUri(new Uri(ConfigValues.Number));
        }
        #endregion
    }
}
