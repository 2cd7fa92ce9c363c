/*
 * Launches and supervises three external executables: an application server, a controller server
 * and a designer that is given a file path. The designer is watched on a background thread that
 * raises warnings and kills it about two hours after launch. Its exit, whether natural or forced,
 * stops both servers and raises DesignerExited. The process objects live in settable properties
 * that these calls share, all reached through one lazily created shared instance.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using IR.Util;

namespace App
{
	public sealed class ProcessManager
	{
		#region Singleton Accessor

		private static ProcessManager _instance;
		private static readonly object SyncRoot = new object();

		/// <summary>
		/// The lock ensures that concurrent first callers create only one instance, and later
		/// callers get that same object.
		/// </summary>
		public static ProcessManager Instance
		{
			get
			{
				lock (SyncRoot)
				{
					return _instance ?? (_instance = new ProcessManager());
				}
			}
		}

		#endregion

		#region Public Event Handlers

		public event EventHandler DesignerExited;
		public event EventHandler<EventArgs<string>> WarningRaised;

		#endregion

		#region Nested Types

		/// <summary>
		///     Wraps a window handle (HWND).
		/// </summary>
		public sealed class WindowHandleWrapper : IWin32Window
		{
			#region Variables and Properties

			public WindowHandleWrapper(IntPtr handle)
			{
				Handle = handle;
			}

			public IntPtr Handle { get; private set; }

			#endregion
		}

		private delegate string StringProvider();

		#endregion

		#region Variables and Properties

		public Process SysDesignerProcess { get; set; }
		public Process AppServerProcess { get; set; }
		public Process ControllerServerProcess { get; set; }
		#endregion

		#region Public Actions

		public void StartAppServer()
		{
			// A named, auto-reset event that starts unsignalled, so the wait below blocks until
			// something signals it under this name.
			var handle = new EventWaitHandle(false, EventResetMode.AutoReset, "61FC32DA-A54C-47E6-BA0A-9AB26AFE92B4");

			if (AppServerProcess != null) AppServerProcess.Dispose();
			AppServerProcess = new Process();
			AppServerProcess.StartInfo.FileName = "IntegritiApplicationServer.exe";
			AppServerProcess.StartInfo.UseShellExecute = false;
			AppServerProcess.StartInfo.CreateNoWindow = true; // <- Hide the window
			AppServerProcess.StartInfo.Arguments = "--console";
			AppServerProcess.Start();

			// Returns as soon as the event is signalled or after 30 seconds, whichever comes
			// first. The timeout result is ignored, so the call returns either way.
			handle.WaitOne(30000);
			handle.Close();
		}

		public void StartControllerServer()
		{
			if (ControllerServerProcess != null) ControllerServerProcess.Dispose();
			ControllerServerProcess = new Process();
			ControllerServerProcess.StartInfo.FileName = "IntegritiControllerServer.exe";
			ControllerServerProcess.StartInfo.UseShellExecute = false;
			ControllerServerProcess.StartInfo.CreateNoWindow = true; // <- Hide the window
			ControllerServerProcess.StartInfo.Arguments = "--console";
			ControllerServerProcess.Start();
		}

		public void StartSysDesigner(string fileName)
		{
			// Detach from any previous process
			if (SysDesignerProcess != null)
			{
				// Unhooks the old process so its later exit does not stop the servers started for
				// the new one, and releases its handle.
				SysDesignerProcess.Exited -= SysDesignerProcess_Exited;
				SysDesignerProcess.Dispose();
			}

			SysDesignerProcess = new Process();
			SysDesignerProcess.Exited += SysDesignerProcess_Exited;
			// Without this, Process never raises Exited and the servers would not be stopped when
			// the designer closes.
			SysDesignerProcess.EnableRaisingEvents = true;
			SysDesignerProcess.StartInfo.UseShellExecute = false;
			SysDesignerProcess.StartInfo.FileName = "IntegritiSystemDesigner.exe";
			// Quoted so a path with spaces arrives as one argument.
			SysDesignerProcess.StartInfo.Arguments = string.Format("\"{0}\"", fileName);
			SysDesignerProcess.Start();


			// Watch the process to warn about and enforce the automatic close
			var thread = new Thread(delegate() { WatchForDesignerAutoExit(SysDesignerProcess); }) { IsBackground = true };
			// The background flag lets the application exit while this watcher is still waiting.
			thread.Start();
		}

		/// <summary>
		/// The waits add up to 105 + 10 + 4 + 1 = 120 minutes. Warnings fire at 105, 115 and 119
		/// minutes, when 15, 5 and 1 minutes remain, and the kill comes at 120. An exit during any
		/// wait ends the watch early.
		/// </summary>
		private void WatchForDesignerAutoExit(Process proc)
		{
			// Give warning 15 ,5m and 1m 
			bool hasExited = proc.WaitForExit(Convert.ToInt32(TimeSpan.FromMinutes(105).TotalMilliseconds));

			if (hasExited)
				return;

			var msg = TS.Translate("Warning: Integriti System Designer will close automatically in {0}.\n\n Please finish what you are doing and exit the Designer to prevent data loss.");
			// WarningRaised is raised on this watcher thread, not the UI thread, so subscribers
			// must marshal any UI work themselves.
			if (WarningRaised != null) WarningRaised(this, new EventArgs<string>(string.Format(msg, TS.Translate("15 minutes"))));

			hasExited = proc.WaitForExit(Convert.ToInt32(TimeSpan.FromMinutes(10).TotalMilliseconds));

			if (hasExited)
				return;

			if (WarningRaised != null) WarningRaised(this, new EventArgs<string>(string.Format(msg, TS.Translate("5 minutes"))));

			hasExited = proc.WaitForExit(Convert.ToInt32(TimeSpan.FromMinutes(4).TotalMilliseconds));

			if (hasExited)
				return;

			if (WarningRaised != null) WarningRaised(this, new EventArgs<string>(string.Format(msg, TS.Translate("1 minute"))));

			hasExited = proc.WaitForExit(Convert.ToInt32(TimeSpan.FromMinutes(1).TotalMilliseconds));

			if (hasExited)
				return;

			// Killing the process also raises Exited, so the servers get stopped through the same
			// handler as a normal exit.
			proc.Kill();
		}

		/// <summary>
		/// Runs on a thread chosen by Process, not the UI thread. The servers are stopped before
		/// DesignerExited is raised, and that event carries null arguments.
		/// </summary>
		private void SysDesignerProcess_Exited(object sender, EventArgs e)
		{
			StopAppServer(false);
			StopControllerServer(false);

			if (DesignerExited != null)
				DesignerExited(this, null);
		}

		/// <summary>
		///     This method kills the app server
		/// </summary>
		public void StopAppServer(bool force)
		{
			// Returns quietly if the server was never started or has already ended.
			if (AppServerProcess == null || AppServerProcess.HasExited)
				return;

			AppServerProcess.Kill();
		}

		public void StopControllerServer(bool force)
		{
			if (ControllerServerProcess == null || ControllerServerProcess.HasExited)
				return;

			ControllerServerProcess.Kill();
		}
		/// <summary>
		/// False both before any designer has been started and after the last one has exited.
		/// </summary>
		public bool IsDesignerRunning()
		{
			return SysDesignerProcess != null && !SysDesignerProcess.HasExited;
		}
		#endregion
	}
}
