/*
 * Action filter that runs before the action and decrypts the selected arguments with
 * XOREncryption, replacing each non-null one with the string Decrypt returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NorbeVex.Library.Utilities;

namespace NorbeVex.View
{
    public class DecryptParameter : ActionFilterAttribute
    {
        /// <summary>
        /// Comma-separated argument names, matched exactly and case-sensitively; null or empty
        /// selects every argument.
        /// </summary>
        public string ParameterNames { get; set; }

        public override void OnActionExecuting(ActionExecutingContext ctx)
        {
            if (ctx.ActionParameters == null || ctx.ActionParameters.Count < 1)
            {
                return;
            }

            var IDs = string.IsNullOrEmpty(this.ParameterNames) ? null :
                this.ParameterNames.Split(new Char[] { ',' });

            // Keys are copied first because values are replaced inside the loop, which would
            // otherwise disturb enumeration of the live key collection.
            foreach (var key in new List<string>(ctx.ActionParameters.Keys))
            {
                if (IDs == null || IDs.Contains(key))
                {
                    if (ctx.ActionParameters[key] != null)
                    {
                        ctx.ActionParameters[key] = XOREncryption.Decrypt(ctx.ActionParameters[key].ToString ());
                    }
                }
            }
        }
    }
}
