/*
 * Reads and writes application settings in isolated storage, reporting results through callbacks
 * instead of return values. Any exception raised inside the try, including one thrown by the
 * success callback itself, is passed to the error callback.
 */
using System;
using System.Linq;
using EvlaBex.Base.Platform;
using System.IO.IsolatedStorage;

namespace EvlaBex.Phone.Imp
{
    public class PhoneLocalStorage : ILocalStorage
    {
        /// <summary>
        /// A missing key reports null, so a stored null and an absent key look the same to the
        /// caller.
        /// </summary>
        public void LoadSetting(string key, Action<object> onLoaded, Action<Exception> onError)
        {
            try
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(key))
                {
                    var value = IsolatedStorageSettings.ApplicationSettings[key];
                    onLoaded(value);
                }
                else
                {
                    onLoaded(null);
                }
            }
            catch (Exception ex)
            {
                onError(ex);
            }
        }

        public void StoreSetting(string key, object value, Action onFinished, Action<Exception> onError)
        {
            try
            {
                // The indexer adds the key if it is new and replaces the value if the key already
                // exists.
                IsolatedStorageSettings.ApplicationSettings[key] = value;
                // Save writes the settings to storage at once rather than leaving the change only
                // in memory.
                IsolatedStorageSettings.ApplicationSettings.Save();
                onFinished();
            }
            catch (Exception ex)
            {
                onError(ex);
            }
        }
    }

}
