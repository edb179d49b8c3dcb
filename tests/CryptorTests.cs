using System.Linq;
using Xunit;

public class CryptorTests
{
    [Fact]
    public void EncryptsTheFirst512Bytes_KeepsTheTail_AndDecryptsBack()
    {
        // DLLMgr sets its own password on the Cryptor when it is made, as in the game.
        DLLMgr.LoadType(string.Empty, string.Empty);
        byte[] arrData = Enumerable.Range(0, 2000).Select(i => (byte)(i * 7)).ToArray();

        byte[] arrSealed = H2Cryptor.Cryptor.Encrypt(arrData);

        Assert.Equal(2016, arrSealed.Length);
        Assert.NotEqual(arrData.Take(512), arrSealed.Take(512));
        Assert.Equal(arrData.Skip(512), arrSealed.Skip(528));
        Assert.Equal(arrData, H2Cryptor.Cryptor.Decrypt(arrSealed));
    }
}
