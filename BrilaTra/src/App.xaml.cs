/*
 * Starts the app by initializing localized resources, the data manager and the page manager, then
 * picks the first page from the stored session: a session with a token and a non-zero user id
 * opens the signed-in flow, or the page named by notification args when they are given; anything
 * else opens the signed-out flow. Any exception during startup shows an alert whose answer either
 * reruns startup or closes the app.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Managers;
using BrilaTra.Managers;
using BrilaTra.Resources;
using BrilaTra.Support;
using Xamarin.Forms;

namespace BrilaTra
{
    public partial class App : Application
    {
        public App(PageArgs args = null)
        {
            InitializeComponent();
            AppInit(args);
        }

        private void AppInit(PageArgs args)
        {
            try
            {
                // The language is read from DataManager before DataManager.Init runs.
                BaseSingleton<LocalizedResources>.Instance.Init(BaseSingleton<DataManager>.Instance.AppLanguage);
                BaseSingleton<DataManager>.Instance.Init();
                BaseSingleton<PageManager>.Instance.Init();
                var session = BaseSingleton<DataManager>.Instance.Session;
                if (session != null && session.Token != null && session.UserId != 0)
                {
                    // The network singleton receives the stored token before any signed-in page is
                    // opened.
                    BaseSingleton<SilentiumApps.Xamarin.Base.Support.Network>.Instance.Token = BaseSingleton<DataManager>.Instance.Session.Token;
                    if (args == null)
                        BaseSingleton<PageManager>.Instance.InitWithSession();
                    else
                    {
                        BaseSingleton<PageManager>.Instance.OpenFromNotification(args);
                    }
                }
                else
                    BaseSingleton<PageManager>.Instance.InitWithOutSession();
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"].ToString(),
                    Resources["exception_error_title"].ToString(), Resources["exception_retry_button_text"].ToString(),
                    Resources["exception_exit_button_text"].ToString(), (s, eA) => { OnLoadFailedAction(args, s); });
            }
        }

        private void OnLoadFailedAction(PageArgs args, object s)
        {
            // A true alert result reruns AppInit with the same args, so startup can be retried
            // repeatedly; otherwise the app closes through the platform service.
            if ((bool) s)
            {
                AppInit(args);
                return;
            }
            
            DependencyService.Get<IApplicationService>().CloseApplication();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // Marks the next resume as a new session.
            BaseSingleton<DataManager>.Instance.IsNewSession = true;
        }

        protected override void OnResume()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IPageService>().SetStatusBarStyleToBlack();
            }
        }
    }
}
