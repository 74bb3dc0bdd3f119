// Stand-ins for the rest of what EvlaBex's phone code calls: XNA's MediaLibrary (saves pictures
// into a folder), Coding4Fun's InputPrompt, Windows.System.Launcher, the phone's
// System.Net.HttpUtility and IsolatedStorageSettings (saved to the app's isolated storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        /// <summary>
        /// The phone's Saved Pictures: a folder under the temporary folder.
        /// </summary>
        internal static string Folder = Path.Combine(Path.GetTempPath(), "EvlaBexPhone", "SavedPictures");

        public void SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(Folder);
            var file = Path.Combine(Folder, string.Join("_", name.Split(Path.GetInvalidFileNameChars())) + ".jpg");
            using (var output = File.Create(file))
                source.CopyTo(output);
            System.Windows.Phone.Record("picture saved: " + file + " (" + new FileInfo(file).Length + " bytes)");
        }
    }
}

namespace Coding4Fun.Toolkit.Controls
{
    public enum PopUpResult { Ok, Cancelled }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public T Result { get; internal set; }
        public TPopUpResult PopUpResult { get; internal set; }
    }

    /// <summary>
    /// A text prompt; the host shows the open one, types into it and closes it with OK or cancel.
    /// </summary>
    public class InputPrompt
    {
        internal static InputPrompt Open;

        public string Title { get; set; }
        public string Message { get; set; }
        public string Value { get; set; } = "";
        public TextWrapping MessageTextWrapping { get; set; }
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public Brush Overlay { get; set; }
        public bool IsCancelVisible { get; set; }
        public InputScope InputScope { get; set; }
        public event EventHandler<PopUpEventArgs<string, PopUpResult>> Completed;

        public void Show() { Open = this; }

        internal void Close(PopUpResult result)
        {
            Open = null;
            Completed?.Invoke(this, new PopUpEventArgs<string, PopUpResult> { Result = Value, PopUpResult = result });
        }
    }
}

namespace Windows.System
{
    public static class Launcher
    {
        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            global::System.Windows.Phone.Record("launch: " + uri);
            return Task.FromResult(true);
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string HtmlEncode(string html) { return WebUtility.HtmlEncode(html); }
        public static string HtmlDecode(string html) { return WebUtility.HtmlDecode(html); }
        public static string UrlEncode(string url) { return WebUtility.UrlEncode(url); }
        public static string UrlDecode(string url) { return WebUtility.UrlDecode(url); }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The app's settings. Save writes them, each with its type, to a file in the app's isolated
    /// storage; a launch of the app reads them back the first time they are used.
    /// </summary>
    public class IsolatedStorageSettings
    {
        private const string FileName = "ApplicationSettings.json";
        private static IsolatedStorageSettings _applicationSettings;
        private readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return _applicationSettings ?? (_applicationSettings = new IsolatedStorageSettings()); }
        }

        private IsolatedStorageSettings()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                    return;
                using (var stream = store.OpenFile(FileName, FileMode.Open))
                    foreach (var saved in JsonSerializer.Deserialize<Dictionary<string, string[]>>(stream))
                        Values[saved.Key] = saved.Value[0] == null ? null : JsonSerializer.Deserialize(saved.Value[1], Type.GetType(saved.Value[0], true));
            }
        }

        /// <summary>
        /// A new launch of the app: the settings are read again from the store.
        /// </summary>
        internal static void Launch() { _applicationSettings = null; }

        public object this[string key] { get { return Values[key]; } set { Values[key] = value; } }
        public bool Contains(string key) { return Values.ContainsKey(key); }

        public void Save()
        {
            var saved = new Dictionary<string, string[]>();
            foreach (var pair in Values)
                saved[pair.Key] = pair.Value == null ? new string[2] : new[] { pair.Value.GetType().AssemblyQualifiedName, JsonSerializer.Serialize(pair.Value, pair.Value.GetType()) };
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.CreateFile(FileName))
                JsonSerializer.Serialize(stream, saved);
        }
    }
}
