// Stand-in for VoxelBusters Native Plugins' NPBinding (the entry point to the plugin's device
// services). Plain: each service is a C# object that keeps what it is given; see Billing.cs,
// NotificationService.cs and GameServices.cs.
namespace VoxelBusters.NativePlugins
{
	using VoxelBusters.NativePlugins.NotificationServiceCore;

	public static class NPBinding
	{
		private static readonly Billing s_billing = new Billing ();
		private static readonly NotificationService s_notificationService = new NotificationService ();
		private static readonly GameServices s_gameServices = new GameServices ();

		public static Billing Billing { get { return s_billing; } }

		public static NotificationService NotificationService { get { return s_notificationService; } }

		public static GameServices GameServices { get { return s_gameServices; } }
	}
}
