using System;
using System.IO;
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
            Console.SetIn(new StringReader(Environment.NewLine)); // the click on the download popup

            string szOut = TestScene.CaptureConsole(() => Assert.True(Task.Run(Host.Main).Wait(TimeSpan.FromSeconds(90))));

            Assert.Contains("GameMgr.CreateInstance: 20 patched files", szOut);
            Assert.Contains("Host: InitScript removed itself", szOut);
            Assert.Equal(1, PlayerPrefs.GetInt("_HIS2_READY_", 0));
            Assert.Equal(20, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "res")).Length);
        }
    }
}
