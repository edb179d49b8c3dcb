/*
 * Checks Packer.Zip, a reader over a zip archive that can be opened from a path, a stream or a
 * byte array, with an optional password. MakeZip builds archives in memory with SharpZipLib's
 * ZipOutputStream. Each entry holds "content of " plus its name, so an entry's bytes show which
 * entry was read. Tests read single entries with GetFile and unpack with ExtractAllTo into new
 * temp folders. Reported problems are caught through the static Packer.Zip.OnErr hook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

public class PackerTests
{
    private static byte[] MakeZip(string szPassword, params string[] arrNames)
    {
        MemoryStream pOut = new MemoryStream();
        // Disposing the ZipOutputStream finishes the archive. MemoryStream.ToArray still works
        // after the stream is closed, so reading the bytes after the using gets the complete zip.
        using (ZipOutputStream pZip = new ZipOutputStream(pOut))
        {
            // A null password leaves the entries unencrypted.
            pZip.Password = szPassword;
            foreach (string szName in arrNames)
            {
                pZip.PutNextEntry(new ZipEntry(szName));
                byte[] arrData = Encoding.UTF8.GetBytes("content of " + szName);
                pZip.Write(arrData, 0, arrData.Length);
            }
        }
        return pOut.ToArray();
    }

    /// <summary>
    /// Each call makes its own folder under the temp path, so extracts from different tests never
    /// meet.
    /// </summary>
    private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"))).FullName;

    [Fact]
    public void OpensFromPathStreamAndBytes_GetsAFile_ExtractsAll()
    {
        byte[] arrZip = MakeZip(null, "data/a.txt", "b.txt");
        string szFolder = NewFolder();
        string szZipPath = Path.Combine(szFolder, "pack.zip");
        File.WriteAllBytes(szZipPath, arrZip);

        using (FileStream pStream = File.OpenRead(szZipPath))
        using (Packer.Zip pFromPath = new Packer.Zip(szZipPath))
        using (Packer.Zip pFromStream = new Packer.Zip(pStream))
        using (Packer.Zip pFromBytes = new Packer.Zip(arrZip))
            foreach (Packer.Zip pZip in new[] { pFromPath, pFromStream, pFromBytes })
                Assert.Equal("content of data/a.txt", Encoding.UTF8.GetString(pZip.GetFile("data/a.txt")));

        string szOut = Path.Combine(szFolder, "out");
        using (Packer.Zip pZip = new Packer.Zip(arrZip))
            Assert.True(pZip.ExtractAllTo(szOut));
        Assert.Equal("content of data/a.txt", File.ReadAllText(Path.Combine(szOut, "data", "a.txt")));
        Assert.Equal("content of b.txt", File.ReadAllText(Path.Combine(szOut, "b.txt")));
    }

    [Fact]
    public void ExtractAllTo_SkipsAnEntryOutsideTheFolder_AndReportsIt()
    {
        List<string> lstErrors = new List<string>();
        // OnErr is static, so each test that counts errors installs its own list.
        Packer.Zip.OnErr = lstErrors.Add;
        string szFolder = NewFolder();
        string szOut = Path.Combine(szFolder, "out");

        // "../evil.txt" would land one level above szOut, in szFolder, which is checked below to
        // stay empty of it.
        using (Packer.Zip pZip = new Packer.Zip(MakeZip(null, "../evil.txt", "good.txt")))
            Assert.True(pZip.ExtractAllTo(szOut));

        Assert.False(File.Exists(Path.Combine(szFolder, "evil.txt")));
        Assert.True(File.Exists(Path.Combine(szOut, "good.txt")));
        Assert.Contains(lstErrors, e => e.Contains("../evil.txt"));
    }

    [Fact]
    public void GetFile_NormalisesTheName_AndAWrongPasswordFailsWithAnError()
    {
        using (Packer.Zip pZip = new Packer.Zip(MakeZip(null, "data/a.txt")))
            Assert.Equal("content of data/a.txt", Encoding.UTF8.GetString(pZip.GetFile(".\\DATA\\A.txt")));

        List<string> lstErrors = new List<string>();
        Packer.Zip.OnErr = lstErrors.Add;
        byte[] arrLocked = MakeZip("right", "secret.txt");
        using (Packer.Zip pZip = new Packer.Zip(arrLocked, "right"))
            Assert.Equal("content of secret.txt", Encoding.UTF8.GetString(pZip.GetFile("secret.txt")));
        // Opening and reading with the right password reports nothing.
        Assert.Empty(lstErrors);
        using (Packer.Zip pZip = new Packer.Zip(arrLocked, "wrong"))
        {
            Assert.Null(pZip.GetFile("secret.txt"));
            Assert.False(pZip.ExtractAllTo(NewFolder()));
        }
        // With the wrong password GetFile returns null and ExtractAllTo returns false, and these
        // two failed calls leave two errors.
        Assert.Equal(2, lstErrors.Count);
    }
}
