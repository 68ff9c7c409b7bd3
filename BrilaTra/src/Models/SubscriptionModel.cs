/*
 * Parses one subscription entry, taking the id, dates and flags from the top level. The title,
 * description, price and interval come from the nested "product" object. All reads share one try
 * with an empty catch, so parsing stops at the first failure and every later field keeps its
 * default.
 */
using System;
using Newtonsoft.Json.Linq;
using BrilaTra.Library.Enums;

namespace BrilaTra.Models
{
    public class SubscriptionModel
    {
        public int SubscriptionId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public double Price { get; set; }

        public bool IsActive { get; set; }

        public bool IsTrial { get; set; }

        public SubscriptionInterval Interval { get; set; }

        public bool AutoRenew { get; set; }

        public DateTime Since { get; set; }

        public DateTime Until { get; set; }

        public bool MobileSubscription { get; set; }
        
        public SubscriptionModel()
        {
        }

        public SubscriptionModel(JObject jsonObject)
        {
            try
            {
                SubscriptionId = int.Parse(jsonObject["id"].ToString());
                Title = jsonObject["product"]["name"].ToString();
                Description = jsonObject["product"]["description"].ToString();
                // Parsed with the current culture's number format, like the dates below with
                // Convert.ToDateTime.
                Price = double.Parse(jsonObject["product"]["price"].ToString());
                Since = Convert.ToDateTime(jsonObject["valid_from"].ToString());
                Until = Convert.ToDateTime(jsonObject["valid_to"].ToString());
                // bool.Parse accepts "true" or "false" in any letter case, which covers how
                // Json.NET prints boolean tokens. Any other value stops parsing here, leaving
                // IsTrial, AutoRenew and MobileSubscription false and Interval at its default.
                IsActive = bool.Parse(jsonObject["active"].ToString());
                IsTrial = bool.Parse(jsonObject["trial"].ToString());
                AutoRenew = bool.Parse(jsonObject["auto_renew"].ToString());
                MobileSubscription = bool.Parse(jsonObject["mobile_subscription"].ToString());
                // Only "week", "month" and "year" map to an interval; any other value leaves
                // Interval at its default without an error.
                switch (jsonObject["product"]["interval"].ToString())
                {
                    case "week":
                        Interval = SubscriptionInterval.Weekly;
                        break;
                    case "month":
                        Interval = SubscriptionInterval.Monthly;
                        break;
                    case "year":
                        Interval = SubscriptionInterval.Yearly;
                        break;
                }
            }
            catch
            {

            }

        }
    }
}
