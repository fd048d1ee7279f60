/*
 * Passes security checks and enable or disable requests to every registered ISecurityIntrospection
 * in registration order; with none registered, the calls do nothing.
 */
namespace NorbeVex.Library
{
    public class SecurityDispatcher
    {
        internal InternalDispatcher<ISecurityIntrospection> InternalDispatcher = new InternalDispatcher<ISecurityIntrospection>();

        public void Intercept(SecurityIntrospectionContext context)
        {
            InternalDispatcher.Dispatch(i => i.Intercept(context));
        }

        public void Disable()
        {
            InternalDispatcher.Dispatch(i => i.Disable());
        }

        public void Enable()
        {
            InternalDispatcher.Dispatch(i => i.Enable());
        }
    }
}
