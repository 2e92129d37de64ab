// Stand-in for VoxelBusters Native Plugins' PlatformID (a product identifier for one store).
namespace VoxelBusters.NativePlugins
{
	public class PlatformID
	{
		public enum ePlatform
		{
			IOS,
			ANDROID
		}

		public ePlatform Platform { get; private set; }

		public string Value { get; private set; }

		private PlatformID (ePlatform platform, string value)
		{
			Platform = platform;
			Value = value;
		}

		public static PlatformID IOS (string value)
		{
			return new PlatformID (ePlatform.IOS, value);
		}

		public static PlatformID Android (string value)
		{
			return new PlatformID (ePlatform.ANDROID, value);
		}
	}
}
