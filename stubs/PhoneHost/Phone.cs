// The phone stand-in: does the Android head's part (Forms init, the platform services, loading
// the app) on this machine, and keeps what a reader would see outside the page: alerts, action
// sheets, opened links.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BrilaTra;
using BrilaTra.Library.Interfaces;
using BrilaTra.Library.Support;
using BrilaTra.Support;
using SilentiumApps.Xamarin.Base.DataAccess;
using SilentiumApps.Xamarin.Base.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public static class Phone
    {
        public static MainLoop Loop { get; private set; }

        public static App App { get; private set; }

        /// <summary>
        /// The alert or action sheet on screen, waiting for an answer.
        /// </summary>
        public static AlertArguments Alert { get; set; }

        public static ActionSheetArguments Sheet { get; set; }

        public static List<string> OpenedLinks { get; } = new List<string>();

        public static bool Closed { get; private set; }

        /// <summary>
        /// Forms on the stand-in platform, the services the Android head registers, the service's
        /// address and the app's data folder.
        /// </summary>
        public static void Init(string serviceUrl, string dataFolder)
        {
            Loop = new MainLoop();
            System.Threading.SynchronizationContext.SetSynchronizationContext(Loop);
            Device.PlatformServices = new PhonePlatform(Loop);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<ITokenService, TokenService>();
            DependencyService.Register<IPictureService, PictureService>();
            DependencyService.Register<IClearCookiesService, ClearCookiesService>();
            DependencyService.Register<IApplicationService, ApplicationService>();
            DependencyService.Register<IDeviceService, DeviceService>();

            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, alert) => Alert = alert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Phone), Page.ActionSheetSignalName, (page, sheet) => Sheet = sheet);

            ConfigValues.ServiceUrl = serviceUrl.TrimEnd('/');
            ConfigValues.FirebaseUrl = ConfigValues.ServiceUrl + "/firebase";
            SQLiteHelper.Folder = dataFolder;
        }

        /// <summary>
        /// LoadApplication(new App(args)), as MainActivity does, then runs until the screen settles.
        /// </summary>
        public static App Start(PageArgs args = null)
        {
            Closed = false;
            Alert = null;
            Sheet = null;
            Loop.Enqueue(() =>
            {
                App = new App(args);
                App.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        Show(App.MainPage);
                };
                Show(App.MainPage);
                App.SendStart();
            });
            Loop.RunUntilIdle();
            return App;
        }

        /// <summary>
        /// Marks the page and the pages inside it as shown, so their alerts reach the screen.
        /// </summary>
        static void Show(Page page)
        {
            if (page == null)
                return;
            var platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (var shown in Pages(page))
                platformEnabled.SetValue(shown, true);
            page.SendAppearing();
        }

        static IEnumerable<Page> Pages(Page page)
        {
            yield return page;
            IEnumerable<Page> children = page switch
            {
                MasterDetailPage md => new[] { md.Master, md.Detail },
                NavigationPage nav => new[] { nav.CurrentPage },
                _ => new Page[0]
            };
            foreach (var child in children)
                if (child != null)
                    foreach (var inner in Pages(child))
                        yield return inner;
        }

        public static void OpenUri(Uri uri)
        {
            OpenedLinks.Add(uri.ToString());
            Console.WriteLine("(opens " + uri + ")");
        }

        public static void Quit()
        {
            Closed = true;
        }

        class TokenService : ITokenService
        {
            public void Token(EventHandler OnTokenRefresh) => OnTokenRefresh("phone-stand-in-push-token", EventArgs.Empty);
        }

        /// <summary>
        /// Camera and gallery both hand the bytes of the picture that ships with the stand-in.
        /// </summary>
        class PictureService : IPictureService
        {
            static byte[] Picture => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "picture.png"));

            public void TakePhoto(EventHandler onResult) => onResult(Picture, EventArgs.Empty);

            public void ChoosePhotoFromGallery(EventHandler onResult) => onResult(Picture, EventArgs.Empty);
        }

        /// <summary>
        /// The stand-in's web view keeps no cookies.
        /// </summary>
        class ClearCookiesService : IClearCookiesService
        {
            public void Clear()
            {
            }
        }

        class ApplicationService : IApplicationService
        {
            public void CloseApplication() => Quit();
        }

        class DeviceService : IDeviceService
        {
            public bool IsIphoneX() => false;
        }
    }
}
