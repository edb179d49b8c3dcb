/*
 * Checks how Patch reads a JSON manifest: the service flag, the limit and latest versions, the
 * install and server addresses, and the file list of each version. GetPatchList(n) merges the
 * files of every version above n. When two versions list the same name, version 5's entry replaces
 * version 4's. GetFullUrl joins baseUrl with a filename.
 */
using System.Linq;
using PatchLib;
using Xunit;

public class PatchTests
{
    private const string MANIFEST = @"{
        ""service"": true, ""limitVersion"": 3, ""latestVersion"": 5,
        ""installUrl"": ""https://store.invalid/app"", ""serverUrl"": ""game.invalid"", ""serverPort"": 7001,
        ""baseUrl"": ""http://cdn.invalid/files/"",
        ""versions"": [
            { ""version"": 5, ""files"": [ { ""filename"": ""b.gdl"", ""size"": 20, ""checksum"": ""BB22"" },
                                         { ""filename"": ""c.gdl"", ""size"": 30, ""checksum"": ""cc"" } ] },
            { ""version"": 4, ""files"": [ { ""filename"": ""a.gdl"", ""size"": 10, ""checksum"": ""aa"" },
                                         { ""filename"": ""b.gdl"", ""size"": 2, ""checksum"": ""b1"" } ] } ] }";

    [Fact]
    public void LoadsTheManifest_AndListsTheFilesAVersionMustGet()
    {
        Patch pPatch = new Patch();
        pPatch.LoadPatchData(MANIFEST);

        Assert.True(pPatch.IsService());
        Assert.Equal(3, pPatch.LimitVersion());
        Assert.Equal(5, pPatch.LastestVersion());
        Assert.Equal("https://store.invalid/app", pPatch.InstallUrl());
        Assert.Equal("game.invalid", pPatch.GetServerUrl());
        Assert.Equal(7001, pPatch.GetServerPort());

        // From version 0, both versions apply. b.gdl appears once, with version 5's size 20 and
        // its checksum "BB22" lower-cased to "bb22".
        var lstAll = pPatch.GetPatchList(0);
        Assert.Equal(new[] { "a.gdl", "b.gdl", "c.gdl" }, lstAll.Select(f => f.filename));
        Assert.Equal((20, "bb22"), (lstAll[1].size, lstAll[1].checksum));
        // From version 4, only version 5's files are left.
        Assert.Equal(new[] { "b.gdl", "c.gdl" }, pPatch.GetPatchList(4).Select(f => f.filename));
        // A client already at the latest version has nothing to fetch.
        Assert.Empty(pPatch.GetPatchList(5));
        Assert.Equal("http://cdn.invalid/files/c.gdl", pPatch.GetFullUrl(lstAll[2]));
    }
}
