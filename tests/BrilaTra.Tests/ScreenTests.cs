using System;
using System.Collections.Generic;
using BrilaTra.Library.Managers;
using BrilaTra.Library.Support;
using BrilaTra.Models;
using BrilaTra.Resources;
using BrilaTra.ViewModels.Views;
using BrilaTra.Views;
using Newtonsoft.Json.Linq;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

namespace BrilaTra.Tests
{
    /// <summary>
    /// Each screen's view on the phone, read from the phone's text screen. Only what needs no
    /// service is here: the view models' service calls fail on the test phone.
    /// </summary>
    public class ScreenTests
    {
        readonly Screen screen = new Screen();

        /// <summary>
        /// Starts the app (its resources), then shows the view as the page's content.
        /// </summary>
        static T Open<T>(Func<T> view) where T : View
        {
            TestPhone.Init();
            Phone.Start();
            T shown = null;
            TestPhone.OnPhone(() => Application.Current.MainPage = new ContentPage { Content = shown = view() });
            return shown;
        }

        string Draw()
        {
            string text = null;
            TestPhone.OnPhone(() => text = screen.Draw());
            return text;
        }

        void Run(string command)
        {
            Draw();
            TestPhone.OnPhone(() => Assert.Null(screen.Run(command)));
        }

        static AuthorModel Author() => new AuthorModel(JObject.Parse("{id:'3',attributes:{name:'Jane',location:'Boston',bio:''}}"));

        [Fact]
        public void DevotionDetailShowsTheDevotionItsAuthorAndComments()
        {
            var view = Open(() => new DevotionalDetailView(new DevotionModel { Id = "7" }));
            var viewModel = (DevotionalDetailViewModel)view.BindingContext;
            TestPhone.OnPhone(() =>
            {
                // What Load sets from the service's answers.
                viewModel.Devotion = new DevotionModel { Id = "7", Title = "Still waters", Body = "He leads me.", Prayer = "Lord, lead.", MeditationDate = "2024-03-05", ReadingReference = "Psalm 23", ImageCredit = "Ann", ImageCreditUrl = "https://images.example/1" };
                viewModel.Author = Author();
                viewModel.AuthorBlogPosts = new List<BlogPostModel> { new BlogPostModel(JObject.Parse("{id:'9',attributes:{title:'Green pastures'}}")) };
                viewModel.HasSupplements = true;
                viewModel.CommentCount = 2;
                viewModel.Comments = new List<CommentModel> { new CommentModel { UserName = "ann", Body = "Amen" } };
                viewModel.HasComments = true;
                viewModel.IsLoading = false;
            });

            var shown = Draw();
            foreach (var text in new[] { "Tuesday - 03/05/2024", "Still waters", "tap: Read Psalm 23", "He leads me.", "Lord, lead.", "tap: Jane IN Boston", "tap: More from Jane", "row: - Green pastures", "2 Comments", "row: ann · Amen", "icon: bookmark", "tap: Show more" })
                Assert.Contains(text, shown);
            Assert.DoesNotContain("icon: play", shown);

            Run("tap Image: Ann");
            Run("select Green pastures");
            Assert.Contains("https://images.example/1", Phone.OpenedLinks);
            Assert.Contains(string.Format(ConfigValues.BlogPostAuthor, "9"), Phone.OpenedLinks);

            Run("tap Jane IN Boston");
            Assert.Contains("I'm sorry", Draw());
        }

        [Fact]
        public void SettingsRefusesABlankUserNameAndOneWithASpace()
        {
            var view = Open(() => new SettingsView());
            var viewModel = (SettingsViewModel)view.BindingContext;
            TestPhone.OnPhone(() => { viewModel.Load(); Phone.Alert = null; });
            Assert.Contains("picker: ph01 of [ph01, ph02]", Draw());

            Run("type 2 john doe");
            Run("tap Save changes");
            Assert.Equal("Please enter valid username.", Phone.Alert.Message);

            Run("type 2 ");
            Run("tap Save changes");
            Assert.Equal("Missing Username", Phone.Alert.Title);
        }

        [Fact]
        public void SubscriptionsTryToBuyAndTheStoreSellsNothing()
        {
            var view = Open(() => new SubscriptionsView());
            var viewModel = (SubscriptionsViewModel)view.BindingContext;
            // What Load sets for a reader without a plan.
            TestPhone.OnPhone(() => viewModel.ShowPaymentsButtons = true);
            Assert.Contains("You have not purchased any active subscriptions yet.", Draw());

            Run("tap $1.99");
            Assert.Null(Phone.Alert);
            Assert.False(viewModel.IsLoading);
            Assert.Contains("button: $9.99", Draw());

            Run("tap Terms of Use");
            Assert.Contains(ConfigValues.TermOfUseUrl, Phone.OpenedLinks);
        }

        [Fact]
        public void ChoosingSpanishChangesTheScreens()
        {
            Open(() => new SettingsView());
            Assert.Contains("button: Save changes", Draw());
            try
            {
                TestPhone.OnPhone(() => DataManager.Instance.ChangeAppLanguage("es"));
                Assert.Contains("button: Guardar cambios", Draw());
                Assert.Contains("Notificaciones por correo electrónico", Draw());
                Assert.Equal("Configuración", new TranslateExtension { Text = "menu_settings" }.ProvideValue(null));
            }
            finally
            {
                TestPhone.OnPhone(() => DataManager.Instance.ChangeAppLanguage("en-US"));
            }
            Assert.Contains("button: Save changes", Draw());
        }

        [Fact]
        public void MoreFromAuthorReadsItsResource()
        {
            TestPhone.Init();
            Phone.Start();
            Assert.Equal("More from Jane", Author().MoreFromAuthorText);
        }

        [Fact]
        public void CarouselWithoutDevotionsSaysSo()
        {
            var view = Open(() => new DevotionalCarouselView());
            TestPhone.OnPhone(() => ((DevotionalCarouselViewModel)view.BindingContext).EmptyData = true);
            Assert.Contains("We don't have any devotionals for the language selected.", Draw());
        }
    }
}
