using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using System;
using BrilaTra.Droid.Services;
using BrilaTra.Library.Interfaces;
using BrilaTra.Support;
using SilentiumApps.Xamarin.Base.Interfaces;
using Xamarin.Forms;

namespace BrilaTra.Droid
{
    /// <summary>
    /// The launcher activity: starts the shared App, opening the devotion of a tapped
    /// notification, and hands activity results on to the services that wait for them.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, Exported = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// The id every push notification is shown under, so a new one replaces the last.
        /// </summary>
        public const int NOTIFICATION_ID = 100;

        // The intent extra FirebaseService puts on the notification it builds.
        private const string DevotionalIdExtra = "DevotionalId";

        // Request code of the notification permission prompt.
        private const int NotificationPermissionCode = 1;

        /// <summary>
        /// The last push token Firebase gave; null until FirebaseService.OnNewToken has run in this
        /// process.
        /// </summary>
        public static string TOKEN { get; set; }

        /// <summary>
        /// The running activity, for the services that start other activities or need a context.
        /// </summary>
        public static MainActivity Context { get; private set; }

        /// <summary>
        /// Raised with (requestCode, resultCode, data) for every result this activity receives.
        /// </summary>
        public event Action<int, Result, Intent> ActivityResult;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before anything else, so a service called while the app starts finds it.
            Context = this;

            base.OnCreate(savedInstanceState);

            global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            DependencyService.Register<ITokenService, TokenService>();
            DependencyService.Register<IPictureService, PictureService>();
            DependencyService.Register<IClearCookiesService, ClearCookiesService>();
            DependencyService.Register<IApplicationService, ApplicationService>();
            DependencyService.Register<IDeviceService, DeviceService>();

            RequestNotificationPermission();

            LoadApplication(new App(ReadNotificationArgs(Intent)));
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // PictureService listens here for the camera and the gallery.
            ActivityResult?.Invoke(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Null unless the activity was started from a push notification that names a devotion.
        /// </summary>
        private static PageArgs ReadNotificationArgs(Intent intent)
        {
            string devotionalId = intent?.GetStringExtra(DevotionalIdExtra);

            // FirebaseService puts an empty id when the message carried none.
            if (string.IsNullOrEmpty(devotionalId))
            {
                return null;
            }

            return new PageArgs { DevotionId = devotionalId };
        }

        /// <summary>
        /// From Android 13 on, notifications are shown only once the reader allows them.
        /// </summary>
        private void RequestNotificationPermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu
                && CheckSelfPermission(Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                RequestPermissions(new[] { Manifest.Permission.PostNotifications }, NotificationPermissionCode);
            }
        }
    }
}
