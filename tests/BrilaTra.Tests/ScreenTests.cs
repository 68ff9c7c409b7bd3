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
    /// Views on the phone with their view models filled as Load fills them, read from the phone's
    /// text screen.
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
