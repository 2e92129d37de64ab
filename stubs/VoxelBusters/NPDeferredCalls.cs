// Part of the VoxelBusters Native Plugins stand-in: the plugin answers its requests through
// callbacks that arrive on a later frame (as the native side's messages do). This hidden
// component runs queued answers in its Update on the frame after they were queued.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins.Internal
{
	internal sealed class NPDeferredCalls : MonoBehaviour
	{
		private struct Pending
		{
			public int frame;
			public Action call;
		}

		private static NPDeferredCalls s_runner;
		private static readonly List<Pending> s_pending = new List<Pending> ();

		/// <summary>Runs the call on a following frame.</summary>
		public static void NextFrame (Action call)
		{
			if (s_runner == null) {
				// A new runner means the world was reset or never started: older answers are stale.
				s_pending.Clear ();
				GameObject go = new GameObject ("NPBinding");
				DontDestroyOnLoad (go);
				s_runner = go.AddComponent<NPDeferredCalls> ();
			}
			s_pending.Add (new Pending { frame = Time.frameCount, call = call });
		}

		private void Update ()
		{
			int now = Time.frameCount;
			while (s_pending.Count > 0 && s_pending [0].frame < now) {
				Action call = s_pending [0].call;
				s_pending.RemoveAt (0);
				call ();
			}
		}

		private void OnDestroy ()
		{
			if (s_runner == this) {
				s_runner = null;
			}
		}
	}
}
