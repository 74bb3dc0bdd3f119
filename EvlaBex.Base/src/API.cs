/*
 * Wraps each web API call as a path and, for writes, an anonymous body, and passes both to Send.
 * Send picks GET or POST by whether a body is given, parses the JSON answer into the type the
 * callback expects, and hands the result or the exception to the UI thread. The session key lives
 * only in the platform's local storage. SessionKey reads it back for IsLoggedIn, AddComment and
 * Logout, while Login and Logout write it through UseSessionKey.
 */
using System;
using System.Net.Http;
using System.Text;
using EvlaBex.Base.Platform;
using Newtonsoft.Json;

namespace EvlaBex.Base
{
    /// <summary>
    /// Calls of the EvlaBex web API. Each answer or failure comes back on the UI thread, through
    /// onFinished or onError.
    /// </summary>
    public static class API
    {
        /// <summary>
        /// Key under which the session key is stored in the local storage.
        /// </summary>
        private const string SESSION_KEY = "API.SessionKey";
        /// <summary>
        /// One client serves every request; Send disposes each response but never the client.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Where the web API answers; a setting that a host or a test points elsewhere.
        /// </summary>
        public static Uri BaseAddress { get; set; }

        static API()
        {
            BaseAddress = new Uri("http://localhost:5080/");
        }

        public static bool IsLoggedIn
        {
            // True for any stored non-empty string; the key is not checked with the server.
            get { return !string.IsNullOrEmpty(SessionKey); }
        }

        private static string SessionKey
        {
            get
            {
                string key = null;
                // key is filled only if LoadSetting calls onLoaded before it returns. An error is
                // dropped, and a missing or non-string value leaves null.
                Factory.LocalStorage.LoadSetting(SESSION_KEY, value => key = value as string, error => { });
                return key;
            }
        }

        #region Articles
        public static void GetFeatured(int page, Action<APIResponse<ArticleEntry>> onFinished, Action<Exception> onError)
        {
            // The page number goes straight into the query, e.g. page 2 requests featured?page=2.
            Send("featured?page=" + page, null, onFinished, onError);
        }

        public static void GetCategoryEntries(int page, int categoryId, Action<APIResponse<ArticleEntry>> onFinished, Action<Exception> onError)
        {
            Send("categories/" + categoryId + "/entries?page=" + page, null, onFinished, onError);
        }

        public static void GetBrandEntries(int page, int brandId, Action<APIResponse<ArticleEntry>> onFinished, Action<Exception> onError)
        {
            Send("brands/" + brandId + "/entries?page=" + page, null, onFinished, onError);
        }

        public static void GetForumEntries(int page, int forumId, Action<APIResponse<ArticleEntry>> onFinished, Action<Exception> onError)
        {
            Send("forums/" + forumId + "/entries?page=" + page, null, onFinished, onError);
        }

        public static void GetCategories(Action<APIList<Category>> onFinished, Action<Exception> onError)
        {
            Send("categories", null, onFinished, onError);
        }

        public static void GetBrands(Action<APIList<Brand>> onFinished, Action<Exception> onError)
        {
            Send("brands", null, onFinished, onError);
        }

        public static void GetForums(Action<APIList<Forum>> onFinished, Action<Exception> onError)
        {
            Send("forums", null, onFinished, onError);
        }
        #endregion

        #region Media
        public static void GetGalleries(int page, Action<APIResponse<GalleryEntry>> onFinished, Action<Exception> onError)
        {
            Send("galleries?page=" + page, null, onFinished, onError);
        }

        public static void GetVideos(int page, Action<APIResponse<VideoEntry>> onFinished, Action<Exception> onError)
        {
            Send("videos?page=" + page, null, onFinished, onError);
        }

        public static void GetPodcasts(int page, Action<APIResponse<PodcastEntry>> onFinished, Action<Exception> onError)
        {
            Send("podcasts?page=" + page, null, onFinished, onError);
        }
        #endregion

        #region Comments
        public static void GetComments(long articleId, Action<CommentsResponse> onFinished, Action<Exception> onError)
        {
            Send("articles/" + articleId + "/comments", null, onFinished, onError);
        }

        public static void AddComment(long articleId, long? parentId, string body, Action<Comment> onFinished, Action<Exception> onError)
        {
            // The anonymous object serializes as SessionKey, ParentId and Body. SessionKey is read
            // from storage here, so a logged-out user sends null.
            Send("articles/" + articleId + "/comments", new { SessionKey, ParentId = parentId, Body = body }, onFinished, onError);
        }
        #endregion

        #region Session
        /// <summary>
        /// Trades a user name and password for a session key, which is kept in the local storage.
        /// </summary>
        public static void Login(string userName, string password, Action onFinished, Action<Exception> onError)
        {
            // The explicit LoginResult type tells Send how to parse the answer, since this
            // callback needs only its SessionKey.
            Send<LoginResult>("login", new { UserName = userName, Password = password }, result =>
            {
                // onFinished runs only after the key is stored, so a caller that then reads
                // IsLoggedIn sees the new key; a storage failure goes to onError.
                UseSessionKey(result.SessionKey, onFinished, onError);
            }, onError);
        }

        /// <summary>
        /// Forgets the session key here and at the server.
        /// </summary>
        public static void Logout(Action onFinished, Action<Exception> onError)
        {
            // The anonymous body reads SessionKey now, before the next line clears it, so the
            // server is sent the old key. The server's answer and any error are ignored, and the
            // local key is cleared whatever happens.
            Send<object>("logout", new { SessionKey }, result => { }, error => { });
            UseSessionKey(null, onFinished, onError);
        }

        public static void UseSessionKey(string sessionKey, Action onFinished, Action<Exception> onError)
        {
            // A null key, as Logout passes, makes IsLoggedIn false afterwards.
            Factory.LocalStorage.StoreSetting(SESSION_KEY, sessionKey, onFinished, onError);
        }

        private class LoginResult
        {
            public string SessionKey { get; set; }
        }
        #endregion

        /// <summary>
        /// GETs the path, or POSTs the body as JSON when there is one, and reads the answer as
        /// JSON. A status other than success fails with the server's text as the message.
        /// </summary>
        private static async void Send<T>(string path, object body, Action<T> onFinished, Action<Exception> onError)
        {
            // Declared outside the try so that onFinished is called after it, leaving the catch to
            // cover only the request and the parsing.
            T result;
            try
            {
                // A null body chooses GET; any other body, even an empty anonymous object, chooses
                // POST.
                var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, new Uri(BaseAddress, path));
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                // ConfigureAwait(false) lets the rest run off the UI thread, which is why both
                // outcomes are handed over through UI.Invoke.
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The body is read before the status check so the server's text can become the
                    // exception message.
                    if (!response.IsSuccessStatusCode)
                        throw new HttpRequestException(text);
                    result = JsonConvert.DeserializeObject<T>(text);
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether network, status or JSON, goes to onError on the UI thread,
                // and onFinished is skipped.
                UI.Invoke(() => onError(ex));
                return;
            }
            UI.Invoke(() => onFinished(result));
        }
    }
}
