// Stand-in for the game's own assemblies that DLLMgr loads from the patch (HIS2.gdl and the
// others): the stand-in CDN serves this one assembly, encrypted, under each of their names.
// CreateInstance takes what InitScript hands on and reports the game ready.
using System.Collections.Generic;
using MTGCoverViewConsts;
using UnityEngine;

namespace BellaFen.HIS2
{
    public static class GameMgr
    {
        public static void CreateInstance(Dictionary<string, _FileInfo> dicPersistentDataz, bool bIsService, string szServerUrl, int nServerPort, int nLastestVersion)
        {
            Debug.LogFormat("GameMgr.CreateInstance: {0} patched files, service {1}, server {2}:{3}, version {4}",
                dicPersistentDataz.Count, bIsService, szServerUrl, nServerPort, nLastestVersion);
            PlayerPrefs.SetInt("_HIS2_READY_", 1);
            PlayerPrefs.Save();
        }
    }
}
