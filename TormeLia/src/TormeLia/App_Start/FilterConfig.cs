using System.Web.Mvc;

namespace NorbeVex.Service.App_Start
{
    /// <summary>
    /// Registers the MVC filters that every controller runs under.
    /// </summary>
    public static class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
