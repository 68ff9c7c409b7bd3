/*
 * Opens a WebNavigationPopUp over a plain page on the phone thread and checks that the drawing
 * shows the pop-up, its URL and the loader. It then closes the pop-up and expects only the page
 * below.
 */
using BrilaTra.Views.PopUpViews;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

namespace BrilaTra.Tests
{
    public class PopUpTests
    {
        [Fact]
        public void WebNavigationPopUpShowsItsUrlWithTheLoaderAndCloses()
        {
            TestPhone.Init();
            Phone.Start();
            TestPhone.OnPhone(() =>
            {
                Application.Current.MainPage = new ContentPage { Content = new Label { Text = "page below" } };
                new WebNavigationPopUp("http://127.0.0.1:9/help").Show();
            });
            var screen = new Screen();
            var shown = screen.Draw();
            Assert.Contains("-- pop-up --", shown);
            Assert.Contains("web view: http://127.0.0.1:9/help", shown);
            Assert.Contains("(loading…)", shown);

            TestPhone.OnPhone(() => screen.Run("tap close_button"));
            Phone.Loop.RunUntilIdle(200);
            // After closing, the drawing is exactly the page's label, so nothing of the pop-up
            // remains.
            Assert.Equal("page below" + System.Environment.NewLine, screen.Draw());
        }
    }
}
