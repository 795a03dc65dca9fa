/*
 * Holds one access-server error text and sorts it into an ErrorType by substring matching. The
 * text comes from the constructor or from JSON deserialization. TryParseError must run after
 * either one to set NoError and Type, and a null Error means no error.
 */
using System;
using UnityEngine;

namespace WelveRa.Services
{
	[Serializable]
	public class ErrorMessage
	{
		public string Error;
		public bool NoError = true;
		public ErrorType Type = ErrorType.NoError;

		public ErrorMessage(string error)
		{
			if (error != null)
			{
				Error = error;
				TryParseError(error);
			}
		}

		/// <summary>
		/// Tests the substrings in the order below, and the first match wins, so a text containing
		/// both "Token expired" and "Connection failed" becomes TokenExpired. Called with no
		/// argument, it reclassifies the Error already stored.
		/// </summary>
		public void TryParseError(string error = null)
		{
			Type = ErrorType.NoError;
			if (error != null)
			{
				Error = error;
			}

			// Set before the checks so it stays true when Error is null and the early return skips
			// classification.
			NoError = Error == null;
			if (Error == null)
				return;

			if (Error.Contains("Token expired"))
			{
				Type = ErrorType.TokenExpired;
			}
			else if (Error.Contains("Bad Email or password"))
			{
				Type = ErrorType.BadLoginOrPass;
			}
			else if (Error.Contains("User not connected to access control system"))
			{
				Type = ErrorType.UserNotActive;
			}
			else if (Error.Contains("No accessible categories"))
			{
				Type = ErrorType.NoCategories;
			}
			else if (Error.Contains("No accessible cases in category"))
			{
				Type = ErrorType.NoCasesInCategory;
			}
			else if (Error.Contains("Case") && Error.Contains(" not accessible"))
			{
				Type = ErrorType.CaseNoAccess;
			}
			else if (Error.Contains("Connection failed"))
			{
				Type = ErrorType.ConnectionFailed;
			}
			else if (Error.Contains("No response from access server"))
			{
				Type = ErrorType.NoResponse;
			}
			else if (Error.Contains("Access control system error"))
			{
				Type = ErrorType.UnknownServerError;
			}
			else
			{
				Type = ErrorType.UnknownError;
				Debug.LogError("Error message not recognized! Unknown error. " + Error);
			}
		}

		public enum ErrorType
		{
			TokenExpired,
			BadLoginOrPass,
			UserNotActive,
			NoCategories,
			NoCasesInCategory,
			CaseNoAccess,
			NoResponse,
			ConnectionFailed,
			UnknownServerError,
			UnknownError,
			NoError
		}
	}
}
