/*
 * Records each security check as a single entry with no timing. Intercept reads the caller's
 * source location from the stack at context.Depth and stores the resource, rule and granted flag
 * under a new Guid, which is also written to context.State. Enabled belongs to each instance; it
 * starts true and is switched by Disable and Enable. Records go into static storage read by
 * GetInterceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace NorbeVex.Introspection
{
    /// <summary>
    /// Intropection observer class for Security resource access.
    /// </summary>
    public class SecurityIntrospectionObserver : Library.ISecurityIntrospection
    {
        private bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Items collection for data availbale in the current context.
        /// </summary>
        static IntrospectionStorage<Guid, SecurityIntrospectionData> Items = new IntrospectionStorage<Guid, SecurityIntrospectionData>("Cello_SecurityIntrospection");
        /// <summary>
        /// Gets the interceptions.
        /// </summary>
        /// <returns></returns>
        public static ICollection<SecurityIntrospectionData> GetInterceptions()
        {
            // Returns a new list holding the records stored so far.
            return Items.Values.ToList();
        }

        public SecurityIntrospectionObserver()
        {
            Enabled = true;
        }

        /// <summary>
        /// Disables this instance.
        /// </summary>
        public void Disable()
        {
            Enabled = false;
        }

        /// <summary>
        /// Enables this instance.
        /// </summary>
        public void Enable()
        {
            Enabled = true;
        }

        /// <summary>
        /// Intercepts the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        public void Intercept(NorbeVex.Library.SecurityIntrospectionContext context)
        {
            // When disabled, nothing is stored and context.State is left as it was, so a caller
            // reading State sees its earlier value.
            if (!Enabled)
                return;

            // Depth picks the caller frame. The file and line are filled in only when debug
            // symbols are available.
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(context.Depth, true);
            MethodBase method = frame.GetMethod();
            // Methods without a declaring type get an empty type name.
            var typeName = method.DeclaringType != null ? method.DeclaringType.Name : string.Empty;
            var methodName = method.Name;
            var fileName = frame.GetFileName();
            var lineNumber = frame.GetFileLineNumber();

            var interceptData = new SecurityIntrospectionData
            {
                Id = Guid.NewGuid(),
                SourceInfo = new SourceInfo
                {
                    TypeName = typeName,
                    MethodName = methodName,
                    FileName = fileName,
                    LineNo = lineNumber
                },
                Resource = context.Resource,
                AuthorizationRule = context.AuthorizationRule,
                Granted = context.AccessStatus
            };
            // State is set before the record is stored, giving the caller the Guid under which the
            // record can be found.
            context.State = interceptData.Id;
            Items.Add(interceptData.Id, interceptData);
        }
    }
}
