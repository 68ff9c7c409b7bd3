/*
 * Four logging calls that all return void, so callers cannot learn whether an entry was stored.
 */
namespace BrilaTra.Library.Interfaces
{
    /// <summary>
    /// The remote log.
    /// </summary>
    public interface IFirebaseDataAccess
    {
        void AddError(string tag, string error);
        void AddEvent(string tag, string message);
        void AddInAppBilling(string tag, string purchaseJson);
        void AddNotificationRegister(string request);
    }
}
