// Stand-in for the app's web service: its data, in memory, seeded from Data/seed.json, and the
// JSON it answers with (JSON:API style: id, type, attributes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server
{
    public class User
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Locale { get; set; }
        public string AppleUserId { get; set; }
        public Profile Profile { get; set; }
        public List<Subscription> Subscriptions { get; set; } = new List<Subscription>();
        public NotificationSubscription Push { get; set; }
        public NotificationSubscription EmailNotification { get; set; }
    }

    public class Profile
    {
        public string Username { get; set; }
        public string Language { get; set; }
        public string Photo { get; set; }
    }

    public class Subscription
    {
        public int Id { get; set; }
        public string Product { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public bool Trial { get; set; }
        public bool AutoRenew { get; set; }
        public bool MobileSubscription { get; set; }

        public bool Active => ValidFrom <= DateTime.UtcNow && DateTime.UtcNow < ValidTo;
    }

    public class NotificationSubscription
    {
        public int ChannelId { get; set; }
        public string Address { get; set; }
    }

    public class Product
    {
        public string Id { get; set; }
        public string Store { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double Price { get; set; }
        public string Interval { get; set; }
        public int Days { get; set; }
    }

    public class Author
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Bio { get; set; }
        public List<BlogPost> BlogPosts { get; set; }
    }

    public class BlogPost
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class Verse
    {
        public string Id { get; set; }
        public string Book { get; set; }
        public int Chapter { get; set; }
        [JsonPropertyName("verse")]
        public int Number { get; set; }
        public string Text { get; set; }
    }

    public class Reading
    {
        public string Id { get; set; }
        public List<string> VerseIds { get; set; }
    }

    public class Devotion
    {
        public string Id { get; set; }
        public string Locale { get; set; }
        public string Date { get; set; }
        public string Author { get; set; }
        public string Reading { get; set; }
        public string Quote { get; set; }
        public string Title { get; set; }
        public string Credit { get; set; }
        public string Body { get; set; }
        public string Prayer { get; set; }
        public string Thought { get; set; }
        public string Focus { get; set; }
    }

    public class Channel
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string RelevantPreferences { get; set; }
        public string Locale { get; set; }
    }

    public class Comment
    {
        public int Id { get; set; }
        public string Devotion { get; set; }
        public string Username { get; set; }
        public string Photo { get; set; }
        public string Body { get; set; }
    }

    public class Bookmark
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Devotion { get; set; }
        public string Notes { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    public class Store
    {
        public List<User> Users { get; set; }
        public List<Product> Products { get; set; }
        public List<Author> Authors { get; set; }
        public List<Verse> Verses { get; set; }
        public List<Reading> Readings { get; set; }
        public List<Devotion> Devotions { get; set; }
        public List<Channel> Channels { get; set; }
        public List<Comment> Comments { get; set; }
        public List<Bookmark> Bookmarks { get; set; } = new List<Bookmark>();

        /// <summary>
        /// Sign-in codes and session tokens, each to its user's id.
        /// </summary>
        public Dictionary<string, int> Codes { get; } = new Dictionary<string, int>();
        public Dictionary<string, int> Tokens { get; } = new Dictionary<string, int>();

        /// <summary>
        /// Saved profile photos by file name, and the remote log's collections.
        /// </summary>
        public Dictionary<string, (string Type, byte[] Data)> Photos { get; } = new Dictionary<string, (string, byte[])>();
        public Dictionary<string, Dictionary<string, JsonElement>> Log { get; } = new Dictionary<string, Dictionary<string, JsonElement>>();

        /// <summary>
        /// Where the service's files (photos, audio, images) are reached; set from each request.
        /// </summary>
        public string BaseUrl { get; set; }

        private int nextId = 1000;

        public int NextId() => ++nextId;

        public static Store Load()
        {
            using var seed = typeof(Store).Assembly.GetManifestResourceStream("seed.json");
            return JsonSerializer.Deserialize<Store>(seed, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower });
        }

        public static byte[] File(string name)
        {
            using var stream = typeof(Store).Assembly.GetManifestResourceStream(name);
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        public string NewCode(User user)
        {
            var code = Guid.NewGuid().ToString("N");
            Codes[code] = user.Id;
            return code;
        }

        public string NewToken(User user)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = user.Id;
            return token;
        }

        public User UserByEmail(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

        public User AddUser(string email, string firstName, string lastName, string password = null)
        {
            var user = new User { Id = NextId(), Email = email, FirstName = firstName ?? "", LastName = lastName ?? "", Password = password, Locale = "en" };
            Users.Add(user);
            return user;
        }

        public Subscription AddSubscription(User user, Product product, DateTime from, bool mobile, bool autoRenew)
        {
            var subscription = new Subscription { Id = NextId(), Product = product.Id, ValidFrom = from, ValidTo = from.AddDays(product.Days), Trial = product.Id == "trial", MobileSubscription = mobile, AutoRenew = autoRenew };
            user.Subscriptions.Add(subscription);
            return subscription;
        }

        /// <summary>
        /// A language's devotions, newest first, that contain the filter (any case) in their
        /// title, texts, author or scripture; all of them without a filter.
        /// </summary>
        public IEnumerable<Devotion> Find(string locale, string filter)
        {
            var found = Devotions.Where(d => d.Locale == locale);
            if (!string.IsNullOrWhiteSpace(filter))
            {
                found = found.Where(d => new[] { d.Title, d.Body, d.Prayer, d.Thought, d.Focus, Author(d.Author).Name, Reference(ReadingVerses(d)), Reference(new[] { VerseById(d.Quote) }) }
                    .Any(text => text.Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase)));
            }
            return found.OrderByDescending(d => d.Date);
        }

        public Author Author(string id) => Authors.FirstOrDefault(a => a.Id == id);

        public Verse VerseById(string id) => Verses.FirstOrDefault(v => v.Id == id);

        List<Verse> ReadingVerses(Devotion devotion) => Readings.First(r => r.Id == devotion.Reading).VerseIds.Select(VerseById).ToList();

        /// <summary>
        /// "Psalm 23:1-3" for verses in a row, "John 3:16" for one.
        /// </summary>
        static string Reference(IList<Verse> verses)
        {
            var first = verses[0];
            var last = verses[verses.Count - 1];
            return $"{first.Book} {first.Chapter}:{first.Number}" + (last == first ? "" : "-" + last.Number);
        }

        #region JSON answers

        public object Json(Devotion d)
        {
            var reading = ReadingVerses(d);
            var quote = VerseById(d.Quote);
            return new
            {
                id = d.Id,
                type = "devotion",
                attributes = new
                {
                    title = d.Title,
                    image = new { url = $"{BaseUrl}/images/devotion-{d.Id}.png", versions = new { square = $"{BaseUrl}/images/devotion-{d.Id}-square.png" } },
                    image_credit = d.Credit,
                    image_original_source_url = $"{BaseUrl}/credits/{d.Id}",
                    prayer = d.Prayer,
                    body = d.Body,
                    thought_for_the_day = d.Thought,
                    prayer_focus = d.Focus,
                    meditation_date = d.Date,
                    comments_count = Comments.Count(c => c.Devotion == d.Id),
                    audio_url = $"{BaseUrl}/audio/devotion.wav",
                    quoted_scriptures = new[] { new { scripture_reference = Reference(new[] { quote }), full_text = quote.Text } },
                    long_readings = new[] { new { scripture_reference = Reference(reading), full_text = string.Join(" ", reading.Select(v => v.Text)), bible_verse_ids = reading.Select(v => v.Id) } }
                }
            };
        }

        public object Json(Author a) => new
        {
            id = a.Id,
            type = "author",
            attributes = new { name = a.Name, location = a.Location, bio = a.Bio, image = new { versions = new { thumb = $"{BaseUrl}/images/author-{a.Id}.png" } } }
        };

        public object Json(BlogPost p) => new { id = p.Id, type = "blog_post", attributes = new { title = p.Title } };

        public object Json(Verse v) => new { id = v.Id, type = "bible_verse", attributes = new { text = v.Text, chapter = v.Chapter, verse = v.Number } };

        public object Json(Comment c) => new
        {
            id = c.Id.ToString(),
            type = "comment",
            attributes = new { body = c.Body, user_profile = new { username = c.Username, image = c.Photo == null ? null : new { versions = new { thumb = c.Photo } } } }
        };

        /// <summary>
        /// A bookmark with its devotion's id, title, square image and date.
        /// </summary>
        public object Json(Bookmark b)
        {
            var d = Devotions.First(x => x.Id == b.Devotion);
            return new
            {
                id = b.Id.ToString(),
                type = "bookmark",
                attributes = new
                {
                    notes = b.Notes,
                    created_at = b.CreatedAt,
                    devotion = new { id = d.Id, title = d.Title, image_square = $"{BaseUrl}/images/devotion-{d.Id}-square.png", meditation_date = d.Date }
                }
            };
        }

        public object Json(Channel c) => new
        {
            id = c.Id.ToString(),
            type = c.Type,
            attributes = new { name = c.Name, relevant_preferences = c.RelevantPreferences, locale = c.Locale }
        };

        /// <summary>
        /// The account, its subscriptions and, once made, its profile; "devotionals" is
        /// accessible while a subscription is active.
        /// </summary>
        public object Json(User u) => new
        {
            id = u.Id,
            first_name = u.FirstName,
            last_name = u.LastName,
            locale = u.Locale,
            email = u.Email,
            accessible_properties = u.Subscriptions.Any(s => s.Active) ? new[] { "devotionals" } : new string[0],
            subscriptions = u.Subscriptions.Select(s =>
            {
                var product = Products.First(p => p.Id == s.Product);
                return new
                {
                    id = s.Id,
                    product = new { name = product.Name, description = product.Description, price = product.Price, interval = product.Interval },
                    valid_from = s.ValidFrom,
                    valid_to = s.ValidTo,
                    active = s.Active,
                    trial = s.Trial,
                    auto_renew = s.AutoRenew,
                    mobile_subscription = s.MobileSubscription,
                    product_properties = new[] { "devotionals" }
                };
            }),
            profile = u.Profile == null ? null : new
            {
                username = u.Profile.Username,
                language = u.Profile.Language,
                image = u.Profile.Photo == null ? null : new { url = $"{BaseUrl}/photos/{u.Profile.Photo}" }
            }
        };

        #endregion
    }
}
