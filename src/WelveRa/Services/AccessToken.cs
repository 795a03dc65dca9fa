using System;

namespace WelveRa.Services
{
	/// <summary>
	/// The session token the access-control server hands out on sign-in.
	/// </summary>
	[Serializable]
	public class AccessToken
	{
		public string Token;
	}
}
