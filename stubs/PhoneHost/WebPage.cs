// The phone stand-in's web view: goes to a URL as a page would, telling the app Navigating for
// each address (the service's redirects included), then Navigated.
using System;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class WebPage
    {
        public static async void Navigate(WebView web, string url)
        {
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            for (var hops = 0; hops < 10; hops++)
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
                web.SendNavigating(navigating);
                if (navigating.Cancel || !url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    return;

                var result = WebNavigationResult.Success;
                try
                {
                    // The page is fetched but never shown or run, so only the Navigating and
                    // Navigated events reach the app, unlike a real web view.
                    var response = await client.GetAsync(url);
                    if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && response.Headers.Location != null)
                    {
                        url = new Uri(new Uri(url), response.Headers.Location).ToString();
                        continue;
                    }
                    if (response.StatusCode != HttpStatusCode.OK)
                        result = WebNavigationResult.Failure;
                }
                catch (HttpRequestException)
                {
                    result = WebNavigationResult.Failure;
                }
                web.Source = url;
                web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, result));
                return;
            }
        }
    }
}
