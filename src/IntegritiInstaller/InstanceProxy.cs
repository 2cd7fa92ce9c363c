using System;
using System.Security.Permissions;

namespace IntegritiInstaller
{
	/// <summary>
	/// Held by the first instance and called across a remoting boundary; state lives in static
	/// properties, so every proxy object shares it.
	/// </summary>
	[Serializable]
	[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	internal sealed class InstanceProxy : MarshalByRefObject
	{
		public static bool IsFirstInstance { get; internal set; }

		public static string[] CommandLineArgs { get; internal set; }

		/// <summary>
		///     The remote method invoked by first instance when subsequent instances start up.
		/// </summary>
		public void UpdateState(bool isFirstInstance, string[] commandLineArgs)
		{
			IsFirstInstance = isFirstInstance;
			CommandLineArgs = commandLineArgs;
		}
	}
}
