using BrilaTra.Library.DataAccess;
using BrilaTra.Library.Interfaces;

namespace BrilaTra.Library.Support
{
    /// <summary>
    /// Addresses, store products and data sources. The service's address is a setting that the
    /// head may change at start.
    /// </summary>
    public static class ConfigValues
    {
        public static string ServiceUrl { get; set; } = "https://service.devotional.example";

        /// <summary>
        /// The remote log (Firebase's REST database).
        /// </summary>
        public static string FirebaseUrl { get; set; } = "https://devotional-log.firebaseio.com";

        #region Web pages

        /// <summary>
        /// Exactly 20 characters: the sign-in pop-ups compare the first 25 characters of a redirect
        /// with RedirectUrl + "?code" and take the code after the 26th.
        /// </summary>
        public const string RedirectUrl = "devotional://signin/";

        public static string LoginUrl => ServiceUrl + "/login";
        public static string RegistrationUrl => ServiceUrl + "/register";
        public static string HelpUrl => ServiceUrl + "/help";
        public static string AboutUrl => ServiceUrl + "/about";
        public static string PrivacyPolicyUrl => ServiceUrl + "/privacy";
        public static string TermOfUseUrl => ServiceUrl + "/terms";
        public static string TermsOfServiceUrl => ServiceUrl + "/terms";
        public static string RestorePurchasesUrl => ServiceUrl + "/restore-purchases";
        public static string BlogPostAuthor => ServiceUrl + "/blog_posts/{0}";
        public static string WebServicesShareDevotions => ServiceUrl + "/devotions/{0}";
        /// <summary>
        /// The service's page of one subscription: {0} the profile id, {1} the subscription id.
        /// </summary>
        public static string ManagerSubscriptionIosUrl => ServiceUrl + "/profiles/{0}/subscriptions/{1}";
        public const string Number = "tel:+15550100100";

        #endregion

        #region Store

        public const string SubscriptionMonthlyGoogleId = "devotional.subscription.monthly";
        public const string SubscriptionYearlyGoogleId = "devotional.subscription.yearly";
        public const string SubscriptionMonthlyAppleId = "devotional.subscription.monthly.ios";
        public const string SubscriptionYearlyAppleId = "devotional.subscription.yearly.ios";
        public const string DeveloperPayloadMonthlyGoogle = "devotional-monthly-android";
        public const string DeveloperPayloadYearlyGoogle = "devotional-yearly-android";
        public const string DeveloperPayloadMonthlyApple = "devotional-monthly-ios";
        public const string DeveloperPayloadYearlyApple = "devotional-yearly-ios";
        public const string CancelSubscriptionAndroidUrl = "https://play.google.com/store/account/subscriptions";
        public const string CancelSubscriptionIosUrl = "https://apps.apple.com/account/subscriptions";

        #endregion

        public static readonly string[] FacebookPermisions = { "email", "public_profile" };

        #region Data

        public const string CacheSQLiteDbName = "cache.db3";
        public const int CacheSQLiteDbVersion = 1;

        public static IRemoteDataAccess RemoteData => new RemoteDataAccess();
        public static ICacheDataAccess CacheData => new CacheDataAccess();
        public static IFirebaseDataAccess FirebaseData => new FirebaseDataAccess();

        #endregion
    }
}
