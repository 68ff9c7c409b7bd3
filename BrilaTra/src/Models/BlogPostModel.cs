/*
 * Keeps only the id and title; a missing id throws, but a missing attributes object or title only
 * leaves Title null.
 */
using Newtonsoft.Json.Linq;

namespace BrilaTra.Models
{
    public class BlogPostModel
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public BlogPostModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();

            var attributes = jsonObject["attributes"];

            try
            {
                Title = attributes["title"].ToString();
            }
            catch { }
        }
    }
}
