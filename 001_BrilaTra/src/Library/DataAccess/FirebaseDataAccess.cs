using BrilaTra.Library.Interfaces;

namespace BrilaTra.Library.DataAccess
{
    public class FirebaseDataAccess : IFirebaseDataAccess
    {
        public void AddError(string tag, string error) { }
        public void AddEvent(string tag, string message) { }
        public void AddInAppBilling(string tag, string purchaseJson) { }
        public void AddNotificationRegister(string request) { }
    }
}
