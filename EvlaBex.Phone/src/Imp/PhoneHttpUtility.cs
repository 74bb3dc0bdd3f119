/*
 * Passes HTML and URL encoding and decoding straight to System.Net.HttpUtility, so shared code can
 * reach them through IHttpUtility.
 */
using System.Net;
using EvlaBex.Base.Platform;

namespace EvlaBex.Phone.Imp
{
    public class PhoneHttpUtility : IHttpUtility
    {
        public string HtmlDecode(string value)
        {
            return HttpUtility.HtmlDecode(value);
        }

        public string UrlDecode(string value)
        {
            return HttpUtility.UrlDecode(value);
        }

        public string UrlEncode(string value)
        {
            return HttpUtility.UrlEncode(value);
        }
    }

}
