/*
 * Model binder that adds nothing to the default binder and returns its BindModel result unchanged.
 */
using System.Web.Mvc;

namespace NorbeVex.View
{
    public class BusinessModelBinder : DefaultModelBinder
    {
        public override object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            return base.BindModel(controllerContext, bindingContext);
        }
    }
}
