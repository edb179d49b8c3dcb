/*
 * Runs the whole boot: the scene from Host.BuildScene with InitScript, then PatchMgr downloading
 * from a locally served CDN, then DLLMgr loading the gdl files, then GameMgr.CreateInstance. The
 * first test drives everything through Host.Main, with one line on standard input as the popup
 * click. The second serves another assembly under every gdl name and checks that the boot still
 * ends, with InitScript removing its object, without GameMgr ever being reached.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class InitScriptTests
{
    [Fact]
    public void TheHostBootsThroughPatchAndDLLsToGameMgr()
    {
        using (TestScene.StartCdn(1, out _))
        {
            TestScene.NewDataPath();
            TestScene.ClearInfozTable();
            // Host treats each line on standard input as a click, so one newline gives exactly one
            // click.
            Console.SetIn(new StringReader(Environment.NewLine)); // the click on the download popup

            // Host.Main runs on a task so that the 90-second wait can fail the test instead of
            // hanging it.
            string szOut = TestScene.CaptureConsole(() => Assert.True(Task.Run(Host.Main).Wait(TimeSpan.FromSeconds(90))));

            // 20 is the size of the dictionary handed to CreateInstance, and it matches the count
            // of files in res checked below.
            Assert.Contains("GameMgr.CreateInstance: 20 patched files", szOut);
            Assert.Contains("Host: InitScript removed itself", szOut);
            Assert.Equal(1, PlayerPrefs.GetInt("_HIS2_READY_", 0));
            Assert.Equal(20, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "res")).Length);
            Assert.Null(GameObject.Find("PatchMgr"));
        }
    }

    [Fact]
    public void GameDllsWithoutGameMgr_EndTheBootInsteadOfWaitingForTheGame()
    {
        using (TestScene.StartCdn(1, out string szCdn))
        {
            // Every DLL served is another assembly, listed in the manifest with its checksum.
            byte[] arrOther = H2Cryptor.Cryptor.Encrypt(File.ReadAllBytes(typeof(Packer.Zip).Assembly.Location));
            string szManifest = Path.Combine(szCdn, "version.json");
            string szOldChecksum = Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(Path.Combine(szCdn, "HIS2.gdl"))));
            // Manifest checksums are the lowercase hex MD5 of the served bytes. Every gdl name
            // shares the old checksum, and Replace changes each occurrence, so PatchMgr accepts
            // the new files instead of discarding them as altered.
            File.WriteAllText(szManifest, File.ReadAllText(szManifest).Replace(szOldChecksum, Convert.ToHexStringLower(MD5.HashData(arrOther))));
            foreach (string szName in Cdn.GDL_NAMES)
                File.WriteAllBytes(Path.Combine(szCdn, szName), arrOther);
            TestScene.NewDataPath();
            TestScene.ClearInfozTable();

            GameObject pRoot = Host.BuildScene();
            pRoot.AddComponent<InitScript>();
            // Without Host.Main the test steps frames itself and sets m_bCanDownload as soon as a
            // PatchMgr exists. Running stops once pRoot is destroyed, because a destroyed object
            // tests as false.
            TestScene.RunFrames(() =>
            {
                PatchMgr pMgr = UnityEngine.Object.FindObjectOfType<PatchMgr>();
                if (pMgr)
                    pMgr.m_bCanDownload = true; // the click on the download popup
                return !pRoot;
            });

            Assert.Equal(0, PlayerPrefs.GetInt("_HIS2_READY_", 0));
            // HIS2.gdl loaded, but it has no such type, so LoadType gives null.
            Assert.Null(DLLMgr.LoadType("HIS2.gdl", "BellaFen.HIS2.GameMgr"));
        }
    }
}
