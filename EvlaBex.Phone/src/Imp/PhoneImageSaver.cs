/*
 * Downloads an image and stores it in the application's isolated storage under a name derived from
 * its URI, then reports either the local isostore URI or the error through caller-supplied
 * callbacks. The callbacks travel with the request as its user state and are picked up in the
 * completion handler.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net;

namespace EvlaBex.Phone.Imp
{
    public static class PhoneImageSaver
    {
        /// <summary>
        /// Per-request bundle passed to OpenReadAsync as user state, so the shared static handler
        /// knows which URI and which callbacks belong to each download.
        /// </summary>
        class RequestState
        {
            public Uri OriginalUri { get; set; }
            public Action<Uri> OnFinished { get; set; }
            public Action<Exception> OnError { get; set; }
        }

        public static void Save(Uri uri, Action<Uri> OnFinished, Action<Exception> OnError)
        {
            // A new WebClient per call lets several saves run at once without sharing state.
            var requestor = new WebClient();
            requestor.OpenReadCompleted += WebClient_OpenReadCompleted;
            var userState = new RequestState { OriginalUri = uri, OnFinished = OnFinished, OnError = OnError };
            requestor.OpenReadAsync(uri, userState);
        }

        private static void WebClient_OpenReadCompleted(object sender, System.Net.OpenReadCompletedEventArgs e)
        {
            var userState = e.UserState as RequestState;
            try
            {
                var file = GetFileName(userState.OriginalUri);
                // Reading Result rethrows any download error, which lands in the catch and goes to
                // OnError before the old file is touched.
                using (var fileResult = e.Result)
                using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Create overwrites an earlier copy saved from the same URI.
                    using (var isoStream = new IsolatedStorageFileStream(file, System.IO.FileMode.Create, storage))
                    {
                        fileResult.CopyTo(isoStream);
                        fileResult.Close();
                        isoStream.Close();
                    }
                }
                // The isostore: scheme lets the saved file be referenced as an image URI, as
                // PhonePinner does for tile backgrounds.
                var result = new Uri(string.Format("isostore:{0}", file), UriKind.Absolute);
                userState.OnFinished(result);
            }
            catch (Exception ex)
            {
                userState.OnError(ex);
            }
        }

        private static string GetFileName(Uri originalUri)
        {
            // Equal URI strings give equal names, so saving the same image again replaces its
            // file; /Shared/ShellContent is the isolated-storage folder the phone shell reads
            // local tile images from.
            return string.Format("/Shared/ShellContent/{0}.png", originalUri.ToString().GetHashCode());
        }

    }


}
