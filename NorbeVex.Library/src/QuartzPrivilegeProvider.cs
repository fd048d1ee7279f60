/*
 * Implements the privilege context provider as a no-op. The set, elevate and clear methods do
 * nothing, the context lookup returns null, and both privilege checks report true whatever was
 * called before.
 */
namespace NorbeVex.Library
{
    public class QuartzPrivilegeProvider : IPrivilegeContextProvider
    {
        public void SetPrivilegeContext(string privilegeName)
        {

        }

        public PrivilegeContext GetCurrentPrivilegeContext()
        {
            return null;
        }

        public void ElevatePrivilege()
        {
            
        }

        public void ClearPrivilegeElevation()
        {
            
        }

        public bool IsElevatedPrivilege()
        {
            return true;
        }

        public void SetProductAdminPrivilege()
        {
            
        }

        public void ClearProductAdminPrivilege()
        {
            
        }

        public bool IsProductAdminPrivilege()
        {
            return true;
        }
    }
}
