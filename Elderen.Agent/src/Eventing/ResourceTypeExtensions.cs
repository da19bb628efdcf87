/*
 * Adds typed resources to an InventoryEvent for files and Windows security principals, looking
 * each one up first in the event's key maps so a hash or SID yields a single resource per event.
 * GetResolvedSidResource is the entry point for SIDs: it resolves the SID to account details and
 * picks the local user, global user, global group or well-known builder, or falls back to a bare
 * global account when resolution fails. Each builder sets the resource type, usually a name, and
 * one or more resource type keys whose attributes identify the principal.
 */
using System;
using Elderen.Agent.Eventing;
using Elderen.Diagnostics;
using Elderen.Agent.Management;
using System.Security.Principal;
using Elderen.Security;
using System.Diagnostics;
using Elderen.Data.Contracts.Agent;
using ElderenAgentDataConstants = Elderen.Data.Contracts.Agent.Constants;

namespace Elderen.Agent.Eventing
{
	public static class ResourceTypeExtensions
	{
		/// <summary>
		/// Keys the resource by the hash string in the event's string map, so a second call with
		/// the same hash returns the first resource and ignores algorithmId. A new one is typed
		/// File with a Hash type key marked for creation, carrying the hash and the algorithm,
		/// which defaults to the Hash_SHA1 constant.
		/// </summary>
		public static ResourceInventory GetFileResource(this InventoryEvent invEvt, String fileHash, Guid? algorithmId = null)
		{
			var XEle = invEvt.GetResource(fileHash, null);

			if (XEle == null)
			{
				//--- Add this
				XEle = invEvt.AddResource(fileHash, ElderenAgentDataConstants.ResourceTypes.File);

				var resTypeKey = XEle.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.Hash];
				resTypeKey.Create = true;

				if (algorithmId == null)
				{
					algorithmId = ElderenAgentDataConstants.AlgorithmResources.Hash_SHA1;
				}

				resTypeKey.Element.SetAttributeValue("AlgorithmGuid", algorithmId.Value);
				resTypeKey.Element.SetAttributeValue("Hash", fileHash);
			}

			return XEle;
		}

		/// <summary>
		/// Reuses any resource already added for this SID. The name prefixes the account with the
		/// machine name for builtin domain and NT authority alias SIDs and with the account's
		/// domain otherwise, and the DomainRid key pairs the agent id with the account's RID, so a
		/// local account is identified per agent.
		/// </summary>
		public static ResourceInventory AddLocalUserResource( this InventoryEvent invEvt, SecurityIdentifierDetails userSid)
		{
			ResourceInventory retVal = invEvt.GetResource(userSid.Sid);
			if (retVal != null)
			{
				return retVal;
			}

			retVal = invEvt.AddResource(userSid.Sid);
			if (retVal == null)
			{
				Logger.Warning("Unable to resolve Local User Resource ({0}) SID ({1}).  Ignoring", userSid.ToString(), userSid.Sid.Value);
				return retVal;
			}

			string pszLocalUserName = null;
			if (userSid.Sid.IsBuiltinDomainSid() || userSid.Sid.IsSecurityNTAuthorityAlias())
			{
				pszLocalUserName = String.Format("{0}\\{1}", System.Environment.MachineName, userSid.AccountName );
			}
			else
			{
				pszLocalUserName = String.Format("{0}\\{1}", userSid.Domain, userSid.AccountName);
			}

			retVal.Name = pszLocalUserName;
			retVal.Resource.ResourceTypeId = ElderenAgentDataConstants.ResourceTypes.LocalUser;

			// The ResourceTypeKeys indexer appends the key element on first use, so the attribute
			// writes below always land on an element.
			var keyElm = retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.GlobalAccountDetails_DomainRid];
			keyElm.Element.SetAttributeValue("AccountDomain", CoreManagementAgent.GetAmsAgentId());
			keyElm.Element.SetAttributeValue("Rid", userSid.Rid);

			return retVal;
		}


		/// <summary>
		/// Used for SIDs that could not be resolved: the resource takes the given type and the SID
		/// string as its name, and a failure writing the Sid type key is logged while the resource
		/// is still returned.
		/// </summary>
		public static ResourceInventory AddGlobalAccountResource( this InventoryEvent _this, SecurityIdentifier userSid, Guid resourceTypeId)
		{
			ResourceInventory retVal = _this.GetResource(userSid);
			if (retVal == null)
			{
				retVal = _this.AddResource(userSid);
				if (retVal != null)
				{
					retVal.Resource.ResourceTypeId = resourceTypeId;

					String szName = userSid.ToString();
					retVal.Name = szName;
					try
					{
						retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.GlobalAccountDetails_Sid].Element.SetAttributeValue("SID", userSid.ToString());
					}
					catch (Exception e)
					{
						Logger.Exception(e, TraceEventType.Warning, "Error adding GlobalAccountDetails_Sid type key for SID {0}", userSid);
					}
				}
				else
				{
					Logger.Warning("CSidResourceEvent - Unable to resolve Global User SID ({0}).  Ignoring", userSid);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Typed User either way. With more than one sub-authority the name is the account name;
		/// with one, the SID goes into a Sid type key instead and no name is set. Both then get a
		/// UserIdDomain key with account and domain upper-cased.
		/// </summary>
		public static ResourceInventory AddGlobalUserResource(this InventoryEvent _this, SecurityIdentifierDetails userSid)
		{
			ResourceInventory retVal = _this.GetResource(userSid.Sid);
			if (retVal != null)
			{
				return retVal;
			}

			retVal = _this.AddResource(userSid.Sid);
			if (retVal == null)
			{
				Logger.Warning("CSidResourceEvent - Unable to resolve Global User SID ({0}).  Ignoring", userSid);
				return retVal;
			}

			if (userSid.SubAuthorityCount > 1)
			{
				//--- Add
				retVal.Resource.ResourceTypeId = ElderenAgentDataConstants.ResourceTypes.User;
				retVal.Name = userSid.AccountName;
			}
			else  //--- it's a builtin
			{
				retVal.Resource.ResourceTypeId = ElderenAgentDataConstants.ResourceTypes.User;
				try
				{
					retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.GlobalAccountDetails_Sid].Element.SetAttributeValue("SID", userSid.ToString());
				}
				catch (Exception)
				{
					Logger.Warning("AddGlobalUserResourceException encountered building Builtin Global User SID Resource Key");
				}
			}

			var keyElm = retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.GlobalWindowsUsers_UserIdDomain_Keyed];
			keyElm.Element.SetAttributeValue("UserId", userSid.AccountName.ToUpper());
			keyElm.Element.SetAttributeValue("Domain", userSid.Domain.ToUpper());

			return retVal;
		}


		/// <summary>
		/// Same naming rule and DomainRid key as AddLocalUserResource, typed LocalUserGroup.
		/// </summary>
		public static ResourceInventory AddLocalGroupResource(this InventoryEvent _this, SecurityIdentifierDetails groupSid)
		{
			ResourceInventory retVal = _this.GetResource(groupSid.Sid);
			if (retVal != null)
			{
				return retVal;
			}

			retVal = _this.AddResource(groupSid.Sid);
			if (retVal == null)
			{
				Logger.Warning("CSidResourceEvent - Unable to resolve Local Group Resource (%{0}) SID ({1}).  Ignoring", groupSid.AccountName, groupSid.Sid.ToString());
				return retVal;
			}

			//--- Add
			retVal.Resource.ResourceTypeId = ElderenAgentDataConstants.ResourceTypes.LocalUserGroup;

			string pszLocalUserName = null;
			if (groupSid.IsBuiltinDomainSid || groupSid.IsSecurityNTAuthorityAlias)
			{
				pszLocalUserName = String.Format("{0}\\{1}", System.Environment.MachineName, groupSid.AccountName);
			}
			else
			{
				pszLocalUserName = String.Format("{0}\\{1}", groupSid.Domain, groupSid.AccountName);
			}

			retVal.Name = pszLocalUserName;

			var keyElm = retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.GlobalAccountDetails_DomainRid];
			keyElm.Element.SetAttributeValue("AccountDomain", CoreManagementAgent.GetAmsAgentId());
			keyElm.Element.SetAttributeValue("Rid", groupSid.Rid);

			return retVal;
		}

		/// <summary>
		/// Typed DomainUserGroup. Well-known groups get only a Sid type key and no name; other
		/// groups get a Domain\Account name, with the machine name used for builtin and NT
		/// authority alias SIDs, and an upper-cased UserIdDomain key.
		/// </summary>
		public static ResourceInventory AddGlobalGroupResource(this InventoryEvent _this, SecurityIdentifierDetails groupSid)
		{
			ResourceInventory retVal = _this.GetResource(groupSid.Sid);
			if (retVal != null)
			{
				return retVal;
			}

			retVal = _this.AddResource(groupSid.Sid);
			if (retVal == null)
			{
				Logger.Warning("CSidResourceEvent - Unable to resolve Global Group Resource SID ({0}).  Ignoring", groupSid.ToString());
				return retVal;
			}

			//--- Add
			retVal.Resource.ResourceTypeId = ElderenAgentDataConstants.ResourceTypes.DomainUserGroup;


			string pszLocalUserName = null;
			if (groupSid.IsBuiltinDomainSid || groupSid.IsSecurityNTAuthorityAlias)
			{
				pszLocalUserName = String.Format("{0}\\{1}", System.Environment.MachineName, groupSid.AccountName);
			}
			else
			{
				pszLocalUserName = String.Format("{0}\\{1}", groupSid.Domain, groupSid.AccountName);
			}

			if (groupSid.SidNameUse != SidNameUse.SidTypeWellKnownGroup)
			{
				retVal.Name = pszLocalUserName;

				var keyElm = retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.GlobalWindowsUsers_UserIdDomain_Keyed];
				keyElm.Element.SetAttributeValue("UserId", groupSid.AccountName.ToUpper());
				keyElm.Element.SetAttributeValue("Domain", groupSid.Domain.ToUpper());
			}
			else
			{
				var keyElm = retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.GlobalAccountDetails_Sid];
				keyElm.Element.SetAttributeValue("SID", groupSid.ToString());
			}

			return retVal;
		}


		/// <summary>
		/// Typed WellKnownPrincipal from the start. With one sub-authority only a Sid type key is
		/// written and no name; otherwise the name is Domain\Account and two keys marked for
		/// creation are added: a well-known principal key with SID and account name, and an
		/// upper-cased UserIdDomain key.
		/// </summary>
		public static ResourceInventory AddWellKnownResource(this InventoryEvent _this, SecurityIdentifierDetails groupSid)
		{
			Int32 subAuthCount = groupSid.SubAuthorityCount;

			//--- For now the subauthority ref doesn't matter
			ResourceInventory retVal = _this.GetResource(groupSid.Sid);
			if (retVal != null)
			{
				return retVal;
			}

			if (subAuthCount == 1)
			{

				retVal = _this.AddResource(groupSid.Sid, ElderenAgentDataConstants.ResourceTypes.WellKnownPrincipal);
				if (retVal == null)
				{
					Logger.Warning("CSidResourceEvent - Unable to resolve Well Known Resource SID ({0}).  Ignoring", groupSid.ToString());
					return retVal;
				}

				var keyElm = retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.GlobalAccountDetails_Sid];
				keyElm.Element.SetAttributeValue("SID", groupSid.ToString());
			}
			else
			{
				retVal = _this.AddResource(groupSid.Sid, ElderenAgentDataConstants.ResourceTypes.WellKnownPrincipal);
				if (retVal == null)
				{
					Logger.Warning("CSidResourceEvent - Unable to resolve Local Well Known Resource SID (%ws).", groupSid.ToString());
					return retVal;
				}

				string pszWellKnownUserName = String.Format("{0}\\{1}", groupSid.Domain, groupSid.AccountName);

				retVal.Name = pszWellKnownUserName;

				var keyElm = retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.WellKnownPricipal_Sid];
				keyElm.Element.SetAttributeValue("SID", groupSid.ToString());
				keyElm.Element.SetAttributeValue("Name", groupSid.AccountName);
				keyElm.Create = true;

				var keyElm2 = retVal.Resource.ResourceTypeKeys[ElderenAgentDataConstants.ResourceTypeKeys.GlobalWindowsUsers_UserIdDomain_Keyed];
				keyElm2.Element.SetAttributeValue("UserId", groupSid.AccountName.ToUpper());
				keyElm2.Element.SetAttributeValue("Domain", groupSid.Domain.ToUpper());
				keyElm2.Create = true;
			}

			return retVal;
		}




		/// <summary>
		/// Passes no resource type, so with bAdd true a SID that fails to resolve throws
		/// InvalidOperationException.
		/// </summary>
		public static ResourceInventory GetResolvedSidResource(this InventoryEvent _this, SecurityIdentifier sid, bool bAdd = false)
		{
			return GetResolvedSidResource(_this, sid, null, bAdd);
		}

		/// <summary>
		/// Returns the existing resource for the SID, or null when bAdd is false. resourceTypeId is
		/// used only when resolution fails, and without it that case throws.
		/// </summary>
		public static ResourceInventory GetResolvedSidResource(this InventoryEvent _this, SecurityIdentifier sid,  Guid? resourceTypeId, bool bAdd = false)
		{
			ResourceInventory retVal = _this.GetResource(sid);
			if (retVal != null)
			{
				return retVal;
			}

			if (!bAdd)
			{
				return null;
			}

			retVal = null;

			//--- Resolve the SID

			//--- First we have to resolve it into detail
			SecurityIdentifierDetails siDetail = ResolveSidDetailsNE(sid);
			if (siDetail == null)
			{
				// An unresolved SID can only be added as a bare global account of the caller's
				// type.
				if( resourceTypeId.HasValue)
				{
					retVal = AddGlobalAccountResource(_this, sid, resourceTypeId.Value);
				}
				else
				{
					throw new InvalidOperationException("SID resolution failed, and resourceTypeId has no value.");
				}
			}
			else
			{
				if (siDetail.SidNameUse == SidNameUse.SidTypeUser)
				{
					// A user SID with a single sub-authority is treated as well-known; otherwise a
					// domain equal to the machine name, compared case-sensitively, marks a local
					// user, and anything else is a global user.
					Boolean isBuiltin = sid.GetSubAuthorityCount() == 1;

					if (isBuiltin)
					{
						retVal = AddWellKnownResource(_this, siDetail);
					}
					else if (siDetail.Domain == System.Environment.MachineName)
					{
						retVal = AddLocalUserResource(_this, siDetail);
					}
					else
					{
						retVal = AddGlobalUserResource(_this, siDetail);
					}
				}
				else if (siDetail.SidNameUse == SidNameUse.SidTypeGroup)
				{
					retVal = AddGlobalGroupResource(_this, siDetail);
				}
				else if (siDetail.SidNameUse == SidNameUse.SidTypeWellKnownGroup)
				{
					retVal = AddWellKnownResource(_this, siDetail);
				}
				else
				{
					//--- we don't support other types
				}
			}

			// Any other SidNameUse leaves retVal null, so nothing is added and null is returned.
			return retVal;
		}


		/// <summary>
		/// Returns null instead of throwing when resolution fails, after logging the exception as a
		/// warning.
		/// </summary>
		public static SecurityIdentifierDetails ResolveSidDetailsNE(SecurityIdentifier sid)
		{
			SecurityIdentifierDetails siDetail = null;
			try
			{
				siDetail = SecurityIdentifierDetails.Resolve(sid);
			}
			catch (Exception e)
			{
				Logger.Exception(e, TraceEventType.Warning, "Error resolving SID \"{0}\".", sid);
			}

			return siDetail;
		}
	}
}
