// Stand-in for the maker's base library: the HTTP calls to the service, with the session token.
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;

namespace SilentiumApps.Xamarin.Base.Support
{
    public class Network : BaseSingleton<Network>
    {
        private static readonly HttpClient client = new HttpClient();

        private Network()
        { }

        /// <summary>
        /// Sent as the bearer token of every call while set.
        /// </summary>
        public string Token { get; set; }

        public Task<JToken> Get(string url) => Send(HttpMethod.Get, url, null);

        public Task<JToken> Post(string url, object body = null) => Send(HttpMethod.Post, url, body);

        public Task<JToken> Put(string url, object body) => Send(HttpMethod.Put, url, body);

        public Task<JToken> Delete(string url) => Send(HttpMethod.Delete, url, null);

        /// <summary>
        /// The body goes out as JSON and the answer comes back parsed (null when empty). A refusal
        /// throws ServerException with the service's "message"; an unreachable service throws
        /// HttpRequestException.
        /// </summary>
        private async Task<JToken> Send(HttpMethod method, string url, object body)
        {
            using (var request = new HttpRequestMessage(method, url))
            {
                if (!string.IsNullOrEmpty(Token))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

                using (var response = await client.SendAsync(request))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        throw new ServerException(Message(text) ?? response.ReasonPhrase);
                    return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
                }
            }
        }

        private static string Message(string text)
        {
            try
            {
                return (string)JObject.Parse(text)["message"];
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
