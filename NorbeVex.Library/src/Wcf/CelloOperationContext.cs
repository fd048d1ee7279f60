using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace NorbeVex.Library.Wcf
{
    /// <summary>
    /// NorbeVex base implementation for Operation context.
    /// </summary>
    public class CelloOperationContext : IExtension<OperationContext>
    {
        /// <summary>
        /// Outside a WCF operation there is one instance per thread, and it lives as long as the
        /// thread. Its items therefore persist across calls made on that thread.
        /// </summary>
        [System.ThreadStatic]
        private static CelloOperationContext tempContext;
        private readonly IDictionary items;
        private CelloOperationContext()
        {
            // The map is exposed as a non-generic IDictionary but is keyed by string. Adding a
            // non-string key throws ArgumentException.
            this.items = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>The items.</value>
        public IDictionary Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>The current.</value>
        public static CelloOperationContext Current
        {
            get
            {
                if (OperationContext.Current == null)
                    return tempContext ?? (tempContext = new CelloOperationContext());

                // Inside an operation, the instance is stored in that operation's extensions and
                // created on first access. Its items last only for that operation.
                CelloOperationContext context = OperationContext.Current.Extensions.Find<CelloOperationContext>();
                if (context == null)
                {
                    context = new CelloOperationContext();
                    OperationContext.Current.Extensions.Add(context);
                }
                return context;
            }
        }

        /// <summary>
        /// Attaches the specified owner.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public void Attach(OperationContext owner)
        {
        }

        /// <summary>
        /// Detaches the specified owner.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public void Detach(OperationContext owner)
        {
        }
    }

    public class HeaderConstants
	{
		public const string ScopeHeader = "Scopes";
		/// <summary>
		/// ScopeHeaderNamespace
		/// </summary>
		public const string ScopeHeaderNamespace = "https://tempuri.org/scopes";
	}
}
