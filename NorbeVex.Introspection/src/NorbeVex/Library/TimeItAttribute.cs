
using System;
using System.Web.Mvc;

namespace NorbeVex.Library
{
    #region Time Duration Attribute
    /// <summary>
    /// Time duration calculation of an action.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class TimeItAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// One dispatcher instance is shared by every use of this attribute.
        /// </summary>
        private static PerformanceDispatcher _dispatcher = Introspection.Dispatchers.PerformanceDispatcher;
        /// <summary>
        /// Called before the action method executes.
        /// </summary>
        /// <param name="ctx">The ctx.</param>
        public override void OnActionExecuting(ActionExecutingContext ctx)
        {
            string actionName = ctx.ActionDescriptor.ActionName;
            string controllerName = ctx.ActionDescriptor.ControllerDescriptor.ControllerName;
            var context = new PerformanceIntrospectionContext()
            {
                MethodName = actionName,
                TypeName = controllerName
            };

            // The context passed here must be the same object handed to StopIntercept, since the
            // timer key travels in its State. MVC may reuse one filter instance across requests,
            // so the context is kept in the request's items, not in a field.
            ctx.HttpContext.Items[this] = context;
            _dispatcher.StartIntercept(context);
        }

        /// <summary>
        /// Called after the action method executes.
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            var context = (PerformanceIntrospectionContext)filterContext.HttpContext.Items[this];
            // A null exception means the action completed and the record is marked successful.
            context.Exception = filterContext.Exception;
            _dispatcher.StopIntercept(context);
        }
    }
    #endregion 
}
