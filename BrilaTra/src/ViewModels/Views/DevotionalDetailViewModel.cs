/*
 * Backs the detail page of one devotion. Load takes the devotion id from push page arguments, or
 * else from the devotion given to the constructor, and fetches that devotion. Only when the id
 * differs from the last loaded one does it clear and refill the author, profile, author blog
 * posts, bookmark state and first comment page, each read in its own try. Bound properties live in
 * the base class's value store through GetValue and SetValue. The commands then work on that
 * state: comments are sent and added locally, further comment pages are appended to allComments,
 * bookmarks are saved through a popup, and audio is downloaded into memory and played by the
 * player that Load creates.
 */
using MediaManager;
using Plugin.SimpleAudioPlayer;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using BrilaTra.Managers;
using BrilaTra.Models;
using BrilaTra.Resources;
using BrilaTra.Support;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrilaTra.ViewModels.Views
{
    /// <summary>
    /// As an IViewModel, the page drives it through Load, Refresh, OnResume, OnBackAction and
    /// OnNotificationReceived, but only Load and OnBackAction have bodies here.
    /// </summary>
    public class DevotionalDetailViewModel : BaseViewModel, IViewModel
    {
        public LocalizedResources Resources { get; private set; }

        /// <summary>
        /// Last comment page fetched: Load resets it to 1, LoadMoreComments raises it and steps it
        /// back when a fetch fails.
        /// </summary>
        private int commentPage;
        /// <summary>
        /// Created anew on each Load; PlayDailyDevotional loads and toggles it, and OnBackAction
        /// stops it.
        /// </summary>
        private ISimpleAudioPlayer _player;
        /// <summary>
        /// Set only when PlayDailyDevotional pauses, so that the next tap resumes with Play instead
        /// of downloading the file again.
        /// </summary>
        private bool isAudioPause;
        /// <summary>
        /// Devotion given to the constructor; its Id is used when the page arguments carry no
        /// DevotionId, and while it is set Load leaves the page title alone.
        /// </summary>
        public DevotionModel CarouselDevotion;

        /// <summary>
        /// Devotion whose data was last loaded; Load compares its Id with the requested id so that
        /// the same devotion is not reloaded.
        /// </summary>
        public DevotionModel loadedDevotion;

        /// <summary>
        /// IsLoading starts true only when a devotion is given, so the page shows loading before
        /// Load runs.
        /// </summary>
        public DevotionalDetailViewModel(DevotionModel devotional = null)
        {
            CarouselDevotion = devotional;
            Resources = BaseSingleton<LocalizedResources>.Instance;
            IsLoading = devotional != null;
            isAudioPause = false;
        }

        public DevotionModel Devotion
        {
            get
            {
                return GetValue<DevotionModel>();
            }
            set
            {
                SetValue(value);
            }
        }

        public AuthorModel Author
        {
            get
            {
                return GetValue<AuthorModel>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool HasSupplements
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public List<BlogPostModel> AuthorBlogPosts
        {
            get
            {
                return GetValue<List<BlogPostModel>>();
            }
            set
            {
                SetValue(value);
            }
        }

        public BlogPostModel SelectedAuthorBlogPost
        {
            get
            {
                return GetValue<BlogPostModel>();
            }
            set
            {
                SetValue(value);
                // Setting the property back to null re-enters this setter with null, which skips
                // this block, so the recursion stops after one step.
                if(value != null)
                {
                    // Opening the link of the blog post adding the id
                    Device.OpenUri(new Uri(string.Format(ConfigValues.BlogPostAuthor, value.Id)));
                    // Setting the selected item to null to avoid error, when is clicked again
                    SelectedAuthorBlogPost = null;
                }
            }
        }

        public ProfileModel Profile
        {
            get
            {
                return GetValue<ProfileModel>();
            }
            set
            {
                SetValue(value);
            }
        }

        public string ImageUrl
        {
            get
            {
                return GetValue<string>();
            }
            set
            {
                SetValue(value);
            }
        }

        public string Comment
        {
            get
            {
                return GetValue<string>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool HasComments
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public string CommentCountText
        {
            get
            {
                return GetValue<string>();
            }
            set
            {
                SetValue(value);
            }
        }

        public int CommentCount
        {
            get
            {
                return GetValue<int>();
            }
            set
            {
                SetValue(value);
                // The text follows every change of the count: 1 gives "1 " plus the comment_title
                // resource, while 0 or 3 give the count plus comments_title.
                CommentCountText = value == 1 ? value + " " + Resources["comment_title"] : value + " " + Resources["comments_title"];
            }
        }
        
        public bool EmptyData
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool IsFavorite
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool IsAudioPlaying
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool IsLoadMoreCommentsLoading
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool HasAudio
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool IsAudioLoading
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool IsSendCommentLoading
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public List<CommentModel> Comments
        {
            get
            {
                return GetValue<List<CommentModel>>();
            }
            set
            {
                SetValue(value);
            }
        }

        public string TitlePage { get; set; }

        /// <summary>
        /// Every comment fetched or added so far, with locally added ones at the front; Comments is
        /// assigned from it after each change.
        /// </summary>
        List<CommentModel> allComments;

        /// <summary>
        /// async void, so callers cannot await it, and all errors are handled inside. With neither
        /// a DevotionId nor CarouselDevotion, the Devotion already held is used again.
        /// </summary>
        public async void Load(BasePageArgs args = null)
        {
            try
            {
                // A new player is created on every call, at full volume 1.
                _player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
                _player.Volume = 1;
                IsLoadMoreCommentsLoading = false;
                IsFavorite = false;
                IsAudioPlaying = false;
                IsAudioLoading = false;
                IsSendCommentLoading = false;
                // Stays empty when no source is given, so unless loadedDevotion.Id is itself empty
                // the data of the current Devotion is loaded again.
                string currentDevotionId = "";
                // A null args casts to null, but any other BasePageArgs type makes the cast throw,
                // and the generic catch shows the error alert.
                var arguments = (PageArgs)args;
                if (arguments != null && !string.IsNullOrEmpty(arguments.DevotionId))
                {
                    // Getting the devotion from the server with the push
                    IsLoading = true;
                    var devotion = await DataManager.Instance.GetDevotion(arguments.DevotionId);
                    if (devotion != null)
                    {
                        Devotion = devotion;
                    }
                    else
                    {
                        // The user is alerted and sent back to the list before Devotion or any
                        // loaded data changes.
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                        BaseSingleton<PageManager>.Instance.GoDevotionalsPage();
                        IsLoading = false;
                        return;
                    }
                    currentDevotionId = arguments.DevotionId;
                }
                else if (CarouselDevotion != null)
                {
                    // Getting the devotion from the server with the carousel data
                    IsLoading = true;
                    var devotion = await DataManager.Instance.GetDevotion(CarouselDevotion.Id);
                    if (devotion != null)
                    {
                        Devotion = devotion;
                    }
                    else
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                        BaseSingleton<PageManager>.Instance.GoDevotionalsPage();
                        IsLoading = false;
                        return;
                    }
                    currentDevotionId = CarouselDevotion.Id;
                }

                // A fetch that returned null has ended the load above. With neither source nor an
                // earlier devotion, Devotion is null: no title is queued, and the IsFavorite read
                // throws and falls into the generic catch below.
                if (CarouselDevotion == null && Devotion != null)
                    Device.BeginInvokeOnMainThread(() => BaseSingleton<PageManager>.Instance.SetTitle(Devotion.MeditationDateText));
                IsFavorite = Devotion.IsFavorite;
                // We are setting the devotional because if it's new the data must be reloaded
                if (loadedDevotion == null || !loadedDevotion.Id.Equals(currentDevotionId))
                {
                    Comment = "";
                    EmptyData = false;
                    IsLoading = true;
                    ImageUrl = null;
                    HasSupplements = false;
                    // What the devotion shown before brought is cleared, so a read that fails
                    // below shows none of it.
                    Author = null;
                    AuthorBlogPosts = null;
                    allComments = null;
                    Comments = null;
                    HasComments = false;
                    loadedDevotion = Devotion;
                    // HasAudio is true only for a non-empty AudioUrl.
                    HasAudio = Devotion.AudioUrl != null && !string.IsNullOrEmpty(Devotion.AudioUrl);
                    // The count comes from the devotion itself and not from the comments fetched
                    // below, so it can be larger than the number of comments shown.
                    CommentCount = Devotion.CommentsCount;

                    // Getting the author
                    try
                    {
                        // Each read below has its own try with an empty catch, so a failure only
                        // leaves its property at the value cleared above, and the next read still
                        // runs.
                        var author = await DataManager.Instance.GetAuthor(Devotion.Id);
                        if (author != null)
                        {
                            Author = author;
                        }
                    }
                    catch { }

                    // Getting the profile
                    try
                    {
                        var profile = await DataManager.Instance.GetProfile();
                        if (profile != null)
                        {
                            Profile = profile;
                            // Changin the value of subscription if the user does not have an active one
                            // due to a payment problem
                            BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(Profile.HasSubcriptions);
                        }
                    }
                    catch { }

                    // Getting the author blog post
                    try
                    {
                        // This depends on the author read above: when that read failed, Author is
                        // null, Author.Id throws, and the supplements stay hidden.
                        var blogposts = await DataManager.Instance.GetBlogSpotByAuthorId(Author.Id);
                        if (blogposts != null)
                        {
                            AuthorBlogPosts = blogposts;
                        }
                        // Evaluated even when blogposts is null, which leaves HasSupplements
                        // false.
                        HasSupplements = AuthorBlogPosts != null && AuthorBlogPosts.Count > 0;
                    }
                    catch { }

                    // Checking if the devotion is saved as bookmark
                    try
                    {
                        // The server's bookmark state replaces the value read from Devotion
                        // earlier and is written back onto that object, so a later Load that
                        // reuses it starts from the same state.
                        IsFavorite = await DataManager.Instance.CheckDevotionBookmark(Devotion.Id);
                        Devotion.IsFavorite = IsFavorite;
                    }
                    catch { }

                    // Loading comments
                    try
                    {
                        IsLoadMoreCommentsLoading = true;                        
                        // Each newly loaded devotion starts again from the first comment page;
                        // LoadMoreComments continues from here.
                        commentPage = 1;
                        allComments = await DataManager.Instance.GetComments(Devotion.Id, commentPage);
                        HasComments = allComments != null && allComments.Count > 0;
                        Comments = allComments;
                    }
                    catch { }

                    IsLoading = false;
                    IsLoadMoreCommentsLoading = false;

                    //Loading the image on the background
                    ImageUrl = Devotion.Image;
                }
                else
                {
                    // Same devotion as last time, so the author, comments and audio state already
                    // held are kept.
                    IsLoading = false;
                }
            }
            catch (ServerException e)
            {
                // A ServerException shows its own message; any other failure shows the generic
                // text.
                BaseSingleton<AlertManager>.Instance.ShowAlert(e.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                IsLoading = false;
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                IsLoading = false;
            }

            // Runs after success or a handled error, but not after the early returns above; errors
            // from stopping the shared MediaManager playback are ignored.
            IsLoading = false;
            try
            {
                await CrossMediaManager.Current.Stop();
            }
            catch { }
            IsLoading = false;
        }

        /// <summary>
        /// Only a playing player is stopped; a paused one is left as it is.
        /// </summary>
        public void OnBackAction()
        {
            if(_player != null && _player.IsPlaying)
            {
                _player.Stop();
            }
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

        /// <summary>
        /// Hands the whole Devotion to the scripture popup, and does nothing until a devotion is
        /// loaded.
        /// </summary>
        [CommandViewModel]
        public void OnClickRead(object state)
        {
            if (Devotion != null)
            {
                BaseSingleton<PageManager>.Instance.OpenScripturePopUp(Devotion);
            }
        }

        [CommandViewModel]
        public void OnClickAuthor(object state)
        {
            if (Author != null)
            {
                BaseSingleton<PageManager>.Instance.OpenAuthorPopUp(Author);
            }
        }

        /// <summary>
        /// Requires a loaded Devotion, non-empty Comment text and a Profile, and does nothing
        /// without any one of them. The new comment is built locally from the profile instead of
        /// fetching the comments again.
        /// </summary>
        [CommandViewModel]
        public async void AddComment(object state)
        {
            try
            {
                if (Devotion != null && !string.IsNullOrEmpty(Comment) && Profile != null)
                {
                    IsSendCommentLoading = true;
                    // The text sent is the one shown below, whatever the box holds by then.
                    var sentComment = Comment;
                    // Sending the coment to the server
                    await DataManager.Instance.SendComment(Devotion.Id, sentComment);

                    // The list is updated only after the send succeeds and this one-second wait; a
                    // failed send goes to the catch, which keeps the typed text in the box.
                    await Task.Delay(1000);

                    // Updating the ui with the comment
                    var commentModel = new CommentModel
                    {
                        Image = Profile.Photo,
                        UserName = Profile.FullName,
                        Body = sentComment
                    };
                    if(allComments == null)
                    {
                        allComments = new List<CommentModel>();
                    }
                    // Inserted at index 0 so that it shows first; pages appended later by
                    // LoadMoreComments go after it.
                    allComments.Insert(0, commentModel);
                    Comments = allComments;
                    // For example, a count of 4 becomes 5, and the CommentCount setter switches
                    // the text to the plural form.
                    CommentCount = CommentCount + 1;
                    HasComments = CommentCount > 0;

                    //Clearing the text from the screen
                    Comment = "";
                    // If the cache update below fails, the catch only clears this flag again, and
                    // the comment still shows.
                    IsSendCommentLoading = false;
                    // Updating the cache comment count
                    await DataManager.Instance.UpdateCachedDevotion(Devotion.Id, CommentCount);
                }
            }
            catch (Exception)
            {
                IsSendCommentLoading = false;
            }
        }

        /// <summary>
        /// Opens the popup only while the devotion is not a favorite. The popup passes the edited
        /// BookmarkModel back as the sender, and SaveBookmark stores it.
        /// </summary>
        [CommandViewModel]
        public void AddBookmark(object state)
        {
            if(!IsFavorite)
            {
                if (Devotion != null)
                {
                    BaseSingleton<PageManager>.Instance.OpenBookmarkPopUp(new BookmarkModel
                    {
                        DevotionId = Devotion.Id
                    }, new EventHandler((s, e) => {
                        // A null sender casts to null and is ignored.
                        var bookmark = (BookmarkModel)s;
                        if (bookmark != null)
                        {
                            SaveBookmark(bookmark);
                        }
                    }));
                }
            }
            else
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["bookmark_already_saved_text"], Resources["bookmark_already_saved_title"], Resources["bookmark_already_saved_button"]);
            }
        }

        /// <summary>
        /// The shared text joins the localized caption to the share link built from the devotion
        /// Id, and the platform share sheet opens with it.
        /// </summary>
        [CommandViewModel]
        public async void Share(object state)
        {
            if (Devotion != null)
            {
                ShareTextRequest request = new ShareTextRequest
                {
                    Title = Resources["shared_title"],
                    Text = Resources["shared_text"] + ": " + string.Format(ConfigValues.WebServicesShareDevotions, Devotion.Id),
                };
                await Xamarin.Essentials.Share.RequestAsync(request);
            }
        }

        /// <summary>
        /// The flag keeps overlapping calls from fetching a page twice. A null Devotion, a null
        /// allComments or a null page result makes this throw, which is handled like a failed read.
        /// </summary>
        [CommandViewModel]
        public async void LoadMoreComments(object state)
        {
            if (!IsLoadMoreCommentsLoading)
            {
                IsLoadMoreCommentsLoading = true;
                commentPage = commentPage + 1;
                try
                {
                    var comments = await DataManager.Instance.GetComments(Devotion.Id, commentPage);
                    allComments.AddRange(comments);
                    // A copy of allComments is assigned on the main thread, so the bound list gets
                    // a new instance for every appended page.
                    Device.BeginInvokeOnMainThread(() => Comments = new List<CommentModel>(allComments));
                }
                catch (Exception e)
                {
                    // The page that failed is asked for again on the next tap.
                    commentPage = commentPage - 1;
                    BaseSingleton<AlertManager>.Instance.ShowAlert(e is ServerException ? e.Message : Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                }
                IsLoadMoreCommentsLoading = false;
            }
        }

        /// <summary>
        /// Uses the same format string as SelectedAuthorBlogPost, but fills it with Author.Id.
        /// </summary>
        [CommandViewModel]
        public void MoreFromAuthor(object state)
        {
            if(Author != null)
            {
                Device.OpenUri(new Uri(string.Format(ConfigValues.BlogPostAuthor, Author.Id)));
            }
        }

        [CommandViewModel]
        public void ShowImgeCredit(object state)
        {
            if (Devotion != null)
            {
                // The Uri constructor throws when ImageCreditUrl is null or is not a valid
                // absolute URI.
                Device.OpenUri(new Uri(Devotion.ImageCreditUrl));
            }
        }

        /// <summary>
        /// A single command toggles between three states: a playing player is paused, a paused one
        /// is resumed, and otherwise the file is downloaded and started. isAudioPause separates a
        /// paused player from one that has never been loaded.
        /// </summary>
        [CommandViewModel]
        public async void PlayDailyDevotional(object state)
        {
            if (Devotion != null && Devotion.AudioUrl != null
                && !string.IsNullOrEmpty(Devotion.AudioUrl))
            {
                if (_player != null && _player.IsPlaying)
                {
                    _player.Pause();
                    IsAudioPlaying = false;
                    isAudioPause = true;
                }
                else
                {
                    if (_player != null && isAudioPause)
                    {
                        _player.Play();
                        IsAudioPlaying = true;
                        isAudioPause = false;
                    }
                    else
                    {
                        try
                        {
                            IsAudioLoading = true;
                            using (var httpClient = new HttpClient()) // Descargar el archivo de audio desde la URL
                            {
                                // GetStreamAsync throws on a failure status code, which ends in
                                // the catch with the error alert.
                                var audioStream = await httpClient.GetStreamAsync(Devotion.AudioUrl);

                                // Utilizar un hilo separado para cargar el flujo de audio en el reproductor
                                await Task.Run(() =>
                                {
                                    // The whole file is buffered into memory before Load, which
                                    // runs inside Task.Run so the copy does not block the UI
                                    // thread; the response stream is closed once copied.
                                    using (audioStream)
                                    using (var memoryStream = new MemoryStream())
                                    {
                                        audioStream.CopyTo(memoryStream);
                                        memoryStream.Position = 0;
                                        _player.Load(memoryStream);
                                    }
                                });
                                // The loading flag stays set until the whole file has been copied
                                // and loaded into the player.
                                IsAudioLoading = false;
                                // Reproducir el audio
                                _player.Play();
                                IsAudioPlaying = true;
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Error playing audio: " + e.Message);
                            IsAudioLoading = false;
                            BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// IsFavorite is set only after the save succeeds, so after a failed save AddBookmark can
        /// open the popup again. IsLoading covers the server call.
        /// </summary>
        public async void SaveBookmark(BookmarkModel bookmark)
        {
            IsLoading = true;
            try
            {
                await DataManager.Instance.SaveBookmark(bookmark);
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["bookmark_ok"], "", Resources["exception_accept_button_text"]);
                IsFavorite = true;
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["bookmark_error"], Resources["bookmark_error_title"], Resources["exception_accept_button_text"]);
            }
            IsLoading = false;
        }

    }
}
