/*
 * Checks PatchMgr against a locally served CDN in three ways. It downloads the files the manifest
 * lists into res under the data path, leaves out failed or altered files, and sends an app below
 * the limit version to the install URL. StartPatch resets the string table, builds the scene Host
 * uses and adds PatchMgr under a new "PatchMgr" object. Tests step frames until m_bPatchFinish and
 * then destroy both objects. GetFileSize and ChangePathDirDiv are also called directly.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PatchMgrTests
{
    private static PatchMgr StartPatch(out GameObject pScene)
    {
        TestScene.ClearInfozTable();
        pScene = Host.BuildScene();
        // PatchMgr sits on a child of the "PatchMgr" object, so cleanup destroys
        // pMgr.transform.parent.gameObject.
        PatchMgr pMgr = NGUITools.AddChild<PatchMgr>(new GameObject("PatchMgr"));
        return pMgr;
    }

    [Fact]
    public void DownloadsTheListedFiles_AndRecordsTheLatestVersion()
    {
        using (TestScene.StartCdn(1, out string szCdn))
        {
            string szData = TestScene.NewDataPath();
            PatchMgr pMgr = StartPatch(out GameObject pScene);
            // The popup click is set beforehand so the download is never held waiting.
            pMgr.m_bCanDownload = true;

            TestScene.RunFrames(() => pMgr.m_bPatchFinish);

            foreach (string szName in Cdn.GDL_NAMES)
                Assert.Equal(File.ReadAllBytes(Path.Combine(szCdn, szName)), File.ReadAllBytes(Path.Combine(szData, "res", szName)));
            Assert.Equal(Cdn.GDL_NAMES.Length, pMgr.m_lstPersistentDataz.Count);
            // The manifest's latest version is saved under "LastestVersion" once every listed file
            // is in.
            Assert.Equal(1, PlayerPrefs.GetInt("LastestVersion", 0));
            // The popup shows the download size, whose unit GetFileSize picks.
            Assert.EndsWith("KB", pMgr.m_lbl_Basic_Popup_Contents_Data.text);
            TestScene.Destroy(pScene, pMgr.transform.parent.gameObject);
        }
    }

    [Fact]
    public void AFailedOrAlteredDownload_IsNotWritten_AndTheVersionIsNotRecorded()
    {
        using (TestScene.StartCdn(1, out string szCdn))
        {
            File.Delete(Path.Combine(szCdn, "UDP.gdl"));
            // Three bytes cannot match the manifest checksum, so the file counts as altered.
            File.WriteAllBytes(Path.Combine(szCdn, "HIS2.gdl"), new byte[] { 1, 2, 3 });
            string szData = TestScene.NewDataPath();
            PatchMgr pMgr = StartPatch(out GameObject pScene);
            pMgr.m_bCanDownload = true;

            TestScene.RunFrames(() => pMgr.m_bPatchFinish);

            Assert.False(File.Exists(Path.Combine(szData, "res", "UDP.gdl")));
            Assert.False(File.Exists(Path.Combine(szData, "res", "HIS2.gdl")));
            // Apart from the two bad files, every other file is still written.
            Assert.Equal(Cdn.GDL_NAMES.Length - 2, Directory.GetFiles(Path.Combine(szData, "res")).Length);
            // A single failed file is enough to leave the version unrecorded.
            Assert.Equal(0, PlayerPrefs.GetInt("LastestVersion", 0));
            TestScene.Destroy(pScene, pMgr.transform.parent.gameObject);
        }
    }

    [Fact]
    public void AnApkBelowTheLimitVersion_OpensTheInstallUrlAndQuits()
    {
        // With a limit version of 2 the app is below the limit.
        using (TestScene.StartCdn(2, out _))
        {
            TestScene.NewDataPath();
            bool bQuit = false;
            Action pOnQuit = () => bQuit = true;
            Application.quitting += pOnQuit;
            PatchMgr pMgr = null;
            GameObject pScene = null;

            string szOut = TestScene.CaptureConsole(() =>
            {
                pMgr = StartPatch(out pScene);
                // One frame is enough for PatchMgr to read the manifest, open the install URL and
                // call Application.Quit.
                EngineLoop.Step();
            });

            // Application.quitting is static, so the handler is removed before the asserts to keep
            // it from outliving the test.
            Application.quitting -= pOnQuit;
            Assert.True(bQuit);
            Assert.Contains("OpenURL https://store.invalid/install", szOut);
            Assert.Equal(0, PlayerPrefs.GetInt("LastestVersion", 0));
            TestScene.Destroy(pScene, pMgr.transform.parent.gameObject);
        }
    }

    [Fact]
    public void TheSizeTextPicksItsUnit()
    {
        MethodInfo pGetFileSize = typeof(PatchMgr).GetMethod("GetFileSize", BindingFlags.Instance | BindingFlags.NonPublic);
        // GetUninitializedObject makes a PatchMgr without running any constructor, so this works
        // only while GetFileSize reads no state that a constructor would set.
        PatchMgr pMgr = (PatchMgr)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(PatchMgr));
        string Size(int n) => (string)pGetFileSize.Invoke(pMgr, new object[] { n });

        Assert.Equal("500byte", Size(500));
        // Exactly 1024 still prints as bytes, while 1536 is 1.5 KB, formatted with at most two
        // decimals in the current culture.
        Assert.Equal("1024byte", Size(1024));
        Assert.Equal(string.Format("{0:0.##}KB", 1.5f), Size(1536));
        Assert.Equal("3MB", Size(3 * 1048576));
    }

    [Fact]
    public void ChangePathDirDiv_ReplacesEveryOtherDivider()
    {
        // Mixed and doubled dividers both become single target dividers: "//" turns into one "/",
        // and "\\\\" into one "\\".
        Assert.Equal("/data/res/a.gdl", PatchMgr.ChangePathDirDiv("/data\\res//a.gdl", "/"));
        Assert.Equal("C:\\data\\res\\a.gdl", PatchMgr.ChangePathDirDiv("C:/data\\\\res/a.gdl", "\\"));
    }
}
