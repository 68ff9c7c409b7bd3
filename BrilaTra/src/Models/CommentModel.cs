/*
 * Maps a comment object to the author's username, the comment body and an avatar. When the
 * commenter has no usable thumbnail, the avatar is the "default_profile_image" name.
 */
using System;
using Newtonsoft.Json.Linq;

namespace BrilaTra.Models
{
    public class CommentModel
    {
        public string Id { get; set; }

        public string Image { get; set; }

        public string UserName { get; set; }

        public string Body { get; set; }

        public CommentModel()
        {}

        public CommentModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();

            var attributes = jsonObject["attributes"];
            // This is read before the guarded block, so a comment without user_profile or username
            // throws out of the constructor instead of falling back.
            UserName = attributes["user_profile"]["username"].ToString();
            Body = attributes["body"].ToString();

            try
            {
                // Each level is checked for a missing key before the code goes deeper. A JSON null
                // at some level passes its check, but indexing into it then throws. The catch
                // below handles that case the same way as a missing key.
                if(attributes != null &&
                    attributes["user_profile"] != null &&
                    attributes["user_profile"]["image"] != null &&
                    attributes["user_profile"]["image"]["versions"] != null &&
                    attributes["user_profile"]["image"]["versions"]["thumb"] != null)
                {
                    Image = attributes["user_profile"]["image"]["versions"]["thumb"].ToString();
                }
                else
                {
                    Image = string.Empty;
                }

                if (Image == null || String.IsNullOrEmpty(Image))
                {
                    Image = "default_profile_image";
                }
            }
            catch
            {
                Image = "default_profile_image";
            }
        }
    }
}
