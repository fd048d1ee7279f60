/*
 * Search filter for authorization codes, adding id, company, client and subject keys to the shared
 * SearchCondition base.
 */
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using System;

namespace NorbeVex.AuthServer.Core.Models.SearchConditions
{
    [Serializable]
    public class AuthorizationCodeSearchCondition : SearchCondition
    {

        public Guid Id { get; set; }


        public string CompanyCode { get; set; }


        public Guid ClientId { get; set; }


        public Guid SubjectId { get; set; }
    }
}
