// Stand-in for the app's web service: a small working replacement on 127.0.0.1, with the
// sign-in and registration pages, the JSON API the app calls with its bearer token, the files it
// links to and the remote log's collections (Firebase's REST way).
//   dotnet run --project stubs/Server -- --port 5080      (port 0: any free port)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class Program
    {
        /// <summary>
        /// Devotions and searches come 20 a page, as the carousel assumes; comments 10.
        /// </summary>
        const int DevotionsPage = 20;
        const int CommentsPage = 10;

        /// <summary>
        /// The app's redirect after sign-in (ConfigValues.RedirectUrl).
        /// </summary>
        const string RedirectUrl = "devotional://signin/";

        public static void Main(string[] args)
        {
            var port = 5080;
            for (var i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);

            var app = Build(port);
            app.Start();
            Console.WriteLine("service replacement on " + app.Urls.First());
            app.WaitForShutdown();
        }

        /// <summary>
        /// Starts a replacement on the port (0: any free one) and returns its address.
        /// </summary>
        public static string Start(int port)
        {
            var app = Build(port);
            app.Start();
            return app.Urls.First();
        }

        public static WebApplication Build(int port)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull);
            var app = builder.Build();

            var store = Store.Load();
            app.Lifetime.ApplicationStarted.Register(() => store.BaseUrl = app.Urls.First());

            // Every handler works on the one store, one request at a time.
            var gate = new SemaphoreSlim(1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next(context);
                }
                finally
                {
                    gate.Release();
                }
            });

            MapPages(app, store);
            MapLog(app, store);
            MapSignIn(app, store);

            var api = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
            {
                var header = context.HttpContext.Request.Headers.Authorization.ToString();
                if (!header.StartsWith("Bearer "))
                    return Refuse(401, "Sign in to continue.");
                if (!store.Tokens.TryGetValue(header.Substring(7), out var userId))
                    return Refuse(401, "Your session is not valid. Sign in again.");
                context.HttpContext.Items["user"] = store.Users.First(u => u.Id == userId);
                return await next(context);
            });
            MapProfile(api, store);
            MapDevotions(api, store);
            MapBookmarks(api, store);
            MapNotifications(api, store);
            MapReceipts(api, store);
            return app;
        }

        static IResult Refuse(int status, string message) => Results.Json(new { message }, statusCode: status);

        static User Me(HttpContext context) => (User)context.Items["user"];

        static string Text(JsonObject body, string name) => body?[name]?.GetValue<string>();

        static object Paged<T>(IEnumerable<T> items, int page, int size, Func<T, object> json)
        {
            var all = items.ToList();
            return new
            {
                data = all.Skip((Math.Max(page, 1) - 1) * size).Take(size).Select(json),
                meta = new { page, total_pages = (all.Count + size - 1) / size }
            };
        }

        #region Pages and files

        static IResult Html(string title, string body) =>
            Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head><body><h1>{WebUtility.HtmlEncode(title)}</h1>{body}</body></html>", "text/html; charset=utf-8");

        static string Field(string name, string label, string type = "text") =>
            $"<p><label>{label} <input name=\"{name}\" type=\"{type}\"></label></p>";

        static void MapPages(WebApplication app, Store store)
        {
            // Sign-in: the reader's e-mail and password; a known reader goes to the app's
            // redirect with a one-time code.
            app.MapGet("/login", (string email, string password) =>
            {
                var user = store.UserByEmail(email);
                if (user != null && user.Password != null && user.Password == password)
                    return Results.Redirect(RedirectUrl + "?code=" + store.NewCode(user));
                var wrong = email == null ? "" : "<p>Wrong e-mail or password.</p>";
                return Html("Sign in", wrong + "<form method=\"get\" action=\"/login\">" + Field("email", "E-mail") + Field("password", "Password", "password") + "<button>Sign in</button></form>");
            });

            // Registration: a new account without a profile, then the same redirect.
            app.MapGet("/register", (string email, string password, string first_name, string last_name) =>
            {
                string problem = null;
                if (!string.IsNullOrWhiteSpace(email) && !string.IsNullOrEmpty(password))
                {
                    if (store.UserByEmail(email) == null)
                        return Results.Redirect(RedirectUrl + "?code=" + store.NewCode(store.AddUser(email.Trim(), first_name, last_name, password)));
                    problem = "<p>That e-mail already has an account.</p>";
                }
                return Html("Create your account", problem + "<form method=\"get\" action=\"/register\">" + Field("first_name", "First name") + Field("last_name", "Last name") +
                    Field("email", "E-mail") + Field("password", "Password", "password") + "<button>Register</button></form>");
            });

            foreach (var (path, title) in new[] { ("help", "Help"), ("about", "About"), ("privacy", "Privacy policy"), ("terms", "Terms of use"), ("restore-purchases", "Restore purchases") })
                app.MapGet("/" + path, () => Html(title, "<p>" + title + " of the daily devotional service.</p>"));

            // "More from the author": an author's blog posts.
            app.MapGet("/blog_posts/{authorId}", (string authorId) =>
            {
                var author = store.Author(authorId);
                return author == null ? Results.NotFound() :
                    Html(author.Name, string.Concat(author.BlogPosts.Select(p => $"<h2>{WebUtility.HtmlEncode(p.Title)}</h2><p>{WebUtility.HtmlEncode(p.Body)}</p>")));
            });

            // The page a shared devotion links to.
            app.MapGet("/devotions/{id}", (string id) =>
            {
                var devotion = store.Devotions.FirstOrDefault(d => d.Id == id);
                return devotion == null ? Results.NotFound() : Html(devotion.Title, $"<p>{WebUtility.HtmlEncode(devotion.Body)}</p><p><em>{WebUtility.HtmlEncode(devotion.Prayer)}</em></p>");
            });

            app.MapGet("/credits/{id}", (string id) =>
            {
                var devotion = store.Devotions.FirstOrDefault(d => d.Id == id);
                return devotion == null ? Results.NotFound() : Html("Photo by " + devotion.Credit, "");
            });

            // The page of one reader's subscription, where a subscription bought on the web is
            // managed.
            app.MapGet("/profiles/{profileId:int}/subscriptions/{subscriptionId:int}", (int profileId, int subscriptionId) =>
            {
                var subscription = store.Users.FirstOrDefault(u => u.Id == profileId)?.Subscriptions.FirstOrDefault(s => s.Id == subscriptionId);
                return subscription == null ? Results.NotFound() :
                    Html(store.Products.First(p => p.Id == subscription.Product).Name, $"<p>Valid until {subscription.ValidTo:yyyy-MM-dd}.</p><p>{(subscription.AutoRenew ? "Renews" : "Does not renew")} at its end.</p>");
            });

            var audio = Store.File("devotion.wav");
            var image = Store.File("image.png");
            app.MapGet("/audio/devotion.wav", () => Results.Bytes(audio, "audio/wav"));
            app.MapGet("/images/{name}", (string name) => Results.Bytes(image, "image/png"));
            app.MapGet("/photos/{name}", (string name) =>
                store.Photos.TryGetValue(name, out var photo) ? Results.Bytes(photo.Data, photo.Type) : Results.NotFound());
        }

        /// <summary>
        /// The remote log: a POST adds an entry under a generated key, a GET lists a collection.
        /// </summary>
        static void MapLog(WebApplication app, Store store)
        {
            app.MapPost("/firebase/{collection}.json", (string collection, JsonElement entry) =>
            {
                if (!store.Log.TryGetValue(collection, out var entries))
                    store.Log[collection] = entries = new Dictionary<string, JsonElement>();
                // Keys here are a dash and the store's shared counter, such as -1001 then -1002,
                // whereas Firebase's own REST API answers a POST with a generated 20-character
                // push key that sorts by time.
                var name = "-" + store.NextId();
                entries[name] = entry.Clone();
                return Results.Json(new { name });
            });
            app.MapGet("/firebase/{collection}.json", (string collection) =>
                Results.Json(store.Log.TryGetValue(collection, out var entries) ? entries : null));
        }

        #endregion

        #region Sign-in

        static void MapSignIn(WebApplication app, Store store)
        {
            var auth = app.MapGroup("/api/auth");

            auth.MapPost("/code", (JsonObject body) =>
            {
                var code = Text(body, "code") ?? "";
                if (!store.Codes.Remove(code, out var userId))
                    return Refuse(401, "The sign-in code is not valid. Sign in again.");
                return Results.Json(new { access_token = store.NewToken(store.Users.First(u => u.Id == userId)) });
            });

            // The Facebook token names the account ("fb-" + e-mail); a new account is made for
            // an e-mail the service does not know.
            auth.MapPost("/facebook", (JsonObject body) =>
            {
                var token = Text(body, "token") ?? "";
                if (!token.StartsWith("fb-") || !token.Contains('@'))
                    return Refuse(401, "Facebook did not accept the sign-in.");
                var email = token.Substring(3);
                var user = store.UserByEmail(email) ?? store.AddUser(email, email.Split('@')[0], "");
                return Results.Json(new { access_token = store.NewToken(user) });
            });

            auth.MapPost("/apple", (JsonObject body) =>
            {
                var appleId = Text(body, "user_id");
                var email = Text(body, "email");
                if (string.IsNullOrEmpty(appleId))
                    return Refuse(401, "Apple did not accept the sign-in.");
                var user = store.Users.FirstOrDefault(u => u.AppleUserId == appleId) ?? store.UserByEmail(email);
                if (user == null)
                {
                    if (string.IsNullOrEmpty(email))
                        return Refuse(422, "Sign in with Apple did not share an e-mail.");
                    user = store.AddUser(email, Text(body, "first_name"), Text(body, "last_name"));
                }
                user.AppleUserId = appleId;
                return Results.Json(new { access_token = store.NewToken(user) });
            });
        }

        #endregion

        #region Profile

        static void MapProfile(RouteGroupBuilder api, Store store)
        {
            api.MapGet("/me", (HttpContext context) => Results.Json(new { data = store.Json(Me(context)) }));

            // A trial, for a reader who never had a subscription.
            api.MapPost("/me/trial", (HttpContext context) =>
            {
                var user = Me(context);
                if (user.Subscriptions.Count > 0)
                    return Refuse(422, "A trial is only for readers who never had a subscription.");
                store.AddSubscription(user, store.Products.First(p => p.Id == "trial"), DateTime.UtcNow, false, false);
                return Results.Json(new { data = store.Json(user) });
            });

            api.MapGet("/usernames/{username}", (string username) =>
                Results.Json(new { exists = store.Users.Any(u => string.Equals(u.Profile?.Username, username, StringComparison.OrdinalIgnoreCase)) }));

            // User name, language and, when sent, the photo as a data URI.
            api.MapPut("/me/profile", (HttpContext context, JsonObject body) =>
            {
                var user = Me(context);
                var username = Text(body, "username")?.Trim();
                var language = Text(body, "language");
                if (string.IsNullOrEmpty(username) || username.Any(char.IsWhiteSpace))
                    return Refuse(422, "The user name must not be empty or contain spaces.");
                if (store.Users.Any(u => u != user && string.Equals(u.Profile?.Username, username, StringComparison.OrdinalIgnoreCase)))
                    return Refuse(422, "That user name is taken.");
                if (language != "en" && language != "es")
                    return Refuse(422, "The language must be en or es.");

                user.Profile ??= new Profile();
                user.Profile.Username = username;
                user.Profile.Language = language;
                var photo = body["image"]?["url"]?.GetValue<string>();
                if (photo != null)
                {
                    // data:image/jpg;base64,....
                    var comma = photo.IndexOf(',');
                    if (!photo.StartsWith("data:") || comma < 0 || !photo.Substring(0, comma).EndsWith(";base64"))
                        return Refuse(422, "The photo must be a data URI.");
                    var type = photo.Substring(5, comma - 12);
                    var name = $"{user.Id}-{store.NextId()}.{type.Split('/').Last()}";
                    store.Photos[name] = (type, Convert.FromBase64String(photo.Substring(comma + 1)));
                    user.Profile.Photo = name;
                }
                return Results.Json(new { data = store.Json(user) });
            });
        }

        #endregion

        #region Devotions, authors, verses, comments

        static void MapDevotions(RouteGroupBuilder api, Store store)
        {
            api.MapGet("/devotions", (string locale, int? page) =>
                Results.Json(Paged(store.Find(locale, null), page ?? 1, DevotionsPage, store.Json)));

            api.MapGet("/devotions/search", (string locale, string filter, int? page) =>
                Results.Json(Paged(store.Find(locale, filter ?? ""), page ?? 1, DevotionsPage, store.Json)));

            api.MapGet("/devotions/{id}", (string id) =>
            {
                var devotion = store.Devotions.FirstOrDefault(d => d.Id == id);
                return devotion == null ? Refuse(404, "That devotion was not found.") : Results.Json(new { data = store.Json(devotion) });
            });

            api.MapGet("/devotions/{id}/author", (string id) =>
            {
                var devotion = store.Devotions.FirstOrDefault(d => d.Id == id);
                return devotion == null ? Refuse(404, "That devotion was not found.") : Results.Json(new { data = store.Json(store.Author(devotion.Author)) });
            });

            api.MapGet("/authors/{id}/blog_posts", (string id) =>
            {
                var author = store.Author(id);
                return author == null ? Refuse(404, "That author was not found.") : Results.Json(new { data = author.BlogPosts.Select(store.Json) });
            });

            api.MapGet("/bible_verses/{id}", (string id) =>
            {
                var verse = store.VerseById(id);
                return verse == null ? Refuse(404, "That verse was not found.") : Results.Json(new { data = store.Json(verse) });
            });

            // Newest first.
            api.MapGet("/devotions/{id}/comments", (string id, int? page) =>
                Results.Json(Paged(store.Comments.Where(c => c.Devotion == id).OrderByDescending(c => c.Id), page ?? 1, CommentsPage, store.Json)));

            api.MapPost("/devotions/{id}/comments", (HttpContext context, string id, JsonObject body) =>
            {
                var user = Me(context);
                var text = Text(body, "body");
                if (store.Devotions.All(d => d.Id != id))
                    return Refuse(404, "That devotion was not found.");
                if (string.IsNullOrWhiteSpace(text))
                    return Refuse(422, "The comment is empty.");
                var comment = new Comment
                {
                    Id = store.NextId(),
                    Devotion = id,
                    Username = user.Profile?.Username ?? user.FirstName,
                    Photo = user.Profile?.Photo == null ? null : $"{store.BaseUrl}/photos/{user.Profile.Photo}",
                    Body = text
                };
                store.Comments.Add(comment);
                return Results.Json(new { data = store.Json(comment) }, statusCode: 201);
            });
        }

        #endregion

        #region Bookmarks

        static void MapBookmarks(RouteGroupBuilder api, Store store)
        {
            Bookmark Mine(HttpContext context, int id) => store.Bookmarks.FirstOrDefault(b => b.Id == id && b.UserId == Me(context).Id);

            api.MapGet("/bookmarks", (HttpContext context) =>
                Results.Json(new { data = store.Bookmarks.Where(b => b.UserId == Me(context).Id).OrderByDescending(b => b.Id).Select(store.Json) }));

            api.MapGet("/devotions/{id}/bookmarked", (HttpContext context, string id) =>
                Results.Json(new { bookmarked = store.Bookmarks.Any(b => b.UserId == Me(context).Id && b.Devotion == id) }));

            api.MapPost("/bookmarks", (HttpContext context, JsonObject body) =>
            {
                var user = Me(context);
                var devotionId = Text(body, "devotion_id");
                if (store.Devotions.All(d => d.Id != devotionId))
                    return Refuse(404, "That devotion was not found.");
                if (store.Bookmarks.Any(b => b.UserId == user.Id && b.Devotion == devotionId))
                    return Refuse(422, "This devotion is already in your bookmarks.");
                var bookmark = new Bookmark { Id = store.NextId(), UserId = user.Id, Devotion = devotionId, Notes = Text(body, "notes") ?? "", CreatedAt = DateTime.UtcNow };
                store.Bookmarks.Add(bookmark);
                return Results.Json(new { data = store.Json(bookmark) }, statusCode: 201);
            });

            api.MapPut("/bookmarks/{id:int}", (HttpContext context, int id, JsonObject body) =>
            {
                var bookmark = Mine(context, id);
                if (bookmark == null)
                    return Refuse(404, "That bookmark was not found.");
                bookmark.Notes = Text(body, "notes") ?? "";
                return Results.Json(new { data = store.Json(bookmark) });
            });

            api.MapDelete("/bookmarks/{id:int}", (HttpContext context, int id) =>
            {
                var bookmark = Mine(context, id);
                if (bookmark == null)
                    return Refuse(404, "That bookmark was not found.");
                store.Bookmarks.Remove(bookmark);
                return Results.Json(new { deleted = true });
            });

            api.MapGet("/bookmarks/{id:int}/devotion", (HttpContext context, int id) =>
            {
                var bookmark = Mine(context, id);
                return bookmark == null ? Refuse(404, "That bookmark was not found.") : Results.Json(new { devotion_id = bookmark.Devotion });
            });
        }

        #endregion

        #region Notifications

        static void MapNotifications(RouteGroupBuilder api, Store store)
        {
            api.MapGet("/notification_channels", (string locale, string type) =>
            {
                var channel = store.Channels.FirstOrDefault(c => c.Locale == locale && c.Type == type);
                return channel == null ? Refuse(404, "There is no such notification channel.") : Results.Json(new { data = store.Json(channel) });
            });

            // Push with the device's token, e-mail with an address, each on a channel.
            foreach (var kind in new[] { "push", "email" })
            {
                var push = kind == "push";
                api.MapGet("/notifications/" + kind, (HttpContext context) =>
                    Results.Json(new { enabled = (push ? Me(context).Push : Me(context).EmailNotification) != null }));

                api.MapPost("/notifications/" + kind, (HttpContext context, JsonObject body) =>
                {
                    var channelId = body?["channel_id"]?.GetValue<int>() ?? 0;
                    var address = Text(body, push ? "token" : "email");
                    if (store.Channels.All(c => c.Id != channelId || c.Type != (push ? "mobile_push" : "email")))
                        return Refuse(404, "There is no such notification channel.");
                    if (string.IsNullOrEmpty(address))
                        return Refuse(422, push ? "The device's token is missing." : "The e-mail address is missing.");
                    var subscription = new NotificationSubscription { ChannelId = channelId, Address = address };
                    if (push)
                        Me(context).Push = subscription;
                    else
                        Me(context).EmailNotification = subscription;
                    return Results.Json(new { enabled = true });
                });

                api.MapDelete("/notifications/" + kind, (HttpContext context) =>
                {
                    if (push)
                        Me(context).Push = null;
                    else
                        Me(context).EmailNotification = null;
                    return Results.Json(new { enabled = false });
                });
            }
        }

        #endregion

        #region Receipts

        /// <summary>
        /// A store's receipt for one of that store's products starts a mobile subscription.
        /// </summary>
        static void MapReceipts(RouteGroupBuilder api, Store store)
        {
            foreach (var shop in new[] { "google", "apple" })
            {
                api.MapPost("/receipts/" + shop, (HttpContext context, JsonObject body) =>
                {
                    var product = store.Products.FirstOrDefault(p => p.Store == shop && p.Id == Text(body, "product_id"));
                    if (product == null)
                        return Refuse(422, "The receipt is not for a product of this app.");
                    if (string.IsNullOrEmpty(Text(body, "purchase_token")))
                        return Refuse(422, "The receipt has no purchase token.");
                    var from = body["transaction_date"]?.GetValue<DateTime>() ?? DateTime.UtcNow;
                    store.AddSubscription(Me(context), product, from, true, body["auto_renewing"]?.GetValue<bool>() ?? false);
                    return Results.Json(new { valid = true });
                });
            }
        }

        #endregion
    }
}
