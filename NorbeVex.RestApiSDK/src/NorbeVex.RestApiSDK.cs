/*
 * Wraps a user-management web service in blocking methods. Each method builds a relative path with
 * a query string or a JSON body, sends it through the inherited Client, and waits on .Result. It
 * then either deserializes the response or throws. Failures surface as a plain Exception whose
 * message is the raw response body, so callers cannot tell status codes apart except in
 * ActivateUser. No state is kept between calls apart from whatever the base class holds, so the
 * methods have no required order. The enums at the end are value sets with implicit numbering from
 * zero.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Net;

namespace NorbeVex.RestApiSDK
{
	/// <summary>
	/// Every request uses a relative path such as get_all_users, so the base address decides the
	/// full endpoint. Under standard URI resolution, a base ending in a slash, like the default,
	/// keeps its users segment, while one without the slash would have that segment replaced.
	/// </summary>
	public class UserDetailsClient : CelloHttpClient
	{
		/// <summary>
		/// Passes all three values straight to the base constructor, including the empty-string
		/// defaults for username and key.
		/// </summary>
		public UserDetailsClient (string baseAddress = "https://localhost/api/users/", string username = "", string api_key = "") : 
				base (baseAddress, username, api_key)
		{
		}
		public IEnumerable<UserDetailsDTO> GetAllUsers (Guid? tenantId = null)
		{
			// Guid.ToString() gives the 36-character hyphenated form, which needs no URL encoding,
			// so the tenant id is appended raw. A null tenantId leaves the parameter out entirely
			// rather than sending it empty.
			string url = tenantId != null ? "get_all_users?tenant_id=" + ((Guid)tenantId).ToString () : "get_all_users";
			// Blocks the calling thread until the response arrives; on success the body is read as
			// a JSON array and returned as that array.
			HttpResponseMessage response = Client.GetAsync (url).Result;
			if (response.IsSuccessStatusCode)
				return response.Content.ReadAsAsync<UserDetailsDTO []> ().Result;
			else
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public UserDetailsDTO GetUserByUserId (Guid userId, Guid? tenantId = null)
		{
			string url = "get_user?" + "user_id=" + userId.ToString ();
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			HttpResponseMessage response = Client.GetAsync (url).Result;
			if (response.IsSuccessStatusCode)
				return response.Content.ReadAsAsync<UserDetailsDTO> ().Result;
			else
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public UserDetailsDTO GetUserByUsername (string userName, Guid? tenantId = null)
		{
			// UrlEncode escapes reserved characters, so a name such as "a b&c" travels as
			// "a+b%26c" and cannot split into an extra query parameter.
			string url = "get_user_by_user_name?" + "user_name=" + System.Web.HttpUtility.UrlEncode (userName);
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			HttpResponseMessage response = Client.GetAsync (url).Result;
			if (response.IsSuccessStatusCode)
				return response.Content.ReadAsAsync<UserDetailsDTO> ().Result;
			else
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void ActivateUser (Guid userId, Guid? tenantId = null)
		{
			string url = "activate_user?" + "user_id=" + userId.ToString ();
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			HttpResponseMessage response = Client.GetAsync (url).Result;
			// Only 204 No Content counts as success here. A 404 gets a fixed message, and any
			// other status, even 200 OK, throws with the response body.
			if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
				throw new Exception ("user not found or already in active state");
			if (response.StatusCode != System.Net.HttpStatusCode.NoContent)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void UpdateFirstTimeLogOn (Guid userId, string password, string securityQuestion, string securityAnswer, bool firstLogOn, Guid? tenantId = null)
		{
			// bool.ToString() renders firstLogOn as True or False, and userId is concatenated
			// through its implicit ToString. Each string argument is encoded separately.
			string url = "update_first_time_logon?" + "user_id=" + userId + "&" + "password=" + System.Web.HttpUtility.UrlEncode (password) + "&" + "security_question=" + System.Web.HttpUtility.UrlEncode (securityQuestion) + "&" + "security_answer=" + System.Web.HttpUtility.UrlEncode (securityAnswer) + "&" + "first_logOn=" + firstLogOn.ToString ();
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			// Posts with no body, so every value travels in the query string.
			HttpResponseMessage response = Client.PostAsync (url, null).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public bool ValidateSecurityAnswer (string friendlyCode, string userName, string answer)
		{
			string url = "validate_security_answer?" + "friendly_code=" + System.Web.HttpUtility.UrlEncode (friendlyCode) + "&" + "user_name=" + System.Web.HttpUtility.UrlEncode (userName) + "&" + "answer=" + System.Web.HttpUtility.UrlEncode (answer);
			HttpResponseMessage response = Client.GetAsync (url).Result;
			// The response body must deserialize to a JSON boolean, which is returned as the check
			// result.
			if (response.IsSuccessStatusCode)
				return response.Content.ReadAsAsync<bool> ().Result;
			else
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void ChangePassword (string userName, string oldPassword, string newPassword, Guid? tenantId = null)
		{
			string url = "change_password?" + "user_name=" + System.Web.HttpUtility.UrlEncode (userName) + "&" + "old_password=" + System.Web.HttpUtility.UrlEncode (oldPassword) + "&" + "new_password=" + System.Web.HttpUtility.UrlEncode (newPassword);
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			// Uses GET, unlike UpdateUserPassword, which posts. Success is judged by status alone,
			// and no body is read.
			HttpResponseMessage response = Client.GetAsync (url).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void ForgotPassword (string userName, Guid? tenantId = null)
		{
			string url = "forgot_password?" + "user_name=" + System.Web.HttpUtility.UrlEncode (userName);
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			HttpResponseMessage response = Client.GetAsync (url).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void UpdateUserPassword (Guid userId, string password, Guid? tenantId = null)
		{
			string url = "update_user_password?" + "user_id=" + userId + "&" + "password=" + System.Web.HttpUtility.UrlEncode (password);
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			HttpResponseMessage response = Client.PostAsync (url, null).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void UpdatePasswordExpiry ()
		{
			// Takes no user or tenant, so the request carries no parameters at all.
			string url = "update_password_expiry";
			HttpResponseMessage response = Client.GetAsync (url).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void ResetPassword (string userName, Guid? tenantId = null)
		{
			// userName.ToString() throws NullReferenceException for a null name before any request
			// is sent.
			string url = "reset_password?" + "user_name=" + System.Web.HttpUtility.UrlEncode (userName.ToString ());
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			HttpResponseMessage response = Client.PostAsync (url, null).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		/// <summary>
		/// Shares the reset_password path with the other two overloads, so the server can tell them
		/// apart only by which parameters or body arrive.
		/// </summary>
		public void ResetPassword (string userName, string passwordQuestion, string passwordAnswer, Guid? tenantId = null)
		{
			string url = "reset_password?" + "user_name=" + System.Web.HttpUtility.UrlEncode (userName.ToString ()) + "&" + "password_question=" + System.Web.HttpUtility.UrlEncode (passwordQuestion) + "&" + "password_answer=" + System.Web.HttpUtility.UrlEncode (passwordAnswer);
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			HttpResponseMessage response = Client.PostAsync (url, null).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		/// <summary>
		/// Bulk form: the user ids, password and a required tenant go in a JSON body built from
		/// ResetPasswordDTO instead of the query string. The trailing question mark only adds an
		/// empty query.
		/// </summary>
		public void ResetPassword (Guid [] userIds, string password, Guid tenantId)
		{
			ResetPasswordDTO dto = new ResetPasswordDTO () {
				user_ids = userIds,
				password = password,
				tenant_id = tenantId
			};
			string url = "reset_password?";
			HttpResponseMessage response = Client.PostAsJsonAsync (url, dto).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void UnlockUserAccounts (Guid [] userIds)
		{
			string url = "unlock_user_accounts?";
			// Newtonsoft serializes the Guid array as a bare JSON array of id strings, and the
			// path itself carries no parameters.
			HttpResponseMessage response = Client.PostAsJsonAsync (url, userIds).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public List<object> lockUserAccounts (Guid [] userIds)
		{
			string url = "lock_user_accounts?";
			HttpResponseMessage response = Client.PostAsJsonAsync (url, userIds).Result;
			// Unlike the unlock call, this reads back a result list whose element type is left as
			// object, so callers must inspect each entry themselves.
			if (response.IsSuccessStatusCode)
				return response.Content.ReadAsAsync<List<object>> ().Result;
			else
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void LockAllUserAccounts (Guid tenantId)
		{
			// The tenant goes through UrlEncode here, which leaves a hyphenated Guid unchanged, so
			// the query matches the raw appending used elsewhere.
			string url = "lock_all_user_accounts?" + "tenant_id=" + System.Web.HttpUtility.UrlEncode (tenantId.ToString ());
			HttpResponseMessage response = Client.PostAsync (url, null).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void UnLockAllUserAccounts (Guid tenantId)
		{
			string url = "unlock_all_user_accounts?" + "tenant_id=" + System.Web.HttpUtility.UrlEncode (tenantId.ToString ());
			HttpResponseMessage response = Client.PostAsync (url, null).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void ForceUserPasswordReset (Guid [] userIds)
		{
			string url = "force_user_password_reset?";
			HttpResponseMessage response = Client.PostAsJsonAsync (url, userIds).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public Guid CreateUser (UserDetailsDTO user)
		{
			// Creation uses PUT to put_user and expects the new user's Guid as the JSON body,
			// while updates use POST to post_user.
			string url = "put_user";
			HttpResponseMessage response = Client.PutAsJsonAsync (url, user).Result;
			if (response.IsSuccessStatusCode)
				return response.Content.ReadAsAsync<Guid> ().Result;
			else
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void UpdateUser (UserDetailsDTO user)
		{
			string url = "post_user";
			HttpResponseMessage response = Client.PostAsJsonAsync (url, user).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public void DeleteUser (Guid userId, Guid? tenantId = null)
		{
			string url = "delete_user?" + "user_id=" + userId.ToString ();
			if (tenantId != null) {
				url = url + "&tenant_id=" + ((Guid)tenantId).ToString ();
			}
			// Sent as HTTP DELETE with the ids in the query string and no body; any 2xx status
			// counts as success.
			HttpResponseMessage response = Client.DeleteAsync (url).Result;
			if (!response.IsSuccessStatusCode)
				throw new Exception (response.Content.ReadAsStringAsync ().Result);
		}

		public UserDetailsSearchResultDTO Search (UserDetailsSearchConditionDTO condition)
		{
			string payload = "search_user";
			// The condition object is posted as JSON to search_user, and the whole deserialized
			// result object is returned.
			var req = Client.PostAsJsonAsync (payload, condition).Result;
			if (req.IsSuccessStatusCode)
				return req.Content.ReadAsAsync<UserDetailsSearchResultDTO> ().Result;
			else
				throw new Exception (req.Content.ReadAsStringAsync ().Result);
		}
	}
	/// <summary>
	/// Members take implicit values 0, 1 and 2 in declaration order, so inserting or reordering
	/// members changes the number seen by any integer-based storage or serialization.
	/// </summary>
	public enum ApprovalStatus
	{
		WAITINGFORAPPROVAL,
		APPROVED,
		REJECTED
	}

	
	/// <summary>
	/// postpaid is 0 and prepaid is 1 by declaration order.
	/// </summary>
	public enum BillCycleModeDTO
	{
		postpaid,
		prepaid
	}
	
	/// <summary>
	/// Monthly through Annual map to 0 through 3, so new frequencies belong at the end if stored
	/// numbers must stay stable.
	/// </summary>
	public enum BillingFrequency
	{
		Monthly,
		Quarterly,
		Semiannual,
		Annual
	}

	/// <summary>
	/// thresholdpricing is 0 and steppricing is 1.
	/// </summary>
	public enum CalculationType
	{
		thresholdpricing,
		steppricing
	}

	/// <summary>
	/// Low, Medium and High map to 0, 1 and 2, so their numeric order matches rising priority.
	/// </summary>
	public enum EventPriorityDTO
	{
		Low,
		Medium,
		High
	}

	/// <summary>
	/// New is 0 and Failure is 4. The declaration order follows New, Queued, InProgress, then the
	/// two end states.
	/// </summary>
	public enum EventStatusDTO
	{
		New,
		Queued,
		InProgress,
		Success,
		Failure
	}

	public enum FactorType
	{
		flat,
		each
	}

	/// <summary>
	/// current through other map to 0 through 3.
	/// </summary>
	public enum InvoiceStatusDTO
	{
		current,
		paid,
		unpaid,
		other
	}

	/// <summary>
	/// regular is 0 and adjustment is 1.
	/// </summary>
	public enum InvoiceTypeDTO
	{
		regular,
		adjustment
	}

	/// <summary>
	/// Properties is 0, PropertiesAndFields is 1 and Fields is 2, so the combined option sits
	/// between the two single ones numerically.
	/// </summary>
	public enum ObjectToStringTypes
	{
		Properties,
		PropertiesAndFields,
		Fields
	}
}
