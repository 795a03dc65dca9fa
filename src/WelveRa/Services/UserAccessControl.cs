/*
 * Talks to the access-control web service with form POSTs run as coroutines and keeps the
 * resulting category and case manifests. GetUserAccessManifests clears the lists, requests
 * categories with Token, then requests one case list per category. _caseListsToDownload counts the
 * lists still outstanding, and the ready callback fires when it reaches zero. Token must be set
 * before any request that reads Token.Token.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using WelveRa.DataModel;
using WelveRa.Services.UserAccess;
using UnityEngine;
using UnityEngine.Networking;
using BelvoTo.Utilities;

namespace WelveRa.Services
{
	public class UserAccessControl
	{
		public int CategoryToView = 6;
		public int CaseToView = 0;
		public List<CategoryManifest> AccessCategoryManifests = new List<CategoryManifest>();
		public List<CaseManifest> Cases = new List<CaseManifest>();
		public List<CaseAccess> CaseAccess = new List<CaseAccess>();
		
		public AccessToken Token;
		public AccessToken DefaultUserToken;

		public string ProjectWebAddress = "https://www.accessportal.example/accesscontrol/";

		private Action _onUserAccessManifestsReady;
		private Action<ErrorMessage> _onUserAccessManifestsError;
		private int _caseListsToDownload;

		public string Username { get; set; }

		public UserAccessControl()
		{
		}
		public void GetUserAccessManifests(Action OnUserAccessManifestsReady, Action<ErrorMessage> OnUserAccessManifestsError)
		{
			AccessCategoryManifests.Clear();
			Cases.Clear();
			CaseAccess.Clear();
			// Reset before any request goes out so the counter only reflects this run's
			// categories.
			_caseListsToDownload = 0;

			_onUserAccessManifestsError = OnUserAccessManifestsError;
			_onUserAccessManifestsReady = OnUserAccessManifestsReady;

			Debug.Log("Getting User Access Categories");
			GetCategories(OnReceivedCategories, LogErrorMessage);

		}
		public void OnReceivedCategories(List<CategoryManifest> categories)
		{
			AccessCategoryManifests = categories;
			Debug.Log("Getting User Access Cases");
			foreach (var category in AccessCategoryManifests)
			{
				// Each category adds one outstanding list; OnReceivedCases or a NoCasesInCategory
				// error removes it again.
				_caseListsToDownload += 1;
				GetCases(category, OnReceivedCases, LogErrorMessage);
			}
		}
		public void OnReceivedCases(List<CaseManifest> cases)
		{
			if (cases.Count == 0) return;
		
			CategoryManifest parentCategory = null;
			
			// Assumes all cases in one response share the first case's Category and matches that
			// against category names; the first matching category receives the list.
			foreach (CategoryManifest category in AccessCategoryManifests)
			{
				if (cases[0].Category == category.Name)
				{
					parentCategory = category;
					break;
				}
			}

			if (parentCategory == null)
			{
				Debug.Log("No category found that matched the category set on Case " + cases[0] + " (category: " + cases[0].Category + "). Fix the manifest file for the case.");
			}
			else
			{
				parentCategory.Cases = cases;
			}
			
			// Decremented even when no category matched, so an unmatched list still counts as
			// answered.
			_caseListsToDownload--;
			OnReceivedCasesCallback();
		}

		void OnReceivedCasesCallback()
		{			
			if(_caseListsToDownload != 0)
				return;

			Debug.Log("User Access Manifests Ready");
			if (_onUserAccessManifestsReady != null)
				_onUserAccessManifestsReady();
		}
		public void OnReceivedCaseAccess(List<CaseAccess> caseAccess)
		{
			CaseAccess = caseAccess;
		
			Debug.Log(caseAccess[0].hasAccess);
		}
		public void LogErrorMessage(ErrorMessage error)
		{
			// An empty category arrives from the server as an error, so it is counted as an
			// answered list instead of a failure; every other error goes to the caller's error
			// callback.
			if(error.Type == ErrorMessage.ErrorType.NoCasesInCategory)
			{
				_caseListsToDownload--;
				OnReceivedCasesCallback();
				return;
			}

			_onUserAccessManifestsError(error);

			Debug.LogError(error.Error);
		}
		
			
		public void GetAccessToken(string username, string password, Action<List<AccessToken>> OnSuccess, Action<ErrorMessage> OnError)
		{
			WWWForm form = new WWWForm();
			form.AddField("email", username);
			form.AddField("password", password);
			Runnable.Run(GetAccessInfo<AccessToken>(PostFunctions.GetToken, form, OnSuccess, OnError));
		}

		public void GetCategories(Action<List<CategoryManifest>> OnSuccess, Action<ErrorMessage> OnError)
		{
			WWWForm form = new WWWForm();
			form.AddField("token", this.Token.Token);
			Runnable.Run(GetAccessInfo<CategoryManifest>(PostFunctions.GetCategories, form, OnSuccess, OnError));
		}

		public void GetCases(CategoryManifest category, Action<List<CaseManifest>> OnSuccess, Action<ErrorMessage> OnError)
		{
			WWWForm form = new WWWForm();
			form.AddField("token", this.Token.Token);
			form.AddField("categoryname", category.Name);
			Runnable.Run(GetAccessInfo<CaseManifest>(PostFunctions.GetCases, form, OnSuccess, OnError));
		}

		public void CheckCaseAccess(CaseManifest @case, Action<List<CaseAccess>> OnSuccess, Action<ErrorMessage> OnError, AccessToken overrideToken = null)
		{
			WWWForm form = new WWWForm();
			if (overrideToken == null)
			{
				form.AddField("token", this.Token.Token);
			}
			else
			{
				form.AddField("token", overrideToken.Token);
			}
			form.AddField("categoryname", @case.Category);
			form.AddField("casename", @case.Name);
			Runnable.Run(GetAccessInfo<CaseAccess>(PostFunctions.GetCaseAccess, form, OnSuccess, OnError));
		}

		/// <summary>
		/// Overload for a whole list: a new CasePublicAccessRequest per call keeps each batch's
		/// counter separate, and every case is checked with the given token instead of Token.
		/// </summary>
		public void CheckCaseAccess(List<CaseManifest> caseManifests, Action<List<CaseManifest>> onSuccess, AccessToken token)
		{
			new CasePublicAccessRequest(this, onSuccess).GetCaseAccess(caseManifests, token);
		}
		
		/// <summary>
		/// A transport error yields "Connection failed" (ConnectionFailed), and an empty body
		/// yields "No response from access server" (NoResponse). Otherwise the body is first read
		/// as a JSON array of ErrorMessage and its first entry is classified. Only when that gives
		/// NoError is the same body parsed as a list of T for OnSuccess.
		/// </summary>
		IEnumerator GetAccessInfo<T>(string function, WWWForm formData, Action<List<T>> OnSuccess, Action<ErrorMessage> OnError)
		{
			UnityWebRequest www = UnityWebRequest.Post(ProjectWebAddress + function, formData);
			yield return www.Send();

			if (www.isError)
			{
				if (OnError != null)
					OnError(new ErrorMessage("Connection failed"));
				
				yield break;
			}
			if (string.IsNullOrEmpty(www.downloadHandler.text))
			{
				if (OnError != null)
					OnError(new ErrorMessage("No response from access server"));
				
				yield break;
			}

			ErrorMessage error = JsonHelper.FromJson<ErrorMessage>(www.downloadHandler.text)[0];

			error.TryParseError();
			if (error.Type == ErrorMessage.ErrorType.NoError)
			{
				var manifests = JsonHelper.FromJson<T>(www.downloadHandler.text);

				if (OnSuccess != null)
					OnSuccess(manifests);
			}
			else
			{
				Debug.Log("Raw access server error message: " + www.downloadHandler.text);

				if (OnError != null)
				{
					// Type was already derived from the parsed field; Error is replaced by the
					// full raw body so the callback sees the whole server reply.
					error.Error = www.downloadHandler.text;

					OnError(error);
				}
			}
		}
	}
}
