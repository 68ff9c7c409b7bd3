/*
 * Maps one verse object to its id, text, chapter and verse; id and text are required, while
 * chapter and verse are read on a best-effort basis.
 */
using Newtonsoft.Json.Linq;

namespace BrilaTra.Models
{
    public class BibleVerseModel
    {
        public string Id { get; set; }

        public int Chapter { get; set; }

        public int Verse { get; set; }

        public string Text { get; set; }

        public BibleVerseModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();

            var attributes = jsonObject["attributes"];
            Text = attributes["text"].ToString();

            try
            {
                // Both parses share one try, so if chapter fails, verse is not attempted and both
                // stay 0; if only verse fails, Chapter keeps its parsed value.
                Chapter = int.Parse(attributes["chapter"].ToString());
                Verse = int.Parse(attributes["verse"].ToString());
            }
            catch { }
        }
    }
}
