using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Parses enum names.
    /// </summary>
    public static class EnumUtility<T> where T : struct, Enum
    {
        /// <summary>
        /// The member named by the text, ignoring case; default(T) when the text names none.
        /// </summary>
        public static T Parse(string value)
        {
            return TryParse(value, default);
        }

        /// <summary>
        /// The member named by the text, ignoring case; the given default when the text is empty or names none.
        /// </summary>
        public static T TryParse(string value, T defaultValue)
        {
            return Enum.TryParse(value, true, out T result) && Enum.IsDefined(result) ? result : defaultValue;
        }
    }

    /// <summary>
    /// Extension methods for time stamps and tasks.
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// Local time of a Unix time stamp in seconds.
        /// </summary>
        public static DateTime ConvertToSystemDateTimeFromUnixTimeStamp(this long unixTime)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
        }

        /// <summary>
        /// Unix time stamp in seconds of the time; a time of unspecified kind counts as local.
        /// </summary>
        public static long ToUnixTimeStamp(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.Kind == DateTimeKind.Utc ? dateTime : DateTime.SpecifyKind(dateTime, DateTimeKind.Local)).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Waits for the task and returns its result.
        /// </summary>
        public static T GetAsyncResult<T>(this Task<T> task)
        {
            return task.ConfigureAwait(false).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Helpers for setting values and paths.
    /// </summary>
    public static class ExtensionUtility
    {
        /// <summary>
        /// The boolean the text holds, or the default when it holds none.
        /// </summary>
        public static bool GetBoolValueFromString(string value, bool defaultValue = false)
        {
            return bool.TryParse(value, out bool result) ? result : defaultValue;
        }

        /// <summary>
        /// The path without characters that are invalid in a path.
        /// </summary>
        public static string ToSafeFileName(string path)
        {
            return new string(path.Where(c => !Path.GetInvalidPathChars().Contains(c)).ToArray());
        }
    }

    /// <summary>
    /// Converts the device's proxy settings.
    /// </summary>
    public static class ProxyUtility
    {
        /// <summary>
        /// The proxy as a WebProxy, or null when no proxy is set.
        /// </summary>
        public static WebProxy ConvertProxyToWebProxy(ProxyDetails proxy)
        {
            if (proxy == null || string.IsNullOrEmpty(proxy.Address))
            {
                return null;
            }
            var webProxy = proxy.Port > 0 ? new WebProxy(proxy.Address, proxy.Port) : new WebProxy(proxy.Address);
            if (!string.IsNullOrEmpty(proxy.UserName))
            {
                webProxy.Credentials = new NetworkCredential(proxy.UserName, proxy.Password);
            }
            return webProxy;
        }
    }
}
