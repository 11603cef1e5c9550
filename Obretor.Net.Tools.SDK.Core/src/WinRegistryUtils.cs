using Microsoft.Win32;
using System.Security.AccessControl;

namespace Obretor.Net.Tools.SDK.Core
{
	/// <summary>
	/// Classe che fornisce delle utilità per la gestione di registry
	/// </summary>
	public static class WinRegistryUtils
	{
		/// <summary>
		/// Restituisce il valore di una chiave
		/// </summary>
		/// <param name="rootKey"></param>
		/// <param name="subKey"></param>
		/// <param name="valueName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static object GetSubKeyValue(RegistryKey rootKey, string subKey, string valueName, object defaultValue)
		{
			try
			{
				// A null root gives the default without throwing.
				if (rootKey == null) return defaultValue;
				// ExecuteKey with ReadSubTree gives read-only access. A missing subkey returns
				// null and yields the default.
				using (RegistryKey regKey = rootKey.OpenSubKey(subKey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey))
				{
					if (regKey == null) return defaultValue;
					return regKey.GetValue(valueName, defaultValue);
				}
			}
			catch
			{
				// Any failure, such as a security or IO error, is swallowed and the default is
				// returned.
				return defaultValue;
			}
		}
	}
}
