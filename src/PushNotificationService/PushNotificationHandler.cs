/*
 * Lazily creates a shared handler whose Init starts OneSignal with the app id and routes each
 * received notification to the PushNotification popup, whose instance must exist by then.
 */
namespace com.ralvetro.services.PushNotificationService
{
	/// <summary>
	/// Starts the push service and shows each notification it delivers.
	/// </summary>
	public class PushNotificationHandler
	{
		private const string APP_ID = "YOUR_ONESIGNAL_APP_ID";

		private static PushNotificationHandler instance;

		public static PushNotificationHandler Instance
		{
			get { return instance ?? (instance = new PushNotificationHandler()); }
		}

		public void Init()
		{
			OneSignal.StartInit(APP_ID)
				.HandleNotificationReceived(OnNotificationReceived)
				.EndInit();
		}

		private void OnNotificationReceived(OSNotification notification)
		{
			PushNotification.Instance.ShowNotification(notification.payload.title, notification.payload.body);
		}
	}
}
