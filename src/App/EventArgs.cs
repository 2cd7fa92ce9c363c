using System;

namespace App
{
	/// <summary>
	/// Carries whether this process is the first instance, plus the command line it was given.
	/// </summary>
	public sealed class FirstInstanceEventArgs : EventArgs
	{
		#region Init/shutdown

		internal FirstInstanceEventArgs(bool isFirstInstance, string[] commandLineArgs)
		{
			IsFirstInstance = isFirstInstance;
			CommandLineArgs = commandLineArgs;
		}

		#endregion

		#region Public Properties

		public bool IsFirstInstance
		{
			get;
			private set;
		}

		public string[] CommandLineArgs { get; private set; }

		#endregion

	}

	/// <summary>
	///     The purpose of this class is to provide the progress.
	///     The observable object
	/// </summary>
	public sealed class ProgressEventArgs : EventArgs
	{
		#region Public Properties

		/// <summary>
		/// Text shown as the current status line.
		/// </summary>
		public string Status { get; set; }

		/// <summary>
		/// Amount added to the progress bar; zero means a status-only update.
		/// </summary>
		public int ProgressIncrement { get; set; }

		#endregion
	}
}
