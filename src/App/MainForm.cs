/*
 * Lists the database backup files found in a chosen folder, and restores, creates or reuses a
 * database before starting two server processes and a designer process. A folder scan runs on a
 * worker thread. It reads each file's backup headers through SQL Server Management Objects and
 * then swaps the results into the bound list on the UI thread. Loading runs StartDatabase on a
 * worker under a lock that the current-system query also takes, and reports progress through a
 * form that is created, updated and closed via Invoke. A shared cancel flag, set by the progress
 * form or by closing the window, is checked between steps. When the designer process exits, the
 * servers are stopped and the list and the current-system captions are refreshed.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using IR.Integriti.DbObjects;
using IR.ORM;
using IR.ORM.Driver;
using IR.SchemaManager;

using IR.Util;
using Microsoft.SqlServer.Management.Smo;
using EventArgs = System.EventArgs;
using Task = System.Threading.Tasks.Task;

#endregion

namespace App
{
    /// <summary>
    /// Main window. Each long task runs on a thread-pool thread and touches controls only through
    /// Invoke or BeginInvoke.
    /// </summary>
    public sealed class MainForm : RibbonForm
    {
        /// <summary>
        /// Cancel flag. RequestCancel sets it from the progress form's cancel callback or from
        /// FormClosing. StartDatabase and ShutdownApps reset it to false at their start and test it
        /// between steps, so a step already running is never interrupted.
        /// </summary>
        private bool mClose;
        /// <summary>
        /// The progress form of the current long task, or null when none is open. It is only read
        /// or replaced on the UI thread, inside Invoke delegates.
        /// </summary>
        private ProgressForm mProgressBarForm;
        /// <summary>
        /// The last non-minimized window state. OnResize and frmMain_Shown record it, and
        /// DesignerExitedHandler uses it to restore the window that StartDatabase minimized.
        /// </summary>
        private FormWindowState mSavedWindowState;
        /// <summary>
        /// Becomes true at the end of frmMain_Shown. Until then, OpenFileFromArguments only stores
        /// the file name so that no dialog appears before the window does.
        /// </summary>
        private bool mShown;
        /// <summary>
        /// Holds the provider and connection string read from the registry in the constructor.
        /// Every schema manager, restore and SMO server connection in this form is built from it.
        /// </summary>
        public DriverConfiguration DriverConfig { get; set; }

        // used to allow the import of items if the screen is loaded after the
        // client launches the app
        private string mPassedFileName = "";
        /// <summary>
        /// Rows shown in the grid through bindingSource. One file can add several rows, one per
        /// full database backup set it holds. Only the UI thread changes it.
        /// </summary>
        private BindingList<BackupRecord> mSystemWrapperList = new BindingList<BackupRecord>();
        /// <summary>
        /// Taken by LoadDatabaseTask and PopulateCurrentSystemDetails, so that a restore or create
        /// never overlaps the current-system query, and two loads run one after the other.
        /// </summary>
        private readonly object mLockObject = new object();

        /// <summary>
        /// Reads the provider and connection string through RegistryHelper with fallback values
        /// from AppConstants. It hooks the process manager's exit and warning events before the
        /// window is shown, so a designer exit is always handled.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            var lServer = (string)RegistryHelper.GetValueSetDefault(Microsoft.Win32.Registry.LocalMachine,
                                                                    AppConstants.DbRegistryEntryName,
                                                                    "DatabaseConnectionString",
                                                                    AppConstants.RegistryDbConnectionStringValue);

            var lDbProvider =
                (string)
                RegistryHelper.GetValueSetDefault(Microsoft.Win32.Registry.LocalMachine,
                                                  AppConstants.DbRegistryEntryName,
                                                  "DatabaseProviderString",
                                                  AppConstants.RegistryDbProviderStringValue);
            // The provider comes first and the connection string second, matching the order in
            // which they were read above.
            DriverConfig = new DriverConfiguration(lDbProvider, lServer);
            ProcessManager.Instance.DesignerExited += ProcessManager_DesignerExited;
            ProcessManager.Instance.WarningRaised += ProcessManager_WarningRaised;

            // Binding once here means later changes to mSystemWrapperList reach the grid without
            // rebinding.
            bindingSource.DataSource = mSystemWrapperList;
            lblVersionInfo.Caption = TS.TranslateFS("Integriti CS Version: {0}", Misc.GetApplicationVersionString());
            ApplicationSetup.ConfigureVisualStyle(this);
        }

        /// <summary>
        /// The order matters here. Setting the folder text fires EditValueChanged, which starts the
        /// first folder scan. The saved grid layout is then applied. The current-system query is
        /// started without waiting for it. A file passed on the command line before the window
        /// appeared is handled last, once mShown is true.
        /// </summary>
        private void frmMain_Shown(object sender, EventArgs e)
        {
            // Get or create the file location
            GetOrCreateFileLocation();

            RestoreColumnSettings();

            // Load the current database details
            LoadCurrentDatabaseDetails();

            // Save the current window state for later use
            mSavedWindowState = WindowState;

            // Set before the pending file is handled, so that a later OpenFileFromArguments call
            // loads its file at once instead of storing it.
            mShown = true;

            if (!string.IsNullOrEmpty(mPassedFileName))
                HandleFileFromClient();
        }

        /// <summary>
        /// Creates the folder if it is missing, so the scan that the EditValue assignment triggers
        /// always finds an existing directory.
        /// </summary>
        private void GetOrCreateFileLocation()
        {
            var lFileLocation = (string)RegistryHelper.GetValueSetDefault(Microsoft.Win32.Registry.LocalMachine,
                                                                          AppConstants.RegistryEntryName,
                                                                          "SystemFileLocation",
                                                                          AppConstants.RegistryFileLocationValue);
            if (!Directory.Exists(lFileLocation))
                Directory.CreateDirectory(lFileLocation);

            txtFileLocation.EditValue = lFileLocation;
        }

        /// <summary>
        /// The layout is saved in frmMain_FormClosing under the same registry entry. Because
        /// InitializeComponent turns off StoreDataSettings and StoreVisualOptions, the restored
        /// layout leaves sorting, filters and visual options at their designer values.
        /// </summary>
        private void RestoreColumnSettings()
        {
            gridView.RestoreLayoutFromRegistry(AppConstants.RegistryEntryName);
        }

        /// <summary>
        /// Disables the current-system button and shows a placeholder caption, then queries the
        /// database on a worker. The button is enabled again only when PopulateCurrentSystemDetails
        /// finds a database. The continuation's flags leave it running only when the query faulted,
        /// and then it just clears the caption.
        /// </summary>
        private void LoadCurrentDatabaseDetails()
        {
            btnLoadCurrent.Enabled = false;
            staticCurrentClientCode.Caption = "";
            staticCurrentSystem.Caption = TS.Translate("Analysing current system...");
            Task.Factory.StartNew(PopulateCurrentSystemDetails)
                .ContinueWith(PopulateCurrentSystemDetailsDone,
                              TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled |
                              TaskContinuationOptions.ExecuteSynchronously);
        }

        // Trap the resize to ensure that the window state is saved only when normal or maximized
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (WindowState != FormWindowState.Minimized)
            {
                mSavedWindowState = WindowState;
            }
        }

        /// <summary>
        /// Any change to the folder text empties the grid at once and starts a fresh scan. Typing a
        /// path fires this for each keystroke, and the folder check in LoadBackupsFromFolder
        /// discards the results of scans for paths that are no longer in the box.
        /// </summary>
        private void txtFileLocation_EditValueChanged(object sender, EventArgs e)
        {
            mSystemWrapperList.Clear();
            PopulateSystemWrapperList();
        }

        /// <summary>
        /// A path that does not exist leaves the list empty and starts no scan. The continuation
        /// runs only on a faulted scan and shows the exception's message.
        /// </summary>
        private void PopulateSystemWrapperList()
        {
            var lFolderPath = txtFileLocation.Text;

            if (Directory.Exists(lFolderPath))
            {
                Task.Factory.StartNew(() => LoadBackupsFromFolder(lFolderPath)).ContinueWith(a =>
                {
                                                                           if (a.Exception != null)
                                                                               XtraMessageBox.Show(
                                                                                                   a.Exception.Message,
                                                                                                   TS.Translate(
                                                                                                                "Error occured refreshing file directory"),
                                                                                                   MessageBoxButtons.OK,
                                                                                                   MessageBoxIcon.Error);
                                                                       },
                                                                       TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        /// <summary>
        /// Runs on a worker thread. A file whose headers cannot be read is skipped without any
        /// message. Each row of the backup header with BackupType "1", which marks a full database
        /// backup, becomes one BackupRecord. Position is the 1-based index of that backup set
        /// within the file; for example, a file holding three full backups gives three rows with
        /// Index 1, 2 and 3.
        /// </summary>
        public void LoadBackupsFromFolder(string folderPath)
        {
            Microsoft.SqlServer.Management.Smo.Restore lRestore = new Microsoft.SqlServer.Management.Smo.Restore();
            lRestore.Action = RestoreActionType.Database;

            var lFiles = Directory.GetFiles(folderPath, string.Format("*.{0}", AppConstants.FileExtension));

            Server destinationServer = new Server(DriverConfig.DataSource());

            var lSystemList = new List<BackupRecord>();
            foreach (var file in lFiles)
            {
                // A single Restore object is reused for every file, so its device list must be
                // cleared first. Otherwise the headers would be read from every file added so far.
                lRestore.Devices.Clear();
                lRestore.Devices.AddDevice(file, DeviceType.File);
                DataTable dt = null;
                try
                {
                    dt = lRestore.ReadBackupHeader(destinationServer);
                    // The media header result is discarded. The call sits inside the try only so
                    // that a file with an unreadable media header is also skipped.
                    lRestore.ReadMediaHeader(destinationServer);
                }
                catch
                {
                    continue;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["BackupType"].ToString().Equals("1"))
                    {
                        var lSystemWrapper = new BackupRecord();
                        lSystemWrapper.LastBackupDate = (DateTime)dr["BackupStartDate"];
                        lSystemWrapper.FileName = file;
                        lSystemWrapper.Index = (short)dr["Position"];

                        // The system name, client code, modifier and notes come only from the
                        // parsed backup description. The date, file and position come from the
                        // header columns.
                        var lSystemInfo = BackupDescriptionParser.Parse(dr["BackupDescription"].ToString());
                        lSystemWrapper.SystemName = lSystemInfo.SystemName;
                        lSystemWrapper.ClientCode = lSystemInfo.ClientCode;
                        lSystemWrapper.LastModifiedBy = lSystemInfo.LastModifiedBy;
                        lSystemWrapper.Notes = lSystemInfo.Notes;
                                                
                        lSystemList.Add(lSystemWrapper);
                    }
                }
            }

            // Redraw the grid in the UI thread
            gridControl.Invoke(new MethodInvoker(() =>
            {
                // A scan of a folder the box no longer names is dropped, so an older, slower scan
                // cannot replace the list of the folder now typed.
                if (folderPath != txtFileLocation.Text)
                    return;

                // Binding is suspended while the list is cleared and refilled, so the grid does
                // not react to each Add. ResetBindings then redraws it once. The finally block
                // makes sure binding resumes even if the refill throws.
                bindingSource.SuspendBinding();

                try
                {
                    mSystemWrapperList.Clear();
                    foreach (var systemWrapper in lSystemList)
                        mSystemWrapperList.Add(systemWrapper);
                }
                finally
                {
                    bindingSource.ResumeBinding();
                    bindingSource.ResetBindings(false);
                }
            }));
        }

        /// <summary>
        /// Closing is refused while the designer process runs. Otherwise the cancel flag is raised
        /// so that a running load stops at its next checkpoint, and the folder and grid layout are
        /// saved for the next start.
        /// </summary>
        private void frmMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (ProcessManager.Instance.IsDesignerRunning())
            {
                XtraMessageBox.Show(TS.Translate("Integriti System Designer is currently running, it must be stopped before Integriti CS can close."),
                    TS.Translate("Integriti System Designer Running"), MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);

                e.Cancel = true;
                return;
            }

            RequestCancel();
            RegistryHelper.SetValue(Microsoft.Win32.Registry.LocalMachine, AppConstants.RegistryEntryName,
                                    "SystemFileLocation", txtFileLocation.Text);

            gridView.SaveLayoutToRegistry(AppConstants.RegistryEntryName);
        }

        /// <summary>
        /// Open and Delete are enabled only when the selection holds at least one data row; group
        /// rows are filtered out by gridView_IsDataRow.
        /// </summary>
        private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            var lRowSelected = gridView.GetSelectedRows().Where(gridView_IsDataRow);
            btnOpen.Enabled = lRowSelected.Count() > 0;
            btnDelete.Enabled = lRowSelected.Count() > 0;
        }

        private void btnOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ProcessManager.Instance.IsDesignerRunning())
            {
                XtraMessageBox.Show(TS.Translate("Integriti System Designer is already running, please close it and try again"),
                    TS.Translate("Integriti System Designer Running"), MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }
            // Row handles below zero are not data rows, such as group rows or the auto-filter row,
            // so they are ignored.
            gridControl.Focus();
            var lFocusedRowHandle = gridView.FocusedRowHandle;
            if (lFocusedRowHandle >= 0)
            {
                var lSelectedItem = gridView.GetRow(lFocusedRowHandle) as BackupRecord;
                LoadDatabase(lSelectedItem, SystemLoadMode.OpenExisting);
            }
        }

        /// <summary>
        /// Deletes the whole backup file behind the focused row. If that file holds several backup
        /// sets, all of their rows disappear after the rescan.
        /// </summary>
        private void btnDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ProcessManager.Instance.IsDesignerRunning())
            {
                XtraMessageBox.Show(TS.Translate("Integriti System Designer is running, please close it before deleting systems"),
                    TS.Translate("Integriti System Designer Running"), MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }
            gridControl.Focus();
            var lFocusedRowHandle = gridView.FocusedRowHandle;
            if (lFocusedRowHandle >= 0)
            {
                var lSelectedItem = gridView.GetRow(lFocusedRowHandle) as BackupRecord;
                if (DialogResult.Yes == XtraMessageBox.Show(TS.Translate("Are you sure you want to delete this system?"),
                                                            TS.Translate("Confirm Delete"), MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Error))
                {
                    File.Delete(lSelectedItem.FileName);
                    PopulateSystemWrapperList();
                }
            }
        }

        /// <summary>
        /// Passes no record, so StartDatabase restores and creates nothing. It only checks and
        /// upgrades the existing database, then starts the processes with the last save path stored
        /// in it.
        /// </summary>
        private void btnLoadCurrent_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ProcessManager.Instance.IsDesignerRunning())
            {
                XtraMessageBox.Show(TS.Translate("Integriti System Designer is already running, please close it and try again"),
                    TS.Translate("Integriti System Designer Running"), MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }

            LoadDatabase(null, SystemLoadMode.LoadCurrent);
        }

        // All of the previously described code manipulates files at the system level, that level of interaction needs
        // to run in the UI thread so we asynchronously start a new task to do the heavier database work
        private void LoadDatabase(BackupRecord selectedItem, SystemLoadMode loadType)
        {
            // The continuation has no options, so it runs on success, failure and cancellation
            // alike, and the progress form is always closed. For each inner exception it walks to
            // the innermost cause and adds one "- message" line. For example, two failures give
            // two lines in one dialog, and the wrapper messages from StartDatabase are replaced by
            // their innermost messages.
            Task.Factory.StartNew(() => LoadDatabaseTask(selectedItem, loadType))
                .ContinueWith(t =>
                {
                    CloseProcessHandler();
                    if (t.Exception != null)
                    {
                        var lErrorMsg = string.Empty;

                        foreach (var exception in t.Exception.InnerExceptions)
                        {
                            var lInnerException = exception;
                            while (lInnerException.InnerException != null)
                                lInnerException = lInnerException.InnerException;

                            lErrorMsg += "- " + lInnerException.Message + "\r\n";
                        }
                        XtraMessageBox.Show(lErrorMsg, TS.Translate("Unable to load system"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                });
        }

        /// <summary>
        /// Used to create a new database,update it or load a db from a file
        /// </summary>
        /// <param name="selectedItem">
        /// If a database is to be loaded, this is the database to load
        /// </param>
        private void LoadDatabaseTask(BackupRecord selectedItem, SystemLoadMode loadType)
        {
            // The lock is held for the whole load, including the progress form's creation. A
            // second load, or a current-system query, waits until this one has finished or been
            // cancelled.
            lock (mLockObject)
            {
                // Intiailly the overall db process
                ChangeProgressBar("Loading System", "Stopping Running Servers", 0, 100, RequestCancel);

                StartDatabase(selectedItem, loadType);
            }
        }

        /// <summary>
        /// Takes progress from 10 to 100 through these steps: stop both servers, restore or create
        /// the database, check and upgrade it (45 to 65 inside CheckValidDb), then start the
        /// application server, the controller server and the designer. The cancel flag is checked
        /// between steps. A cancelled run returns quietly, leaving the servers stopped at whatever
        /// point it reached.
        /// </summary>
        private void StartDatabase(BackupRecord selectedItem, SystemLoadMode loadType)
        {
            mClose = false;
            UpdateProgress("Stopping Application Server", 10);

            ProcessManager.Instance.StopAppServer(true);

            // Stop here if the user cancelled
            if (mClose)
                return;

            UpdateProgress("Stopping Controller Server", 20);
            ProcessManager.Instance.StopControllerServer(true);

            // Stop here if the user cancelled
            if (mClose)
                return;

            var lDbToLoad = "";

            // The restore needs a record. OpenExisting with a null record falls through to the
            // checks below, like LoadCurrent.
            if (loadType == SystemLoadMode.OpenExisting && selectedItem != null)
            {
                UpdateProgress("Restoring System Database", 30);
                DatabaseUtil.RestoreDb(DriverConfig, selectedItem.FileName, selectedItem.Index);

                // After restoring, test that the database exists. In the event that
                // the database is in recovery mode, we need to take it out of recovery mode.
                if (!DatabaseUtil.DoesDatabaseExist(GetProductFamily(), DriverConfig))
                    DatabaseUtil.BringOutOfRecoveryMode(DriverConfig, GetProductFamily(), true);

                // For a restored backup, the designer is started with the backup file path itself.
                lDbToLoad = selectedItem.FileName;
            }
            else if (loadType == SystemLoadMode.CreateNew || loadType == SystemLoadMode.CreatePartitioned)
            {
                UpdateProgress("Creating New System", 30);
                var lSchemaMgr = new DatabaseSchemaManager(DriverConfig);
                var lDbManager = (DatabaseManager)lSchemaMgr.GetDBManager();

                // Any result other than Uncertain means a database is reachable under the
                // configured catalog. It is dropped so that CreateDatabase starts from an empty
                // one.
                if (lSchemaMgr.GetDatabaseCompatiblilty() != DriverDBHelper.DBCompatibility.Uncertain)
                    DriverConfig.Helper.DropDatabase(DriverConfig.GetInitialCatalog());

                if (mClose)
                    return;

                lSchemaMgr.CreateDatabase(AbstractSchemaManager.DBAuthoringMethod.Authoring);

                // Save system detail info to the database
                DatabaseUtil.SaveSystemDetailInfo(GetProductFamily(), lDbManager);

                // Initial defaults, such as installer option list entries are created here, bassed on whether it should be a standard or partitioned system
                ProductDefaults(lDbManager, loadType == SystemLoadMode.CreatePartitioned);
            }

            // Check if the current DB is okay, we do this even when creating a new one
            // as an UpDate might fail, this can happen on older operting systems, this
            // error will be caught in the loadSystem process
            UpdateProgress("Testing Database Version", 40);
            // A new schema manager is built after the restore or create, so compatibility is read
            // from the database as it now stands.
            var lSchemaMgr2 = new DatabaseSchemaManager(DriverConfig);
            var lDatabaseManager = (DatabaseManager)lSchemaMgr2.GetDBManager();
            CheckValidDb(lSchemaMgr2);
            lDatabaseManager.CustomDataAccess.UpgradeColAndFilterLanguagesDbSiteKeyword(DbStartupMode.UpgradeFiltersAndColumnsLanguages.Upgrade);

            // Stop here if the user cancelled
            if (mClose)
                return;

            // At this stage, the database has been restored/created, we must now launch the applications
            // and update the details if the user cancelled so that the details are tracked
            if (string.IsNullOrEmpty(lDbToLoad))
            {
                // When no backup file was opened, the designer path is the last save path stored
                // in the first InstallerSystemDetails row. If there is no row, the designer gets
                // an empty string.
                using (ISession session = lDatabaseManager.GetSession())
                {
                    var lInst = session.CreateQuery<InstallerSystemDetails>().FirstResult();
                    if (lInst != null)
                        lDbToLoad = lInst.LastSavePath;
                }
            }

            UpdateProgress("Launching Application Server", 70);

            try
            {
                ProcessManager.Instance.StartAppServer();
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception. LoadDatabase displays the
                // innermost message from that chain.
                throw new Exception(TS.TranslateFS("Unable to launch the Application Server. Error was: \n\n {0}", ex.Message), ex);
            }
            // Stop here if the user cancelled
            if (mClose)
                return;

            UpdateProgress("Launching Controller Server", 80);

            try
            {
                ProcessManager.Instance.StartControllerServer();
            }
            catch (Exception ex)
            {
                throw new Exception(TS.TranslateFS("Unable to launch the Controller Server. Error was: \n\n {0}", ex.Message), ex);
            }

            // Stop here if the user cancelled
            if (mClose)
                return;

            UpdateProgress("Launching Client", 90);

            try
            {
                ProcessManager.Instance.StartSysDesigner(lDbToLoad);
            }
            catch (Exception ex)
            {
                throw new Exception(TS.TranslateFS("Unable to launch the Client. Error was: \n\n {0}", ex.Message), ex);
            }

            UpdateProgress("Complete", 100);

            // Force a minimize only when the DB has been sucessfully updated/loaded
            Invoke(new MethodInvoker(SetFormMinimized));
        }

        /// <summary>
        /// Maps the product family setting onto the database kind used by the recovery and
        /// system-detail calls. Any other value throws, which fails the whole load.
        /// </summary>
        private DatabaseInstanceKind GetProductFamily()
        {
            switch (IR.Integriti.DbObjects.Defaults.Product_Family)
            {
                case IR.Integriti.DbObjects.Defaults.ProductFamily.Standard:
                    return DatabaseInstanceKind.Standard;
                case IR.Integriti.DbObjects.Defaults.ProductFamily.Partition:
                    return DatabaseInstanceKind.Partitioned;
                default:
                    throw new Exception("");
            }
        }

        /// <summary>
        /// The keyword is read whatever the mode, but it is written back only for a partitioned
        /// system. Every *.irentities file in the DefaultEntities folder beside the assembly is
        /// then imported. A file that fails to import is skipped, while a missing folder makes
        /// EnumerateFiles throw and fails the load.
        /// </summary>
        private void ProductDefaults(DatabaseManager dataMgr, bool isPartitioned)
        {
            var lSiteKeyword = SiteKeywordManager.GetSiteKeyword(dataMgr);
            if (isPartitioned)
                SiteKeywordManager.SaveSiteKeyword(dataMgr, lSiteKeyword);

            // Walk the system files directory and import each set of definitions
            // defined in the irentities files
            var lDetailsFilesPath = Path.Combine(Misc.GetAssemblyDirectory(), "DefaultEntities");
            foreach (var file in Directory.EnumerateFiles(lDetailsFilesPath, "*.irentities"))
            {
                try
                {
                    SiteKeywordManager.ImportFilterColumnDefinitions(dataMgr, file);
                }
                catch (Exception)
                {
                    continue; // Skip if there was an import problem, logging handled in function
                }
            }
        }

        /// <summary>
        /// Up to five update attempts are made. For example, a database that stays Past goes
        /// through progress 45, 50, 55, 60 and 65 with five UpdateDatabase calls, then fails with
        /// the final exception. If it becomes Compatible after the first update, the loop ends and
        /// the method returns. Uncertain, ConnectionError and Future throw straight away, without
        /// any update.
        /// </summary>
        private void CheckValidDb(DatabaseSchemaManager dbMgr)
        {
            // Test the database compatibility.
            var lCompatibility = dbMgr.GetDatabaseCompatiblilty();

            // Continue in a loop until we determine that the database  is fully compatible
            for (var attempt = 0;
                 lCompatibility != DriverDBHelper.DBCompatibility.Compatible && attempt != 5;
                 lCompatibility = dbMgr.GetDatabaseCompatiblilty())
            {
                switch (lCompatibility)
                {
                    case DriverDBHelper.DBCompatibility.Compatible:
                        return;
                    case DriverDBHelper.DBCompatibility.Uncertain:
                        throw new Exception(TS.Translate("Unable to locate database"));
                    case DriverDBHelper.DBCompatibility.ConnectionError:
                        throw new Exception(TS.Translate("Error communicating with database"));
                    case DriverDBHelper.DBCompatibility.Future:
                        throw new Exception(TS.Translate("Database was created with a newer version of software. Unable to continue."));
                    case DriverDBHelper.DBCompatibility.Past:
                    case DriverDBHelper.DBCompatibility.PastWithMissingTables:
                        UpdateProgress(attempt == 0 ? TS.Translate("Database too old, updating it") : TS.Translate("Repair attempt failed, trying again"), 45 + (attempt * 5));
                        attempt++;
                        dbMgr.UpdateDatabase(AbstractSchemaManager.DBAuthoringMethod.Authoring);
                        break;
                }
            }

            if (lCompatibility != DriverDBHelper.DBCompatibility.Compatible)
                throw new Exception(TS.Translate("Unable to update/repair database. Unable to continue."));
        }

        /// <summary>
        /// Invoke blocks until the form exists and is shown, so UpdateProgress calls made right
        /// after this one find mProgressBarForm set. A later call replaces the field without
        /// closing the earlier form.
        /// </summary>
        private void ChangeProgressBar(string title, string itemName, int min, int max,
                                       ProgressForm.CancelHandler cancelCallback)
        {
            Invoke(new MethodInvoker(() =>
            {
                mProgressBarForm = new ProgressForm(title, itemName, min, max, cancelCallback);
                mProgressBarForm.Show(this);
            }));
        }

        /// <summary>
        /// After CloseProgressForm has set the field to null, this does nothing, so late progress
        /// calls are harmless.
        /// </summary>
        private void UpdateProgress(string itemName, int percentDone)
        {
            Invoke(new MethodInvoker(() =>
            {
                if (mProgressBarForm != null)
                    mProgressBarForm.SetCurrentAction(itemName, percentDone);
            }));
        }

        private void UpdateProgressMessage(string statusText, int statusValue)
        {
            Invoke(new MethodInvoker(() =>
            {
                if (mProgressBarForm != null)
                    mProgressBarForm.ReportProgress(statusText, statusValue);
            }));
        }

        private void CloseProcessHandler()
        {
            Invoke(new MethodInvoker(CloseProgressForm));
        }

        /// <summary>
        /// Only sets the flag. Work already in progress keeps running until the next check of
        /// mClose.
        /// </summary>
        public void RequestCancel()
        {
            mClose = true;
        }

        /// <summary>
        /// The event can arrive on a non-UI thread. Invoke moves the handling onto the UI thread
        /// and blocks the raiser until the handling is done.
        /// </summary>
        private void ProcessManager_DesignerExited(object sender, EventArgs e)
        {
            Invoke(new MethodInvoker(DesignerExitedHandler));
        }

        private void ProcessManager_WarningRaised(object sender, IR.Util.EventArgs<string> e)
        {
            // BeginInvoke does not block the raiser. The dialog is owned by the designer's main
            // window so that it appears over that window.
            BeginInvoke(
                        new MethodInvoker(() =>
                        {
                            XtraMessageBox.Show(
                                                new ProcessManager.WindowHandleWrapper(
                                                    ProcessManager.Instance.SysDesignerProcess.MainWindowHandle), e.Data,
                                                "Designer Will Close Soon");
                        }));
        }

        /// <summary>
        /// Used after the designer exits. It reuses the cancel flag, so cancelling between the two
        /// stops leaves the controller server running.
        /// </summary>
        private void ShutdownApps()
        {
            mClose = false;
            UpdateProgress("Stopping Application Server", 20);
            ProcessManager.Instance.StopAppServer(true);

            // Stop here if the user cancelled
            if (mClose)
                return;

            UpdateProgress("Stopping Controller Server", 70);
            ProcessManager.Instance.StopControllerServer(true);
            UpdateProgress("Complete", 100);
        }

        /// <summary>
        /// The file must be the second argument and must exist; otherwise nothing happens. Index 1
        /// restores the first backup set in the file. Before the window is shown, the name is only
        /// stored for frmMain_Shown to load.
        /// </summary>
        internal void OpenFileFromArguments(string[] startupArgs)
        {
            if (startupArgs.Length > 1 && File.Exists(startupArgs[1]))
            {
                // If the form isn't shown yet, wait for it to load before throwing a
                // dialog up when the file being imported is incorrect.
                if (!mShown)
                    mPassedFileName = startupArgs[1];
                else
                {
                    // if the client is running, tell the user
                    if (ProcessManager.Instance.IsDesignerRunning())
                    {
                        XtraMessageBox.Show(TS.Translate(
                                                "Integriti System Designer is already running, please close it and try again"),
                                            TS.Translate("Integriti System Designer Running"), MessageBoxButtons.OK,
                                            MessageBoxIcon.Exclamation);
                        return;
                    }

                    var lSelectedItem = new BackupRecord();
                    lSelectedItem.FileName = startupArgs[1];
                    lSelectedItem.Index = 1;
                    LoadDatabase(lSelectedItem, SystemLoadMode.OpenExisting);
                }
            }
        }

        /// <summary>
        /// If the designer process is running, this returns before clearing mPassedFileName, so the
        /// stored name stays set.
        /// </summary>
        private void HandleFileFromClient()
        {
            if (ProcessManager.Instance.IsDesignerRunning())
            {
                XtraMessageBox.Show(TS.Translate("Integriti System Designer is already running, please close it and try again"),
                    TS.Translate("Integriti System Designer Running"), MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }

            var lSelectedItem = new BackupRecord();
            lSelectedItem.FileName = mPassedFileName;
            lSelectedItem.Index = 1;
            LoadDatabase(lSelectedItem, SystemLoadMode.OpenExisting);

            mPassedFileName = "";
        }

        /// <summary>
        /// Creates a new Standard Mode system database and launches the required processes.
        /// </summary>
        private void btnNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ProcessManager.Instance.IsDesignerRunning())
            {
                XtraMessageBox.Show(TS.Translate("Integriti System Designer is already running, please close it and try again"),
                    TS.Translate("Integriti System Designer Running"), MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }

            // Create a new, blank Standard Mode system
            LoadDatabase(null, SystemLoadMode.CreateNew);
        }

        /// <summary>
        /// Creates a new Partitioned Mode system database and also launches the required processes.
        /// </summary>
        private void btnNewPartitionedSystem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ProcessManager.Instance.IsDesignerRunning())
            {
                XtraMessageBox.Show(TS.Translate("Integriti System Designer is already running, please close it and try again"),
                    TS.Translate("Integriti System Designer Running"), MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }

            // Create a new, blank Partitioned Mode system
            LoadDatabase(null, SystemLoadMode.CreatePartitioned);
        }

        /// <summary>
        /// The hit test uses the current mouse position, so only a double-click on a data row, with
        /// a row handle of zero or more, loads anything.
        /// </summary>
        private void gridView_DoubleClick(object sender, EventArgs e)
        {
            var pt = gridControl.PointToClient(Control.MousePosition);
            GridHitInfo info = gridView.CalcHitInfo(pt);

            // Only perform the following if a valid item is selected
            if (info.RowHandle >= 0)
            {
                if (ProcessManager.Instance.IsDesignerRunning())
                {
                    XtraMessageBox.Show(TS.Translate(
                                            "Integriti System Designer is already running, please close it and try again"),
                                        TS.Translate("Integriti System Designer Running"), MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                    return;
                }

                var lSelectedItem = gridView.GetRow(info.RowHandle) as BackupRecord;
                LoadDatabase(lSelectedItem, SystemLoadMode.OpenExisting);
            }
        }

        private void btnExit_ItemClick(object sender, ItemClickEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Setting EditValue starts a rescan through EditValueChanged. The registry is written only
        /// for a folder that exists, and FormClosing writes it again anyway.
        /// </summary>
        private void btnSelectFolder_Click(object sender, EventArgs e)
        {
            using (var lFileBrowser = new FolderBrowserDialog())
            {
                if (Directory.Exists(txtFileLocation.Text))
                    lFileBrowser.SelectedPath = txtFileLocation.Text;

                if (lFileBrowser.ShowDialog() == DialogResult.OK)
                {
                    txtFileLocation.EditValue = lFileBrowser.SelectedPath;
                    if (Directory.Exists(lFileBrowser.SelectedPath))
                        RegistryHelper.SetValue(Microsoft.Win32.Registry.LocalMachine,
                                                AppConstants.RegistryEntryName,
                                                "SystemFileLocation", lFileBrowser.SelectedPath);
                }
            }
        }

        /// <summary>
        /// The path is built from the process's current directory, not from the assembly folder, so
        /// it depends on where the program was started.
        /// </summary>
        private void QuickStartGuide(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Find the quickstart guide location..should be in working\doc
                Process.Start(Path.Combine(Directory.GetCurrentDirectory(), "doc/Guide - CS Quick Start.pdf"));
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(TS.TranslateFS("Unable to launch the Quick Start Guide.\r\n\r\n{0}", ex.Message), TS.Translate("Unable to open Quick Start Guide"),
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void OpenHelpDirectory(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Find the document directory ...should be in working\doc
                Process.Start(Path.Combine(Directory.GetCurrentDirectory(), "doc/"));
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(TS.TranslateFS("Unable to open the Help document folder.\r\n\r\n{0}", ex.Message), TS.Translate("Unable to open document folder"),
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Runs on a worker under mLockObject, so it waits for any running load. Uncertain means no
        /// database was found, and the captions stay empty with the button disabled. A missing
        /// details row still enables the button, with blank name and code.
        /// </summary>
        private void PopulateCurrentSystemDetails()
        {
            lock (mLockObject)
            {
                var lSchemaMgr = new DatabaseSchemaManager(DriverConfig);
                var lDbManager = lSchemaMgr.GetDBManager();

                if (lSchemaMgr.GetDatabaseCompatiblilty() != DriverDBHelper.DBCompatibility.Uncertain)
                {
                    using (ISession session = lDbManager.GetSession())
                    {
                        var lInst = session.CreateQuery<InstallerSystemDetails>().FirstResult();

                            Invoke(
                                   new MethodInvoker(
                                                     () =>
                                                     {
                                                         btnLoadCurrent.Enabled = true;
                                                         staticCurrentSystem.Caption = $"{TS.Translate("System Name: ")}{lInst?.SystemName ?? ""}";                            
                                                         staticCurrentClientCode.Caption = $"{TS.Translate("Client Code: ")}{lInst?.ClientCode ?? ""}";
                                                     }
                                                    ));
                    }
                }
                else
                {
                    Invoke(new MethodInvoker(() => { staticCurrentSystem.Caption = ""; }));
                }
            }
        }

        /// <summary>
        /// Attached only for a faulted query. It clears the placeholder caption so that the
        /// "Analysing" text does not stay on screen.
        /// </summary>
        private void PopulateCurrentSystemDetailsDone(Task a)
        {
            var lException = a.Exception;
            Invoke(new MethodInvoker(() => { staticCurrentSystem.Caption = ""; }));
        }

        /// <summary>
        /// Used in the selection filter. Group rows have no BackupRecord behind them.
        /// </summary>
        private bool gridView_IsDataRow(int rowHandle)
        {
            return !gridView.IsGroupRow(rowHandle);
        }

        private void SetFormMinimized()
        {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Nulling the field after closing turns any later UpdateProgress or UpdateProgressMessage
        /// calls into no-ops.
        /// </summary>
        private void CloseProgressForm()
        {
            if (mProgressBarForm != null)
            {
                mProgressBarForm.CloseSafely();
                mProgressBarForm = null;
            }
        }

        /// <summary>
        /// Puts the window back in its last normal or maximized state, then stops both servers on a
        /// worker behind a new progress form. The rescan and the current-system query start at once
        /// and do not wait for the shutdown to finish.
        /// </summary>
        private void DesignerExitedHandler()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = mSavedWindowState;
            }

            Task.Factory.StartNew(() =>
                {
                    ChangeProgressBar("Stopping servers", "Stopping Running Servers", 0, 100, RequestCancel);
                    ShutdownApps();
                })
                .ContinueWith(t =>
                {
                    CloseProcessHandler();
                    if (t.Exception != null)
                        XtraMessageBox.Show(t.Exception.Message, TS.Translate("Error closing server apps"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                });

            mSystemWrapperList.Clear();
            PopulateSystemWrapperList();
            LoadCurrentDatabaseDetails();
        }

        /// <summary>
        /// Chooses the branch taken in StartDatabase. LoadCurrent takes neither the restore branch
        /// nor the create branch.
        /// </summary>
        private enum SystemLoadMode
        {
            OpenExisting = 0,
            CreateNew = 1,
            CreatePartitioned = 2,
            LoadCurrent = 3,
        }

        /// <summary>
        /// Disposes the components container that InitializeComponent filled, then lets the base
        /// form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the ribbon, the folder panel and the grid. It wires Shown, FormClosing, the
        /// grid's focus and double-click events and the folder text's change event. Open and Delete
        /// start disabled, and only FocusedRowChanged enables them.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MainForm));
            ribbonControl = new RibbonControl();
            applicationMenu = new ApplicationMenu(components);
            btnNew = new BarButtonItem();
            btnOpen = new BarButtonItem();
            btnExit = new BarButtonItem();
            lblVersionInfo = new BarStaticItem();
            btnLoadCurrent = new BarButtonItem();
            staticCurrentSystem = new BarStaticItem();
            staticCurrentClientCode = new BarStaticItem();
            btnDelete = new BarButtonItem();
            btnQuickStart = new BarButtonItem();
            btnOpenHelpDirectory = new BarButtonItem();
            pageHome = new RibbonPage();
            pageGroupFile = new RibbonPageGroup();
            ribbonPageGroup1 = new RibbonPageGroup();
            grpHelp = new RibbonPageGroup();
            ribbonStatusBar = new RibbonStatusBar();
            gridControl = new GridControl();
            bindingSource = new BindingSource(components);
            gridView = new GridView();
            colSystemName = new GridColumn();
            colClientCode = new GridColumn();
            colNotes = new GridColumn();
            colLastModified = new GridColumn();
            colLastModifiedBy = new GridColumn();
            colFileName = new GridColumn();
            pnlFolderSelection = new PanelControl();
            btnSelectFolder = new SimpleButton();
            txtFileLocation = new TextEdit();
            labelControl1 = new LabelControl();
            panelControl1 = new PanelControl();
            btnNewPartitionedSystem = new BarButtonItem();
            menuAddNew = new BarSubItem();
            ((ISupportInitialize)ribbonControl).BeginInit();
            ((ISupportInitialize)applicationMenu).BeginInit();
            ((ISupportInitialize)gridControl).BeginInit();
            ((ISupportInitialize)bindingSource).BeginInit();
            ((ISupportInitialize)gridView).BeginInit();
            ((ISupportInitialize)pnlFolderSelection).BeginInit();
            pnlFolderSelection.SuspendLayout();
            ((ISupportInitialize)txtFileLocation.Properties).BeginInit();
            ((ISupportInitialize)panelControl1).BeginInit();
            SuspendLayout();
            // 
            // ribbonControl
            // 
            ribbonControl.ApplicationButtonDropDownControl = applicationMenu;
            ribbonControl.ApplicationButtonText = null;
            ribbonControl.ExpandCollapseItem.Id = 0;
            ribbonControl.Items.AddRange(new BarItem[]
            {
                ribbonControl.ExpandCollapseItem,
                btnNew,
                btnOpen,
                btnExit,
                lblVersionInfo,
                btnLoadCurrent,
                staticCurrentSystem,
                staticCurrentClientCode,
                btnDelete,
                btnQuickStart,
                btnOpenHelpDirectory,
                ribbonControl.SearchEditItem,
                btnNewPartitionedSystem,
                menuAddNew
            });
            ribbonControl.Location = new Point(0, 0);
            ribbonControl.Margin = new Padding(3, 4, 3, 4);
            ribbonControl.MaxItemId = 79;
            ribbonControl.Name = "ribbonControl";
            ribbonControl.OptionsMenuMinWidth = 385;
            ribbonControl.Pages.AddRange(new RibbonPage[] { pageHome });
            ribbonControl.RibbonStyle = RibbonControlStyle.Office2010;
            ribbonControl.Size = new Size(1111, 193);
            ribbonControl.StatusBar = ribbonStatusBar;
            // 
            // applicationMenu
            // 
            applicationMenu.ItemLinks.Add(btnNew);
            applicationMenu.ItemLinks.Add(btnOpen);
            applicationMenu.ItemLinks.Add(btnExit);
            applicationMenu.ItemLinks.Add(btnNewPartitionedSystem);
            applicationMenu.Name = "m_applicationMenu";
            applicationMenu.Ribbon = ribbonControl;
            // 
            // btnNew
            // 
            btnNew.Caption = TS.Translate("New System");
            btnNew.Description = TS.Translate("Creates a new system and loads it.");
            btnNew.Hint = "Creates a new, blank file";
            btnNew.Id = 1;
            btnNew.ImageOptions.Image = ImageResources.New_16x16;
            btnNew.ImageOptions.ImageIndex = 0;
            btnNew.ImageOptions.LargeImage = ImageResources.New_32x32;
            btnNew.ImageOptions.LargeImageIndex = 0;
            btnNew.Name = "btnNew";
            btnNew.RibbonStyle = RibbonItemStyles.Large;
            btnNew.ItemClick += btnNew_ItemClick;
            // 
            // btnOpen
            // 
            btnOpen.Caption = TS.Translate("&Open Selected System");
            btnOpen.Description = TS.Translate("Opens the selected system.");
            btnOpen.Enabled = false;
            btnOpen.Hint = "Opens a file";
            btnOpen.Id = 2;
            btnOpen.ImageOptions.Image = ImageResources.Open_16x16;
            btnOpen.ImageOptions.ImageIndex = 1;
            btnOpen.ImageOptions.LargeImage = ImageResources.Open_32x32;
            btnOpen.ImageOptions.LargeImageIndex = 1;
            btnOpen.Name = "btnOpen";
            btnOpen.RibbonStyle = RibbonItemStyles.Large;
            btnOpen.ItemClick += btnOpen_ItemClick;
            // 
            // btnExit
            // 
            btnExit.Caption = TS.Translate("Exit");
            btnExit.Description = TS.Translate("Closes this program");
            btnExit.Hint = "Closes this program after prompting you to save unsaved data";
            btnExit.Id = 20;
            btnExit.ImageOptions.Image = ImageResources.Exit_32x32;
            btnExit.ImageOptions.ImageIndex = 6;
            btnExit.ImageOptions.LargeImage = ImageResources.Exit_32x32;
            btnExit.ImageOptions.LargeImageIndex = 6;
            btnExit.Name = "btnExit";
            btnExit.ItemClick += btnExit_ItemClick;
            // 
            // lblVersionInfo
            // 
            lblVersionInfo.Id = 31;
            lblVersionInfo.Name = "lblVersionInfo";
            // 
            // btnLoadCurrent
            // 
            btnLoadCurrent.Caption = TS.Translate("Manage Current System");
            btnLoadCurrent.Id = 63;
            btnLoadCurrent.ImageOptions.Image = ImageResources.ManageSystem_16x16;
            btnLoadCurrent.ImageOptions.LargeImage = ImageResources.ManageSystem_32x32;
            btnLoadCurrent.Name = "btnLoadCurrent";
            btnLoadCurrent.ItemClick += btnLoadCurrent_ItemClick;
            // 
            // staticCurrentSystem
            // 
            staticCurrentSystem.Id = 71;
            staticCurrentSystem.Name = "staticCurrentSystem";
            // 
            // staticCurrentClientCode
            // 
            staticCurrentClientCode.Id = 72;
            staticCurrentClientCode.Name = "staticCurrentClientCode";
            // 
            // btnDelete
            // 
            btnDelete.Caption = TS.Translate("Delete Selected System");
            btnDelete.Description = TS.Translate("Deletes the selected system.");
            btnDelete.Enabled = false;
            btnDelete.Id = 74;
            btnDelete.ImageOptions.Image = ImageResources.Delete_16x16;
            btnDelete.ImageOptions.LargeImage = ImageResources.Delete_32x32;
            btnDelete.Name = "btnDelete";
            btnDelete.RibbonStyle = RibbonItemStyles.Large;
            btnDelete.ItemClick += btnDelete_ItemClick;
            // 
            // btnQuickStart
            // 
            btnQuickStart.Caption = TS.Translate("Launch Quick Start Guide");
            btnQuickStart.Id = 75;
            btnQuickStart.ImageOptions.Image = ImageResources.Info_16x16;
            btnQuickStart.ImageOptions.LargeImage = ImageResources.Info_32x32;
            btnQuickStart.Name = "btnQuickStart";
            btnQuickStart.ItemClick += QuickStartGuide;
            // 
            // btnOpenHelpDirectory
            // 
            btnOpenHelpDirectory.Caption = TS.Translate("Open Help Directory");
            btnOpenHelpDirectory.Id = 76;
            btnOpenHelpDirectory.ImageOptions.Image = ImageResources.Help_16x16;
            btnOpenHelpDirectory.ImageOptions.LargeImage = ImageResources.Help_32x32;
            btnOpenHelpDirectory.Name = "btnOpenHelpDirectory";
            btnOpenHelpDirectory.ItemClick += OpenHelpDirectory;
            // 
            // pageHome
            // 
            pageHome.Groups.AddRange(new RibbonPageGroup[] { pageGroupFile, ribbonPageGroup1, grpHelp });
            pageHome.Name = "pageHome";
            pageHome.Text = TS.Translate("Home");
            // 
            // pageGroupFile
            // 
            pageGroupFile.AllowTextClipping = false;
            pageGroupFile.CaptionButtonVisible = DefaultBoolean.False;
            pageGroupFile.ItemLinks.Add(menuAddNew);
            pageGroupFile.ItemLinks.Add(btnOpen);
            pageGroupFile.ItemLinks.Add(btnDelete);
            pageGroupFile.Name = "pageGroupFile";
            pageGroupFile.Text = TS.Translate("System");
            // 
            // ribbonPageGroup1
            // 
            ribbonPageGroup1.AllowTextClipping = false;
            ribbonPageGroup1.CaptionButtonVisible = DefaultBoolean.False;
            ribbonPageGroup1.ItemLinks.Add(btnLoadCurrent);
            ribbonPageGroup1.ItemLinks.Add(staticCurrentSystem);
            ribbonPageGroup1.ItemLinks.Add(staticCurrentClientCode);
            ribbonPageGroup1.Name = "ribbonPageGroup1";
            ribbonPageGroup1.Text = TS.Translate("Currently Loaded System");
            // 
            // grpHelp
            // 
            grpHelp.CaptionButtonVisible = DefaultBoolean.False;
            grpHelp.ItemLinks.Add(btnQuickStart);
            grpHelp.ItemLinks.Add(btnOpenHelpDirectory);
            grpHelp.Name = "grpHelp";
            grpHelp.Text = TS.Translate("Help");
            // 
            // ribbonStatusBar
            // 
            ribbonStatusBar.ItemLinks.Add(lblVersionInfo);
            ribbonStatusBar.Location = new Point(0, 791);
            ribbonStatusBar.Margin = new Padding(3, 4, 3, 4);
            ribbonStatusBar.Name = "ribbonStatusBar";
            ribbonStatusBar.Ribbon = ribbonControl;
            ribbonStatusBar.Size = new Size(1111, 30);
            // 
            // gridControl
            // 
            gridControl.DataSource = bindingSource;
            gridControl.Dock = DockStyle.Fill;
            gridControl.EmbeddedNavigator.Margin = new Padding(3, 4, 3, 4);
            gridControl.Location = new Point(0, 256);
            gridControl.MainView = gridView;
            gridControl.Margin = new Padding(0);
            gridControl.Name = "m_gridControl";
            gridControl.Size = new Size(1111, 535);
            gridControl.TabIndex = 0;
            gridControl.ViewCollection.AddRange(new BaseView[] { gridView });
            // 
            // gridView
            // 
            gridView.Columns.AddRange(new GridColumn[]
            {
                colSystemName,
                colClientCode,
                colNotes,
                colLastModified,
                colLastModifiedBy,
                colFileName
            });
            gridView.DetailHeight = 431;
            gridView.GridControl = gridControl;
            gridView.Name = "m_gridView";
            gridView.OptionsBehavior.Editable = false;
            gridView.OptionsDetail.EnableMasterViewMode = false;
            gridView.OptionsLayout.StoreDataSettings = false;
            gridView.OptionsLayout.StoreVisualOptions = false;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView.OptionsView.ShowAutoFilterRow = true;
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.FocusedRowChanged += gridView_FocusedRowChanged;
            gridView.DoubleClick += gridView_DoubleClick;
            // 
            // colSystemName
            // 
            colSystemName.Caption = TS.Translate("System");
            colSystemName.FieldName = "SystemName";
            colSystemName.MinWidth = 23;
            colSystemName.Name = "colSystemName";
            colSystemName.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            colSystemName.Visible = true;
            colSystemName.VisibleIndex = 0;
            colSystemName.Width = 129;
            // 
            // colClientCode
            // 
            colClientCode.Caption = TS.Translate("Client Code");
            colClientCode.FieldName = "ClientCode";
            colClientCode.MinWidth = 23;
            colClientCode.Name = "colClientCode";
            colClientCode.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            colClientCode.Visible = true;
            colClientCode.VisibleIndex = 1;
            colClientCode.Width = 106;
            // 
            // colNotes
            // 
            colNotes.Caption = TS.Translate("Notes");
            colNotes.FieldName = "Notes";
            colNotes.MinWidth = 23;
            colNotes.Name = "colNotes";
            colNotes.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            colNotes.Visible = true;
            colNotes.VisibleIndex = 2;
            colNotes.Width = 316;
            // 
            // colLastModified
            // 
            colLastModified.Caption = TS.Translate("Last Modified");
            colLastModified.FieldName = "LastBackupDate";
            colLastModified.MinWidth = 23;
            colLastModified.Name = "colLastModified";
            colLastModified.Visible = true;
            colLastModified.VisibleIndex = 4;
            colLastModified.Width = 120;
            // 
            // colLastModifiedBy
            // 
            colLastModifiedBy.Caption = TS.Translate("Last Modified By");
            colLastModifiedBy.FieldName = "LastModifiedBy";
            colLastModifiedBy.MinWidth = 23;
            colLastModifiedBy.Name = "colLastModifiedBy";
            colLastModifiedBy.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            colLastModifiedBy.Visible = true;
            colLastModifiedBy.VisibleIndex = 3;
            colLastModifiedBy.Width = 142;
            // 
            // colFileName
            // 
            colFileName.Caption = TS.Translate("File Name");
            colFileName.FieldName = "FileName";
            colFileName.MinWidth = 23;
            colFileName.Name = "colFileName";
            colFileName.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            colFileName.Visible = true;
            colFileName.VisibleIndex = 5;
            colFileName.Width = 269;
            // 
            // pnlFolderSelection
            // 
            pnlFolderSelection.Controls.Add(btnSelectFolder);
            pnlFolderSelection.Controls.Add(txtFileLocation);
            pnlFolderSelection.Controls.Add(labelControl1);
            pnlFolderSelection.Dock = DockStyle.Top;
            pnlFolderSelection.Location = new Point(0, 193);
            pnlFolderSelection.Margin = new Padding(3, 4, 3, 4);
            pnlFolderSelection.Name = "pnlFolderSelection";
            pnlFolderSelection.Size = new Size(1111, 63);
            pnlFolderSelection.TabIndex = 5;
            // 
            // btnSelectFolder
            // 
            btnSelectFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSelectFolder.Location = new Point(945, 14);
            btnSelectFolder.Margin = new Padding(3, 4, 3, 4);
            btnSelectFolder.Name = "btnSelectFolder";
            btnSelectFolder.Size = new Size(152, 28);
            btnSelectFolder.TabIndex = 2;
            btnSelectFolder.Text = TS.Translate("Choose File Location...");
            btnSelectFolder.Click += btnSelectFolder_Click;
            // 
            // txtFileLocation
            // 
            txtFileLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtFileLocation.Location = new Point(139, 17);
            txtFileLocation.Margin = new Padding(3, 4, 3, 4);
            txtFileLocation.MenuManager = ribbonControl;
            txtFileLocation.Name = "txtFileLocation";
            txtFileLocation.Size = new Size(799, 22);
            txtFileLocation.TabIndex = 1;
            txtFileLocation.EditValueChanged += txtFileLocation_EditValueChanged;
            // 
            // labelControl1
            // 
            labelControl1.Location = new Point(14, 21);
            labelControl1.Margin = new Padding(3, 4, 3, 4);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(122, 16);
            labelControl1.TabIndex = 0;
            labelControl1.Text = TS.Translate("System File Location:");
            // 
            // panelControl1
            // 
            panelControl1.Location = new Point(170, 548);
            panelControl1.Margin = new Padding(3, 4, 3, 4);
            panelControl1.Name = "panelControl1";
            panelControl1.Size = new Size(233, 82);
            panelControl1.TabIndex = 8;
            // 
            // btnNewPartitionedSystem
            // 
            btnNewPartitionedSystem.Caption = TS.Translate("New Partitioned System");
            btnNewPartitionedSystem.Description = TS.Translate("Creates a new Partitioned system and loads it.");
            btnNewPartitionedSystem.Hint = "Creates a new, blank file";
            btnNewPartitionedSystem.Id = 77;
            btnNewPartitionedSystem.ImageOptions.Image = ImageResources.New_16x16;
            btnNewPartitionedSystem.ImageOptions.LargeImage = ImageResources.New_32x32;
            btnNewPartitionedSystem.Name = "btnNewPartitionedSystem";
            btnNewPartitionedSystem.ItemClick += btnNewPartitionedSystem_ItemClick;
            // 
            // menuAddNew
            // 
            menuAddNew.Caption = TS.Translate("New");
            menuAddNew.Id = 78;
            menuAddNew.ImageOptions.Image = ImageResources.New_16x16;
            menuAddNew.ImageOptions.LargeImage = ImageResources.New_32x32;
            menuAddNew.LinksPersistInfo.AddRange(new LinkPersistInfo[]
            {
                new LinkPersistInfo(btnNew),
                new LinkPersistInfo(btnNewPartitionedSystem)
            });
            menuAddNew.Name = "menuAddNew";
            // 
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(7F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1111, 821);
            Controls.Add(gridControl);
            Controls.Add(panelControl1);
            Controls.Add(pnlFolderSelection);
            Controls.Add(ribbonStatusBar);
            Controls.Add(ribbonControl);
            IconOptions.Icon = (Icon)resources.GetObject("frmMain.IconOptions.Icon");
            Margin = new Padding(3, 4, 3, 4);
            Name = "frmMain";
            Ribbon = ribbonControl;
            StatusBar = ribbonStatusBar;
            Text = TS.Translate("Inner Range Integriti Commissioning Software");
            FormClosing += frmMain_FormClosing;
            Shown += frmMain_Shown;
            ((ISupportInitialize)ribbonControl).EndInit();
            ((ISupportInitialize)applicationMenu).EndInit();
            ((ISupportInitialize)gridControl).EndInit();
            ((ISupportInitialize)bindingSource).EndInit();
            ((ISupportInitialize)gridView).EndInit();
            ((ISupportInitialize)pnlFolderSelection).EndInit();
            pnlFolderSelection.ResumeLayout(false);
            pnlFolderSelection.PerformLayout();
            ((ISupportInitialize)txtFileLocation.Properties).EndInit();
            ((ISupportInitialize)panelControl1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Owns the application menu and the binding source, and is released in Dispose.
        /// </summary>
        private IContainer components;
        private RibbonControl ribbonControl;
        private BarButtonItem btnNew;
        private BarButtonItem btnOpen;
        private BarButtonItem btnExit;
        private BarStaticItem lblVersionInfo;
        private RibbonPage pageHome;
        private RibbonPageGroup pageGroupFile;
        private ApplicationMenu applicationMenu;
        private RibbonStatusBar ribbonStatusBar;
        private GridControl gridControl;
        private GridView gridView;
        private PanelControl pnlFolderSelection;
        private SimpleButton btnSelectFolder;
        /// <summary>
        /// Its EditValueChanged event starts every folder scan, and LoadBackupsFromFolder compares
        /// the scanned path against its text.
        /// </summary>
        private TextEdit txtFileLocation;
        private LabelControl labelControl1;
        private GridColumn colSystemName;
        private GridColumn colClientCode;
        private GridColumn colNotes;
        private GridColumn colLastModified;
        private GridColumn colLastModifiedBy;
        /// <summary>
        /// Links mSystemWrapperList to the grid. LoadBackupsFromFolder suspends and resets it
        /// around each refill.
        /// </summary>
        private BindingSource bindingSource;
        private BarButtonItem btnLoadCurrent;
        private BarStaticItem staticCurrentSystem;
        private BarStaticItem staticCurrentClientCode;
        private RibbonPageGroup ribbonPageGroup1;
        private PanelControl panelControl1;
        private GridColumn colFileName;
        private BarButtonItem btnDelete;
        private BarButtonItem btnQuickStart;
        private BarButtonItem btnOpenHelpDirectory;
        private RibbonPageGroup grpHelp;
        private BarButtonItem btnNewPartitionedSystem;
        private BarSubItem menuAddNew;
    }
}
