using System;

namespace WelveRa.Services
{
	/// <summary>
	/// Reply of one case-access check; the field name is the server's JSON key.
	/// </summary>
	[Serializable]
	public class CaseAccess
	{
		public bool hasAccess;
	}
}
