/*
 * Serves client records and subject consents over HTTP under the "clients" prefix. The constructor
 * resolves a client service and a consent service from the ServiceLocator. Each action checks its
 * input, awaits one service call and wraps either the returned data or a message in a
 * ResponseContentResult. Missing input is answered with a localized message without calling a
 * service. Only the exception types named in each catch become message responses; any other
 * exception leaves the action unhandled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthorizationServer.Localization;
using NorbeVex.AuthServer.Core.Extensions;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.AuthServer.Core.Results;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.Library;

namespace NorbeVex.AuthorizationServer.Controllers
{
    [RoutePrefix("clients")]
    public class ClientsController : CelloApiController
    {
        private readonly IClientService _clientService;
        private readonly IConsentService _consentService;
        /// <summary>
        /// Services are resolved once per controller instance, so the locator must have both
        /// contracts registered before the first request reaches this controller.
        /// </summary>
        public ClientsController()
        {
            _clientService = ServiceLocator.Resolve<IClientService>();

            _consentService = ServiceLocator.Resolve<IConsentService>();
        }
        [Route("get/{Id}", Name = "GetClient")]
        public async Task<IHttpActionResult> Get(string Id)
        {
            // Both null and "" are rejected here, so the service never receives an empty id.
            if (string.IsNullOrEmpty(Id))
                return new ResponseContentResult<ClientDetail>(ClientsResource.msg_ClientIdNull);

            try
            {
                var result = await _clientService.GetAsync(Id);

                return new ResponseContentResult<ClientDetail>(result);
            }
            catch (ClientDetailException clientDetailException)
            {
                return new ResponseContentResult<int>(clientDetailException.Message);
            }
        }

        /// <summary>
        /// Both POST and GET map to this action, and the search condition is always read from the
        /// request body.
        /// </summary>
        [Route("clients", Name = "getclients")]
        [HttpPost]
        [HttpGet]
        public async Task<IHttpActionResult> GetClients([FromBody] ClientSearchCondition searchCondition)
        {
            if (searchCondition == null)
                return new ResponseContentResult<List<ClientDetail>>(ClientsResource.msg_SearchConditionNull);

            try
            {
                var clients = await _clientService.GetClientsAsync(searchCondition);

                // The service result is keyed and exposes Count and Values. A null or empty result
                // is reported as an invalid search condition rather than as an empty list.
                if (clients == null || clients.Count < 1)
                    return new ResponseContentResult<string>(ClientsResource.msg_InvalidSearchCondition);

                // Only the values are returned, so the keys of the service result are not sent to
                // the caller.
                return new ResponseContentResult<List<ClientDetail>>(clients.Values.ToList());
            }
            catch (ClientDetailException clientDetailException)
            {
                return new ResponseContentResult<int>(clientDetailException.Message);
            }
        }

        [Route("update", Name = "updateclient")]
        [HttpPost]
        public async Task<IHttpActionResult> Post([FromBody] ClientDetail clientDetail)
        {
            if (clientDetail == null)
                return new ResponseContentResult<ClientDetail>(ClientsResource.msg_ClientNull);

            try
            {
                var result = await _clientService.UpdateAsync(clientDetail);

                return new ResponseContentResult<int>(result);
            }
            catch (System.ArgumentNullException argNullException)
            {
                return new ResponseContentResult<int>(argNullException.Message);
            }
            catch (ArgumentException argumentException)
            {
                return new ResponseContentResult<int>(argumentException.Message);
            }
            catch (ClientDetailException clientDetailException)
            {
                return new ResponseContentResult<int>(clientDetailException.Message);
            }
        }

        [Route("add", Name = "addclient")]
        [HttpPut]
        public async Task<IHttpActionResult> Put([FromBody] ClientDetail clientDetail)
        {
            if (clientDetail == null)
                return new ResponseContentResult<ClientDetail>(ClientsResource.msg_ClientNull);

            try
            {
                var clientKey = await _clientService.AddAsync(clientDetail);

                // The key produced by AddAsync is sent together with the success message.
                return new ResponseContentResult<string>(ClientsResource.msg_ClientAddSuccess, clientKey);
            }
            catch (DuplicateClientDetailsException duplicateClientDetailsException)
            {
                return new ResponseContentResult<string>(duplicateClientDetailsException.Message);
            }
            catch (ClientDetailException clientDetailException)
            {
                return new ResponseContentResult<string>(clientDetailException.Message);
            }
        }

        [Route("delete/{Id}", Name = "deleteclient")]
        public async Task<IHttpActionResult> Delete(string Id)
        {
            if (string.IsNullOrEmpty(Id))
                return new ResponseContentResult<string>(ClientsResource.msg_ClientIdNull);

            try
            {
                // The client is deactivated rather than removed. The numeric result is converted
                // to text and sent with the deactivation message.
                var result = await _clientService.SoftDeleteAsync(Id);

                return new ResponseContentResult<int>(ClientsResource.msg_ClientDeactivationSuccess, result.ToString());
            }
            catch (ClientDetailException clientDetailException)
            {
                return new ResponseContentResult<int>(clientDetailException.Message);
            }
        }

        [Route("addsubjects", Name = "addsubjects")]
        public async Task<IHttpActionResult> AddSubjects(List<SubjectDetail> subjects)
        {
            // A null or empty list is answered at once, without calling the consent service.
            if (subjects == null || subjects.Count < 1)
                return new ResponseContentResult<string>(ClientsResource.msg_ClientIdNull);

            try
            {
                await _consentService.AddSubjects(subjects);

                // The count reported is the size of the submitted list, not a figure from the
                // service. For three subjects, the response carries "3".
                return new ResponseContentResult<string>(ClientsResource.msg_SubjectAddSuccessful, subjects.Count.ToString());
            }
            catch (SubjectDetailException subjectDetailException)
            {
                return new ResponseContentResult<int>(subjectDetailException.Message);
            }
        }
    }
}
