// Stand-in for the OneSignal push SDK (not the SDK itself): Deliver is the service sending a push.
using System;

public class OSNotificationPayload
{
	public string title;
	public string body;
}

public class OSNotification
{
	public OSNotificationPayload payload;
}

public class OneSignal
{
	public delegate void NotificationReceived(OSNotification notification);

	static NotificationReceived received;

	public class UnityBuilder
	{
		public UnityBuilder HandleNotificationReceived(NotificationReceived handler)
		{
			received = handler;
			return this;
		}

		public void EndInit()
		{
			Console.WriteLine("[onesignal] started");
		}
	}

	public static UnityBuilder StartInit(string appId)
	{
		return new UnityBuilder();
	}

	/// <summary>A push from the service reaching this device.</summary>
	public static void Deliver(string title, string body)
	{
		if (received != null) received(new OSNotification { payload = new OSNotificationPayload { title = title, body = body } });
	}
}
