/*
 * Exposes HTTP GET actions under the "cache" prefix that empty the server's in-memory caches.
 * There is one action per cache group, plus a Clear action that runs them all. Each single-cache
 * action flushes inside a try block. On an exception it hands the error to ExceptionService on a
 * background task and answers with an ErrorResult; otherwise it returns a localized success
 * message. Clear flushes the resource manager directly, then calls the other actions as ordinary
 * methods in a fixed order.
 */
using NorbeVex.AuthorizationServer.Localization;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Results.Errors;
using NorbeVex.AuthServer.Core.Services.CacheServices;
using NorbeVex.AuthServer.Core.Services.Clients;
using NorbeVex.Library;

namespace NorbeVex.AuthorizationServer.Controllers
{
    [RoutePrefix("cache")]
    public class CacheController : ApiController
    {
        [HttpGet]
        public IHttpActionResult Clear()
        {
            // This call sits outside any try block, so an exception here leaves Clear before any
            // other cache is touched. The results returned by the calls below are not inspected.
            // Each one logs its own failure, and Clear still answers with the general success
            // message.
            AuthServerResourceManager.Flush();

            FlushObjectCache();

            FlushResourcesCache();

            FlushAppSettings();

            ClearUserCache();

            return Ok(CacheResource.msg_CacheClearSuccess);
        }
        [HttpGet]
        [Route("clearresourcecache")]
        public IHttpActionResult ClearResourceCache()
        {
            try
            {
                AuthServerResourceManager.Flush();
            }
            catch (System.Exception exception)
            {
                // The logging task is started but not awaited, so the error response is sent
                // without waiting for the exception to be recorded.
                Task.Run(() => ExceptionService.HandleException(exception, "AuthServerLogger"));
                return new ErrorResult(CacheResource.ex_CacheClearFail);
            }

            return Ok(CacheResource.msg_RsrcCacheClearSuccess);
        }
        [HttpGet]
        [Route("clearusercache")]
        public IHttpActionResult ClearUserCache()
        {
            try
            {
                CelloUserCacheService.Flush();
            }
            catch (System.Exception exception)
            {
                Task.Run(() => ExceptionService.HandleException(exception, "AuthServerLogger"));
                return new ErrorResult(CacheResource.ex_CacheClearFail);
            }

            return Ok(CacheResource.msg_UserCacheClearSuccess);
        }
        [HttpGet]
        [Route("clearobjectcache")]
        public IHttpActionResult FlushObjectCache()
        {
            try
            {
                // The three flushes run in order inside one try block. If one throws, the ones
                // after it are skipped and the whole action reports failure.
                AuthenticationProvidersCacheService.Flush();

                AuthenticationTypesCacheService.Flush();

                ClientCacheService.Flush();
            }
            catch (System.Exception exception)
            {
                Task.Run(() => ExceptionService.HandleException(exception, "AuthServerLogger"));
                return new ErrorResult(CacheResource.ex_CacheClearFail);
            }

            return Ok(CacheResource.msg_ObjCacheClearSuccess);
        }

        [HttpGet]
        [Route("clearstaticresourcecache")]
        public IHttpActionResult FlushResourcesCache()
        {
            try
            {
                StaticResourceHelpers.Flush();

                // Re-initialises straight after flushing, so the static resources are reloaded
                // before the success response. A failure in either step yields the same error
                // result.
                StaticResourceHelpers.Init();
            }
            catch (System.Exception exception)
            {
                Task.Run(() => ExceptionService.HandleException(exception, "AuthServerLogger"));
                return new ErrorResult(CacheResource.ex_CacheClearFail);
            }

            return Ok(CacheResource.msg_RsrcCacheClearSuccess);
        }

        [HttpGet]
        [Route("clearapplicationsettings")]
        public IHttpActionResult FlushAppSettings()
        {
            try
            {
                AppSettingHelpers.Flush();
            }
            catch (System.Exception exception)
            {
                Task.Run(() => ExceptionService.HandleException(exception, "AuthServerLogger"));
                return new ErrorResult(CacheResource.ex_CacheClearFail);
            }

            return Ok(CacheResource.msg_AppCacheClearSuccess);
        }
    }
}
