/*
 * Maps a devotion object to its text, images, date and scripture fields, and derives display
 * variants such as a title-cased weekday date and a localized reading label. The first block of
 * reads is required, so a missing key there throws out of the constructor. The quoted scripture
 * and the long reading are optional, and only the first entry of each array is used. IsFavorite,
 * Scripture and the parameterless constructor serve callers that fill the model themselves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Resources;

namespace BrilaTra.Models
{
    public class DevotionModel
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Image { get; set; }

        public string ImageSquare { get; set; }

        public string ImageCredit { get; set; }

        public string ImageCreditUrl { get; set; }

        public string Prayer { get; set; }

        public string Body { get; set; }

        public string ThoughtForTheDay { get; set; }

        public string PrayerFocus { get; set; }

        public string MeditationDate { get; set; }

        public string ReadingReference { get; set; }

        public string ReadingFullText { get; set; }

        public List<string> ReadingVerseIds { get; set; }

        public string ScriptureReference { get; set; }

        public string ScriptureFullText { get; set; }

        public string AudioUrl { get; set; }

        public bool IsFavorite { get; set; }

        /// <summary>
        /// FormattedTitle, FormattedBody and FormattedPrayer return the stored text unchanged.
        /// </summary>
        public string FormattedTitle
        {
            get
            {
                return Title;
            }
        }

        public string FormattedBody
        {
            get
            {
                return Body;
            }
        }

        public string FormattedPrayer
        {
            get
            {
                return Prayer;
            }
        }

        public string MeditationDateText
        {
            get
            {
                string dateText = "";
                // A missing or unparsable date gives an empty string instead of an exception.
                if (!string.IsNullOrEmpty(MeditationDate))
                {
                    try
                    {
                        var date = DateTime.Parse(MeditationDate);
                        // Gives the weekday name, a dash, then the numeric date; a weekday that
                        // the culture writes in lowercase comes out capitalized after the title
                        // casing below.
                        dateText = date.ToString("dddd - MM/dd/yyyy");
                    }
                    catch { }
                }

                // Lowercasing first lets ToTitleCase reshape every word, since ToTitleCase leaves
                // words that are entirely uppercase unchanged.
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dateText.ToLower());
            }
        }

        public string MeditationDateSmallText
        {
            get
            {
                string dateText = "";
                if (!string.IsNullOrEmpty(MeditationDate))
                {
                    try
                    {
                        var date = DateTime.Parse(MeditationDate);
                        // Same parsing and empty fallback as MeditationDateText, but only the
                        // numeric date.
                        dateText = date.ToString("MM/dd/yyyy");
                    }
                    catch { }
                }

                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dateText.ToLower());
            }
        }

        public ScriptureModel Scripture { get; set; }

        public int CommentsCount { get; set; }

        public string ReadingReferenceFormattedText
        {
            get
            {
                // Gives the localized prefix, a space, then the reading reference; with no long
                // reading the reference is null and the result ends in that space.
                return BaseSingleton<LocalizedResources>.Instance["devotional_read"] + " " + ReadingReference;
            }
        }

        public DevotionModel()
        {
        }

        public DevotionModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();

            var attributes = jsonObject["attributes"];
            Image = attributes["image"]["url"].ToString();
            ImageSquare = attributes["image"]["versions"]["square"].ToString();
            ImageCredit = attributes["image_credit"].ToString();
            ImageCreditUrl = attributes["image_original_source_url"].ToString();
            Title = attributes["title"].ToString();
            Prayer = attributes["prayer"].ToString();
            Body = attributes["body"].ToString();
            ThoughtForTheDay = attributes["thought_for_the_day"].ToString();
            PrayerFocus = attributes["prayer_focus"].ToString();
            MeditationDate = attributes["meditation_date"].ToString();
            // The value must be an integer; a non-numeric comments_count throws just as a missing
            // key would.
            CommentsCount = int.Parse(attributes["comments_count"].ToString());
            AudioUrl = attributes["audio_url"].ToString();

            try
            {
                // Only the first quoted scripture is used, and an absent or empty array lands in
                // the catch. If the reference is read but full_text fails, the reference stays set
                // while the text stays null.
                ScriptureReference = ((JArray)attributes["quoted_scriptures"])[0]["scripture_reference"].ToString();
                ScriptureFullText = ((JArray)attributes["quoted_scriptures"])[0]["full_text"].ToString();
            }
            catch { }

            try
            {
                ReadingReference = ((JArray)attributes["long_readings"])[0]["scripture_reference"].ToString();

                ReadingFullText = ((JArray)attributes["long_readings"])[0]["full_text"].ToString();

                // The "as" cast gives null when bible_verse_ids is absent. The call on the next
                // line then throws, which leaves ReadingVerseIds null while the reference and text
                // above stay set.
                var array = (attributes["long_readings"] as JArray)[0]["bible_verse_ids"] as JArray;
                // Writing the array out as JSON text and reading it back produces a plain
                // List<string> of the ids.
                ReadingVerseIds = JsonConvert.DeserializeObject<List<string>>(array.ToString());
            }
            catch { }
        }
    }
}
