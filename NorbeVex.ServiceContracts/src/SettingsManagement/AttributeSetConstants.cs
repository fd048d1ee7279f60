namespace NorbeVex.ServiceContracts.SettingsManagement
{
	/// <summary>
	/// Defining GUID constants that will be used in the AttributeClient and AttributeService
	/// </summary>
    public class AttributeSetConstants
	{
		///<summary>
		///ConnectionString Attribute Set
		///</summary>
		public const string ConnectionString = "c971b848-2164-4cb7-93c3-3b37dd15535e";
		///<summary>
		///Locale Attribute Set
		///</summary>
		public const string Locale = "fde16234-5a11-4789-832c-2da3179facfc";
		/// <summary>
		/// Tenant Authenticate Settings Set
		/// </summary>
		public const string AuthenticateSetting = "5485f764-8a44-4121-a16e-2ec27ec056b9";
		
	}
}
