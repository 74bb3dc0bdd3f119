// Stand-in for the EvlaBex web API server: a small working replacement on HttpListener that
// answers every call the base library's API makes, computed from seed.json and what was posted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace EvlaBex.ApiServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener Listener = new HttpListener();
        private readonly JsonObject Seed;
        private readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
        private readonly string Folder = AppContext.BaseDirectory;
        private readonly int PageSize;

        public string BaseAddress { get; private set; }

        /// <summary>
        /// Loads the seed, with "{base}" and "{host}" in it read as this server's own address, and starts
        /// answering on localhost at the port.
        /// </summary>
        public Server(int port)
        {
            BaseAddress = "http://localhost:" + port + "/";
            var seed = File.ReadAllText(Path.Combine(Folder, "seed.json")).Replace("{base}", BaseAddress).Replace("{host}", "localhost:" + port);
            Seed = JsonNode.Parse(seed).AsObject();
            PageSize = (int)Seed["PageSize"];
            Listener.Prefixes.Add(BaseAddress);
            Listener.Start();
            Listener.BeginGetContext(OnContext, null);
        }

        public static void Main(string[] args)
        {
            using (var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 5080))
            {
                Console.WriteLine("EvlaBex API stand-in on " + server.BaseAddress + "; Enter or end of input stops it.");
                if (Console.ReadLine() == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            Listener.Close();
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = Listener.EndGetContext(ar);
                Listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }

            var response = context.Response;
            try
            {
                int status = 200;
                object answer;
                lock (Seed)
                    answer = Answer(context.Request, ref status);
                var bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(answer as string ?? ((JsonNode)answer).ToJsonString());
                response.StatusCode = status;
                response.ContentType = answer is byte[] ? (context.Request.Url.AbsolutePath.EndsWith(".png") ? "image/png" : "audio/wav") : "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                var bytes = Encoding.UTF8.GetBytes(ex.Message);
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }

        /// <summary>
        /// One answer a route: a JSON node, a message (with a failing status) or a file's bytes.
        /// </summary>
        private object Answer(HttpListenerRequest request, ref int status)
        {
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            int page;
            if (!int.TryParse(request.QueryString["page"], out page))
                page = 1;
            JsonObject body = null;
            if (request.HttpMethod == "POST")
                using (var reader = new StreamReader(request.InputStream))
                    body = JsonNode.Parse(reader.ReadToEnd()).AsObject();

            switch (parts[0])
            {
                case "featured":
                    return Page(Where("Articles", "Featured", true), page);
                case "categories":
                case "brands":
                case "forums":
                    var list = parts[0] == "categories" ? "Categories" : parts[0] == "brands" ? "Brands" : "Forums";
                    if (parts.Length == 1)
                        return new JsonObject { ["All"] = new JsonArray(Items(list).Select(Copy).ToArray()) };
                    var key = list == "Categories" ? "CategoryId" : list == "Brands" ? "BrandId" : "ForumId";
                    int id = int.Parse(parts[1]);
                    if (!Items(list).Any(i => (int)i["Id"] == id))
                        return Fail(ref status, 404, list.TrimEnd('s') + " " + id + " was not found.");
                    return Page(Where("Articles", key, id), page);
                case "galleries":
                    return Page(Items("Galleries"), page);
                case "videos":
                    return Page(Items("Videos"), page);
                case "podcasts":
                    return Page(Items("Podcasts"), page);
                case "articles":
                    return Comments(long.Parse(parts[1]), body, ref status);
                case "login":
                    return Login(body, ref status);
                case "logout":
                    Sessions.Remove((string)body["SessionKey"] ?? string.Empty);
                    return new JsonObject();
                case "media":
                    if (parts[1] == "podcast.wav")
                        return Silence((int)Seed["PodcastSeconds"]);
                    return File.ReadAllBytes(Path.Combine(Folder, "media", Path.GetFileName(parts[1])));
            }
            return Fail(ref status, 404, "No such call: " + request.Url.AbsolutePath);
        }

        private object Comments(long articleId, JsonObject body, ref int status)
        {
            if (!Items("Articles").Any(a => (long)a["Id"] == articleId))
                return Fail(ref status, 404, "Article " + articleId + " was not found.");
            var comments = Where("Comments", "ArticleId", articleId);
            if (body == null)
                return new JsonObject { ["AllComments"] = new JsonArray(comments.Select(c => (JsonNode)new JsonObject { ["Comment"] = Copy(c) }).ToArray()) };

            string userName;
            if (!Sessions.TryGetValue((string)body["SessionKey"] ?? string.Empty, out userName))
                return Fail(ref status, 401, "You must be logged in to comment.");
            var parentId = (long?)body["ParentId"];
            if (parentId.HasValue && !comments.Any(c => (long)c["Id"] == parentId.Value))
                return Fail(ref status, 400, "Comment " + parentId + " is not on article " + articleId + ".");
            var text = (string)body["Body"];
            if (string.IsNullOrWhiteSpace(text))
                return Fail(ref status, 400, "A comment needs a body.");

            var comment = new JsonObject
            {
                ["Id"] = Items("Comments").Select(c => (long)c["Id"]).DefaultIfEmpty(0).Max() + 1,
                ["ArticleId"] = articleId,
                ["ParentId"] = parentId,
                ["Title"] = text.Length > 30 ? text.Substring(0, 30) : text,
                ["Body"] = text,
                ["UserName"] = userName,
                ["CreatedOn"] = DateTime.Now.ToString("s")
            };
            Seed["Comments"].AsArray().Add(comment);
            return Copy(comment);
        }

        private object Login(JsonObject body, ref int status)
        {
            var user = Items("Users").FirstOrDefault(u => (string)u["UserName"] == (string)body["UserName"]);
            if (user == null || (string)user["Password"] != (string)body["Password"])
                return Fail(ref status, 401, "Wrong user name or password.");
            var key = Guid.NewGuid().ToString("N");
            Sessions[key] = (string)user["UserName"];
            return new JsonObject { ["SessionKey"] = key };
        }

        /// <summary>
        /// A WAV file of silence, 8-bit mono at 2000 samples a second, the seconds long.
        /// </summary>
        private static byte[] Silence(int seconds)
        {
            int samples = 2000 * seconds;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + samples);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(2000);
            writer.Write(2000);
            writer.Write((short)1);
            writer.Write((short)8);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(samples);
            writer.Write(Enumerable.Repeat((byte)128, samples).ToArray());
            return stream.ToArray();
        }

        private IEnumerable<JsonNode> Items(string list)
        {
            return Seed[list].AsArray();
        }

        private List<JsonNode> Where<T>(string list, string key, T value)
        {
            return Items(list).Where(i => i[key] != null && i[key].GetValue<T>().Equals(value)).ToList();
        }

        /// <summary>
        /// Page N (from 1) of PageSize items; a page past the end comes back empty.
        /// </summary>
        private JsonObject Page(IEnumerable<JsonNode> items, int page)
        {
            var all = items.ToList();
            return new JsonObject
            {
                ["CurrentPage"] = page,
                ["TotalPages"] = Math.Max(1, (all.Count + PageSize - 1) / PageSize),
                ["Entries"] = new JsonArray(all.Skip((page - 1) * PageSize).Take(PageSize).Select(Copy).ToArray())
            };
        }

        private static JsonNode Copy(JsonNode node)
        {
            return node.DeepClone();
        }

        private static string Fail(ref int status, int code, string message)
        {
            status = code;
            return message;
        }
    }
}
