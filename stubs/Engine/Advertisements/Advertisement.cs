// Stand-in for the Unity Ads service (an ad service is not rebuilt): there are no ads to play.
// A placement is ready once Initialize was given a game id, and Show reports Finished at once.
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
        private static string s_szGameId;

        public static void Initialize(string gameId) => s_szGameId = gameId;

        public static bool IsReady(string placementId) => !string.IsNullOrEmpty(s_szGameId);

        public static void Show(string placementId, ShowOptions options) => options?.resultCallback?.Invoke(ShowResult.Finished);
    }
}
