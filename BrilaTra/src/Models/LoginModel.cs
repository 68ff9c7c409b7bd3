/*
 * When Json.NET deserializes this type, it fills Token from the "access_token" key.
 */
using Newtonsoft.Json;

namespace BrilaTra.Models
{
    public class LoginModel
    {
        [JsonProperty("access_token")]
        public string Token { get; set; }

        public LoginModel()
        {
            //Clase trivial
        }
    }
}
