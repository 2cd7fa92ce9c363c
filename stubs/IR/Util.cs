// Stand-in for the maker's IR.Util library, which cannot be had here: only the members the program
// calls.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace IR.Util
{
	public static class TS
	{
		// No translation tables ship, so every text stands as it is given.
		public static string Translate(string text)
		{
			return text;
		}

		public static string TranslateFS(string format, params object[] args)
		{
			return string.Format(Translate(format), args);
		}
	}

	public static class Misc
	{
		// The program is the assembly that asks.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetApplicationVersionString()
		{
			return Assembly.GetCallingAssembly().GetName().Version.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAssemblyDirectory()
		{
			return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
		}
	}

	public static class RegistryHelper
	{
		/// <summary>
		/// Reads the value, writing the default back first when it is absent.
		/// </summary>
		public static object GetValueSetDefault(RegistryKey root, string subKey, string name, object defaultValue)
		{
			using (var lKey = root.CreateSubKey(subKey))
			{
				var lValue = lKey.GetValue(name);
				if (lValue == null)
					lKey.SetValue(name, lValue = defaultValue);
				return lValue;
			}
		}

		public static void SetValue(RegistryKey root, string subKey, string name, object value)
		{
			using (var lKey = root.CreateSubKey(subKey))
				lKey.SetValue(name, value);
		}
	}

	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T data)
		{
			Data = data;
		}

		public T Data { get; private set; }
	}

	public static class ApplicationSetup
	{
		// The stand-in keeps the plain Windows Forms look.
		public static void ConfigureVisualStyle(Form form)
		{
		}
	}
}
