using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using JsonInfozTemplate;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The engine stand-in, PlayerPrefs and the managers are process-wide, as in one Unity player.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestScene
{
    /// <summary>A fresh persistentDataPath, so PlayerPrefs and res/ start empty.</summary>
    public static string NewDataPath()
    {
        string szPath = Path.Combine(Path.GetTempPath(), "boot-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(szPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", szPath);
        return szPath;
    }

    /// <summary>PatchMgr parses the table once a run; each test here is a run of its own.</summary>
    public static void ClearInfozTable() =>
        ((IDictionary)typeof(JsonInfozMgr).GetField("_patchViewStringInfoz", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();

    /// <summary>The stand-in CDN on a free port, with the HTTP proxy setting pointing at it.</summary>
    public static WebApplication StartCdn(int nLimitVersion, out string szFolder)
    {
        szFolder = Path.Combine(Path.GetTempPath(), "boot-cdn-" + Guid.NewGuid().ToString("N"));
        Cdn.Prepare(szFolder, nLimitVersion);
        WebApplication app = Cdn.Serve(szFolder, 0);
        WebRequest.DefaultWebProxy = new WebProxy(app.Urls.First());
        return app;
    }

    /// <summary>Destroys the objects and runs the frame in which that takes effect.</summary>
    public static void Destroy(params UnityEngine.Object[] arrObjects)
    {
        foreach (UnityEngine.Object pObj in arrObjects)
            UnityEngine.Object.Destroy(pObj);
        EngineLoop.Step();
    }

    public static void RunFrames(Func<bool> until, int nSeconds = 60)
    {
        Stopwatch pWatch = Stopwatch.StartNew();
        while (!until())
        {
            Assert.True(pWatch.Elapsed.TotalSeconds < nSeconds, "timed out running frames");
            EngineLoop.Step();
            Thread.Sleep(5);
        }
    }

    public static string CaptureConsole(Action action)
    {
        TextWriter pOld = Console.Out;
        StringWriter pOut = new StringWriter();
        Console.SetOut(pOut);
        try { action(); }
        finally { Console.SetOut(pOld); }
        return pOut.ToString();
    }
}
