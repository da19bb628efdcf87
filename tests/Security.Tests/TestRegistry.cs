using Microsoft.Win32;

namespace Security.Tests
{
	/// <summary>Sets or (with null) deletes one HKLM value and gives back its prior value, so a test can put it back.</summary>
	internal static class TestRegistry
	{
		public static object Set(string keyPath, string name, object value)
		{
			using (var key = Registry.LocalMachine.CreateSubKey(keyPath))
			{
				var prior = key.GetValue(name);
				if (value == null)
				{
					key.DeleteValue(name, false);
				}
				else
				{
					key.SetValue(name, value);
				}
				return prior;
			}
		}
	}
}
