// Stand-in for OneSignal push notifications (not rebuilt): it registers nothing and no
// notification arrives; the ids are never available.
using System.Collections.Generic;

public class OSNotificationOpenedResult { }

public static class OneSignal
{
	public delegate void NotificationOpened(OSNotificationOpenedResult result);
	public delegate void IdsAvailableCallback(string playerID, string pushToken);

	public class UnityBuilder
	{
		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate) => this;
		public void EndInit() { }
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber = null) => new UnityBuilder();
	public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate) { }
	public static void SendTags(Dictionary<string, string> tags) { }
}
