/*
 * Serves project lookups over HTTP by passing a search condition to the project service proxy and
 * returning values from its keyed result. The list action returns null rather than an empty list
 * when nothing matches. The single lookup passes the id as the project name and answers 404 for an
 * empty id or no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using ProjectManagement.Model;
using ProjectManagement.ServiceProxies; 

namespace ProjectManagementWeb.Controllers
{
    public class ProjectWebAPIController : ApiController
    {
        // GET: /ProjectWebAPI/
        public IEnumerable<Project> Get()
        {
            var projects = ProjectServiceProxy.SearchProject(new ProjectSearchCondition());
            if (projects != null && projects.Count > 0)
                return projects.Values.ToList();
            else
                return null;
        }

        public Project Get(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }

            var projects = ProjectServiceProxy.SearchProject(new ProjectSearchCondition { ProjectName = id });
            // A null first value also yields 404, so callers never receive a null project.
            if (projects == null || projects.Count < 1 || projects.Values.FirstOrDefault() == null)
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }
            else
            {
                // With several matches, only the first value in the result's enumeration order is
                // returned.
                return projects.Values.FirstOrDefault();
            }
        }
    }
}
