// Stand-in for the maker's data libraries (IR.ORM, IR.ORM.Driver, IR.SchemaManager,
// IR.Integriti.DbObjects) and the SQL Server behind them, which cannot be had here. A server is a
// folder (Data Source; a relative name lies under the user's local application data folder) and a
// database is a DataSet XML file in it named by Initial Catalog.
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using IR.Integriti.DbObjects;
using IR.ORM;
using IR.ORM.Driver;
using Microsoft.SqlServer.Management.Smo;

namespace IR.ORM.Driver
{
	public class DriverConfiguration
	{
		private readonly SqlConnectionStringBuilder mConnection;

		public DriverConfiguration(string provider, string connectionString)
		{
			mConnection = new SqlConnectionStringBuilder(connectionString);
			Helper = new DriverDBHelper(this);
		}

		public DriverDBHelper Helper { get; private set; }

		public string DataSource()
		{
			return mConnection.DataSource;
		}

		public string GetInitialCatalog()
		{
			return mConnection.InitialCatalog;
		}

		internal string GetDatabaseFile(string name)
		{
			var lServer = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DataSource());
			return Path.Combine(lServer, name + ".xml");
		}
	}

	public class DriverDBHelper
	{
		public enum DBCompatibility
		{
			Compatible,
			Uncertain,
			ConnectionError,
			Future,
			Past,
			PastWithMissingTables
		}

		private readonly DriverConfiguration mConfig;

		internal DriverDBHelper(DriverConfiguration config)
		{
			mConfig = config;
		}

		public void DropDatabase(string name)
		{
			File.Delete(mConfig.GetDatabaseFile(name));
		}
	}
}

namespace IR.ORM
{
	public interface ISession : IDisposable
	{
		Query<T> CreateQuery<T>() where T : new();
	}

	internal sealed class Session : ISession
	{
		private readonly DataSet mDatabase;

		internal Session(DataSet database)
		{
			mDatabase = database;
		}

		public Query<T> CreateQuery<T>() where T : new()
		{
			return new Query<T>(mDatabase.Tables[typeof(T).Name]);
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Reads the table named by the class; each column fills the property of the same name.
	/// </summary>
	public sealed class Query<T> where T : new()
	{
		private readonly DataTable mTable;

		internal Query(DataTable table)
		{
			mTable = table;
		}

		public T FirstResult()
		{
			if (mTable.Rows.Count == 0)
				return default(T);

			var lResult = new T();
			foreach (DataColumn lColumn in mTable.Columns)
				typeof(T).GetProperty(lColumn.ColumnName)?.SetValue(lResult, mTable.Rows[0][lColumn] as string);
			return lResult;
		}
	}
}

namespace IR.SchemaManager
{
	public abstract class AbstractSchemaManager
	{
		public enum DBAuthoringMethod
		{
			Authoring
		}
	}

	public class DatabaseSchemaManager : AbstractSchemaManager
	{
		/// <summary>
		/// The schema version this build creates; SchemaInfo holds a database's own.
		/// </summary>
		public const int CurrentVersion = 26;

		private static readonly string[][] Tables =
		{
			new[] { "SchemaInfo", "Version" },
			new[] { "InstallerSystemDetails", "SystemName", "ClientCode", "LastSavePath", "InstanceKind" },
			new[] { "SiteKeyword", "Keyword" },
			new[] { "Definition", "Entity", "Kind", "Name", "Text" }
		};

		private readonly DatabaseManager mManager;

		public DatabaseSchemaManager(DriverConfiguration config)
		{
			mManager = new DatabaseManager(config);
		}

		public DatabaseManager GetDBManager()
		{
			return mManager;
		}

		public DriverDBHelper.DBCompatibility GetDatabaseCompatiblilty()
		{
			if (!File.Exists(mManager.DatabaseFile))
				return DriverDBHelper.DBCompatibility.Uncertain;

			try
			{
				var lDatabase = mManager.Load();
				var lVersion = int.Parse((string)lDatabase.Tables["SchemaInfo"].Rows[0]["Version"]);
				if (lVersion > CurrentVersion)
					return DriverDBHelper.DBCompatibility.Future;
				if (Tables.Any(t => !lDatabase.Tables.Contains(t[0])))
					return DriverDBHelper.DBCompatibility.PastWithMissingTables;
				return lVersion < CurrentVersion ? DriverDBHelper.DBCompatibility.Past : DriverDBHelper.DBCompatibility.Compatible;
			}
			catch (Exception)
			{
				return DriverDBHelper.DBCompatibility.ConnectionError;
			}
		}

		public void CreateDatabase(DBAuthoringMethod method)
		{
			Upgrade(new DataSet("Database"));
		}

		public void UpdateDatabase(DBAuthoringMethod method)
		{
			Upgrade(mManager.Load());
		}

		/// <summary>
		/// Adds the tables the database lacks and stamps it with the current version.
		/// </summary>
		private void Upgrade(DataSet database)
		{
			foreach (var lTable in Tables.Where(t => !database.Tables.Contains(t[0])))
				database.Tables.Add(lTable[0]).Columns.AddRange(lTable.Skip(1).Select(c => new DataColumn(c)).ToArray());

			var lInfo = database.Tables["SchemaInfo"];
			lInfo.Rows.Clear();
			lInfo.Rows.Add(CurrentVersion.ToString());
			mManager.Save(database);
		}
	}
}

namespace IR.Integriti.DbObjects
{
	public enum DatabaseInstanceKind
	{
		Standard,
		Partitioned
	}

	public static class Defaults
	{
		public enum ProductFamily
		{
			Standard,
			Partition
		}

		// This build is the Standard product.
		public static readonly ProductFamily Product_Family = ProductFamily.Standard;
	}

	public static class DbStartupMode
	{
		public enum UpgradeFiltersAndColumnsLanguages
		{
			Upgrade
		}
	}

	public class InstallerSystemDetails
	{
		public string SystemName { get; set; }
		public string ClientCode { get; set; }
		public string LastSavePath { get; set; }
		public string InstanceKind { get; set; }
	}

	public class DatabaseManager
	{
		private readonly DriverConfiguration mConfig;

		internal DatabaseManager(DriverConfiguration config)
		{
			mConfig = config;
			CustomDataAccess = new CustomDataAccess(this);
		}

		public CustomDataAccess CustomDataAccess { get; private set; }

		internal string DatabaseFile
		{
			get { return mConfig.GetDatabaseFile(mConfig.GetInitialCatalog()); }
		}

		public ISession GetSession()
		{
			return new Session(Load());
		}

		internal DataSet Load()
		{
			var lDatabase = new DataSet();
			lDatabase.ReadXml(DatabaseFile);
			return lDatabase;
		}

		internal void Save(DataSet database)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(DatabaseFile));
			database.WriteXml(DatabaseFile, XmlWriteMode.WriteSchema);
		}
	}

	public class CustomDataAccess
	{
		private readonly DatabaseManager mManager;

		internal CustomDataAccess(DatabaseManager manager)
		{
			mManager = manager;
		}

		/// <summary>
		/// Filter and column texts name the site keyword as {SiteKeyword}; it is replaced by the
		/// database's own keyword.
		/// </summary>
		public void UpgradeColAndFilterLanguagesDbSiteKeyword(DbStartupMode.UpgradeFiltersAndColumnsLanguages mode)
		{
			var lKeyword = SiteKeywordManager.GetSiteKeyword(mManager);
			var lDatabase = mManager.Load();
			foreach (DataRow lRow in lDatabase.Tables["Definition"].Rows)
				lRow["Text"] = ((string)lRow["Text"]).Replace("{SiteKeyword}", lKeyword);
			mManager.Save(lDatabase);
		}
	}

	public static class SiteKeywordManager
	{
		// The keyword a database has until one is saved.
		private const string DefaultSiteKeyword = "Site";

		public static string GetSiteKeyword(DatabaseManager manager)
		{
			var lRows = manager.Load().Tables["SiteKeyword"].Rows;
			return lRows.Count == 0 ? DefaultSiteKeyword : (string)lRows[0]["Keyword"];
		}

		public static void SaveSiteKeyword(DatabaseManager manager, string keyword)
		{
			var lDatabase = manager.Load();
			lDatabase.Tables["SiteKeyword"].Rows.Clear();
			lDatabase.Tables["SiteKeyword"].Rows.Add(keyword);
			manager.Save(lDatabase);
		}

		/// <summary>
		/// An .irentities file is XML holding Definition elements with Entity, Kind, Name and Text
		/// attributes; any other file throws.
		/// </summary>
		public static void ImportFilterColumnDefinitions(DatabaseManager manager, string file)
		{
			var lEntities = new DataSet();
			lEntities.ReadXml(file);
			var lDefinitions = lEntities.Tables["Definition"] ?? throw new InvalidDataException(file + " holds no definitions.");
			var lDatabase = manager.Load();
			foreach (DataRow lRow in lDefinitions.Rows)
				lDatabase.Tables["Definition"].Rows.Add(lRow["Entity"], lRow["Kind"], lRow["Name"], lRow["Text"]);
			manager.Save(lDatabase);
		}
	}

	public static class DatabaseUtil
	{
		/// <summary>
		/// The backup set at the position becomes the configured database.
		/// </summary>
		public static void RestoreDb(DriverConfiguration config, string file, int position)
		{
			var lRestore = new Restore();
			lRestore.Devices.AddDevice(file, DeviceType.File);
			var lSet = lRestore.ReadBackupHeader(new Server(config.DataSource())).Rows.Cast<DataRow>()
				.FirstOrDefault(r => (short)r["Position"] == position)
				?? throw new InvalidDataException(string.Format("{0} holds no backup set at position {1}.", file, position));

			var lDatabase = new DataSet();
			lDatabase.ReadXml(new StringReader((string)lSet["Database"]));
			new DatabaseManager(config).Save(lDatabase);
		}

		public static bool DoesDatabaseExist(DatabaseInstanceKind kind, DriverConfiguration config)
		{
			return File.Exists(new DatabaseManager(config).DatabaseFile);
		}

		// A file database is never left restoring, so there is nothing to bring back.
		public static void BringOutOfRecoveryMode(DriverConfiguration config, DatabaseInstanceKind kind, bool force)
		{
		}

		public static void SaveSystemDetailInfo(DatabaseInstanceKind kind, DatabaseManager manager)
		{
			var lDatabase = manager.Load();
			var lDetails = lDatabase.Tables["InstallerSystemDetails"];
			lDetails.Rows.Clear();
			lDetails.Rows.Add("New System", "", "", kind.ToString());
			manager.Save(lDatabase);
		}
	}
}
