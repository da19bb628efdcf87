/*
 * Small helpers for argument checks: CheckArgumentNull throws ArgumentNullException naming the
 * argument, and InvalidOperation builds, without throwing, an InvalidOperationException.
 */
using System;

namespace Zendedex.Silverlight.Data.DataSetExtensions
{
	internal static class DataSetUtil
	{
		internal static Exception InvalidOperation(string message)
		{
			return new InvalidOperationException(message);
		}

		internal static void CheckArgumentNull<T>(T argumentValue, string argumentName) where T : class
		{
			if (argumentValue == null)
			{
				throw new ArgumentNullException(argumentName);
			}
		}
	}
}
