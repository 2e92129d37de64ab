// Stand-in for VoxelBusters Native Plugins' notification service: NotificationService,
// CrossPlatformNotification (+ iOSSpecificProperties, AndroidSpecificProperties),
// NotificationType and eNotificationRepeatInterval. Plain: it keeps the registered types and the
// scheduled local notifications (nothing is ever shown).
using System.Collections;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
	[System.Flags]
	public enum NotificationType
	{
		None = 0,
		Badge = 1,
		Sound = 2,
		Alert = 4
	}

	public enum eNotificationRepeatInterval
	{
		NONE,
		MINUTE,
		HOUR,
		DAY,
		WEEK,
		MONTH,
		YEAR
	}

	public class CrossPlatformNotification
	{
		public class iOSSpecificProperties
		{
			public bool HasAction { get; set; }

			public string AlertAction { get; set; }
		}

		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }

			public string TickerText { get; set; }
		}

		public string AlertBody { get; set; }

		public System.DateTime FireDate { get; set; }

		public eNotificationRepeatInterval RepeatInterval { get; set; }

		public string SoundName { get; set; }

		public IDictionary UserInfo { get; set; }

		public iOSSpecificProperties iOSProperties { get; set; }

		public AndroidSpecificProperties AndroidProperties { get; set; }
	}
}

namespace VoxelBusters.NativePlugins.NotificationServiceCore
{
	public class NotificationService
	{
		private readonly Dictionary<string, CrossPlatformNotification> m_scheduled = new Dictionary<string, CrossPlatformNotification> ();
		private int m_nextID;

		/// <summary>The types last registered (None until RegisterNotificationTypes).</summary>
		public NotificationType RegisteredTypes { get; private set; }

		/// <summary>The local notifications scheduled and not cancelled, by the id Schedule returned.</summary>
		public IDictionary<string, CrossPlatformNotification> ScheduledNotifications { get { return m_scheduled; } }

		public void RegisterNotificationTypes (NotificationType _notificationTypes)
		{
			RegisteredTypes = _notificationTypes;
		}

		/// <summary>Returns the notification's id.</summary>
		public string ScheduleLocalNotification (CrossPlatformNotification _notification)
		{
			m_nextID++;
			string id = "local-" + m_nextID;
			m_scheduled [id] = _notification;
			return id;
		}

		public void CancelAllLocalNotification ()
		{
			m_scheduled.Clear ();
		}
	}
}
