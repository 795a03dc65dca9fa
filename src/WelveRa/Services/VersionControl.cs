/*
 * Returns the application version string from Unity's player settings.
 */
using UnityEngine;

namespace WelveRa.Services
{
	public static class VersionControl
	{
		public static string GetVersion()
		{
			return Application.version;
		}
	}
}
