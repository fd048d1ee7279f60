/*
 * Search filter for stored token details by token type, status and client.
 */
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using System;

namespace NorbeVex.AuthServer.Core.Models.SearchConditions
{
    [Serializable]
    public class TokenDetailSearchCondition : SearchCondition
    {
        public string TokenType { get; set; }

        /// <summary>
        /// Status is true on a new condition and stays true until a caller sets it to false.
        /// </summary>
        private bool _status = true;

        public bool Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public Guid ClientId { get; set; }

    }
}
