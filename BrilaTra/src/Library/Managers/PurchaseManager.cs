/*
 * Buys monthly or yearly subscriptions through the in-app billing plugin, looks up an existing
 * subscription purchase, and opens a cancellation page. The two public purchase methods only
 * choose a product id and payload for the running platform, then pass them to one shared routine.
 * Every billing call connects first and disconnects in a finally block. Failures come back as a
 * null result rather than as an exception.
 */
using Plugin.InAppBilling;
using SilentiumApps.Xamarin.Base.Base;
using System;
using System.Linq;
using System.Threading.Tasks;
using BrilaTra.Library.Support;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrilaTra.Library.Managers
{
    public class PurchaseManager : BaseSingleton<PurchaseManager>
    {
		/// <summary>
		/// Stops a second purchase from starting while one is still running. It is set before the
		/// try and cleared in that try's finally block.
		/// </summary>
		bool Busy { get; set; }

        private PurchaseManager()
		{ }

		/// <summary>
		/// Purchase Subscription
		/// </summary>
		/// <returns></returns>
		public async Task<InAppBillingPurchase> PurchaseSubsriptionMonthly()
		{
			var productId = "";
			var antiFraud = "";
			// Every platform other than Android uses the Apple ids and payload.
			if (Device.RuntimePlatform == Device.Android)
			{
				productId = ConfigValues.SubscriptionMonthlyGoogleId;
				antiFraud = ConfigValues.DeveloperPayloadMonthlyGoogle;
			}
			else
			{
				productId = ConfigValues.SubscriptionMonthlyAppleId;
				antiFraud = ConfigValues.DeveloperPayloadMonthlyApple;
            }
			return await PurchaseSubsciption(productId, antiFraud);
		}

        public async Task<InAppBillingPurchase> PurchaseSubsriptionYearly()
        {
            var productId = "";
            var antiFraud = "";
            if (Device.RuntimePlatform == Device.Android)
            {
                productId = ConfigValues.SubscriptionYearlyGoogleId;
                antiFraud = ConfigValues.DeveloperPayloadYearlyGoogle;
            }
            else
            {
                productId = ConfigValues.SubscriptionYearlyAppleId;
                antiFraud = ConfigValues.DeveloperPayloadYearlyApple;
            }
            return await PurchaseSubsciption(productId, antiFraud);
        }

		private async Task<InAppBillingPurchase> PurchaseSubsciption(string productId, string payload)
		{
			// An unsupported device returns null before Busy is touched, so the guard is left as
			// it was.
			if (!CrossInAppBilling.IsSupported)
				return null;

			InAppBillingPurchase purchase = null;

			// A call that overlaps a running purchase returns null at once instead of waiting for
			// it.
			if (Busy) return null;
			Busy = true;

			var billing = CrossInAppBilling.Current;
			try
			{
				//Connection Failed - Billing
				var connected = await billing.ConnectAsync();

				if (!connected)
				{
					// Returning here still runs the finally block, which clears Busy and
					// disconnects.
					return null;
				}

				//try to purchase item
				purchase = await billing.PurchaseAsync(productId, ItemType.Subscription, payload);
				Console.WriteLine("InAppBilling Signature => " + purchase.Signature);
			}
			catch (InAppBillingPurchaseException)
			{
			}
			catch (Exception)
			{
			}
			finally
			{
				Busy = false;
				//Disconnect, it is okay if we never connected
				await billing.DisconnectAsync();
			}
			// Null when billing is unsupported, a purchase is already running, the connection
			// fails or the purchase throws. Otherwise it is the purchase the plugin returned.
			return purchase;
		}

		public async Task<InAppBillingPurchase> HasSubscriptions()
        {
            InAppBillingPurchase inAppBillingPurchase = null;
            var billing = CrossInAppBilling.Current;
            try
            {
                //Connection Failed - Billing
                var connected = await billing.ConnectAsync();

                if (!connected)
                {
                    return null;
                }

                //get purchased subscriptions
                var items = await billing.GetPurchasesAsync(ItemType.Subscription);
                // When items is null, the null-conditional comparison is false, so the method
                // returns null.
                if(items?.Count() > 0)
                {
                    try
                    {
                        // When there are several subscriptions, only the last one in the returned
                        // order is kept and stored as JSON under "HasSubscriptions".
                        inAppBillingPurchase = items.LastOrDefault();
                        if(inAppBillingPurchase != null)
                        {
                            DataManager.Instance.AddInAppBilling("HasSubscriptions", Newtonsoft.Json.JsonConvert.SerializeObject(inAppBillingPurchase));
                        }
                    }
                    catch(Exception)
                    { }
                }
            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                //Disconnect, it is okay if we never connected
                await billing.DisconnectAsync();
            }
            return inAppBillingPurchase;
        }

		/// <summary>
		/// Opens the platform's configured cancellation URL without calling the billing plugin.
		/// </summary>
		public void CancelSubscription()
		{
            if (Device.RuntimePlatform == Device.Android)
            {
                Device.OpenUri(new Uri(ConfigValues.CancelSubscriptionAndroidUrl));
            }
            else
            {
                Device.OpenUri(new Uri(ConfigValues.CancelSubscriptionIosUrl));
            }
		}
    }
}
