using System;
using System.IO;

namespace App
{
	/// <summary>
	/// Registry keys (under HKEY_LOCAL_MACHINE) and the defaults written there when a value is absent.
	/// </summary>
	public static class AppConstants
	{
		public const string DbRegistryEntryName = @"SOFTWARE\Example Security\Integriti\Database";
		public const string RegistryEntryName = @"SOFTWARE\Example Security\IntegritiCS";
		public const string RegistryDbConnectionStringValue = "Data Source=(local);Initial Catalog=Integriti;Integrated Security=True";
		public const string RegistryDbProviderStringValue = "System.Data.SqlClient";

		/// <summary>
		/// Backup file extension, without the dot.
		/// </summary>
		public const string FileExtension = "bak";

		public static readonly string RegistryFileLocationValue =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Integriti Systems");
	}
}
