/*
 * Drives the program end to end through its window. Each test writes backup files or a current
 * database with Running, starts the form on its own thread, acts through ribbon items, the grid
 * and message boxes, and then checks captions, grid rows, the restored database and the processes
 * ProcessManager holds. Any load needs the server-ready signal before the click. The tests run one
 * at a time because they share the folders, the registry values and the ProcessManager singleton.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using IR.Util;
using Microsoft.Win32;
using Xunit;

namespace IntegritiCS.Tests
{
	/// <summary>
	/// One test a job of the program, each from a fresh start.
	/// </summary>
	public class JobTests
	{
		public JobTests()
		{
			// xUnit builds a new instance for each test, so this gives every test empty folders
			// and registry values that point at them.
			Running.Reset();
		}

		[Fact]
		public void Start_OpensTheMainWindowWithRibbonStatusAndIcon()
		{
			// Main is private and static, so it is reached by reflection; Running runs it on its
			// own STA thread and waits until a new MainForm is shown.
			var lMain = typeof(MainForm).Assembly.GetType("App.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			using (var lApp = new Running(() => lMain.Invoke(null, null)))
			{
				Assert.Equal("Integriti CS Version: 26.0.0.23098", lApp.Caption("lblVersionInfo"));
				Assert.Equal(new[] { "System", "Currently Loaded System", "Help" }, lApp.Get<RibbonControl>("ribbonControl").Pages[0].Groups.Select(g => g.Text));
				Assert.NotNull(lApp.Form.Icon);
				Assert.Equal(Running.Systems, lApp.Ui(() => lApp.Get<TextEdit>("txtFileLocation").Text));

				var lNotBackup = Path.Combine(Running.Systems, "notes.txt");
				File.WriteAllText(lNotBackup, "");
				// A second launch passed a file that is not a backup must still be running after
				// eight seconds; it is then killed so no process is left behind.
				using (var lSecond = Process.Start(new ProcessStartInfo("mono", "IntegritiCS.exe \"" + lNotBackup + "\"") { UseShellExecute = false }))
				{
					Assert.False(lSecond.WaitForExit(8000));
					lSecond.Kill();
				}
			}
		}

		[Fact]
		public void FileLocation_CreatedWhenMissingRescannedWhenTypedAndSavedOnClose()
		{
			var lOther = Path.Combine(Running.Root, "other");
			using (var lApp = new Running())
			{
				Assert.True(Directory.Exists(Running.Systems));
				Directory.CreateDirectory(lOther);
				// The file is made in the system folder and moved away, so only the typed folder
				// holds it and the Alpha row can only come from a rescan of that folder.
				File.Move(Running.Backup("a.bak", (1, "Alpha", 26)), Path.Combine(lOther, "a.bak"));
				lApp.Ui(() => lApp.Get<TextEdit>("txtFileLocation").Text = lOther);
				Running.Until(() => lApp.Rows().SequenceEqual(new[] { "Alpha" }));
			}

			// Read after the form is disposed, so this checks the folder saved when the window
			// closed.
			Assert.Equal(lOther, RegistryHelper.GetValueSetDefault(Registry.LocalMachine, AppConstants.RegistryEntryName, "SystemFileLocation", ""));
		}

		[Fact]
		public void BackupList_OneRowPerFullSetAndTheFilterRowNarrowsThem()
		{
			// The middle set has type 2 and must not become a row, and notes.bak is not a backup,
			// so two rows are expected.
			Running.Backup("one.bak", (1, "Head Office", 26), (2, "Differential", 26), (1, "Warehouse", 26));
			File.WriteAllText(Path.Combine(Running.Systems, "notes.bak"), "not a backup");
			using (var lApp = new Running())
			{
				Running.Until(() => lApp.Rows().Length == 2);
				Assert.Equal(new[] { "Head Office", "Warehouse" }, lApp.Rows());
				// Skip(1) leaves out the auto-filter row; Index is the set's position in the file,
				// so Warehouse is 3 because the skipped set still takes position 2.
				Assert.Equal(new[] { 1, 3 }, lApp.Ui(() => lApp.Get<GridControl>("gridControl").Rows.Cast<DataGridViewRow>().Skip(1).Select(r => ((BackupRecord)r.Tag).Index).ToArray()));

				// Typed into the System filter cell and ended by Enter, which moves the focus into the rows.
				var lGrid = lApp.Get<GridControl>("gridControl");
				// ProcessDialogKey is protected, so Enter is sent by reflection; "HOUSE" in upper
				// case still keeps Warehouse, so the filter does not match case.
				lApp.Ui(() =>
				{
					lGrid.CurrentCell = lGrid.Rows[0].Cells[0];
					lGrid.BeginEdit(false);
					lGrid.EditingControl.Text = "HOUSE";
					return typeof(DataGridView).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lGrid, new object[] { Keys.Enter });
				});
				Running.Until(() => lApp.Rows().SequenceEqual(new[] { "Warehouse" }));
				var lView = lApp.Get<DevExpress.XtraGrid.Views.Grid.GridView>("gridView");
				// After filtering, the focus lands on the one row left, whose set is at position
				// 3, and that enables Open.
				Assert.Equal(3, lApp.Ui(() => ((BackupRecord)lView.GetRow(lView.FocusedRowHandle)).Index));
				Assert.True(lApp.Enabled("btnOpen"));
			}
		}

		[Fact]
		public void OpenSelected_RestoresTheSetStartsTheProgramsAndMinimizes()
		{
			var lFile = Running.Backup("two.bak", (1, "North", 26), (1, "South", 26));
			using (var lApp = new Running())
			{
				Running.Until(() => lApp.Rows().Length == 2);
				// Open stays disabled until a row is focused.
				Assert.False(lApp.Enabled("btnOpen"));
				lApp.Focus(1);
				Assert.True(lApp.Enabled("btnOpen"));
				lApp.Load("btnOpen");

				Assert.Equal("South", Running.ReadDatabase().Tables["InstallerSystemDetails"].Rows[0]["SystemName"]);
				Assert.False(ProcessManager.Instance.AppServerProcess.HasExited);
				Assert.False(ProcessManager.Instance.ControllerServerProcess.HasExited);
				// The designer gets the backup path in quotes as its argument.
				Assert.Equal("\"" + lFile + "\"", ProcessManager.Instance.SysDesignerProcess.StartInfo.Arguments);
				Assert.Equal(FormWindowState.Minimized, lApp.Ui(() => lApp.Form.WindowState));
			}
		}

		[Fact]
		public void DeleteSelected_DeletesTheFileOnceConfirmedAndRescans()
		{
			var lFile = Running.Backup("gone.bak", (1, "Gone", 26));
			Running.Backup("kept.bak", (1, "Kept", 26));
			using (var lApp = new Running())
			{
				Running.Until(() => lApp.Rows().Length == 2);
				// The position in Rows() is used as the row handle.
				lApp.Focus(lApp.Rows().ToList().IndexOf("Gone"));
				lApp.Click("btnDelete");
				Running.Answer("Confirm Delete", DialogResult.Yes);
				Running.Until(() => lApp.Rows().SequenceEqual(new[] { "Kept" }));
				Assert.False(File.Exists(lFile));
			}
		}

		[Fact]
		public void NewSystem_CreatesTheDatabaseWithDetailsAndEntitiesAndStartsThePrograms()
		{
			// An existing current system shows that New replaces it with a fresh database.
			Running.Current("Old", 26);
			using (var lApp = new Running())
			{
				lApp.Load("btnNew");
				var lDatabase = Running.ReadDatabase();
				Assert.Equal("New System", lDatabase.Tables["InstallerSystemDetails"].Rows[0]["SystemName"]);
				Assert.Equal(3, lDatabase.Tables["Definition"].Rows.Count);
				Assert.Contains("Doors by Site", lDatabase.Tables["Definition"].Rows.Cast<System.Data.DataRow>().Select(r => r["Text"]));
				Assert.Empty(lDatabase.Tables["SiteKeyword"].Rows);
				// A new system has no backup file, so the designer gets an empty quoted argument.
				Assert.Equal("\"\"", ProcessManager.Instance.SysDesignerProcess.StartInfo.Arguments);
			}
		}

		[Fact]
		public void NewPartitionedSystem_AlsoSavesTheSiteKeyword()
		{
			using (var lApp = new Running())
			{
				lApp.Load("btnNewPartitionedSystem");
				Assert.Equal("Site", Running.ReadDatabase().Tables["SiteKeyword"].Rows[0]["Keyword"]);
			}
		}

		[Fact]
		public void ManageCurrent_ShowsTheCurrentSystemAndReloadsItWithTheSavedPath()
		{
			// With no current database, Load Current is disabled.
			using (var lApp = new Running())
				Assert.False(lApp.Enabled("btnLoadCurrent"));

			Running.Current("Depot", 26);
			using (var lApp = new Running())
			{
				Assert.True(lApp.Enabled("btnLoadCurrent"));
				Assert.Equal("System Name: Depot", lApp.Caption("staticCurrentSystem"));
				Assert.Equal("Client Code: C-Depot", lApp.Caption("staticCurrentClientCode"));
				lApp.Load("btnLoadCurrent");
				// The path comes from the SavedFilePath that Running.Database writes into the
				// system details.
				Assert.Equal("\"/saved/Depot.bak\"", ProcessManager.Instance.SysDesignerProcess.StartInfo.Arguments);
			}
		}

		[Fact]
		public void DatabaseCheck_UpdatesAnOldSetAndRefusesANewerOne()
		{
			// Schema 25 is below the program's 26 and 27 above it.
			Running.Backup("old.bak", (1, "Old", 25));
			var lNewer = Running.Backup("newer.bak", (1, "Newer", 27));
			using (var lApp = new Running())
			{
				Running.Until(() => lApp.Rows().Length == 2);
				lApp.Focus(lApp.Rows().ToList().IndexOf("Old"));
				lApp.Load("btnOpen");
				Assert.Equal("26", Running.ReadDatabase().Tables["SchemaInfo"].Rows[0]["Version"]);
				// The designer and servers must be closed and the window restored before the next
				// open.
				lApp.CloseDesigner();

				lApp.Focus(lApp.Rows().ToList().IndexOf("Newer"));
				lApp.Click("btnOpen");
				// The refusal arrives as a list line, starting with "- " and ending in CRLF.
				Assert.Equal("- Database was created with a newer version of software. Unable to continue.\r\n", Running.Answer("Unable to load system"));
				Assert.False(ProcessManager.Instance.IsDesignerRunning());
			}
		}

		[Fact]
		public void Cancel_StopsTheLoadAtItsNextCheck()
		{
			Running.Current("Depot", 26);
			var lController = ProcessManager.Instance.ControllerServerProcess;
			using (var lApp = new Running())
			{
				var lAppServer = ProcessManager.Instance.AppServerProcess;
				lApp.Click("btnLoadCurrent");
				// A new application server process means the load has begun.
				Running.Until(() => ProcessManager.Instance.AppServerProcess != lAppServer);
				var lProgress = lApp.Get<ProgressForm>("mProgressBarForm");
				// The cancel button is private and must be clicked on the progress form's own
				// thread.
				lProgress.Invoke(new MethodInvoker(((SimpleButton)typeof(ProgressForm).GetField("btnCancel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lProgress)).PerformClick));
				// The load waits for this signal; once released, it reaches its next check and
				// sees the cancel.
				Running.ServerReady();

				Running.Until(() => lApp.Get<ProgressForm>("mProgressBarForm") == null);
				Assert.Same(lController, ProcessManager.Instance.ControllerServerProcess);
				Assert.False(ProcessManager.Instance.IsDesignerRunning());
				// The application server the cancelled load started is ended here, so the next
				// test starts without it.
				ProcessManager.Instance.StopAppServer(true);
			}
		}

		[Fact]
		public void DesignerExit_StopsTheServersRestoresTheWindowAndRefreshes()
		{
			Running.Backup("east.bak", (1, "East", 26));
			using (var lApp = new Running())
			{
				Running.Until(() => lApp.Rows().Length == 1);
				lApp.Focus(0);
				lApp.Load("btnOpen");
				// WarningRaised is private, so the test raises it by reflection as the manager
				// would.
				var lWarn = (MulticastDelegate)typeof(ProcessManager).GetField("WarningRaised", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ProcessManager.Instance);
				lWarn.DynamicInvoke(ProcessManager.Instance, new EventArgs<string>("Closing in 15 minutes"));
				Assert.Equal("Closing in 15 minutes", Running.Answer("Designer Will Close Soon"));
				Running.Backup("west.bak", (1, "West", 26));
				lApp.CloseDesigner();

				Assert.Equal(FormWindowState.Normal, lApp.Ui(() => lApp.Form.WindowState));
				Assert.Equal("System Name: East", lApp.Caption("staticCurrentSystem"));
				Running.Until(() => lApp.Rows().Length == 2);
			}
		}

		[Fact]
		public void Close_IsRefusedWhileTheDesignerRunsAndOtherwiseSavesFolderAndLayout()
		{
			using (var lApp = new Running())
			{
				lApp.Load("btnNew");
				// Close is posted rather than invoked, because the refusal box is modal and would
				// block the call.
				lApp.Form.BeginInvoke(new MethodInvoker(lApp.Form.Close));
				Running.Answer("Integriti System Designer Running");
				Assert.True(lApp.Ui(() => lApp.Form.Visible));
				lApp.CloseDesigner();
				lApp.Ui(() => lApp.Get<GridControl>("gridControl").Columns[0].Width = 200);
			}

			using (var lApp = new Running())
				Assert.Equal(200, lApp.Ui(() => lApp.Get<GridControl>("gridControl").Columns[0].Width));
		}

		[Fact]
		public void CommandLineFile_IsRestoredOnceTheWindowIsShown()
		{
			var lFile = Running.Backup("passed.bak", (1, "Passed", 26), (1, "Second", 26));
			// Signalled before start because the load begins as soon as the window is shown.
			Running.ServerReady();
			using (var lApp = new Running("IntegritiCS.exe", lFile))
			{
				lApp.Loaded();
				// Passed is the first full set in the file, so that set is restored.
				Assert.Equal("Passed", Running.ReadDatabase().Tables["InstallerSystemDetails"].Rows[0]["SystemName"]);
			}
		}

		[Fact]
		public void Help_ButtonsOpenTheDocumentsOrSayWhyNot()
		{
			// The guide exists, so the error below comes from opening it and not from a missing
			// file.
			Assert.True(File.Exists("doc/Guide - CS Quick Start.pdf"));
			using (var lApp = new Running())
			{
				// Mono hands a document to no opener, so it reports the failure here.
				lApp.Click("btnQuickStart");
				Running.Answer("Unable to open Quick Start Guide");
				lApp.Click("btnOpenHelpDirectory");
				Running.Answer("Unable to open document folder");
			}
		}
	}
}
