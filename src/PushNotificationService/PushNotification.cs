/*
 * Shows a notification's title and body in a popup and keeps a static flag saying whether that
 * popup is open; Awake stores the instance through which other code reaches it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ralvetro.services.PushNotificationService
{
	/// <summary>
	/// The popup of a received notification.
	/// </summary>
	public class PushNotification : MonoBehaviour
	{
		public static PushNotification Instance;

		public static bool isNotificationPopUpOpen;

		public GameObject popup;
		public Text titleText;
		public Text bodyText;

		void Awake()
		{
			Instance = this;
		}

		public void ShowNotification(string title, string body)
		{
			titleText.text = title;
			bodyText.text = body;
			popup.SetActive(true);
			isNotificationPopUpOpen = true;
		}

		public void HideNotification()
		{
			popup.SetActive(false);
			isNotificationPopUpOpen = false;
		}
	}
}
