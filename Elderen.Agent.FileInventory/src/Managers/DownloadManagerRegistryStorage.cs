/*
 * Persists download requests, their statuses and pending actions as string values under three HKLM
 * registry keys, each value named by the download Guid. Requests and statuses are stored as small
 * XML documents built and parsed by the static helpers; actions are stored as the DownloadAction
 * name. Every method opens its key with CreateSubKey, which creates a missing key, so a fresh
 * machine yields empty lists and nulls instead of errors. The enumerating readers log and skip
 * entries that do not parse, while the single-value readers let parse failures throw to the
 * caller.
 */
using Elderen.Diagnostics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Elderen.Agent.FileInventory.Managers
{
	public sealed class DownloadManagerRegistryStorage : IDownloadManagerStorage
	{
		#region Public
		public DownloadManagerRegistryStorage()
		{ }

		public IEnumerable<Guid> GetDownloadInfoIds()
		{
			var ids = new List<Guid>();

			// Open the registry key.
			using (var srcKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadInfosKey))
			{
				// Enumerate each reg value.
				foreach (var value in srcKey.GetValueNames())
				{
					try
					{
						// A value name that is not a Guid is logged and left out of the list.
						ids.Add(new Guid(value));
					}
					catch (Exception ex)
					{
						Logger.Exception(ex, "Error processing download work with registry key named \"{0}\".", value);
					}
				}
			}

			return ids;
		}

		public IEnumerable<DownloadInfoAction> GetDownloadActions()
		{
			var actions = new List<DownloadInfoAction>();

			// Open the registry key.
			using (var actionsKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadActionsKey))
			{
				// Enumerate each reg value.
				foreach (var value in actionsKey.GetValueNames())
				{
					// A value name that is not a Guid makes the Guid constructor throw, so that
					// entry is logged and skipped like an unparsable action.
					try
					{
						// Get the download action.
						var da = actionsKey.GetValue(value);
						if (da == null)
						{
							throw new InvalidDataException("Action value is null.");
						}

						// Parse the string.
						DownloadAction dda;
						// Parsing ignores case and also accepts numeric text, even a number the
						// enum does not define, which then reaches the caller unchanged.
						if (!Enum.TryParse(da.ToString(), true, out dda))
						{
							throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Error parsing \"{0}\" as DownloadAction.", da));
						}

						// Add the action.
						actions.Add(new DownloadInfoAction(new Guid(value), dda));
					}
					catch (Exception ex)
					{
						Logger.Exception(ex, "Error processing download action registry key named \"{0}\".", value);
					}
				}
			}

			return actions;
		}

		public DownloadInfoAction GetDownloadAction(Guid id)
		{
			DownloadInfoAction action = null;

			// Open the registry key
			using (var actionsKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadActionsKey))
			{
				// Get the action for this id.
				var da = actionsKey.GetValue(id.ToString());
				// A missing value gives null, but a value that does not parse throws
				// InvalidDataException instead of being skipped.
				if (da != null)
				{
					// Parse the action.
					DownloadAction dda;
					if (!Enum.TryParse(da.ToString(), true, out dda))
					{
						throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Error parsing \"{0}\" as DownloadAction.", da));
					}

					// Create the action object.
					action = new DownloadInfoAction(id, dda);
				}
			}

			return action;
		}

		public DownloadInfo GetDownloadInfo(Guid id)
		{
			DownloadInfo info = null;

			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadInfosKey))
			{
				var xmlString = key.GetValue(id.ToString());
				// Null means no request is stored; malformed XML or fields make InfoFromXml throw
				// out of this method.
				if (xmlString != null)
				{
					// Parse work out of XML.
					info = InfoFromXml(xmlString.ToString());
				}
			}

			return info;
		}

		public DownloadInfoStatus GetDownloadInfoStatus(Guid id)
		{
			DownloadInfoStatus status = null;

			// Open the registry key.
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadInfoStatusKey))
			{
				var statusObj = key.GetValue(id.ToString());
				if (statusObj != null)
				{
					// Malformed XML or an unknown status name throws from StatusFromXml.
					status = StatusFromXml(statusObj.ToString());
				}
			}

			return status;
		}

		/// <summary>
		/// Overwrites any earlier status for the id; the Guid's default string form is the value
		/// name the readers look up.
		/// </summary>
		public void SetDownloadInfoStatus(Guid id, DownloadInfoStatus status)
		{
			// Open the registry key
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadInfoStatusKey))
			{
				// Set the value.
				key.SetValue(id.ToString(), ToXml(status), Microsoft.Win32.RegistryValueKind.String);
			}
		}

		/// <summary>
		/// Stores the enum name, which GetDownloadAction and GetDownloadActions parse back
		/// case-insensitively.
		/// </summary>
		public void SetDownloadAction(Guid id, DownloadAction action)
		{
			// Open the registry key
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadActionsKey))
			{
				// Set the value.
				key.SetValue(id.ToString(), action.ToString(), Microsoft.Win32.RegistryValueKind.String);
			}
		}

		public void DeleteDownloadInfo(Guid id)
		{
			// Open the registry key
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadInfosKey))
			{
				// Delete the value (dont throw if we cant find it).
				key.DeleteValue(id.ToString(), false);
			}
		}

		public void DeleteDownloadInfoStatus(Guid id)
		{
			// Open the registry key
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadInfoStatusKey))
			{
				// Delete the value (dont throw if we cant find it).
				key.DeleteValue(id.ToString(), false);
			}
		}

		public void DeleteDownloadAction(Guid id)
		{
			// Open the registry key
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadActionsKey))
			{
				// Delete the value (dont throw if we cant find it).
				key.DeleteValue(id.ToString(), false);
			}
		}

		public void SetDownloadInfo(DownloadInfo info)
		{
			// Open the registry key
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DownloadInfosKey))
			{
				// Set the value.
				key.SetValue(info.Id.ToString(), ToXml(info), Microsoft.Win32.RegistryValueKind.String);
			}
		}
		#endregion

		#region Public Static Methods
		public static DownloadInfo InfoFromXml(string xml)
		{
			var doc = new XmlDocument();
			// A null resolver keeps the parser from fetching external DTDs or entities while
			// loading.
			doc.XmlResolver = null;
			doc.LoadXml(xml);

			// Each path is absolute from the document root and yields null for a missing element.
			// ToXml writes sha256 only when non-empty, so an empty hash comes back as null.
			var idStr = GetElementText(doc.DocumentElement, "/downloadInfo/id");
			var source = GetElementText(doc.DocumentElement, "/downloadInfo/source");
			var target = GetElementText(doc.DocumentElement, "/downloadInfo/target");
			var sha256 = GetElementText(doc.DocumentElement, "/downloadInfo/sha256");
			var requestTime = GetElementText(doc.DocumentElement, "/downloadInfo/requestTime");

			Guid id;
			// A missing id arrives as null, which TryParse rejects, so the record fails here
			// instead of becoming Guid.Empty.
			if (!Guid.TryParse(idStr, out id))
			{
				throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Error parsing download info id \"{0}\" as Guid.", idStr));
			}

			DateTime time;
			// The "s" pattern is yyyy-MM-ddTHH:mm:ss with no zone or fraction, so the time is read
			// back as local and sub-second precision is lost in the round trip.
			if (!DateTime.TryParseExact(requestTime, "s", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out time))
			{
				throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Error parsing download info requestTime \"{0}\" as DateTime \"s\".", requestTime));
			}

			return new DownloadInfo(id, source, target, sha256, time);
		}

		public static string ToXml(DownloadInfo info)
		{
			string xml;
			using (var sw = new StringWriter())
			{
				using (var xtw = new XmlTextWriter(sw))
				{
					xtw.WriteStartElement("downloadInfo");
					xtw.WriteElementString("id", info.Id.ToString());
					xtw.WriteElementString("source", info.Source);
					xtw.WriteElementString("target", info.Target);

					if (!string.IsNullOrEmpty(info.SHA256))
					{
						xtw.WriteElementString("sha256", info.SHA256);
					}

					xtw.WriteElementString("requestTime", info.RequestTime.ToString("s", CultureInfo.InvariantCulture));

					xtw.WriteEndElement();
				}

				// sw is read only after the inner using has disposed, and so flushed, the
				// XmlTextWriter. No XML declaration is written, and the element names must match
				// the paths in InfoFromXml.
				xml = sw.ToString();
			}

			return xml;
		}

		public static string ToXml(DownloadInfoStatus status)
		{
			string xml;
			using (var sw = new StringWriter())
			{
				using (var xtw = new XmlTextWriter(sw))
				{
					xtw.WriteStartElement("downloadInfoStatus");

					// The status enum name is written for StatusFromXml to parse; empty exception
					// fields are left out and come back as null.
					xtw.WriteElementString("status", status.Status.ToString());

					if (!string.IsNullOrEmpty(status.ExceptionType))
					{
						xtw.WriteElementString("exceptionType", status.ExceptionType);
					}

					if (!string.IsNullOrEmpty(status.ExceptionMessage))
					{
						xtw.WriteElementString("exceptionMessage", status.ExceptionMessage);
					}

					xtw.WriteEndElement();
				}

				xml = sw.ToString();
			}

			return xml;
		}

		public static DownloadInfoStatus StatusFromXml(string xml)
		{
			var doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);

			// Unlike the action readers, Enum.Parse throws when the status element is missing or
			// names no known value.
			var status = (DownloadStatus)Enum.Parse(typeof(DownloadStatus), GetElementText(doc.DocumentElement, "/downloadInfoStatus/status"), true);
			var exceptionType = GetElementText(doc.DocumentElement, "/downloadInfoStatus/exceptionType");
			var exceptionMessage = GetElementText(doc.DocumentElement, "/downloadInfoStatus/exceptionMessage");

			return new DownloadInfoStatus(status, exceptionType, exceptionMessage);
		}

		private static string GetElementText(XmlElement ele, string xpath)
		{
			string value = null;

			// Only the first match is used, and its InnerText joins the text of all descendants.
			var node = ele.SelectSingleNode(xpath);
			if (node != null)
			{
				value = node.InnerText;
			}

			return value;
		}
		#endregion

		#region Private
		/// <summary>
		/// Values under these keys are named by the download Guid in its default string form.
		/// </summary>
		private const string DownloadInfosKey = @"SOFTWARE\Elderen\Agent\FileInventory\DownloadInfos";
		private const string DownloadInfoStatusKey = @"SOFTWARE\Elderen\Agent\FileInventory\DownloadInfoStatus";
		private const string DownloadActionsKey = @"SOFTWARE\Elderen\Agent\FileInventory\DownloadActions";
		#endregion
	}
}
