using System;
using System.Linq;
using Xunit;

public class CryptorTests
{
    public CryptorTests()
    {
        // DLLMgr sets its own password on the Cryptor when it is made, as in the game.
        DLLMgr.LoadType(string.Empty, string.Empty);
    }

    private static byte[] Data(int nLength) => Enumerable.Range(0, nLength).Select(i => (byte)(i * 7)).ToArray();

    [Fact]
    public void EncryptThenDecrypt_GivesTheInputBack()
    {
        byte[] arrData = Data(512);
        byte[] arrSealed = H2Cryptor.Cryptor.Encrypt(arrData);

        Assert.Equal(528, arrSealed.Length);
        Assert.NotEqual(arrData, arrSealed.Take(512).ToArray());
        Assert.Equal(arrData, H2Cryptor.Cryptor.Decrypt(arrSealed));
    }

    [Fact]
    public void OnlyTheFirst512BytesAreEncrypted_TheTailIsKept()
    {
        byte[] arrData = Data(2000);
        byte[] arrSealed = H2Cryptor.Cryptor.Encrypt(arrData);

        Assert.Equal(2016, arrSealed.Length);
        Assert.Equal(arrData.Skip(512), arrSealed.Skip(528));
        Assert.Equal(arrData, H2Cryptor.Cryptor.Decrypt(arrSealed));
    }
}
