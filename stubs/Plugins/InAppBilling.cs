// Stand-in for the store's billing service (Plugin.InAppBilling). It answers unpaid: supported,
// connects, holds no purchase, and a purchase ends with nothing bought. Only a test's own call
// may hand it a purchase (Current is settable for that).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }

        public string Signature { get; set; }

        public bool AutoRenewing { get; set; }

        public DateTime TransactionDateUtc { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message)
        { }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();

        Task DisconnectAsync();

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    }

    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        public static IInAppBilling Current { get; set; } = new UnpaidStore();

        private class UnpaidStore : IInAppBilling
        {
            public Task<bool> ConnectAsync() => Task.FromResult(true);

            public Task DisconnectAsync() => Task.CompletedTask;

            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload) =>
                throw new InAppBillingPurchaseException("The store stand-in sells nothing.");

            public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
                Task.FromResult<IEnumerable<InAppBillingPurchase>>(new InAppBillingPurchase[0]);
        }
    }
}
