/*
 * Checks which cases in a list are accessible with one given token, then reports the list back
 * once every check has answered. Each case's result, success or error, is written to its
 * HasPublicAccess flag. A counter of answers decides when to invoke the callback, and with an
 * empty list no check is issued and the callback is not called.
 */
using System;
using System.Collections.Generic;
using WelveRa.DataModel;

namespace WelveRa.Services.UserAccess
{
	public class CasePublicAccessRequest
	{
		private readonly UserAccessControl _userAccessControl;
		private readonly Action<List<CaseManifest>> _onSuccess;
		
		private int _caseCount;
		private List<CaseManifest> _caseManifests;
		private int _accessResultCount;
		
		public CasePublicAccessRequest(UserAccessControl userAccessControl, Action<List<CaseManifest>> onSuccess)
		{
			_userAccessControl = userAccessControl;
			_onSuccess = onSuccess;
		}

		public void GetCaseAccess(List<CaseManifest> caseManifests, AccessToken token)
		{
			_caseManifests = caseManifests;
			_caseCount = caseManifests.Count;
			for (int index = 0; index < _caseCount; index++)
			{
				CaseManifest caseManifest = caseManifests[index];
				// Copy of the loop index so each callback writes to its own manifest instead of
				// the loop's final index.
				int caseIndex = index;
				_userAccessControl.CheckCaseAccess(caseManifest, list =>
				{
					OnResult(caseIndex, true);
				}, message =>
				{
					OnResult(caseIndex, false);
				}, token);
			}
		}

		private void OnResult(int manifestIndex, bool hasPublicAccess)
		{
			_caseManifests[manifestIndex].HasPublicAccess = hasPublicAccess;

			_accessResultCount++;
			if (_accessResultCount == _caseCount)
			{
				_onSuccess(_caseManifests);
			}
		}
	}
}
