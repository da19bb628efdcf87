/*
 * Stores security catalog data under four HKLM registry keys, each value named by the catalog
 * name: an info XML document, a status name, an action name and a download Guid. The status,
 * action and download-id readers log values that do not parse and return null or skip them, while
 * GetSecurityCatalogInfo lets missing or malformed data throw. Every key is opened with
 * CreateSubKey, so a missing key is created and reads as empty.
 */
using Elderen.Diagnostics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Elderen.Agent.FileInventory.Managers
{
	public sealed class SecurityCatalogManagerRegistryStorage : ISecurityCatalogManagerStorage
	{
		#region Private Constants
		private const string CatalogInfosKey = @"SOFTWARE\Elderen\Agent\FileInventory\CatalogInfos";
		private const string CatalogStatusKey = @"SOFTWARE\Elderen\Agent\FileInventory\CatalogStatus";
		private const string CatalogActionsKey = @"SOFTWARE\Elderen\Agent\FileInventory\CatalogActions";
		private const string CatalogDownloadsKey = @"SOFTWARE\Elderen\Agent\FileInventory\CatalogDownloads";
		#endregion

		#region Public
		public SecurityCatalogManagerRegistryStorage()
		{ }

		public IEnumerable<string> GetSecurityCatalogInfoNames()
		{
			string[] names;

			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogInfosKey))
			{
				// A key with no values gives an empty array.
				names = key.GetValueNames();
			}

			return names;
		}

		public IEnumerable<SecurityCatalogInfoAction> GetSecurityCatalogActions()
		{
			var infos = new List<SecurityCatalogInfoAction>();

			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogActionsKey))
			{
				// Enumerate each reg value.
				foreach (var valueName in key.GetValueNames())
				{
					try
					{
						var obj = key.GetValue(valueName);
						// Null values are skipped without logging; parsing ignores case and also
						// accepts numeric text, even outside the defined names.
						if (obj != null)
						{
							SecurityCatalogAction sca;
							if(!Enum.TryParse(obj.ToString(), true, out sca))
							{
								throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Error parsing value \"{0}\" as SecurityCatalogAction", obj));
							}

							infos.Add(new SecurityCatalogInfoAction(valueName, sca));
						}
					}
					catch (Exception ex)
					{
						Logger.Exception(ex, "Error processing catalog action named \"{0}\"", valueName);
					}
				}
			}

			return infos;
		}

		public void DeleteSecurityCatalogAction(string name)
		{
			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogActionsKey))
			{
				// Delete the specified value.
				key.DeleteValue(name, false);
			}
		}

		public void DeleteSecurityCatalogStatus(string name)
		{
			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogStatusKey))
			{
				// Delete the specified value.
				key.DeleteValue(name, false);
			}
		}

		public SecurityCatalogInfo GetSecurityCatalogInfo(string name)
		{
			SecurityCatalogInfo info;

			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogInfosKey))
			{
				// A missing value makes GetValue return null and the ToString call throw, so the
				// name should come from GetSecurityCatalogInfoNames.
				info = InfoFromXml(key.GetValue(name).ToString());
			}

			return info;
		}

		public void DeleteSecurityCatalogDownloadId(string name)
		{
			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogDownloadsKey))
			{
				key.DeleteValue(name, false);
			}
		}

		public void DeleteSecurityCatalogInfo(string name)
		{
			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogInfosKey))
			{
				key.DeleteValue(name, false);
			}
		}

		public Guid? GetSecurityCatalogDownloadId(string name)
		{
			Guid? id = null;

			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogDownloadsKey))
			{
				// Get the value and make sure its a Guid.
				var obj = key.GetValue(name);
				if (obj != null)
				{
					Guid gid;
					// A stored value that is not a Guid is logged and treated like no value,
					// giving null.
					if (Guid.TryParse(obj.ToString(), out gid))
					{
						id = gid;
					}
					else
					{
						Logger.Error("Error parsing download ID \"{0}\" as Guid for catalog \"{1}\".", obj, name);
					}
				}
			}

			return id;
		}

		public SecurityCatalogStatus? GetSecurityCatalogStatus(string name)
		{
			SecurityCatalogStatus? final = null;

			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogStatusKey))
			{
				var status = key.GetValue(name);
				if (status != null)
				{
					SecurityCatalogStatus scs;
					// Same rule as the download id: unparsable text is logged and null is
					// returned.
					if (Enum.TryParse(status.ToString(), true, out scs))
					{
						final = scs;
					}
					else
					{
						Logger.Error("Error parsing catalog status \"{0}\" as SecurityCatalogStatus for catalog \"{1}\".", status, name);
					}
				}
			}

			return final;
		}

		/// <summary>
		/// The Guid is written in its default string form, which GetSecurityCatalogDownloadId
		/// parses back.
		/// </summary>
		public void SetSecurityCatalogDownloadId(string name, Guid id)
		{
			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogDownloadsKey))
			{
				// Set the ID.
				key.SetValue(name, id.ToString(), Microsoft.Win32.RegistryValueKind.String);
			}
		}

		public void SetSecurityCatalogStatus(string name, SecurityCatalogStatus status)
		{
			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(CatalogStatusKey))
			{
				// Set the status.
				key.SetValue(name, status.ToString(), Microsoft.Win32.RegistryValueKind.String);
			}
		}
		#endregion

		#region Private
		private SecurityCatalogInfo InfoFromXml(string xml)
		{
			var doc = new XmlDocument();
			// As in the download storage, a null resolver keeps external DTDs and entities from
			// being fetched.
			doc.XmlResolver = null;
			doc.LoadXml(xml);

			var name = GetElementText(doc.DocumentElement, "/securityCatalogInfo/name");
			var sha256 = GetElementText(doc.DocumentElement, "/securityCatalogInfo/sha256");
			// name and sha256 come back null when their elements are missing. A missing
			// subsystemId makes new Guid throw ArgumentNullException, and text that is not a Guid
			// throws FormatException.
			var subsystemIdStr = GetElementText(doc.DocumentElement, "/securityCatalogInfo/subsystemId");

			// Parse into final form.
			return new SecurityCatalogInfo(name, sha256, new Guid(subsystemIdStr));
		}

		private static string GetElementText(XmlElement ele, string xpath)
		{
			string value = null;

			// Returns null when nothing matches, otherwise the InnerText of the first match.
			var node = ele.SelectSingleNode(xpath);
			if (node != null)
			{
				value = node.InnerText;
			}

			return value;
		}
		#endregion
	}
}
