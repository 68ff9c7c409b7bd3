/*
 * Central data access point for the app, combining a remote service, a local SQLite-backed cache,
 * a Firebase event log and a persisted key-value property store. Most reads ask the cache first
 * and get an out flag; when the flag is false they call the remote service, and if that call
 * throws they return the cached value unless it is null. The profile and comments reads work the
 * other way round: remote first, with the cache only as a fallback. The three login methods funnel
 * into SetLogin, which stores the session token and then calls GetProfile. On the first call of
 * each session, GetProfile sends the store purchase receipt to the server before reading the
 * profile.
 */
using Plugin.InAppBilling;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.DataAccess;
using SilentiumApps.Xamarin.Base.Support;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Support;
using BrilaTra.Models;
using BrilaTra.Resources;
using Xamarin.Forms;

namespace BrilaTra.Library.Managers
{
    /// <summary>
    /// The constructor is private, so code gets the single instance through
    /// BaseSingleton&lt;DataManager&gt;, the same way it reaches SQLiteHelper, PropertiesData and
    /// Network.
    /// </summary>
    public class DataManager : BaseSingleton<DataManager>
    {
        public IRemoteDataAccess RemoteData { get; set; }
        public ICacheDataAccess CacheData { get; set; }
        public IFirebaseDataAccess FirebaseData { get; set; }
        public PropertiesData Properties { get; set; }

        /// <summary>
        /// Page counters kept only in memory, not in Properties. They are read and written through
        /// the methods in the Temp region.
        /// </summary>
        int devotionalsCountPage;
        int devotionalsSearchCountPage;

        /// <summary>
        /// True at start-up and again after CleanSessionAndConfigurations. The first GetProfile
        /// call clears it and sends the purchase receipt. It is a public field, so callers can also
        /// set it directly.
        /// </summary>
        public bool IsNewSession = true;

        private DataManager()
        {
            // Init assigns every data source. Each settings property below dereferences
            // Properties, so none of them can be used before this runs.
            Init();
        }

        public Session Session
        {
            // Session uses the two-argument property overloads, while every other setting passes
            // false as a third argument.
            get => Properties.GetProperty<Session>("Session");
            set => Properties.SaveProperty("Session", value);
        }

        public string AppLanguage
        {
            // Defaults to "en-US". Callers reduce it with Contains("es"), so any stored value
            // without "es" is treated as English.
            get => Properties.GetProperty<string>("AppLanguage", "en-US", false);
            set => Properties.SaveProperty("AppLanguage", value, false);
        }

        public bool HasProfile
        {
            get => Properties.GetProperty<bool>("HasProfile", false, false);
            set => Properties.SaveProperty("HasProfile", value, false);
        }

        public string User
        {
            get => Properties.GetProperty<string>("User", "", false);
            set => Properties.SaveProperty("User", value, false);
        }

        public bool IsFirstTime
        {
            get => Properties.GetProperty<bool>("IsFirstTime", true, false);
            set => Properties.SaveProperty("IsFirstTime", value, false);
        }

        public bool HasSubcriptions
        {
            get => Properties.GetProperty<bool>("HasSubcriptions", false, false);
            set => Properties.SaveProperty("HasSubcriptions", value, false);
        }

        public string NotificationToken
        {
            // Defaults to null. CreateMobilePushNotfication does nothing until a non-empty token
            // has been stored here.
            get => Properties.GetProperty<string>("NotificationToken", null, false);
            set => Properties.SaveProperty("NotificationToken", value, false);
        }

        public void Init()
        {
            #region DataBase for Cache

            // Opens the cache database with the configured name and version before the cache
            // accessor is assigned.
            BaseSingleton<SQLiteHelper>.Instance.Init(ConfigValues.CacheSQLiteDbName, ConfigValues.CacheSQLiteDbVersion);

            #endregion

            #region Remote Data Definition

            RemoteData = ConfigValues.RemoteData;

            #endregion

            #region Cache Data Definition

            CacheData = ConfigValues.CacheData;

            #endregion

            #region Firebase Database Definition

            FirebaseData = ConfigValues.FirebaseData;

            #endregion

            #region Properties Data Definition

            // Properties must be assigned before the token callback below is registered, because
            // that callback writes NotificationToken through Properties.
            Properties = BaseSingleton<PropertiesData>.Instance;

            #endregion

            #region Local Notifications

            // The token service returns the token through a callback, which may fire after Init
            // returns. Every invocation overwrites the stored NotificationToken.
            DependencyService.Get<ITokenService>().Token(async (token, e) =>
            {
                NotificationToken = (string)token;
            });

            #endregion
        }

        /// <summary>
        /// Goes through GetProfile, so it can also send the receipt or request a trial. The result
        /// can therefore be true just because a trial was generated in that call.
        /// </summary>
        public async Task<bool> CheckUserSubscription()
        {
            var profile = await GetProfile();
            return profile.HasSubcriptions;
        }

        /// <summary>
        /// Each login variant only differs in the remote call. An exception from the remote call
        /// propagates to the caller, while a null response makes SetLogin return false.
        /// </summary>
        public async Task<bool> Login(string code)
        {
            var response = await RemoteData.Login(code);

            return await SetLogin(response);
        }

        public async Task<bool> LoginWithFacebook(string token)
        {
            var response = await RemoteData.LoginWithFacebook(token);

            return await SetLogin(response);
        }

        public async Task<bool> LoginWithApple(Library.Supports.AppleAccount appleAcount)
        {
            var response = await RemoteData.LoginWithApple(appleAcount);

            return await SetLogin(response);
        }

        /// <summary>
        /// The order matters here. The token is saved and handed to Network before GetProfile is
        /// awaited, and the session is only completed with the profile id afterwards.
        /// </summary>
        async Task<bool> SetLogin(LoginModel loginModel)
        {
            if (loginModel != null)
            {
                SetSessionWithToken(loginModel);

                var profile = await GetProfile();

                // Session is read back from Properties, given the profile id and saved again. The
                // stored session then holds both the token and the user id.
                SaveUserIdInSession(profile.ProfileId, Session);
                User = profile.ProfileName;

                // "en" is tested before "es". For example "es-MX" becomes "es-ES", while a value
                // containing neither, such as "fr", leaves the app language unchanged.
                if (profile.AppLanguage.Contains("en"))
                {                    
                    ChangeAppLanguage("en-US");
                }
                else if (profile.AppLanguage.Contains("es"))
                {
                    ChangeAppLanguage("es-ES");
                }

                HasProfile = profile.HasProfile;

                return true;
            }

            return false;
        }


        /// <summary>
        /// Pass-through to the remote service with no cache involvement.
        /// </summary>
        public async Task<bool> UpdateBookmark(BookmarkModel bookmark) => await RemoteData.UpdateBookmark(bookmark);


        #region Profile

        /// <summary>
        /// Obtiene el perfil del usuario
        /// </summary>
        /// <returns></returns>
        public async Task<ProfileModel> GetProfile(bool forceCheckRecipt = false)
        {
            //En el primer getProfilepostlogin hago el check
            if (IsNewSession | forceCheckRecipt)
            {
                // The flag is cleared before awaiting the receipt check. A second call that starts
                // while the first is still waiting will therefore not send the receipt again,
                // unless forceCheckRecipt is true.
                IsNewSession = false;

                await CheckAndSendRecipt();
            }


            ProfileModel profile = null;


            try
            {
                // Remote first. If it throws, the cached profile is used, and the original
                // exception is rethrown only when the cache has no profile either.
                profile = await RemoteData.GetProfile();
            }
            catch
            {
                profile = CacheData.GetProfile(out bool fromRemote);

                if (profile == null) throw;
            }

            try
            {
                // If the profile has no active subscription and no subscription records, a trial
                // is requested and the local copy is marked subscribed. Any failure in this block
                // is swallowed, and the profile is returned as loaded. Example: HasSubcriptions
                // false with an empty Subscriptions list gives a trial request and a returned
                // value of true.
                if(!profile.HasSubcriptions)
                {
                    if (profile.Subscriptions == null || profile.Subscriptions.Count == 0)
                    {
                        await RemoteData.GenerateTrialSubscription();
                        profile.HasSubcriptions = true;
                    }
                }
            }
            catch
            { }

            return profile;
        }

        async Task CheckAndSendRecipt()
        {
            //Antes de obtener el perfil le envio la recibo de compra al servidor para que actualize al user
            AddEvent("GetProfile", "Verify store subscription");
            // A null result means the store reported no purchase, and nothing is sent to the
            // server.
            var recibo = await PurchaseManager.Instance.HasSubscriptions();

            if (recibo != null)
            {
                // Any platform other than Android goes to the Apple verifier. Verification errors
                // are logged through AddError and not rethrown, so GetProfile still goes on to
                // read the profile.
                if (Device.RuntimePlatform == "Android")
                {
                    try
                    {
                        await RemoteData.VerifyReceiptGoogle(recibo);
                    }
                    catch (Exception e)
                    {
                        AddError("VerifyReceiptGoogle", e.Message);
                    }
                }
                else
                {
                    try
                    {
                        await RemoteData.VerifyReceiptApple(recibo);
                    }
                    catch (Exception e)
                    {
                        AddError("VerifyReceiptApple", e.Message);
                    }
                }
            }
        }

        #endregion

        #region Devotions

        /// <summary>
        /// Obtiene la lista de los devocionales
        /// </summary>
        /// <returns></returns>
        public async Task<List<DevotionModel>> GetDevotions(int page)
        {
            // Reduces the stored culture to a two-letter code, for example "es-ES" becomes "es"
            // and "en-US" becomes "en". Cached and remote pages are looked up by that code.
            var language = AppLanguage.Contains("es") ? "es" : "en";

            // When the out flag is true, the cached list is returned with no network call.
            // Otherwise the remote list replaces it, and if the remote call fails a non-null
            // cached list is kept.
            List<DevotionModel> resultado = CacheData.GetDevotions(language, page, out bool fromRemote);

            try
            {
                if (!fromRemote)
                {
                    resultado = await RemoteData.GetDevotions(language, page);
                }
            }
            catch
            {
                if (resultado == null) throw;
            }

            return resultado;
        }

        /// <summary>
        /// Obtiene el devocional a partir de un id
        /// </summary>
        /// <param name="devotionId"></param>
        /// <returns></returns>
        public async Task<DevotionModel> GetDevotion(string devotionId)
        {
            // Same cache-then-remote pattern as GetDevotions, keyed only by id with no language.
            DevotionModel resultado = CacheData.GetDevotion(devotionId, out bool fromRemote);

            try
            {
                if (!fromRemote)
                {
                    resultado = await RemoteData.GetDevotion(devotionId);
                }
            }
            catch
            {
                if (resultado == null) throw;
            }

            return resultado;
        }

        /// <summary>
        /// Chequea si es un devocional guardado por el usuario
        /// </summary>
        /// <param name="devotionId"></param>
        /// <returns></returns>
        public async Task<bool> CheckDevotionBookmark(string devotionId) => await RemoteData.CheckDevotionBookmark(devotionId);

        public async Task<List<DevotionModel>> GetFilterDevotions(int page, string filter)
        {
            // Same pattern as GetDevotions, with the filter text as part of the cache key.
            var language = AppLanguage.Contains("es") ? "es" : "en";

            List<DevotionModel> resultado = CacheData.GetFilterDevotions(language, page, filter, out bool fromRemote);

            try
            {
                if (!fromRemote)
                {
                    resultado = await RemoteData.GetFilterDevotions(language, page, filter);
                }
            }
            catch
            {
                if (resultado == null) throw;
            }

            return resultado;
        }

        /// <summary>
        /// Obtiene los devocionales guardados por el usuario
        /// </summary>
        /// <returns></returns>
        public async Task<List<BookmarkModel>> GetBookmarks() => await RemoteData.GetBookmarks();

        /// <summary>
        /// Borra el bookmark del usuario
        /// </summary>
        /// <param name="bookmarkId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteBookmarks(int bookmarkId) => await RemoteData.DeleteBookmarks(bookmarkId);

        /// <summary>
        /// Obtiene la información del recurso de notificación
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public async Task<NotificationChannelModel> GetNotificationChannel(string appLanguage, string type)
        {
            NotificationChannelModel response;

            // The caller supplies the language code here, unlike GetDevotions, which derives it
            // from AppLanguage.
            response = CacheData.GetNotificationChannel(appLanguage, type, out bool fromRemote);

            try
            {
                if (!fromRemote)
                {
                    response = await RemoteData.GetNotificationChannel(appLanguage, type);
                }
            }
            catch
            {
                if (response == null) throw;
            }
            return response;
        }

        /// <summary>
        /// Obtiene el devoctional id a partir del bookmarkId 
        /// </summary>
        /// <param name="bookmarkId"></param>
        /// <returns></returns>
        public async Task<string> GetDevotionIdFromBookmark(int bookmarkId)
        {
            var response = CacheData.GetDevotionIdFromBookmark(bookmarkId, out bool fromremote);
            try
            {
                // Unlike the devotion reads, a null cached id also forces the remote call, even
                // when the flag is true.
                if (!fromremote || response == null)
                {
                    response = await RemoteData.GetDevotionIdFromBookmark(bookmarkId);
                }
            }
            catch
            {
                if (response == null) throw;
            }

            return response;
        }

        #endregion

        #region Author

        /// <summary>
        /// Obtiene el nombre de la persona que ha escrito un devocionla
        /// </summary>
        /// <param name="devotionId"></param>
        /// <returns></returns>
        public async Task<AuthorModel> GetAuthor(string devotionId)
        {
            var response = CacheData.GetAuthor(devotionId, out bool fromRemote);

            try
            {
                // As in GetDevotionIdFromBookmark, a null cached author forces a remote lookup.
                if (!fromRemote || response == null)
                {
                    response = await RemoteData.GetAuthor(devotionId);
                }
            }
            catch
            {
                if (response == null) throw;
            }

            return response;
        }

        #endregion

        #region Bible

        /// <summary>
        /// Obtiene el texto completo del verso bíblico moetrado en el devocional
        /// </summary>
        /// <returns></returns>
        public async Task<BibleVerseModel> GetBibleVerse(string bibleVerseId)
        {
            // Cache first; the remote call is skipped when the flag is true. A null cached verse
            // is returned as is in that case.
            var response = CacheData.GetBibleVerse(bibleVerseId, out bool fromremote);

            try
            {
                if (!fromremote)
                {
                    response = await RemoteData.GetBibleVerse(bibleVerseId);
                }
            }
            catch
            {
                if (response == null) throw;
            }

            return response;
        }

        public async Task<bool> SaveBookmark(BookmarkModel bookmark) => await RemoteData.SaveBookmark(bookmark);

        #endregion

        #region Comments

        public async Task<bool> SendComment(string devotionId, string comment) => await RemoteData.SendComment(devotionId, comment);

        public async Task<List<CommentModel>> GetComments(string devotionId, int page)
        {
            List<CommentModel> response = null;

            try
            {
                // Remote first; the cache is consulted only after a remote failure. The remote
                // exception e is rethrown only if the cache lookup also throws while nothing was
                // found. A cache that returns null without throwing gives a null result.
                response = await RemoteData.GetComments(devotionId, page);
            }
            catch (Exception e)
            {

                try
                {
                    response = CacheData.GetComments(devotionId, page, out bool from);
                }
                catch
                {
                    if (response == null) throw e;
                }
            }

            return response;
        }

        #endregion

        #region Profile

        public async Task<bool> SaveProfileChanges(string profilePhoto, string userName, string language) => await RemoteData.SaveProfileChanges(profilePhoto, userName, language);


        /// <summary>
        /// Clears the session and user name and re-arms the receipt check for the next login.
        /// HasProfile, AppLanguage and NotificationToken keep their stored values.
        /// </summary>
        public void CleanSessionAndConfigurations()
        {
            Session = null;
            IsNewSession = true;
            User = null;
        }

        #endregion

        #region Locale        

        /// <summary>
        /// Returns false and broadcasts nothing when the language is unchanged. Otherwise it
        /// switches the resource culture, sends "CultureChanged" with the new code, and then
        /// persists the new value.
        /// </summary>
        public bool ChangeAppLanguage(string newLanguage)
        {
            if (newLanguage != AppLanguage)
            {
                BaseSingleton<LocalizedResources>.Instance.ChangeCulture(newLanguage);

                MessagingCenter.Send<object, string>(this, "CultureChanged", newLanguage);

                AppLanguage = newLanguage;

                return true;
            }

            return false;
        }

        #endregion

        #region Session and Profile

        void SetSessionWithToken(LoginModel response)
        {
            // The new session holds only the token; SaveUserIdInSession fills in UserId after the
            // profile is loaded.
            var session = new Session { Token = response.Token };

            Session = session;

            // Reads the token back through the Session property, which goes through Properties.
            BaseSingleton<Network>.Instance.Token = Session.Token;
        }

        void SaveUserIdInSession(int userId, Session session)
        {
            session.UserId = userId;

            Session = session;
        }

        #endregion

        #region Notification Channels
        public async Task<bool> HasMobileNotification() => await RemoteData.HasMobileNotification();
        public async Task<bool> HasEmailNotification() => await RemoteData.HasEmailNotification();

        public async Task CreateMobilePushNotfication()
        {
            var language = AppLanguage.Contains("es") ? "es" : "en";
            // The channel comes from the cache or the remote service. Registration is skipped when
            // either the channel or the notification token is missing.
            NotificationChannelModel channel = await GetNotificationChannel(language, "mobile_push");

            if (channel != null && !string.IsNullOrEmpty(NotificationToken))
            {
                await RemoteData.CreateMobilePushNotfication(channel, NotificationToken); ;
            }
        }

        public async Task DeleteMobilePushNotfication() => await RemoteData.DeleteMobilePushNotfication();

        public async Task CreateEmailNotfication()
        {
            var language = AppLanguage.Contains("es") ? "es" : "en";
            var channel = await GetNotificationChannel(language, "email");

            // GetProfile may send the receipt first if this is the first profile read of the
            // session. The profile's Email becomes the notification address.
            var profile = await GetProfile();

            if (profile != null && channel != null)
            {
                await RemoteData.CreateEmailNotfication(channel, profile.Email); ;
            }
        }

        public async Task DeleteEmailNotfication() => await RemoteData.DeleteEmailNotfication();


        /// <summary>
        /// Same platform split as CheckAndSendRecipt, but verification exceptions propagate to the
        /// caller here.
        /// </summary>
        public async Task<bool> VerifyReceipt(InAppBillingPurchase receipt)
        {
            if (Device.RuntimePlatform == "Android")
            {
                return await RemoteData.VerifyReceiptGoogle(receipt);
            }
            else
            {
                return await RemoteData.VerifyReceiptApple(receipt);
            }
        }

        #endregion
        #region BLOGSPOT
        public async Task<List<BlogPostModel>> GetBlogSpotByAuthorId(string authorId)
        {
            // Cache-then-remote pattern keyed by author id. A failed remote call falls back to the
            // non-null cached list.
            var response = CacheData.GetBlogSpotByAuthorId(authorId, out bool fromremote);

            try
            {
                if (!fromremote)
                {
                    response = await RemoteData.GetBlogSpotByAuthorId(authorId);
                }
            }
            catch
            {
                if (response == null) throw;
            }

            return response;
        }
        #endregion

        /// <summary>
        /// The cache update is synchronous; its result is wrapped in an already-completed task.
        /// </summary>
        public Task<bool> UpdateCachedDevotion(string devotionId, int commentsCount) => Task.FromResult(CacheData.UpdateDevotion(devotionId, commentsCount));

        public async Task<bool> VerifyUserName(string userName) => await RemoteData.VerifyUserName(userName);

        #region ErroresYEventos
        /// <summary>
        /// Each logging wrapper in this region swallows every exception from FirebaseData, so a
        /// logging failure never reaches the calling code.
        /// </summary>
        public void AddInAppBilling(string tag, string purchaseJson)
        {
            try
            {
                FirebaseData.AddInAppBilling(tag, purchaseJson);
            }
            catch
            {
            }
        }
        public void AddNotificationRegister(string request)
        {
            try
            {
                FirebaseData.AddNotificationRegister(request);
            }
            catch
            {
            }
        }
        public void AddError(string tag, string error)
        {
            try
            {
                FirebaseData.AddError(tag, error);
            }
            catch
            {
            }
        }
        public void AddEvent(string tag, string message)
        {
            try
            {
                FirebaseData.AddEvent(tag, message);
            }
            catch
            {
            }
        }
        #endregion



        #region Temp
        public int GetDevotionalsCountPage() => devotionalsCountPage;
        public int GetDevotionalsSearchCountPage() => devotionalsSearchCountPage;

        /// <summary>
        /// Zero is ignored. For example, SetDevotionalsCountPage(3) followed by
        /// SetDevotionalsCountPage(0) leaves the stored value at 3.
        /// </summary>
        public void SetDevotionalsCountPage(int value)
        {
            if (value == 0) return;
            devotionalsCountPage = value;
        }

        /// <summary>
        /// Same zero rule as SetDevotionalsCountPage, applied to the search counter.
        /// </summary>
        public void SetDevotionalsSearchCountPage(int value)
        {
            if (value == 0) return;
            devotionalsSearchCountPage = value;
        }
        #endregion

    }
}
