// Stand-in for the Facebook sign-in service (Plugin.FacebookClient): signing in completes at
// once with a token for the device's account, which the service replacement knows.
using System;
using System.Threading.Tasks;

namespace Plugin.FacebookClient
{
    public enum FacebookPermissionType
    {
        Read,
        Publish
    }

    public enum FacebookActionStatus
    {
        Canceled,
        Unauthorized,
        Completed,
        Error
    }

    public class FBEventArgs<T> : EventArgs
    {
        public FBEventArgs(T data, FacebookActionStatus status)
        {
            Data = data;
            Status = status;
        }

        public T Data { get; }

        public FacebookActionStatus Status { get; }
    }

    public class FacebookClient
    {
        /// <summary>
        /// The account signed in on this device: BRILATRA_FACEBOOK_ACCOUNT, else the first seed reader.
        /// </summary>
        public static string DeviceAccount => Environment.GetEnvironmentVariable("BRILATRA_FACEBOOK_ACCOUNT") ?? "reader@brilatra.test";

        public string ActiveToken { get; private set; }

        public Task<FBEventArgs<string>> LoginAsync(string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read)
        {
            ActiveToken = "fb-" + DeviceAccount;
            return Task.FromResult(new FBEventArgs<string>(ActiveToken, FacebookActionStatus.Completed));
        }
    }

    public static class CrossFacebookClient
    {
        public static FacebookClient Current { get; } = new FacebookClient();
    }
}
