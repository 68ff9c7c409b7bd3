/*
 * Maps a channel object to its integer id, type, name, preferences and locale. None of the reads
 * is guarded, so any missing key or non-integer id throws. NotificationChannelId is never set
 * here.
 */
using System;
using Newtonsoft.Json.Linq;

namespace BrilaTra.Models
{
    public class NotificationChannelModel
    {
        public int NotificationChannelId { get; set; }

        public int Id { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string RelevantPreferences { get; set; }

        public string Locale { get; set; }

        public NotificationChannelModel()
        {}

        public NotificationChannelModel(JObject jsonObject)
        {
            Id = int.Parse(jsonObject["id"].ToString());

            Type = jsonObject["type"].ToString();

            var attributes = jsonObject["attributes"];
            Name = attributes["name"].ToString();
            // Stored as text, so a value that is not a string is kept as its JSON representation.
            RelevantPreferences = attributes["relevant_preferences"].ToString();
            Locale = attributes["locale"].ToString();
        }
    }
}
