/*
 * Base Web API result for responses that carry a locale placeholder, which is replaced by the
 * current thread's culture name. The placeholder comes from the "LocalePlaceholder" setting, or
 * "{{lang}}" when that is unset. It is held in a static field that each constructor call
 * reassigns.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core.Ancilliary;

namespace NorbeVex.AuthServer.Core.Results
{
	public class BaseViewResult : IHttpActionResult
	{
		protected static string _lph;

        public virtual Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The base class builds no response. Subclasses override this to produce one.
            return null;
        }
        public BaseViewResult()
		{
			_lph = AppSettingHelpers.GetValue<string>("LocalePlaceholder") ?? "{{lang}}";
		}

		protected virtual string SetLocaleInResponse(string responseContent)
		{
			if (string.IsNullOrEmpty(responseContent))
			{
				return null;
			}
			if (!responseContent.Contains(_lph))
			{
				return responseContent;
			}
			// For example, lang="{{lang}}" under the culture en-GB becomes lang="en-GB". Every
			// occurrence is replaced.
			return responseContent.Replace(_lph, Thread.CurrentThread.CurrentCulture.Name);
		}
	}
}
