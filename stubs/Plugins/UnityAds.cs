// Stand-in for Unity Ads (UnityEngine.Advertisements): initialises at once and plays a blank ad to its end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static string gameId { get; private set; }
		public static bool isInitialized { get; private set; }
		public static bool isSupported { get { return true; } }

		public static void Initialize(string gameId, bool testMode)
		{
			Advertisement.gameId = gameId;
			isInitialized = true;
		}

		public static bool IsReady()
		{
			return isInitialized && StandInAds.Ready;
		}

		/// <summary>The ad "plays" in no time; its result arrives on the next frame.</summary>
		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = IsReady() ? StandInAds.NextResult : ShowResult.Failed;
			StandInAds.NextResult = ShowResult.Finished;
			PluginCallbackQueue.NextFrame(() =>
			{
				if (showOptions != null && showOptions.resultCallback != null)
				{
					showOptions.resultCallback(result);
				}
			});
		}
	}

	/// <summary>Test hooks of the Unity Ads stand-in.</summary>
	public static class StandInAds
	{
		/// <summary>False: no ad is ready (IsReady false, Show fails).</summary>
		public static bool Ready = true;
		/// <summary>Result of the next Show (then back to Finished): Skipped or Failed.</summary>
		public static ShowResult NextResult = ShowResult.Finished;
	}
}
