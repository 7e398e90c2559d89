/*
 * Parses an update manifest from JSON into a latest version and a download URL, then compares that
 * version with the running app's version.
 */
using System;
using System.Text.Json;
using EvteRia.Utilities;
using WelmeTia.Utilities;

namespace EvteRia.Model
{
	public class AutoCheckForUpdate
	{
		public string LatestVersion { get; init; } = string.Empty;
		public string DownloadUrl { get; init; } = string.Empty;
		public AutoCheckForUpdate() { }
		/// <summary>
		/// Any failure falls through to the defaults below: a parse exception, a null result, a
		/// version that won't parse, or a blank URL.
		/// </summary>
		public AutoCheckForUpdate(string jsonString)
		{
			try
			{
				AutoCheckForUpdate? parsedUpdate = JsonSerializer.Deserialize<AutoCheckForUpdate>(jsonString);
				if ((parsedUpdate != null) && (Version.TryParse(parsedUpdate.LatestVersion, out _)) && !string.IsNullOrWhiteSpace(parsedUpdate.DownloadUrl))
				{
					LatestVersion = parsedUpdate.LatestVersion;
					DownloadUrl = parsedUpdate.DownloadUrl;
					return;
				}
			}
			catch (Exception exc)
            {
				DebugTools.HandleException(exc);
            }
			// This parses to the lowest four-part version, so no update is reported for an app at
			// 1.0.0.0.
			LatestVersion = "0.0.0.0";
			DownloadUrl = string.Empty;
		}
		private Version? TargetVersion
		{
			get
			{
				if(!Version.TryParse(LatestVersion, out Version? result))
				{
					return null;
				}
				return result;
			}
		}
		/// <summary>
		/// True only when LatestVersion parses and is strictly greater than the current version; an
		/// equal version gives false.
		/// </summary>
		public bool IsUpdateAvailable { get => (TargetVersion != null) && AppTools.CurrentAppVersion < TargetVersion; }
	}
}
