namespace NorbeVex.ServiceContracts.UserManagement
{
	/// <summary>
	/// Keys and values for membership options; ForgotPasswordModeKey takes either
	/// ForgotPasswordModeValueSend or ForgotPasswordModeValueReset.
	/// </summary>
	public class MembershipConstants
	{
		/// <summary>
		/// SendConfirmationKey
		/// </summary>
		public const string SendConfirmationKey = "SendConfirmation";
		/// <summary>
		/// ForgotPasswordModeKey
		/// </summary>
		public const string ForgotPasswordModeKey = "ForgotPasswordMode";
		/// <summary>
		/// "ForgotPasswordModeValueSend"
		/// </summary>
		public const string ForgotPasswordModeValueSend = "Send";
		/// <summary>
		/// "ForgotPasswordModeValueReset"
		/// </summary>
		public const string ForgotPasswordModeValueReset = "Reset";
	}
}
