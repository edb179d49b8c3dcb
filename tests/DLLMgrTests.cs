/*
 * Checks the two ways DLLMgr loads the encrypted gdl files that Cdn.Prepare writes into a res
 * folder. One is the threaded LoadDLL, which takes a callback and a data path. The other is the
 * coroutine LoadDLL, which reads Application.persistentDataPath. Each test waits on a
 * ManualResetEventSlim that the callback sets, then asks LoadType for a type by gdl name and type
 * name. Error logs are collected to show that a missing file is reported while the callback still
 * fires.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class DLLMgrTests
{
    [Fact]
    public void TheThreadLoadsTheEncryptedDLLs_CallsBack_AndLoadTypeFindsTheGameType()
    {
        string szData = TestScene.NewDataPath();
        // The files go into res under the fresh data path, the same place PatchMgr writes
        // downloads to.
        Cdn.Prepare(Path.Combine(szData, "res"), 1);
        ManualResetEventSlim pLoaded = new ManualResetEventSlim();

        // pLoaded.Set is the callback that the loading thread calls when it finishes; the Wait
        // below blocks on it for up to 30 seconds.
        DLLMgr.LoadDLL(pLoaded.Set, szData);

        Assert.True(pLoaded.Wait(30000));
        System.Type pType = DLLMgr.LoadType("HIS2.gdl", "BellaFen.HIS2.GameMgr");
        Assert.NotNull(pType);
        Assert.NotNull(pType.GetMethod("CreateInstance"));
        // A gdl name that was never loaded gives null rather than an exception.
        Assert.Null(DLLMgr.LoadType("NotLoaded.gdl", "BellaFen.HIS2.GameMgr"));
    }

    [Fact]
    public void AMissingFileIsReported_TheThreadStillCallsBack_AndTheCoroutineReadsThePersistentDataPath()
    {
        List<string> lstErrors = new List<string>();
        // The lock is needed because the error can be logged from the loading thread while the
        // test thread reads the list.
        Application.LogCallback pOnLog = (szCondition, szStack, eType) => { if (eType == LogType.Error) lock (lstErrors) lstErrors.Add(szCondition); };
        Application.logMessageReceived += pOnLog;
        try
        {
            string szData = TestScene.NewDataPath();
            Cdn.Prepare(Path.Combine(szData, "res"), 1);
            // Deleting one file makes exactly one load fail, and Assert.Single below also proves
            // the other files logged no error.
            File.Delete(Path.Combine(szData, "res", "ch.sycoforge.Decal.gdl"));
            ManualResetEventSlim pLoaded = new ManualResetEventSlim();

            DLLMgr.LoadDLL(pLoaded.Set, szData);

            Assert.True(pLoaded.Wait(30000));
            Assert.StartsWith("Load DLL failed : ch.sycoforge.Decal.gdl", Assert.Single(lstErrors));

            // The coroutine is handed no path: it loads from the new persistentDataPath, which has every file.
            lstErrors.Clear();
            Cdn.Prepare(Path.Combine(TestScene.NewDataPath(), "res"), 1);
            IEnumerator<float> pCoroutine = DLLMgr.LoadDLL();
            // Draining the enumerator here runs the whole coroutine at once, with no frames
            // stepped.
            while (pCoroutine.MoveNext()) { }
            Assert.Empty(lstErrors);
        }
        finally
        {
            Application.logMessageReceived -= pOnLog;
        }
    }
}
