using JetBrains.Annotations;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace WelveRa.UI
{
	/// <summary>
	/// This button is the default back button on all UI views. It will return to the previous UIView type.
	/// </summary>
	sealed class BackButton : MenuElement
	{
		// Setup the back button to return to the previous view
		private void Awake()
		{
			// Needs a UserInterface on a parent and a Button on a child, including inactive
			// children. The listener is added once, in Awake.
			UserInterface userInterface = GetComponentInParent<UserInterface>();
			Button button = GetComponentInChildren<Button>(true);
			button.onClick.AddListener(userInterface.ReturnToPreviousView);
		}
	}
}
