/*
 * Reads and writes XML text in per-user isolated storage and calls a rule web service
 * asynchronously to load and save rulesets and to fetch variable lists. Each service call builds a
 * fresh client through GetRuleServiceClient, attaches one completion handler and then starts the
 * request. Results therefore reach the caller only through its callback, which receives an error,
 * false or null on failure. A static slot holds the rule being edited for any code that reads it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using System.IO;
using NorbeVex.BusinessRules.UI.RuleServiceReference;
using RuleContext = NorbeVex.BusinessRules.UI.RuleServiceReference.RuleContext;
using ScreenContext = NorbeVex.BusinessRules.UI.RuleServiceReference.ScreenContext;
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;
using System.Windows;

namespace NorbeVex.BusinessRules.UI.Services
{
    /// <summary>
    /// Process-wide: the rule assigned last is what every reader sees until it is replaced.
    /// </summary>
    public static class IfThenRuleContext
    {
        public static NorbeVex.Rules.Core.ConditionActionRule CurrentRule { get; set; }
    }

    public class ServiceProxy
    {
        /// <summary>
        /// Returns an empty string when the file does not exist; otherwise the content is parsed
        /// and reserialized on one line without indentation, and text that is not well-formed XML
        /// makes XDocument.Load throw to the caller.
        /// </summary>
        public static string LoadXml(string fileName)
        {
            string xml = string.Empty;
            using (IsolatedStorageFile iStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (iStorageFile.FileExists(fileName))
                {
                    IsolatedStorageFileStream fileStream = iStorageFile.OpenFile(fileName, FileMode.Open, FileAccess.Read);
                    StreamReader sr = new StreamReader(fileStream);
                    XDocument xdoc = XDocument.Load(sr);
                    xml = xdoc.ToString(SaveOptions.DisableFormatting);
                    sr.Dispose();
                    fileStream.Dispose();
                }
            }
            return xml;
        }

        public static void SaveXml(string fileName, string xml)
        {
            using (IsolatedStorageFile iStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create replaces any existing file, so a save overwrites the previous
                // content rather than appending to it.
                IsolatedStorageFileStream fileStream = iStorageFile.OpenFile(fileName, FileMode.Create, FileAccess.Write);
                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xml));
                ms.WriteTo(fileStream);
                ms.Dispose();
                fileStream.Dispose();
            }
        }

        public static void GetRuleSet(string tenantId, string ruleName, Action<string, Exception> callback)
        {
            try
            {
                RuleServiceClient svc = GetRuleServiceClient();
                // The handler is attached before the call starts; on failure the callback gets an
                // empty string together with the error.
                svc.GetRulesetCompleted += delegate(object s, GetRulesetCompletedEventArgs e)
                {
                    if (e.Error == null)
                    {
                            callback(e.Result, null);
                    }
                    else
                    {
                        callback(string.Empty, e.Error);
                    }
                };
                svc.GetRulesetAsync(new RuleContext() { RulesetCode = ruleName,TenantId=tenantId});
            }
            catch (Exception ex)
            {
                // Exceptions thrown while creating the client or starting the call go to the
                // callback instead of propagating.
                callback(string.Empty, ex);
            }
        }

        private static RuleServiceClient GetRuleServiceClient()
        {
            var svc = new RuleServiceClient();
            // Without a WCFServiceURL setting, the client keeps its configured endpoint; a value
            // that is not an absolute URI makes new Uri throw.
            var wcfuri = System.Configuration.ConfigurationManager.AppSettings["WCFServiceURL"];
            if (!string.IsNullOrEmpty(wcfuri))
            {
                  if (new Uri(wcfuri).Scheme == "https")
                  {
                      var bind = new System.ServiceModel.BasicHttpBinding();
                      bind.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                      svc.Endpoint.Binding = bind;
                  }
                // The service file name is appended to the setting as is, so a trailing slash in
                // the setting would produce a doubled slash.
                svc.Endpoint.Address = new System.ServiceModel.EndpointAddress(wcfuri + "/RuleService.svc");
            }
            return svc;
        }

        public static void SaveRuleSet(string tenantId, string ruleName, string xml, Action<bool> callback)
        {
            try
            {
                var svc = GetRuleServiceClient();
                svc.SaveRulesetCompleted += delegate(object s, System.ComponentModel.AsyncCompletedEventArgs e)
                {
                    if (e.Error == null)
                    {
                        callback(true);
                    }
                    else
                    {
                        callback(false);
                    }
                };
                svc.SaveRulesetAsync(new RuleContext() { RulesetCode = ruleName, TenantId=tenantId }, xml);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication failures become false here; any other exception thrown while
                // starting the call propagates to the caller.
                callback(false);
            }
        }

        public static void GetVariablesList(ScreenContext screenContext, Action<List<IRuleVariable>> callback)
        {
            try
            {
                var svc = GetRuleServiceClient();
                svc.GetVariablesListCompleted += delegate(object s, GetVariablesListCompletedEventArgs e)
                {
                    // An error, a null or empty result, or XML that does not deserialize to a List
                    // of IRuleVariable all produce a null callback, because the as cast yields
                    // null on a type mismatch.
                    if (e.Error == null && !string.IsNullOrEmpty(e.Result))
                    {
                        var varList = XmlRepresentation.FromXML(e.Result) as List<IRuleVariable>;
                        callback(varList);
                    }
                    else
                    {
                        callback(null);
                    }
                };
                svc.GetVariablesListAsync(screenContext);
            }
            catch
            {
                callback(null);
            }
        }        
    }
}
