/*
 * Lets a WS-Federation sign-in response posted in the form field wresult pass ASP.NET request
 * validation, and hands every other value to the default validator. A per-request flag in
 * HttpContext.Items records that the wresult check has begun, so a nested call for that field
 * accepts at once.
 */
using System;
using System.Web;
using System.Web.Util;

namespace NorbeVex.View
{
    public class CelloRequestValidator : RequestValidator
    {
        protected override bool IsValidRequestString(
        HttpContext context, string value,
        RequestValidationSource requestValidationSource,
        string collectionKey, out int validationFailureIndex)
        {

            validationFailureIndex = 0;

            if (requestValidationSource == RequestValidationSource.Form &&
                collectionKey.Equals("wresult", StringComparison.Ordinal))
            {
                // Parsing the form post reads the request form, which can call this validator
                // again for wresult; the flag set below makes that nested call return true instead
                // of parsing again.
                if (AlreadyValidating(context))
                {
                    return true;
                }
                StartValidating(context);

                // When the post parses as a sign-in response the flag stays set, so later wresult
                // checks in this request also pass.
                if (IsWsFedSigninResponse(context))
                {
                    return true;
                }

                // Clearing the flag on any other post lets the default check below judge wresult
                // like any other form value.
                EndValidating(context);
            }

            return base.IsValidRequestString(
                context, value, requestValidationSource,
                collectionKey, out validationFailureIndex);
        }

        private static bool AlreadyValidating(HttpContext context)
        {
            return (context.Items["__NorbeVexRequestValidatorInProgress"] != null);
        }

        private static void StartValidating(HttpContext context)
        {
            context.Items["__NorbeVexRequestValidatorInProgress"] = new object();
        }

        private static bool IsWsFedSigninResponse(HttpContext context)
        {
            return (Microsoft.IdentityModel.Protocols.WSFederation.WSFederationMessage.CreateFromFormPost(context.Request) is
                    Microsoft.IdentityModel.Protocols.WSFederation.SignInResponseMessage);
        }

        private static void EndValidating(HttpContext context)
        {
            context.Items["__NorbeVexRequestValidatorInProgress"] = null;
        }
    }
}
