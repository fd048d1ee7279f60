/*
 * Checks every incoming WCF message against the caller's permissions before the operation runs,
 * and throws if the check fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using NorbeVex.Library;

namespace NorbeVex.Services.WCF
{
    public class BLSecurityInspector : IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // The SOAP action is split on '/', and the segments at zero-based positions 3 and 4 go
            // to the permission check, so the action needs at least five segments; for example,
            // "a/b/c/Svc/Op" checks Svc and Op.
            List<string> actions = request.Headers.Action.Split('/').ToList();
            if (!BLSecurityManager.CheckPermission(actions[3], actions[4]))
                throw new UnauthorizedAccessException(string.Format(CultureInfo.InvariantCulture, "Your are not authorized to call this service operation {0}", string.Join("/", actions)));
            return null;
        }
        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }
}
