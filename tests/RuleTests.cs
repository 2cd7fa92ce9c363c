/*
 * Checks single rules of the program by calling its private methods and the progress form and
 * parser directly, each over fresh folders and registry values. CheckValidDb is run against each
 * database state in turn, from no file through an old, damaged, newer and unreadable one. A
 * missing server program checks which failure message is shown.
 */
using System;
using System.IO;
using System.Reflection;
using App;
using DevExpress.XtraEditors;
using IR.ORM.Driver;
using IR.SchemaManager;
using Xunit;

namespace IntegritiCS.Tests
{
	/// <summary>
	/// The rules, branches and error paths the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		public RuleTests()
		{
			Running.Reset();
		}

		[Fact]
		public void CheckValidDb_UpdatesPastDatabasesAndRefusesTheRest()
		{
			var lCheck = typeof(MainForm).GetMethod("CheckValidDb", BindingFlags.NonPublic | BindingFlags.Instance);
			using (var lApp = new Running())
			{
				// Reflection wraps the method's exceptions, so the inner message is returned; on
				// success the result is the schema version and whether a Definition table exists.
				Func<string> lRun = () =>
				{
					try
					{
						lCheck.Invoke(lApp.Form, new object[] { new DatabaseSchemaManager(lApp.Form.DriverConfig) });
						var lChecked = Running.ReadDatabase();
						return lChecked.Tables["SchemaInfo"].Rows[0]["Version"] + " " + lChecked.Tables.Contains("Definition");
					}
					catch (TargetInvocationException e)
					{
						return e.InnerException.Message;
					}
				};

				// Reset leaves no database file.
				Assert.Equal("Unable to locate database", lRun());
				Running.Current("Past", 25);
				Assert.Equal("26 True", lRun());
				var lDatabase = Running.ReadDatabase();
				// With Definition removed, the check still gives "26 True", so it adds the table
				// back.
				lDatabase.Tables.Remove("Definition");
				lDatabase.WriteXml(Running.DatabaseFile, System.Data.XmlWriteMode.WriteSchema);
				Assert.Equal("26 True", lRun());
				Running.Current("Future", 27);
				Assert.Equal("Database was created with a newer version of software. Unable to continue.", lRun());
				File.WriteAllText(Running.DatabaseFile, "unreadable");
				Assert.Equal("Error communicating with database", lRun());
			}
		}

		[Fact]
		public void UnableToLoad_ShowsTheDeepestMessageOfTheFailure()
		{
			Running.Current("Depot", 26);
			// With the server program moved away its launch fails; finally puts it back and clears
			// the process the manager kept.
			File.Move("IntegritiApplicationServer.exe", "IntegritiApplicationServer.moved");
			try
			{
				using (var lApp = new Running())
				{
					lApp.Click("btnLoadCurrent");
					var lMessage = Running.Answer("Unable to load system");
					// Only the innermost message is shown, as a line starting with "- ", and the
					// outer "Unable to launch" wrapper is left out.
					Assert.StartsWith("- ApplicationName='IntegritiApplicationServer.exe'", lMessage);
					Assert.DoesNotContain("Unable to launch", lMessage);
				}
			}
			finally
			{
				ProcessManager.Instance.AppServerProcess = null;
				File.Move("IntegritiApplicationServer.moved", "IntegritiApplicationServer.exe");
			}
		}

		[Fact]
		public void OpenFileFromArguments_LoadsAtOnceWhenShownAndIgnoresAMissingFile()
		{
			var lFile = Running.Backup("later.bak", (1, "Later", 26));
			var lOpen = typeof(MainForm).GetMethod("OpenFileFromArguments", BindingFlags.NonPublic | BindingFlags.Instance);
			using (var lApp = new Running())
			{
				// A missing file and an argument list holding only the program name are both
				// ignored, so no database is written.
				lApp.Ui(() => lOpen.Invoke(lApp.Form, new object[] { new[] { "IntegritiCS.exe", lFile + ".missing" } }));
				lApp.Ui(() => lOpen.Invoke(lApp.Form, new object[] { new[] { "IntegritiCS.exe" } }));
				Assert.False(File.Exists(Running.DatabaseFile));

				Running.ServerReady();
				// The form is already shown, so the file loads at once.
				lApp.Ui(() => lOpen.Invoke(lApp.Form, new object[] { new[] { "IntegritiCS.exe", lFile } }));
				lApp.Loaded();
				Assert.Equal("Later", Running.ReadDatabase().Tables["InstallerSystemDetails"].Rows[0]["SystemName"]);
			}
		}

		[Fact]
		public void ProgressForm_NeverMovesBackAndCancelCallsBack()
		{
			var lCancelled = false;
			using (var lForm = new ProgressForm("Title", "Text", 0, 100, () => lCancelled = true))
			{
				var lBar = (ProgressBarControl)typeof(ProgressForm).GetField("progressBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lForm);
				lForm.SetCurrentAction("Step", 40);
				// ReportProgress adds to the value and a negative step is ignored: 40 stays 40,
				// then 40 + 15 gives 55.
				lForm.ReportProgress("Back", -10);
				Assert.Equal(40, lBar.Value);
				lForm.ReportProgress("On", 15);
				Assert.Equal(55, lBar.Value);

				typeof(ProgressForm).GetMethod("btnCancel_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lForm, new object[] { null, EventArgs.Empty });
				Assert.True(lCancelled);
			}
		}

		[Fact]
		public void BackupDescriptionParser_LeavesMissingKeysEmptyAndIgnoresUnknownOnes()
		{
			// Colour is ignored, Notes keeps the text after its first '=', giving "a=b", and
			// ClientCode and LastModifiedBy, which are absent, come back empty.
			var lRecord = BackupDescriptionParser.Parse("SystemName=Head Office\r\nColour=blue\r\nNotes=a=b");
			Assert.Equal(new[] { "Head Office", "", "", "a=b" }, new[] { lRecord.SystemName, lRecord.ClientCode, lRecord.LastModifiedBy, lRecord.Notes });

			lRecord = BackupDescriptionParser.Parse("");
			Assert.Equal(new[] { "", "", "", "" }, new[] { lRecord.SystemName, lRecord.ClientCode, lRecord.LastModifiedBy, lRecord.Notes });
		}
	}
}
