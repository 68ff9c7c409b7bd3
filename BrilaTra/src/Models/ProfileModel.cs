/*
 * Turns a user object into account, profile and subscription data, and derives display values such
 * as the name, photo, language and current subscription. Basic fields are read with key checks and
 * default to empty strings or 0. Subscription access, the subscription list and the nested profile
 * are each parsed in their own try. A failure in one of them leaves only that part at its
 * defaults. A null object leaves every property at its default, because each later access throws
 * into its catch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrilaTra.Models
{
    public class ProfileModel
    {
        public int ProfileId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string UserLanguage { get; set; }

        public string Email { get; set; }

        public bool HasSubcriptions { get; set; }

        public string ProfileName { get; set; }

        public string ProfileImage { get; set; }

        public string ProfileLanguage { get; set; }

        public bool HasEmailNotificationsEnabled { get; set; }

        public bool HasPushNotificationsEnabled { get; set; }

        public List<SubscriptionModel> Subscriptions { get; set; }

        public SubscriptionModel ValidSubscription
        {
            get
            {
                if(Subscriptions == null)
                {
                    return null;
                }

                // Subscriptions is sorted by Since in ascending order, so this picks the active
                // entry that started last; with two active entries starting at A and then B, the B
                // entry wins.
                return (from x in Subscriptions
                        where x.IsActive
                        select x).LastOrDefault();
            }
        }

        public string AppLanguage
        {
            get
            {
                // The profile's language takes precedence over the account locale whenever it is
                // not blank.
                if(string.IsNullOrWhiteSpace(ProfileLanguage))
                {
                    return UserLanguage;
                }
                else
                {
                    return ProfileLanguage;
                }
            }
        }

        public string FullName
        {
            get
            {
                return FirstName + " " + LastName;
            }
        }

        public string Photo
        {
            get
            {
                if(string.IsNullOrWhiteSpace(ProfileImage))
                {
                    return "default_profile_image";
                }
                else
                {
                    return ProfileImage;
                }
            }
        }

        public string Name
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ProfileName))
                {
                    // Without a profile name, each part is lowercased and title-cased, so "aBC"
                    // and "dEF" give "Abc Def". This needs FirstName and LastName to be non-null,
                    // which the JSON constructor ensures for a non-null object.
                    return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(FirstName.ToLower()) + " " +
                           CultureInfo.CurrentCulture.TextInfo.ToTitleCase(LastName.ToLower());
                }
                else
                {
                    return ProfileName;
                }
            }
        }

        public bool HasProfile
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ProfileName);
            }
        }

        public ProfileModel()
        {
        }

        public ProfileModel(JObject jsonObject)
        {
            if (jsonObject != null)
            {

                // A present id must be an integer, because int.Parse here runs outside any catch.
                ProfileId = jsonObject.ContainsKey("id") ? int.Parse(jsonObject["id"].ToString()) : 0;

                FirstName = jsonObject.ContainsKey("first_name")? jsonObject["first_name"].ToString():string.Empty;
                LastName = jsonObject.ContainsKey("last_name")? jsonObject["last_name"].ToString():string.Empty;
                UserLanguage = jsonObject.ContainsKey("locale")? jsonObject["locale"].ToString():string.Empty;
                Email =jsonObject.ContainsKey("email")?jsonObject["email"].ToString():string.Empty;
            }

            try{
				// True only when "accessible_properties" lists "devotionals"; a missing key leaves
				// the flag false.
				HasSubcriptions = jsonObject["accessible_properties"].ToList().Contains("devotionals");
			}
			catch{
                
            }

			try
            {
                var subs = new List<SubscriptionModel>();
				// An element that is not an object fails the JObject cast outside the inner try.
				// That abandons the whole list and leaves Subscriptions null.
				foreach (JObject s in (JArray)jsonObject["subscriptions"])
				{
					try
					{
                        // Entries without product_properties throw here and are skipped one at a
                        // time.
                        var properties = s["product_properties"].ToList();
                        if (properties.Contains("devotionals"))
						{
							// SubscriptionModel swallows its own parse errors, so a half-read
							// entry can be added with Since still at DateTime.MinValue and then
							// sort first.
							subs.Add(new SubscriptionModel(s));
						}
					}
                    catch{
                    }
                }

                // An empty result becomes null rather than an empty list, and ValidSubscription
                // treats null as having no subscription.
                Subscriptions = subs.Count > 0 ? subs.OrderBy(x => x.Since).ToList() : null;
			}
			catch{
                
            }

            try{
                if (jsonObject.ContainsKey("profile"))
                {
                    // A "profile" value that is not an object casts to null, and the next line
                    // then throws into the catch, leaving all three profile fields unset.
                    var profile = jsonObject["profile"] as JObject;
                    if(profile.ContainsKey("username")){
                        ProfileName = jsonObject["profile"]["username"].ToString();
                    }

                    // An "image" that is not an object throws here, which also skips the language
                    // check that follows.
                    if (profile.ContainsKey("image") && (profile["image"] as JObject).ContainsKey("url"))
                    {
                        ProfileImage = jsonObject["profile"]["image"]["url"].ToString();
                    }

                    if (profile.ContainsKey("language")){
                        ProfileLanguage = jsonObject["profile"]["language"].ToString();
                    }
                }
            }catch{
                
            }

        }

        /// <summary>
        /// Defines a JSON shape whose Json.NET names map to the username, notification flag,
        /// language and image url keys.
        /// </summary>
        public class Configuration
        {
            [JsonProperty(PropertyName = "username")]
            public string ProfileName { get; set; }

            [JsonProperty(PropertyName = "enabledNotifications")]
            public bool HasNotifications { get; set; }

            [JsonProperty(PropertyName = "language")]
            public string Language { get; set; }

            [JsonProperty(PropertyName = "image")]
            public UserImage Image{ get; set; }

            public class UserImage
            {
                [JsonProperty(PropertyName = "url")]
                public string Url { get; set; }
            }
        }
    }
}
