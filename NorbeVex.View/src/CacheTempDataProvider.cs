using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using NorbeVex.Library;

namespace NorbeVex.View
{
    /// <summary>
    /// Provides the custom MVC temp data provider. Stores data in HttpCache.
    /// </summary>
    public class CacheTempDataProvider : ITempDataProvider
    {
        private const string CookieName = "TempData";

        private const string TempDataCacheKey = "TempData";

        /// <summary>
        /// Initializes a new instance of the CacheTempDataProvider class.
        /// </summary>
        public CacheTempDataProvider()
        {
        }

        /// <summary>
        /// Loads data from temp cache.
        /// </summary>
        public IDictionary<string, object> LoadTempData(ControllerContext controllerContext)
        {
            // Read once: the entry is removed as soon as it is loaded, so its values reach only
            // the next request that sends the cookie.
            string uniqueIdFromCookie = GetUniqueIdFromCookie(controllerContext);
            IDictionary<string, object> fromCache = GetFromCache(uniqueIdFromCookie);
            RemoveFromCache(uniqueIdFromCookie);
            // GetFromCache gives null when the cached object is not a Dictionary, and an empty
            // dictionary is returned in that case.
            return fromCache ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Adds data to the cache.
        /// </summary>
        public void SaveTempData(ControllerContext controllerContext, IDictionary<string, object> values)
        {
            // Nothing is stored when the response suppresses content, and the values loaded for
            // this request are then dropped.
            if (controllerContext.HttpContext.Response.SuppressContent)
            {
                return;
            }
            
            HttpCookie forRemoving = new HttpCookie(CookieName);
            forRemoving.HttpOnly = true;

            // If there is no data to save, we delete the cookie
            if (values.Count == 0)
            {
                // A past expiry tells the browser to delete the cookie.
                forRemoving.Expires = DateTime.Now.AddDays(-1d);
                forRemoving.Value = string.Empty;
                controllerContext.HttpContext.Response.Cookies.Set(forRemoving);
            }
            else
            {
                // Each save gets a fresh GUID, so its values live under their own cache key,
                // "TempData" plus the id.
                string uniqueIdFromCookie = Guid.NewGuid().ToString();
                AddToCache(uniqueIdFromCookie, values);
                forRemoving.Value = uniqueIdFromCookie;

                // Cookie write failures are logged, not thrown. The cached values then have no
                // cookie pointing to them.
                try
                {
                    // Remove then Add, so only one TempData cookie goes out in this response.
                    controllerContext.HttpContext.Response.Cookies.Remove(CookieName);
                    controllerContext.HttpContext.Response.Cookies.Add(forRemoving);
                }
                catch (InvalidOperationException ex)
                {
                    ExceptionService.HandleException(ex, null);
                }
                catch (HttpException ex)
                {
                    ExceptionService.HandleException(ex, null);
                }
            }
        }

        /// <summary>
        /// Gets the unique cookie identification of the request, or an empty string if there is none.
        /// </summary>
        private static string GetUniqueIdFromCookie(ControllerContext controllerContext)
        {
            HttpCookie cookie = controllerContext.HttpContext.Request.Cookies[CookieName];
            if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
            {
                return cookie.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Adds the given values to the cache.
        /// </summary>
        private static void AddToCache(string uniqueId, IDictionary<string, object> value)
        {
            CelloCacheManager.AddToCache(TempDataCacheKey + uniqueId, value);
        }

        /// <summary>
        /// Gets an item from the cache, returns a new instance of dictionary, if the item does not exist.
        /// </summary>
        private static IDictionary<string, object> GetFromCache(string uniqueId)
        {
            // An empty id means there was no cookie, so the cache is not queried.
            if (!string.IsNullOrEmpty(uniqueId))
            {
                object data = CelloCacheManager.GetData(TempDataCacheKey + uniqueId);

                if (data != null)
                    return data as Dictionary<string, object>;
            }
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Removes the given cache item.
        /// </summary>
        private static void RemoveFromCache(string uniqueId)
        {
            if (!string.IsNullOrEmpty(uniqueId))
            {
                CelloCacheManager.RemoveFromCache(TempDataCacheKey + uniqueId);
            }
        }
    }
}
