/*
 * HTTP module that enforces Basic authentication on every non-GET request. A missing header,
 * failed logon, or license or user error ends the request with a 401 and a Basic challenge; on
 * success the resulting principal becomes the request user.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Web;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.UserManagement;

namespace NorbeVex.Services.WCF
{
    public class BasicAuthHttpModule : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.AuthenticateRequest += app_AuthenticateRequest;
        }

        private void app_AuthenticateRequest(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;

            // GET requests skip authentication entirely and pass through with no user set here.
            if (app.Context.Request.HttpMethod == "GET")
                return;

            try
            {
                if (!app.Request.Headers.AllKeys.Contains("Authorization"))
                {
                    CreateNotAuthorizedResponse(app, 401, 001, "Please provide Authorization headers with your request.");
                    // CompleteRequest skips the rest of the pipeline, so the service operation
                    // never runs for an unauthenticated request.
                    app.CompleteRequest();
                }
                else
                {
                    string authHeader = app.Context.Request.Headers["Authorization"];
                    // Authenticate returns null for a malformed header, bad credentials, or a
                    // tenant without settings; all of these give the same 401 below.
                    app.Context.User = BasicAuthProvider.Authenticate(authHeader);

                    if (app.Context.User == null)
                    {
                        CreateNotAuthorizedResponse(app, 401, 001, "Logon failed. Username should be in 'tenantId/username' format. Password should be WCFSharedKey.");
                        app.CompleteRequest();
                    }
                }
            }
            catch (LicenseException les)
            {
                CreateNotAuthorizedResponse(app, 401, 001, "Logon failed. " + les.Message);
                app.CompleteRequest();
            }
            catch (UserDetailException ude)
            {
                CreateNotAuthorizedResponse(app, 401, 001, "Logon failed. " + ude.Message);
                app.CompleteRequest();
            }
        }

        private static void CreateNotAuthorizedResponse(HttpApplication app, int code, int subCode, string description)
        {
            HttpResponse resp = app.Context.Response;
            resp.StatusCode = code;
            resp.SubStatusCode = subCode;
            resp.StatusDescription = description;
            // The WWW-Authenticate: Basic header tells the client which scheme to retry with.
            resp.AppendHeader("WWW-Authenticate", "Basic");
        }

        public void Dispose()
        {
        }
    }
}
