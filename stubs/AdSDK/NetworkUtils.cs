// Stand-in for the ad SDK's network helper (RBSDK.NetworkUtils, symeFenSDKManager.nerworkUtils,
// with its EventLabel) and the completion delegates of PELRETIX.NetworkUtils. It really fetches
// the addresses it is given over HTTP (System.Net.Http); answers reach their callbacks on the
// main thread, on a later frame, through a coroutine of the SDK manager. A failed or non-HTTP
// address is logged and its callback is not called.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;

namespace PELRETIX.NetworkUtils
{
	public delegate void JsonCompletion (JSONNode json, bool shouldCache);

	public delegate void BytesCompletion (byte[] bytes);
}

namespace RBSDK
{
	public class NetworkUtils
	{
		public enum EventLabel
		{
			View,
			Click
		}

		private static readonly HttpClient s_client = new HttpClient ();

		private readonly symeFenSDKManager m_owner;

		public NetworkUtils (symeFenSDKManager owner)
		{
			m_owner = owner;
		}

		public void FetchJsonFromUrl (PELRETIX.NetworkUtils.JsonCompletion callback, string url, bool shouldCache)
		{
			Fetch (url, () => s_client.GetStringAsync (url), text => callback (JSON.Parse (text), shouldCache));
		}

		public void FetchBytesFromUrl (PELRETIX.NetworkUtils.BytesCompletion callback, string url)
		{
			Fetch (url, () => s_client.GetByteArrayAsync (url), bytes => callback (bytes));
		}

		/// <summary>Sends a view/click hit for a campaign to the analytics address, if one is set.</summary>
		public void AnalyticsInterstitialHit (string protocol, EventLabel label)
		{
			string baseUrl = m_owner.constants.configs.kAnalyticsUrl;
			m_owner.utils.DebugLog ("Interstitial " + label + ": " + protocol);
			if (string.IsNullOrEmpty (baseUrl)) {
				return;
			}
			string url = baseUrl + (baseUrl.Contains ("?") ? "&" : "?") + "c=" + Uri.EscapeDataString (m_owner.constants.configs.kAppShortName)
				+ "&protocol=" + Uri.EscapeDataString (protocol ?? string.Empty) + "&event=" + label;
			Fetch (url, () => s_client.GetStringAsync (url), text => { });
		}

		private void Fetch<T> (string url, Func<Task<T>> start, Action<T> done)
		{
			Uri uri;
			if (string.IsNullOrEmpty (url) || !Uri.TryCreate (url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) {
				m_owner.utils.DebugLog ("Not fetched (no HTTP address set): " + url);
				return;
			}
			m_owner.StartCoroutine (Wait (url, start (), done));
		}

		private IEnumerator Wait<T> (string url, Task<T> task, Action<T> done)
		{
			while (!task.IsCompleted) {
				yield return null;
			}
			if (task.IsFaulted || task.IsCanceled) {
				Exception error = task.Exception != null ? task.Exception.GetBaseException () : null;
				m_owner.utils.DebugLog ("Fetch failed: " + url + " (" + (error != null ? error.Message : "cancelled") + ")");
				yield break;
			}
			done (task.Result);
		}
	}
}
