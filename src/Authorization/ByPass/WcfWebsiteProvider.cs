/*
 * Finds which website a WCF web request came from by reading the Origin header from the current
 * WebOperationContext. GetCurrentWebsite is the entry point. GetWebsite gets the header through
 * ExtractOriginHost and logs it. A missing, blank or "null" value becomes Website.Unknown; any
 * other value is wrapped as is in a new Website.
 */
using System;
using System.Linq;
using System.Net;
using System.ServiceModel.Web;
using Lantevan.Lss.Common.DotNet4Emulation;
using Lantevan.Lss.Logic.Authorization.ByPass;
using NLog;

namespace Lantevan.Lss.Logic.Implementation.Authorization.ByPass
{
    public sealed class WcfWebsiteProvider : IWebsiteProvider
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const string NullOrigin = "null";
        private const string OriginHeader = "Origin";

        /// <summary>
        /// Any failure here is logged and rethrown as InvalidOperationException with the original
        /// as inner exception, including the case where there is no current context.
        /// </summary>
        public Website GetCurrentWebsite()
        {
            try
            {
                return GetWebsite(WebOperationContext.Current);
            }
            catch (Exception ex)
            {
                logger.Error("Ошибка при определении веб-сайта", ex);
                throw new InvalidOperationException(
                    "Не удалось определить веб-сайт.", ex);
            }
        }

        /// <summary>
        /// Contains uses default string equality, so the header name must match exactly, letter
        /// case included.
        /// </summary>
        private static bool HasKey(WebHeaderCollection httpHeaders, string key)
        {
            return httpHeaders.Keys.Cast<string>().Contains(key);
        }

        private static bool IsNullHost(string origin)
        {
            return StringUtils.IsNullOrWhiteSpace(origin) || string.Equals(origin, NullOrigin, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns an empty string rather than null when the header is absent, and IsNullHost then
        /// treats that as an unknown site.
        /// </summary>
        private string ExtractOriginHost(WebOperationContext context)
        {
            WebHeaderCollection headers = context.IncomingRequest.Headers;
            if (!HasKey(headers, OriginHeader))
            {
                return string.Empty;
            }
            return headers[OriginHeader];
        }

        private Website GetWebsite(WebOperationContext context)
        {
            string origin = ExtractOriginHost(context);
            logger.Debug("Адрес сайта-источника запроса: {0}", origin);
            if (IsNullHost(origin))
            {
                return Website.Unknown;
            }

            return new Website(origin);
        }
    }
}
