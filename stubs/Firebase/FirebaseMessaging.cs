// Stand-in for Firebase Cloud Messaging for Unity (Firebase.Messaging): FirebaseMessaging and
// TokenReceivedEventArgs. Plain: no push service exists here, so no token arrives by itself; a
// test (or the host) raises one with FirebaseMessaging.RaiseTokenReceived.
using System;

namespace Firebase.Messaging
{
	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public TokenReceivedEventArgs (string token)
		{
			Token = token;
		}

		public string Token { get; private set; }
	}

	public sealed class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

		/// <summary>TEST/HOST ONLY (never called by the game): the device got a registration token.</summary>
		public static void RaiseTokenReceived (string token)
		{
			EventHandler<TokenReceivedEventArgs> handler = TokenReceived;
			if (handler != null) {
				handler (null, new TokenReceivedEventArgs (token));
			}
		}
	}
}
