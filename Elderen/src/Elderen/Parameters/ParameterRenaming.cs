using System;

namespace Elderen.Parameters{
	/// <summary>
	/// Converts names between the "Guid" and "Id" suffix schemes.
	/// </summary>
	public static class ParameterRenaming
	{
		public static string FromSmp(string name)
		{
			if (name.EndsWith("Guid"))
			{
				// Only the trailing "Guid" is replaced, so "GuidanceGuid" becomes "GuidanceId".
				// A name ending in "Guids" never reaches this branch, since it ends in "s".
				return name.Substring(0, name.Length - 4) + "Id";
			}
			if (name.EndsWith("Guids"))
			{
				return name.Substring(0, name.Length - 5) + "Ids";
			}
			return name;
		}

		public static string ToSmp(string name)
		{
			if (name.EndsWith("Id"))
			{
				// Only the trailing "Id" is replaced, so "IdentityId" becomes
				// "IdentityGuid".
				return name.Substring(0, name.Length - 2) + "Guid";
			}
			if (name.EndsWith("Ids"))
			{
				return name.Substring(0, name.Length - 3) + "Guids";
			}
			return name;
		}

		public static bool IsItemId(string name)
		{
			return (name.EndsWith("ItemGuid", StringComparison.OrdinalIgnoreCase) ||
				name.EndsWith("ItemId", StringComparison.OrdinalIgnoreCase));
		}

		public static bool IsResourceId(string name)
		{
			return (name.EndsWith("ResourceGuid", StringComparison.OrdinalIgnoreCase) ||
				name.EndsWith("ResourceId", StringComparison.OrdinalIgnoreCase));
		}
	}
}
