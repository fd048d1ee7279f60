/*
 * Registers three view models with SimpleIoc and makes it the ServiceLocator provider, once,
 * before any Locator is used; Main is resolved from there. At run time the two view model
 * properties are filled by MEF from this assembly's exports, and in design mode plain new
 * instances are used instead.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition;

namespace NorbeVex.BusinessRules.UI.ViewModel
{
    public class Locator
    {
        static Locator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<DTRuleViewModel>();
            SimpleIoc.Default.Register<IfThenElseRuleViewModel>();
        }

        public Locator()
        {
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                // Each Locator builds its own container, so separate Locator objects receive
                // separate view model instances.
                new System.ComponentModel.Composition.Hosting.CompositionContainer(new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(Locator).Assembly)).SatisfyImportsOnce(this);
            }
            else
            {
                DTRuleViewModelInstance = new DTRuleViewModel();
                IfThenElseRuleViewModelInstance = new IfThenElseRuleViewModel();
            }
        }

        [Import]
        public DTRuleViewModel DTRuleViewModelInstance { get; set; }

        [Import]
        public IfThenElseRuleViewModel IfThenElseRuleViewModelInstance { get; set; }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }
    }
}
