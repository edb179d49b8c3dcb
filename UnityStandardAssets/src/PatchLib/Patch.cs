/*
 * Parses the patch manifest JSON into server settings and a map from each version number to the
 * files that version lists, then works out which files a client at a given version must fetch.
 * LoadPatchData must run before the getters, which otherwise return default values; a second call
 * replaces both the settings and the version map. GetPatchList walks the versions in ascending
 * order, so a newer entry for a file replaces an older one. GetFullUrl then turns an entry into
 * its download URL.
 */
using System.Collections.Generic;
using MTGCoverViewConsts;
using SimpleJSON;

namespace PatchLib
{
    /// <summary>
    /// The patch manifest (version.json) that PatchMgr downloads:
    /// { "service": true, "limitVersion": 1, "latestVersion": 2, "installUrl": "...",
    ///   "serverUrl": "...", "serverPort": 0, "baseUrl": "http://.../",
    ///   "versions": [ { "version": 1, "files": [ { "filename": "A.gdl", "size": 1024,
    ///   "checksum": "md5 hex" } ] }, ... ] }
    /// Each version lists the files that it added or changed.
    /// </summary>
    public class Patch
    {
        private bool m_bIsService;
        private int m_nLimitVersion;
        private int m_nLastestVersion;
        private string m_szInstallUrl;
        private string m_szServerUrl;
        private int m_nServerPort;
        private string m_szBaseUrl;
        /// <summary>
        /// Sorted by version so that enumeration runs from oldest to newest, which the newest-wins
        /// merge in GetPatchList relies on.
        /// </summary>
        private SortedDictionary<int, List<_FileInfo>> m_dicVersionFilez = new SortedDictionary<int, List<_FileInfo>>();

        public void LoadPatchData(string strTheJsonData)
        {
            JSONNode root = JSON.Parse(strTheJsonData);

            m_bIsService = root["service"].AsBool;
            m_nLimitVersion = root["limitVersion"].AsInt;
            m_nLastestVersion = root["latestVersion"].AsInt;
            m_szInstallUrl = root["installUrl"];
            m_szServerUrl = root["serverUrl"];
            m_nServerPort = root["serverPort"].AsInt;
            m_szBaseUrl = root["baseUrl"];

            // Cleared so that versions from an earlier manifest do not linger after a reload.
            m_dicVersionFilez.Clear();
            foreach (JSONNode jVersion in root["versions"].Children)
            {
                List<_FileInfo> lstFilez = new List<_FileInfo>();
                foreach (JSONNode jFile in jVersion["files"].Children)
                {
                    string szChecksum = jFile["checksum"];
                    // The checksum is lower-cased so it can be compared with lower-case hex; if it
                    // converts to null, the null-conditional keeps it null instead of throwing.
                    lstFilez.Add(new _FileInfo { filename = jFile["filename"], size = jFile["size"].AsInt, checksum = szChecksum?.ToLowerInvariant() });
                }
                // If a version number appears twice in the array, only the last list given for it
                // is kept.
                m_dicVersionFilez[jVersion["version"].AsInt] = lstFilez;
            }
        }

        public bool IsService() { return m_bIsService; }
        public int LimitVersion() { return m_nLimitVersion; }
        public int LastestVersion() { return m_nLastestVersion; }
        public string InstallUrl() { return m_szInstallUrl; }
        public string GetServerUrl() { return m_szServerUrl; }
        public int GetServerPort() { return m_nServerPort; }

        /// <summary>
        /// The files of every version after nVersion, each file once with its newest entry; 0 gives
        /// all files.
        /// </summary>
        public List<_FileInfo> GetPatchList(int nVersion)
        {
            Dictionary<string, _FileInfo> dicFilez = new Dictionary<string, _FileInfo>();
            foreach (KeyValuePair<int, List<_FileInfo>> pVersion in m_dicVersionFilez)
            {
                // With versions 1, 2 and 3 and nVersion 1, only versions 2 and 3 are merged, and a
                // file listed in both keeps its version 3 entry. nVersion 0 returns everything
                // only when all version numbers are positive.
                if (pVersion.Key <= nVersion)
                    continue;
                foreach (_FileInfo pFile in pVersion.Value)
                    dicFilez[pFile.filename] = pFile;
            }
            return new List<_FileInfo>(dicFilez.Values);
        }

        public string GetFullUrl(_FileInfo TheFI)
        {
            // Plain concatenation with no separator added, so baseUrl needs its trailing slash.
            return m_szBaseUrl + TheFI.filename;
        }
    }
}
