// Stand-in for the patch CDN that PatchMgr reads from its PATCH_ADDRESS: an HTTP server on
// 127.0.0.1 that serves one folder by file name, whatever host and path a request names, so a
// client whose HTTP proxy setting points here reaches it. Prepare fills the folder: version.json
// (the manifest format of PatchLib.Patch) and the 20 game DLLs that DLLMgr loads, each the
// stand-in assembly of stubs/GameDll encrypted by the project's own H2Cryptor.Cryptor with
// DLLMgr's password.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class Cdn
{
    // The files that DLLMgr's thread loads from persistentDataPath/res.
    public static readonly string[] GDL_NAMES =
    {
        "ch.sycoforge.Decal.gdl", "ch.sycoforge.Logging.gdl", "ch.sycoforge.Unity.Runtime.gdl", "Packer.gdl",
        "PatchLib.gdl", "_MissionLib.gdl", "_Preset.gdl", "H2OBox.gdl", "H2OBoxData.gdl", "InfozLib.gdl", "HIS2.gdl",
        "Pathfinding.ClipperLib.gdl", "Pathfinding.Ionic.Zip.Reduced.gdl", "Pathfinding.Poly2Tri.gdl", "MsgPack.gdl",
        "SuperSocket.ClientEngine.gdl", "SuperSocket.ProtoBase.gdl", "ZeroFormatter.gdl", "ZeroFormatter.Interfaces.gdl", "UDP.gdl",
    };

    /// <summary>Cdn FOLDER PORT [LIMIT_VERSION]</summary>
    public static void Main(string[] args)
    {
        Prepare(args[0], args.Length > 2 ? int.Parse(args[2]) : 1);
        WebApplication app = Serve(args[0], int.Parse(args[1]));
        Console.WriteLine("Stand-in CDN serving " + args[0] + " at " + app.Urls.First());
        app.WaitForShutdown();
    }

    public static void Prepare(string szFolder, int nLimitVersion)
    {
        // DLLMgr sets its password on H2Cryptor.Cryptor when it is made.
        DLLMgr.LoadType(string.Empty, string.Empty);
        byte[] arrGdl = H2Cryptor.Cryptor.Encrypt(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "GameDll.dll")));
        string szChecksum = Convert.ToHexStringLower(MD5.HashData(arrGdl));

        Directory.CreateDirectory(szFolder);
        foreach (string szName in GDL_NAMES)
            File.WriteAllBytes(Path.Combine(szFolder, szName), arrGdl);
        var pManifest = new
        {
            service = true, limitVersion = nLimitVersion, latestVersion = 1,
            installUrl = "https://store.invalid/install", serverUrl = "game-server.invalid", serverPort = 7000,
            baseUrl = "http://patch-cdn.invalid/",
            versions = new[] { new { version = 1, files = GDL_NAMES.Select(n => new { filename = n, size = arrGdl.Length, checksum = szChecksum }) } },
        };
        File.WriteAllText(Path.Combine(szFolder, "version.json"), JsonSerializer.Serialize(pManifest));
    }

    /// <summary>Starts serving; port 0 takes a free one, named in the result's Urls.</summary>
    public static WebApplication Serve(string szFolder, int nPort)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        WebApplication app = builder.Build();
        app.Urls.Add("http://127.0.0.1:" + nPort);
        app.MapGet("/{**path}", (string path) =>
        {
            string szFile = Path.Combine(szFolder, Path.GetFileName(path ?? string.Empty));
            Console.WriteLine("CDN GET /" + path);
            return File.Exists(szFile) ? Results.Bytes(File.ReadAllBytes(szFile)) : Results.NotFound();
        });
        app.StartAsync().Wait();
        return app;
    }
}
