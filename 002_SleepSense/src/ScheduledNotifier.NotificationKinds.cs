/// <summary>
/// The notification kinds and action flags of the Windows CE user-notification structs
/// (CE_NOTIFICATION_TRIGGER.dwType, CE_USER_NOTIFICATION.ActionFlags), 4 bytes each.
/// </summary>
public static partial class ScheduledNotifier
{
	internal enum NotificationType
	{
		Event = 1,
		Time = 2,
		Period = 3,
		ClassicTime = 4
	}
	[System.Flags]
	internal enum NotificationTrigger
	{
		None = 0,
		Led = 1,
		Vibrate = 2,
		Dialog = 4,
		Sound = 8,
		Repeat = 16
	}
}
