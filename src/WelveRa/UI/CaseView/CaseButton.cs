/*
 * Drives one case tile in the case list: it shows the case's image, texts, capability indicators
 * and access state, and either opens the case or offers to download it. SetCase must be called
 * first, since the other methods read _case and the callbacks. A download goes through DataService
 * and reports progress, which Update animates on a fill image. It ends in FinishLoading, which
 * pops in a finished indicator with a tween and opens the case only when no real download was
 * needed.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using WelveRa.DataModel;
using WelveRa.Services;
using WelveRa.Services.Data;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Utilities.Animation;

namespace WelveRa.UI.CaseView
{
	public sealed class CaseButton : MenuElement
	{
		/// <summary>
		/// Fill rate per second: the bar needs at least 0.5 s to go from 0 to 1, whatever the real
		/// download speed.
		/// </summary>
		private const float PROGRESS_SPEED_FACTOR = 2f;
		private const float WAIT_TIME_AFTER_LOAD = 0.2f;
		
		[Header("Dependencies")]
		[SerializeField] private Image _image;
		[SerializeField] private Text _header;
		[SerializeField] private Text _description;

		[Header("Content Groups")]
		[SerializeField] private GameObject _headerGroup;
		[SerializeField] private GameObject _downloadDialogue;
		[SerializeField] private GameObject _downloader;
		[SerializeField] private GameObject _downloadFinished;
		[SerializeField] private GameObject _deleteButton;

		[Header("Indicators")]
		[SerializeField] private MenuElement _indicatorIsCached;
		[SerializeField] private MenuElement _indicatorAR;
		[SerializeField] private MenuElement _indicatorVR;
		[SerializeField] private MenuElement _indicator360;
		[SerializeField] private MenuElement _indicatorGPS;
		[SerializeField]
		private Image _privateAccessImage;

		[Header("Animation")]
		public AnimationCurve AnimationCurve;

		private const string NO_ACCESS_DESCRIPTION = "You no longer have access to this project. Ask a project administrator to grant you access through ProjectWEB.";

		private const string NO_ACCESS_HEADER = " (Access Denied)";

		private ICase _case;
		private Action<ICase> _onOpenCaseAction;
		private Action<ICase> _onDeleteCaseAction;
		
		private Image _progressBarImage;
		private float _currentProgress;
		private float _targetProgress;

		private bool _skipLoading;

		private bool _isLoadingCase;

		private readonly FloatTweener _floatTweener = new FloatTweener();
		

		// Controls whether a user can open multiple case buttons at the same time (this can cause data setup issues and should not be allowed)
		private static bool _downloadInProgress = false;

		public void SetCase(ICase dravazaCase, Action<ICase> onOpenCase, Action<ICase> onDeleteCase)
		{
			_case = dravazaCase;
			_case.Button = this;
			_onOpenCaseAction = onOpenCase;
			_onDeleteCaseAction = onDeleteCase;

			_isLoadingCase = false;
			_floatTweener.AnimationCurve = AnimationCurve;

			_downloadDialogue.SetActive(false);
			_downloadFinished.SetActive(false);
			_downloader.SetActive(false);

			// Delete is offered only when a delete callback exists and the case is cached;
			// FinishLoading applies the same rule again after a download.
			_deleteButton.SetActive(onDeleteCase != null && _case.IsCached);

			GetDownloadProgressBar();
			InitializeImage();
			InitializeHeader();
			InitializeDescription();
			InitializeIndicators();
		}
		
		private void GetDownloadProgressBar()
		{
			_progressBarImage = _downloader.GetComponentInChildren<Image>(true);
		}

		private void InitializeImage()
		{
			_image.sprite = _case.GetSprite();
		}

		private void InitializeHeader()
		{
			if (_case.GetManifest().HasAccess)
			{
				_header.text = _case.Name;
			}
			else
			{
				_header.text = _case.Name + NO_ACCESS_HEADER;
			}
		}

		private void InitializeDescription()
		{
			if (_case.GetManifest().HasAccess)
			{
				_description.text = _case.Description;
			}
			else
			{
				_description.text = NO_ACCESS_DESCRIPTION;
			}
		}

		private void InitializeIndicators()
		{
			_indicatorIsCached.Show(_case.IsCached || _case.IsEmbedded);
			_indicatorAR.Show(_case.IsARCapable);
			_indicatorVR.Show(_case.IsVRCapable);
			_indicator360.Show(_case.Is360Capable);
			_indicatorGPS.Show(_case.IsGeopositionalCapable);
			// The private marker shows only when the user has access but the case lacks public
			// access; a denied case shows only the denied texts.
			_privateAccessImage.gameObject.SetActive(!_case.HasPublicAccess && _case.GetManifest().HasAccess);
		}

		[UsedImplicitly]
		public void SelectCase()
		{
			if (_isLoadingCase)
			{
				return;
			}

			if (_case.IsCached || _case.IsEmbedded)
			{
				OpenCase();
			}
			else
			{
				ShowDownloadDialogue(true);
			}
		}

		[UsedImplicitly]
		public void DeleteCase()
		{
			if(_isLoadingCase)
				return;

			_floatTweener.Stop();
			_onDeleteCaseAction?.Invoke(_case);
		}

		[UsedImplicitly]
		public void HideDownloadDialogue(bool initiateDownload)
		{
			// The flag is static and shared by all buttons, so while any case downloads this call
			// returns early and the dialogue stays open.
			if(_downloadInProgress)
				return;

			ShowDownloadDialogue(false);

			if (!initiateDownload)
			{
				return;
			}
				
			_downloadInProgress = true;
			DownloadCase();
		}
		
		private void ShowDownloadDialogue(bool show)
		{
			_downloadDialogue.SetActive(show);
			_headerGroup.SetActive(!show);
		}

		private void DownloadCase()
		{
			_downloader.SetActive(true);
			ResetLoadingProgress();

			// Set after ResetLoadingProgress, which clears this flag, so the reset cannot undo it.
			_skipLoading = _case.IsCached || _case.IsEmbedded;

			_isLoadingCase = true;
			DataService dataService = ServiceLocator.GetDataService();
			dataService.GetCaseAssetContent(_case, OnCaseDownloadProgress, OnCaseDownloadFinished);
		}

		private void ResetLoadingProgress()
		{
			_targetProgress = 0f;
			_currentProgress = 0f;
			_progressBarImage.fillAmount = _currentProgress;
			_skipLoading = false;
		}

		private void OnCaseDownloadProgress(float progress)
		{
			_targetProgress = progress;
		}

		private void Update()
		{
			// Nothing animates until the first progress report above zero arrives.
			if (_targetProgress <= 0f)
			{
				return;
			}
			// At 60 frames per second each frame adds about 0.033, so the bar lags the reported
			// progress and catches up in steps, overshooting the target by at most one step.
			if (_currentProgress < _targetProgress)
			{
				_currentProgress += Time.deltaTime * PROGRESS_SPEED_FACTOR;
			}
			
			_progressBarImage.fillAmount = _currentProgress;
		}
		
		private void OnCaseDownloadFinished()
		{
			// Forcing the target to 1 lets Update keep filling the bar up to 1, which
			// DelayedFinishCall waits for.
			OnCaseDownloadProgress(1);
			_downloadInProgress = false;
			// An inactive button gets no Update calls and cannot start coroutines, so it finishes
			// at once instead of waiting on the bar.
			if (_skipLoading || !this.isActiveAndEnabled)
			{
				FinishLoading();
			}
			else
			{
				StartCoroutine(DelayedFinishCall());
			}
		}

		private IEnumerator DelayedFinishCall()
		{
			while (_currentProgress < 1f)
			{
				yield return null;
			}
			yield return new WaitForSeconds(WAIT_TIME_AFTER_LOAD);
			FinishLoading();
		}

		private void FinishLoading()
		{
			_indicatorIsCached.Show(true);

			_downloader.SetActive(false);
			_isLoadingCase = false;
			_downloadFinished.transform.localScale = Vector3.zero;
			_downloadFinished.SetActive(true);

			_floatTweener.Start(0f, 1f, OnProgress);

			_deleteButton.SetActive(_onDeleteCaseAction != null && _case.IsCached);

			// When the case was already local, finishing leads straight into opening it; after a
			// real download the finished indicator is shown and the case is not opened here.
			if (_skipLoading)
			{
				OpenCase();
			}
			else
			{
				_skipLoading = true;
			}
		}

		private void OnProgress(float scale)
		{
			_downloadFinished.transform.localScale = Vector3.one * scale;
		}

		private void OpenCase()
		{
			// Stops the finished-indicator tween before the indicator is hidden and the case is
			// handed to the open callback.
			_floatTweener.Stop();
			_downloadFinished.SetActive(false);
			_onOpenCaseAction?.Invoke(_case);
		}
	}
}
