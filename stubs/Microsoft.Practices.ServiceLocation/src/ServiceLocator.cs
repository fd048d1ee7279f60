// Stand-in for Microsoft.Practices.ServiceLocation.ServiceLocator 1.x: the old namespace kept for
// the code's using lines, handing on to CommonServiceLocator 2, whose locators (MVVM Light's
// SimpleIoc among them) implement CommonServiceLocator.IServiceLocator.
namespace Microsoft.Practices.ServiceLocation
{
    public static class ServiceLocator
    {
        public static CommonServiceLocator.IServiceLocator Current
        {
            get { return CommonServiceLocator.ServiceLocator.Current; }
        }

        public static void SetLocatorProvider(CommonServiceLocator.ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(newProvider);
        }
    }
}
