/*
 * Opens a WPF application resource by relative URI, returning null if it is missing or opening
 * throws.
 */
using System.IO;

namespace EvteRia.Utilities
{
	public static class ResourceTools
	{
		public static Stream? GetResourceStream(string resPath)
		{
			try
			{
				return System.Windows.Application.GetResourceStream(new(resPath, UriKind.Relative))?.Stream;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
