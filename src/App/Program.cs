using System;
using System.Windows.Forms;

namespace App
{
	internal static class Program
	{
		/// <summary>
		/// A later instance hands its command line to this one and exits inside
		/// TryClaimFirstInstance.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			MainForm lMainForm = null;
			try
			{
				SingleInstance.TryClaimFirstInstance("IntegritiCS", (sender, e) =>
					lMainForm.BeginInvoke(new MethodInvoker(() => lMainForm.OpenFileFromArguments(e.CommandLineArgs))));
			}
			catch (Exception)
			{
				// Secure IPC channels exist only on Windows (Mono throws RemotingException, and a later
				// instance finds the first one's channel taken); elsewhere each instance runs on its own.
			}

			lMainForm = new MainForm();
			lMainForm.OpenFileFromArguments(Environment.GetCommandLineArgs());
			Application.Run(lMainForm);
		}
	}
}
