/*
 * Receives Firebase Cloud Messaging events for the app: each incoming message becomes a local
 * notification, and each new registration token is stored on MainActivity and announced through a
 * static event. OnMessageReceived hands the message to CreateNotification. CreateNotification
 * reads the devotional id, text and title from the data payload, builds an intent back into
 * MainActivity that carries the id, makes sure the channel exists, and posts the notification.
 * TokenService listens on OnCreateToken when no token is stored yet.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Firebase.Messaging;
using System;

namespace BrilaTra.Droid
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {
        // Raised from OnNewToken with the new token string as the sender and empty event args.
        public static event EventHandler OnCreateToken;

        // Android 8 and later show no notification that is not posted on a channel.
        private const string ChannelId = "devotionals";

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            // Passing true attaches the tap intent, so tapping the notification opens
            // MainActivity.
            CreateNotification(message, true);
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            // Stored before the event fires, so TokenService, which checks this field, finds a
            // token from then on.
            MainActivity.TOKEN = token;
            OnCreateToken?.Invoke(token, EventArgs.Empty);
            Console.WriteLine($"FIREBASE => Token_Refresh: {token}");
        }

        public void CreateNotification(RemoteMessage message, bool openNew)
        {
            Intent intent = new Intent(Application.Context, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ClearTop);
            string mensagem = string.Empty;
            string titulo = string.Empty;
            string msgid = string.Empty;
            // All three keys are read in one try, so an exception at any read leaves that field
            // and those after it empty, and the notification is still posted.
            try
            {
                msgid = message.Data["devotional_id"];
                mensagem = message.Data["thought_for_the_day"];
                titulo = message.Data["title"];
            }
            catch { }
            try
            {
                intent.PutExtra("DevotionalId", msgid);
            }
            catch { }

            // Request code 0 and OneShot: the intent can fire once, and each new notification
            // reuses the same request code. Android 12 and later require Immutable or Mutable.
            PendingIntent pendingIntent = PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
            Android.Net.Uri customSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

            var notification = message.GetNotification();
            Bitmap icon = BitmapFactory.DecodeResource(Resources, 2131492864);
            CreateNotificationChannel();
            var notificationBuider = new AndroidX.Core.App.NotificationCompat.Builder(this, ChannelId)
                .SetSmallIcon(2131492865)
                .SetLargeIcon(icon)
                .SetContentTitle(titulo)
                .SetContentText(mensagem)
                .SetAutoCancel(true)
                .SetSound(customSound);
            // With openNew false the notification carries no tap action.
            if (openNew) notificationBuider.SetContentIntent(pendingIntent);

            NotificationManager notificationManager = NotificationManager.FromContext(Application.Context);
            // Every notification is posted under MainActivity.NOTIFICATION_ID, so while that value
            // stays the same a new one replaces the one still shown.
            notificationManager.Notify(MainActivity.NOTIFICATION_ID, notificationBuider.Build());
        }

        /// <summary>
        /// Runs before every notification: creating a channel that exists already keeps the
        /// settings the reader gave it. The channel is named after the app.
        /// </summary>
        private void CreateNotificationChannel()
        {
            // Channels exist only from Android 8 (API 26), so earlier versions return here and
            // post without one.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(ChannelId, ApplicationInfo.LoadLabel(PackageManager), NotificationImportance.Default);
            NotificationManager.FromContext(Application.Context).CreateNotificationChannel(channel);
        }

    }
}
