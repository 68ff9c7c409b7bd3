/*
 * Holds a saved devotion with its note and creation date, and derives uppercase and localized date
 * strings for display. The JSON constructor fills only Id, Note and Date. DevotionId, Title,
 * ImageSquare, MeditationDate and Devotion are left for the caller to set. The parameterless
 * constructor lets a caller build a bookmark by hand.
 */
using System;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Resources;

namespace BrilaTra.Models
{
    public class BookmarkModel
    {
        public int Id { get; set; }

        public string DevotionId { get; set; }

        public string Note { get; set; }

        public string ImageSquare { get; set; }

        public string Title { get; set; }

        public string MeditationDate { get; set; }

        public DateTime Date { get; set; }

        public string FormattedDate
        {
            get
            {
                // Gives the month name, two-digit day and year in the current culture, then
                // uppercases the whole string.
                return Date.ToString("MMMM dd, yyyy").ToUpper();
            }
        }

        public string FormattedDateText
        {
            get
            {
                return BaseSingleton<LocalizedResources>.Instance["bookmarks_on"] + " " + Date.ToString("MMMM dd, yyyy").ToUpper();
            }
        }

        public string MeditationDateText
        {
            get
            {
                string dateText = "";
                // An empty or unparsable MeditationDate leaves dateText empty, so the result is
                // the localized word followed by a lone space.
                if (!string.IsNullOrEmpty(MeditationDate))
                {
                    try
                    {
                        var date = DateTime.Parse(MeditationDate);
                        // Uses a numeric month-day-year with dashes, unlike the slashes in
                        // DevotionModel's date text.
                        dateText = date.ToString("MM-dd-yyyy");
                    }
                    catch { }
                }

                return BaseSingleton<LocalizedResources>.Instance["from"] + " " + dateText;
            }
        }

        public DevotionModel Devotion { get; set; }

        public BookmarkModel()
        {
        }

        public BookmarkModel(JObject jsonObject)
        {
            // The id must be an integer string or number token; anything else throws, and nothing
            // here catches it.
            Id = int.Parse(jsonObject["id"].ToString());

            var attributes = jsonObject["attributes"];
            Note = attributes["notes"].ToString();
            // Json.NET's explicit conversion turns the token into a DateTime; a missing or null
            // created_at throws.
            Date = (DateTime)attributes["created_at"];
        }


        public string DeleteButtonText
        {
            get { return Resource.bookmark_delete_button; }
        }
    }
}
