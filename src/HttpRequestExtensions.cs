/*
 * Adds a GetIp extension that returns the request's UserHostAddress unchanged.
 */
using System.Web;

namespace SMSPanel.Common.Extensions
{
    public static class HttpRequestExtensions
    {
        public static string GetIp(this HttpRequest request)
        {
            return request.UserHostAddress;
        }
    }
}
