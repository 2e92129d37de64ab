// Stand-in for VoxelBusters Native Plugins' game services (Game Center / Play Games):
// GameServices, LocalUser and eLeaderboardTimeScope. Plain: no sign-in service exists here, so
// authentication answers "not signed in"; the service itself is available and keeps every
// reported score in GameServices.ReportedScores; the leaderboard UI closes at once.
using System.Collections.Generic;
using VoxelBusters.NativePlugins.Internal;

namespace VoxelBusters.NativePlugins
{
	public enum eLeaderboardTimeScope
	{
		TODAY,
		WEEK,
		ALL_TIME
	}

	public class LocalUser
	{
		public delegate void AuthenticationCompletion (bool _success, string _error);

		public bool IsAuthenticated { get; private set; }

		public void Authenticate (AuthenticationCompletion _onCompletion)
		{
			NPDeferredCalls.NextFrame (() => {
				IsAuthenticated = false;
				if (_onCompletion != null) {
					_onCompletion (false, "The user is not signed in (no game service on this device).");
				}
			});
		}

		public override string ToString ()
		{
			return "[LocalUser: IsAuthenticated=" + IsAuthenticated + "]";
		}
	}

	public class GameServices
	{
		public delegate void ReportScoreCompletion (bool _success, string _error);

		public delegate void GameServiceViewClosed (string _error);

		public struct ReportedScore
		{
			public string LeaderboardGlobalID;
			public long Value;
		}

		/// <summary>Every score reported, in order (kept for the whole process).</summary>
		public static readonly List<ReportedScore> ReportedScores = new List<ReportedScore> ();

		private readonly LocalUser m_localUser = new LocalUser ();

		public LocalUser LocalUser { get { return m_localUser; } }

		public bool IsAvailable ()
		{
			return true;
		}

		public void ReportScoreWithGlobalID (string _leaderboardGID, long _value, ReportScoreCompletion _onCompletion)
		{
			ReportedScores.Add (new ReportedScore { LeaderboardGlobalID = _leaderboardGID, Value = _value });
			NPDeferredCalls.NextFrame (() => {
				if (_onCompletion != null) {
					_onCompletion (true, null);
				}
			});
		}

		public void ShowLeaderboardUIWithGlobalID (string _leaderboardGID, eLeaderboardTimeScope _timeScope, GameServiceViewClosed _onCompletion)
		{
			NPDeferredCalls.NextFrame (() => {
				if (_onCompletion != null) {
					_onCompletion (null);
				}
			});
		}
	}
}
