// Stand-in for SQL Server Management Objects (SMO): no SQL Server runs here. A backup file is plain
// XML, one BackupSet element a set, holding Position, BackupType (1 = full database),
// BackupStartDate, BackupDescription and the database's content in Database.
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Microsoft.SqlServer.Management.Smo
{
	public enum RestoreActionType
	{
		Database
	}

	public enum DeviceType
	{
		File
	}

	public class Server
	{
		public Server(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	public class BackupDeviceList : List<string>
	{
		public void AddDevice(string name, DeviceType deviceType)
		{
			Add(name);
		}
	}

	public class Restore
	{
		public RestoreActionType Action { get; set; }

		public BackupDeviceList Devices { get; } = new BackupDeviceList();

		/// <summary>
		/// One row a backup set of the devices; throws on a file that is not a backup.
		/// </summary>
		public DataTable ReadBackupHeader(Server server)
		{
			var lBackup = new DataSet("Backup");
			var lSets = lBackup.Tables.Add("BackupSet");
			lSets.Columns.Add("Position", typeof(short));
			lSets.Columns.Add("BackupType", typeof(int));
			lSets.Columns.Add("BackupStartDate", typeof(System.DateTime));
			lSets.Columns.Add("BackupDescription");
			lSets.Columns.Add("Database");
			foreach (var lDevice in Devices)
				lBackup.ReadXml(lDevice, XmlReadMode.IgnoreSchema);
			if (lSets.Rows.Count == 0)
				throw new InvalidDataException("The media holds no backup set.");
			return lSets;
		}

		public DataTable ReadMediaHeader(Server server)
		{
			ReadBackupHeader(server);
			var lMedia = new DataTable("Media");
			lMedia.Columns.Add("MediaName");
			foreach (var lDevice in Devices)
				lMedia.Rows.Add(Path.GetFileName(lDevice));
			return lMedia;
		}
	}
}
