/*
 * Holds only a token string, which the caller sets after construction.
 */
namespace BrilaTra.Models
{
    public class FacebookProfileModel
    {
        public string Token { get; set; }

        public FacebookProfileModel()
        {
            //Clase trivial
        }
    }
}
