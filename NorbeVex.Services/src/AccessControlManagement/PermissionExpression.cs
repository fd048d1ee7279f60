using System.Security.Principal;
using NorbeVex.Library;
using NorbeVex.Library.Expressions;
using NorbeVex.Library.Helpers;
using NorbeVex.ServiceContracts.AccessControlManagement;

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Represents the permission expression.
    /// </summary>
    public class PermissionExpression : BooleanExpression
    {
        
        WordExpression wordExpression;

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionExpression"/> class.
        /// </summary>
        /// <param name="wordExpression">The wordExpression.</param>
        public PermissionExpression(WordExpression wordExpression)
        {
            this.wordExpression = wordExpression;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionExpression"/> class.
        /// </summary>
        /// <param name="permission">The permission.</param>
        public PermissionExpression(string permission)
        {
            // A lone asterisk becomes an AnyExpression instead of a literal permission word.
            if (permission == "*")
            {
                wordExpression = new AnyExpression();
            }
            else
            {
                wordExpression = new WordExpression(permission);
            }
        }


        /// <summary>
        /// Gets the word expression.
        /// </summary>
        /// <value>The word expression.</value>
        public WordExpression Word
        {
            get
            {
                return wordExpression;
            }
        }


        /// <summary>
        /// Evaluates this expression.
        /// </summary>
        public override bool Evaluate(IPrincipal principal)
        {
            string permission = Word.Value;

            // An empty permission word always denies.
            if (string.IsNullOrEmpty(permission))
            {
                return false;
            }

            CelloSecurityScannerPrincipal cPrincipal = principal as CelloSecurityScannerPrincipal;
            // When the principal targets another tenant, the privilege is checked for the current
            // user in that tenant instead of their own.
            if (cPrincipal != null && !string.IsNullOrEmpty(cPrincipal.TargetTenantId))
            {
                IAccessControlService service = ServiceLocator.Resolve<IAccessControlService>();
                // Uses UserIdentity.UserId rather than the passed principal's identity.
                return service.CheckTenantAccessPrivilege(UserIdentity.UserId, permission, cPrincipal.TargetTenantId);
            }

            // For any other principal the check uses the ambient UserIdentity, not the principal
            // argument.
            return UserIdentity.HasPrivilege(permission);
        }
    }
}
