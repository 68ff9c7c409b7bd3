using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Support;

namespace BrilaTra.Library.DataAccess
{
    /// <summary>
    /// The remote log, Firebase's REST way: each entry is POSTed as JSON under its collection at
    /// ConfigValues.FirebaseUrl. It is sent in the background and a failure is dropped, so logging
    /// never fails the caller.
    /// </summary>
    public class FirebaseDataAccess : IFirebaseDataAccess
    {
        static readonly HttpClient client = new HttpClient();

        public void AddError(string tag, string error) => Add("errors", new JObject { ["tag"] = tag, ["error"] = error });

        public void AddEvent(string tag, string message) => Add("events", new JObject { ["tag"] = tag, ["message"] = message });

        public void AddInAppBilling(string tag, string purchaseJson) => Add("billing", new JObject { ["tag"] = tag, ["purchase"] = purchaseJson });

        public void AddNotificationRegister(string request) => Add("notification_registers", new JObject { ["request"] = request });

        async void Add(string collection, JObject entry)
        {
            try
            {
                entry["date"] = DateTime.UtcNow;

                using (var content = new StringContent(entry.ToString(Formatting.None), Encoding.UTF8, "application/json"))
                {
                    await client.PostAsync($"{ConfigValues.FirebaseUrl}/{collection}.json", content).ConfigureAwait(false);
                }
            }
            catch
            {
            }
        }
    }
}
