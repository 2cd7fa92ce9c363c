using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using IR.ORM.Driver;
using IR.SchemaManager;
using IR.Util;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IntegritiCS.Tests
{
	/// <summary>
	/// The program as a user runs it: a MainForm on its own UI thread, over a fresh system folder and
	/// stand-in server folder named in the registry.
	/// </summary>
	internal sealed class Running : IDisposable
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "IntegritiCS.Tests");
		public static readonly string Systems = Path.Combine(Root, "systems");
		public static readonly string Server = Path.Combine(Root, "server");
		public static readonly string DatabaseFile = Path.Combine(Server, "Integriti.xml");

		// Mono shares a named event only inside one process, so the tests give the application
		// server's ready signal that the manager waits for.
		private static readonly EventWaitHandle AppServerReady =
			new EventWaitHandle(false, EventResetMode.AutoReset, "61FC32DA-A54C-47E6-BA0A-9AB26AFE92B4");

		public MainForm Form;
		private readonly Thread mThread;

		static Running()
		{
			// Mono keeps HKEY_LOCAL_MACHINE where this names, so the machine's own settings stay untouched.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Root + ".registry");
			Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(MainForm).Assembly.Location));
		}

		public Running(params string[] args) : this(() =>
		{
			var lForm = new MainForm();
			lForm.GetType().GetMethod("OpenFileFromArguments", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lForm, new object[] { args });
			Application.Run(lForm);
		})
		{
		}

		public Running(ThreadStart main)
		{
			mThread = new Thread(main) { IsBackground = true };
			mThread.SetApartmentState(ApartmentState.STA);
			var lEarlier = Application.OpenForms.OfType<MainForm>().ToArray();
			mThread.Start();
			Until(() => (Form = Application.OpenForms.OfType<MainForm>().Except(lEarlier).FirstOrDefault()) != null && Get<bool>("mShown"));
			Until(() => Caption("staticCurrentSystem") != "Analysing current system...");
		}

		/// <summary>
		/// Empties the folders and points the registry at them, as a first start would find things.
		/// </summary>
		public static void Reset()
		{
			if (Directory.Exists(Root))
				Directory.Delete(Root, true);
			Directory.CreateDirectory(Systems);
			RegistryHelper.SetValue(Registry.LocalMachine, AppConstants.DbRegistryEntryName, "DatabaseConnectionString", "Data Source=" + Server + ";Initial Catalog=Integriti");
			RegistryHelper.SetValue(Registry.LocalMachine, AppConstants.RegistryEntryName, "SystemFileLocation", Systems);
		}

		public static void Until(Func<bool> condition, int seconds = 30)
		{
			for (var lEnd = DateTime.Now.AddSeconds(seconds); DateTime.Now < lEnd; Thread.Sleep(100))
			{
				try
				{
					if (condition())
						return;
				}
				catch (Exception)
				{
					// Forms change under the enumeration while they open and close.
				}
			}

			throw new TimeoutException();
		}

		public T Get<T>(string field)
		{
			return (T)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		}

		public T Ui<T>(Func<T> function)
		{
			return (T)Form.Invoke(function);
		}

		public string Caption(string item)
		{
			return Ui(() => Get<BarItem>(item).Caption);
		}

		public bool Enabled(string item)
		{
			return Ui(() => Get<BarItem>(item).Enabled);
		}

		public void Click(string item)
		{
			Form.BeginInvoke(new MethodInvoker(Get<BarItem>(item).PerformClick));
		}

		public static void ServerReady()
		{
			AppServerReady.Set();
		}

		/// <summary>
		/// Clicks a button that loads a system and waits for the designer it starts.
		/// </summary>
		public void Load(string item)
		{
			ServerReady();
			Click(item);
			Loaded();
		}

		/// <summary>
		/// Waits for the end of a load: the designer runs and the window is minimized.
		/// </summary>
		public void Loaded()
		{
			Until(() => ProcessManager.Instance.IsDesignerRunning() && Ui(() => Form.WindowState) == FormWindowState.Minimized);
		}

		/// <summary>
		/// The System column of the rows shown, the auto-filter row left out.
		/// </summary>
		public string[] Rows()
		{
			return Ui(() => Get<GridControl>("gridControl").Rows.Cast<DataGridViewRow>().Skip(1).Select(r => (string)r.Cells[0].Value).ToArray());
		}

		public void Focus(int rowHandle)
		{
			Ui(() => Get<DevExpress.XtraGrid.Views.Grid.GridView>("gridView").FocusedRowHandle = rowHandle);
		}

		/// <summary>
		/// Waits for the message box with the caption, answers it and returns its text.
		/// </summary>
		public static string Answer(string caption, DialogResult answer = DialogResult.OK)
		{
			Form lBox = null;
			Until(() => (lBox = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.Modal && f.Text == caption)) != null, 10);
			var lText = (string)lBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lBox);
			lBox.Invoke(new MethodInvoker(() => lBox.DialogResult = answer));
			return lText;
		}

		/// <summary>
		/// Closes the designer as a user would, then waits until the window has handled it.
		/// </summary>
		public void CloseDesigner()
		{
			ProcessManager.Instance.SysDesignerProcess.Kill();
			Until(() => ProcessManager.Instance.AppServerProcess.HasExited && ProcessManager.Instance.ControllerServerProcess.HasExited);
			Until(() => Ui(() => Form.WindowState) != FormWindowState.Minimized && Caption("staticCurrentSystem") != "Analysing current system...");
		}

		public void Dispose()
		{
			try
			{
				if (ProcessManager.Instance.IsDesignerRunning())
					CloseDesigner();
			}
			finally
			{
				Form.BeginInvoke(new MethodInvoker(Form.Close));
				mThread.Join(10000);
			}

			foreach (var lEvent in new[] { "DesignerExited", "WarningRaised" })
				typeof(ProcessManager).GetField(lEvent, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ProcessManager.Instance, null);
		}

		/// <summary>
		/// A backup file in the stand-in's format, one set for each (BackupType, system, schema
		/// version); each set holds a database the schema manager made, with that system's details.
		/// </summary>
		public static string Backup(string fileName, params (int Type, string System, int Version)[] sets)
		{
			var lBackup = new DataSet("Backup");
			var lSets = lBackup.Tables.Add("BackupSet");
			foreach (var lColumn in new[] { "Position", "BackupType", "BackupStartDate", "BackupDescription", "Database" })
				lSets.Columns.Add(lColumn);
			for (var i = 0; i < sets.Length; i++)
				lSets.Rows.Add(i + 1, sets[i].Type, "2026-12-0" + (i + 1) + "T10:00:00",
					"SystemName=" + sets[i].System + "\nClientCode=C-" + sets[i].System + "\nNotes=notes\nLastModifiedBy=tester",
					Database(sets[i].System, sets[i].Version));

			var lFile = Path.Combine(Systems, fileName);
			lBackup.WriteXml(lFile);
			return lFile;
		}

		public static string Database(string system, int version)
		{
			var lScratch = Path.Combine(Root, "scratch");
			new DatabaseSchemaManager(new DriverConfiguration("", "Data Source=" + lScratch + ";Initial Catalog=db")).CreateDatabase(AbstractSchemaManager.DBAuthoringMethod.Authoring);
			var lDatabase = new DataSet();
			lDatabase.ReadXml(Path.Combine(lScratch, "db.xml"));
			lDatabase.Tables["SchemaInfo"].Rows[0][0] = version.ToString();
			lDatabase.Tables["InstallerSystemDetails"].Rows.Add(system, "C-" + system, "/saved/" + system + ".bak", "Standard");
			var lWriter = new StringWriter();
			lDatabase.WriteXml(lWriter, XmlWriteMode.WriteSchema);
			return lWriter.ToString();
		}

		/// <summary>
		/// Makes the system the server's current database.
		/// </summary>
		public static void Current(string system, int version)
		{
			var lDatabase = new DataSet();
			lDatabase.ReadXml(new StringReader(Database(system, version)));
			Directory.CreateDirectory(Server);
			lDatabase.WriteXml(DatabaseFile, XmlWriteMode.WriteSchema);
		}

		public static DataSet ReadDatabase()
		{
			var lDatabase = new DataSet();
			lDatabase.ReadXml(DatabaseFile);
			return lDatabase;
		}
	}
}
