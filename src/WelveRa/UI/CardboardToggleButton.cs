using UnityEngine.UI;
using WelveRa.Services;
using WelveRa.Services.MixedReality;

namespace WelveRa.UI
{
	/// <summary>
	/// Toggles between AR and VR mode when pressed
	/// </summary>
	sealed class CardboardToggleButton : MenuElement
	{
		void Start()
		{
			// On tablets the listener below is still attached, even though the button is hidden.
			if (Utilities.GetIsDeviceTablet())
			{
				// If the device is detected as a tablet the button will be hidden
				this.Hide();
			}

			// Link the button's event handler with the mixed reality service, this will toggle between AR and VR
			Button button = GetComponentInChildren<Button>();

			// Every toggle button calls ToggleARVR on the one service instance shared through
			// ServiceLocator.
			IMixedRealityService mixedRealityService = ServiceLocator.GetMixedRealityService();
			button.onClick.AddListener(mixedRealityService.ToggleARVR);
		}
	}
}
