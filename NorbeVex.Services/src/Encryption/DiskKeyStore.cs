using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using NorbeVex.ServiceContracts.Encryption;
using NorbeVex.Model.Encryption;

namespace NorbeVex.Services.Encryption
{
	/// <summary>
	/// This keystore stores the encryption key in the disk. 
	/// This should be used only for testing purpose. Not recommended for production
	/// </summary>
	public class DiskKeyStore:ITenantKeyStore
	{
		#region ITenantKeyStore Members
		private const string KeyFileExtension = "key";

		/// <summary>
		/// Stores the Tenant Key in the specified disk location
		/// </summary>
		/// <param name="tenantID"></param>
		/// <param name="tenantKey"></param>
		/// <returns></returns>
		public bool StoreTenantKey(string tenantID, TenantKey tenantKey)
		{
			// The separator is "/ " with a space, so the file name starts with a space. Reads use
			// the same form, so both sides must change together.
			String sFileName = DiskKeyStore.GetEncryptionKeyPath(tenantID) + @"/ " + DiskKeyStore.GetKeyFileName(tenantID);
			try
			{
				if (!File.Exists(sFileName))
				{
					File.Create(sFileName).Dispose();
				}				
				// New keys are appended, while GetTenantKey reads the first line, so the first key
				// stored for a tenant is the one that is used.
				StreamWriter sw = File.AppendText(sFileName);
				sw.WriteLine(tenantKey.EncryptionKey);
				sw.WriteLine(tenantKey.PrivateKey);
				sw.Close();

				// Store public key to public key store
				sFileName = GetPublicKeyPath(tenantID) + @"/ " + GetKeyFileName(tenantID);
				if (!File.Exists(sFileName))//Ensure file exists
				{
					File.Create(sFileName).Dispose();
				}
				var pubwriter = File.AppendText(sFileName);
				pubwriter.WriteLine(tenantKey.PublicKey);
				pubwriter.Close();
			}
			catch
			{
				// Writing failed; report it to the caller.
				return false;
			}
			// Returns true only when every write succeeded.
			return true;
		}

		/// <summary>
		/// Gets the Tenant key for the given tenant ID
		/// </summary>
		/// <param name="tenantID"></param>
		/// <returns></returns>
		public TenantKey GetTenantKey(string tenantID)
		{
			// Throws if the file or the tenant folder is missing. The folders are never created
			// here.
			string[] sKey = File.ReadAllLines(DiskKeyStore.GetEncryptionKeyPath(tenantID) + @"/ " + DiskKeyStore.GetKeyFileName(tenantID));
			return new TenantKey { EncryptionKey = sKey[0] };
		}

		/// <summary>
		/// Get the path for the specifed tenant
		/// </summary>
		/// <param name="tenantID"></param>
		/// <returns></returns>
		private static string GetEncryptionKeyPath(string tenantID)
		{
			return ConfigurationManager.AppSettings["EncryptionKeyStore"] + @"/" + tenantID;
		}
		private static string GetPublicKeyPath(string tenantID)
		{
			return ConfigurationManager.AppSettings["PublicKeyStore"] + @"/" + tenantID;
		}

		/// <summary>
		/// Gets the key file path for the given tenant
		/// </summary>
		/// <param name="tenantID"></param>
		/// <returns></returns>
		private static string GetKeyFileName(string tenantID)
		{
			return tenantID + "." + KeyFileExtension;
		}

		#endregion
	}
}
