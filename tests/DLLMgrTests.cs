using System.IO;
using System.Threading;
using Xunit;

public class DLLMgrTests
{
    [Fact]
    public void TheThreadLoadsTheEncryptedDLLs_CallsBack_AndLoadTypeFindsTheGameType()
    {
        string szData = TestScene.NewDataPath();
        Cdn.Prepare(Path.Combine(szData, "res"), 1);
        ManualResetEventSlim pLoaded = new ManualResetEventSlim();

        DLLMgr.LoadDLL(pLoaded.Set, szData);

        Assert.True(pLoaded.Wait(30000));
        System.Type pType = DLLMgr.LoadType("HIS2.gdl", "BellaFen.HIS2.GameMgr");
        Assert.NotNull(pType);
        Assert.NotNull(pType.GetMethod("CreateInstance"));
        Assert.Null(DLLMgr.LoadType("NotLoaded.gdl", "BellaFen.HIS2.GameMgr"));
    }
}
