// Stand-in for the Windows registry (Microsoft.Win32.Registry), which these machines lack: GetValue reads the
// values from registry.reg in the player's data folder, written as Windows exports them, for example
//   [HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings]
//   "ProxyEnable"=dword:00000001
//   "ProxyServer"="127.0.0.1:8888"
// A value the file does not hold answers the caller's default, as Windows does for a key it has.
using System;
using System.Globalization;
using System.IO;
using UnityEngine.Host;

namespace Microsoft.Win32
{
	public static class Registry
	{
		public static object GetValue(string keyName, string valueName, object defaultValue)
		{
			string file = Path.Combine(Engine.DataFolder, "registry.reg");
			string key = null;
			foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
			{
				string text = line.Trim();
				if (text.StartsWith("[") && text.EndsWith("]"))
					key = text.Substring(1, text.Length - 2);
				else if (string.Equals(key, keyName, StringComparison.OrdinalIgnoreCase)
					&& text.StartsWith("\"" + valueName + "\"=", StringComparison.OrdinalIgnoreCase))
				{
					string value = text.Substring(valueName.Length + 3);
					return value.StartsWith("dword:")
						? int.Parse(value.Substring(6), NumberStyles.HexNumber)
						: value.Trim('"').Replace(@"\\", @"\");
				}
			}
			return defaultValue;
		}
	}
}
