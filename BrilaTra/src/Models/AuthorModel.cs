/*
 * Builds an author from a JSON object and exposes display strings that put localized words in
 * front of the raw fields. The id comes from the top level and every other field from the nested
 * "attributes" object. Name, location and bio are read without any guard, so a missing key throws
 * out of the constructor. Any failure while reaching the thumbnail instead falls back to the
 * "default_profile_image" name.
 */
using System;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Resources;

namespace BrilaTra.Models
{
    public class AuthorModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }

        public string Bio { get; set; }

        public string Image { get; set; }

        public string FormattedBioText
        {
            get
            {
                // Whitespace-only bios count as empty, so a bio of "   " shows the localized
                // placeholder instead of blanks.
                if (string.IsNullOrWhiteSpace(Bio))
                {
                    return BaseSingleton<LocalizedResources>.Instance["author_emptybio"];
                }
                else
                {
                    return Bio;
                }
            }
        }

        public string MoreFromAuthorText
        {
            get
            {
                // "More from" followed by the author's name.
                return BaseSingleton<LocalizedResources>.Instance["author_more_from"] + " " + Name;
            }
        }

        public string LocationInText
        {
            get
            {
                // The result is the localized word, a space, then Location, so an empty Location
                // still leaves the trailing space.
                return BaseSingleton<LocalizedResources>.Instance["in_text"] + " " + Location;
            }
        }

        public AuthorModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();

            var attributes = jsonObject["attributes"];
            Name = attributes["name"].ToString();
            Location = attributes["location"].ToString();
            Bio = attributes["bio"].ToString();

            try
            {
                // A missing "image" key gives a null token and a JSON null gives a value token;
                // indexing into either throws, and the catch turns that into the default image
                // name.
                Image = attributes["image"]["versions"]["thumb"].ToString();

                // An empty thumb string also falls back to the default image name.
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
