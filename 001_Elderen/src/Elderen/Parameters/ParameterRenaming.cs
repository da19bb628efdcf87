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
				// Replace changes every occurrence, not only the suffix: "GuidGuid" becomes
				// "IdId". A name ending in "Guids" never reaches this branch, since it ends in
				// "s".
				return name.Replace("Guid", "Id");
			}
			if (name.EndsWith("Guids"))
			{
				return name.Replace("Guids", "Ids");
			}
			return name;
		}

		public static string ToSmp(string name)
		{
			if (name.EndsWith("Id"))
			{
				// As above, every "Id" in the name is replaced, so "IdentityId" becomes
				// "GuidentityGuid".
				return name.Replace("Id", "Guid");
			}
			if (name.EndsWith("Ids"))
			{
				return name.Replace("Ids", "Guids");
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
