// Stand-in for the ad SDK's RBSDK.Utils (screen orientation and the coroutine delegate) and
// PELRETIX.Utils (the SDK's helper object, symeFenSDKManager.utils: logging, timestamps kept in
// PlayerPrefs, installed-app check, country code, delayed coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace RBSDK
{
	public class Utils
	{
		public enum Orientation
		{
			Portrait,
			Landscape
		}

		public delegate IEnumerator FunctionDelayed (float delay);

		/// <summary>Portrait when the screen is taller than wide, Landscape otherwise.</summary>
		public static Orientation GetOrientation ()
		{
			return Screen.height > Screen.width ? Orientation.Portrait : Orientation.Landscape;
		}
	}
}

namespace PELRETIX
{
	public class Utils : RBSDK.Utils
	{
		/// <summary>
		/// The app identifiers (URL schemes / package names) installed on this device. Nothing can
		/// be probed here, so it is empty unless the host adds some.
		/// </summary>
		public static readonly List<string> InstalledApps = new List<string> ();

		private readonly MonoBehaviour m_owner;

		public Utils (MonoBehaviour owner)
		{
			m_owner = owner;
		}

		public void DebugLog (string message)
		{
			Debug.Log ("[symeFenSDK] " + message);
		}

		public bool IsAppInstalled (string protocol)
		{
			return !string.IsNullOrEmpty (protocol) && InstalledApps.Contains (protocol);
		}

		/// <summary>The time stored under key by SetTimestamp; default(DateTime) if none.</summary>
		public DateTime GetTimestamp (string key)
		{
			string stored = PlayerPrefs.GetString (key, string.Empty);
			DateTime time;
			if (!string.IsNullOrEmpty (stored) && DateTime.TryParse (stored, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time)) {
				return time;
			}
			return default(DateTime);
		}

		/// <summary>Stores the current local time under key (round-trip "o" format).</summary>
		public void SetTimestamp (string key)
		{
			PlayerPrefs.SetString (key, DateTime.Now.ToString ("o", CultureInfo.InvariantCulture));
		}

		public string GetISO3Country ()
		{
			return RegionInfo.CurrentRegion.ThreeLetterISORegionName;
		}

		public void ExecuteCoroutine (FunctionDelayed function, float delay)
		{
			m_owner.StartCoroutine (function (delay));
		}
	}
}
