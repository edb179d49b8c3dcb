/*
 * Three test classes cover UI and scene scripts, run through EngineLoop. EngineLoop.Step runs
 * frames, and EngineLoop.Send delivers messages such as OnClick and OnRenderImage.
 * Application.OpenURL is seen by capturing console output. Each test ends with TestScene.Destroy,
 * which also steps the frame in which the destruction takes effect. The scripts covered are
 * UI_Basic_Popup, UnityAdsMgr and the scene behaviours LockRotation, Displace, SpecularLighting
 * and Posteffect.
 */
using UnityEngine;
using UnityStandardAssets.Water;
using Xunit;

public class UI_Basic_PopupTests
{
    /// <summary>
    /// The popup gets the children it works with: a head label, a contents label and a close
    /// button, next to a UIPanel.
    /// </summary>
    private static UI_Basic_Popup MakePopup(out UIButton pButton, out UILabel pHead)
    {
        GameObject pPopup = new GameObject("Popup");
        pPopup.AddComponent<UIPanel>();
        pHead = Child(pPopup, "Lbl_Basic_Popup_Head_Text").AddComponent<UILabel>();
        Child(pPopup, "lbl_basic_popup_contents_text").AddComponent<UILabel>();
        pButton = Child(pPopup, "Btn_Basic_Close").AddComponent<UIButton>();
        return pPopup.AddComponent<UI_Basic_Popup>();
    }

    private static GameObject Child(GameObject pParent, string szName)
    {
        GameObject pChild = new GameObject(szName);
        pChild.transform.parent = pParent.transform;
        return pChild;
    }

    [Fact]
    public void SetPopupShowsTheTexts_AndTheButtonOpensTheUrl()
    {
        UI_Basic_Popup pPopup = MakePopup(out UIButton pButton, out UILabel pHead);
        // The panel stays hidden at alpha 0 until SetPopup shows it.
        Assert.Equal(0f, pPopup.m_pUIPanel.alpha);

        // 0 picks which texts the labels take, and the URL is what the button opens.
        pPopup.SetPopup(0, "https://store.invalid/new");
        string szOut = TestScene.CaptureConsole(() => EngineLoop.Send(pButton, "OnClick"));

        Assert.Equal(1f, pPopup.m_pUIPanel.alpha);
        Assert.Equal("알림", pHead.text);
        Assert.Contains("새로운 버전", pPopup.lbl_Basic_Popup_Contents_Text.text);
        // Opening a URL shows in the console as "OpenURL " followed by the URL.
        Assert.Contains("OpenURL https://store.invalid/new", szOut);
        TestScene.Destroy(pPopup.gameObject);
    }

    [Fact]
    public void AClickBeforeSetPopupIsIgnored()
    {
        UI_Basic_Popup pPopup = MakePopup(out UIButton pButton, out _);

        // With no URL set by SetPopup, the click opens nothing.
        string szOut = TestScene.CaptureConsole(() => EngineLoop.Send(pButton, "OnClick"));

        Assert.DoesNotContain("OpenURL", szOut);
        TestScene.Destroy(pPopup.gameObject);
    }
}

public class UnityAdsMgrTests
{
    [Fact]
    public void ARewardedAdReportsItsResult()
    {
        UnityAdsMgr pAds = UnityAdsMgr.Instance;
        // One frame is stepped so the manager has had its first frame before an ad is asked for.
        EngineLoop.Step();
        string szLogged = null;
        // Only the last message is kept, so the assertion checks the final line logged by
        // ShowRewardedAd.
        Application.LogCallback pOnLog = (condition, stackTrace, type) => szLogged = condition;
        Application.logMessageReceived += pOnLog;

        pAds.ShowRewardedAd();

        Application.logMessageReceived -= pOnLog;
        // The result is logged before ShowRewardedAd returns, so no frame is needed to see it.
        Assert.Equal("The ad was successfully shown.", szLogged);
        TestScene.Destroy(pAds.gameObject);
    }
}

public class SceneBehaviourTests
{
    [Fact]
    public void LockRotationPutsTheRotationBackAfterTheFrame()
    {
        GameObject pGO = new GameObject("Locked");
        pGO.AddComponent<LockRotation>();
        // The object starts at identity. The test turns it 90 degrees about y and expects identity
        // back after one frame.
        pGO.transform.rotation = new Quaternion(0f, 0.7071068f, 0f, 0.7071068f);

        EngineLoop.Step();

        Assert.Equal(Quaternion.identity, pGO.transform.rotation);
        TestScene.Destroy(pGO);
    }

    [Fact]
    public void DisplaceSwitchesTheGlobalKeywordsWithItsEnabledFlag()
    {
        Displace pDisplace = new GameObject("Water").AddComponent<Displace>();
        // Adding an enabled Displace switches the ON keyword on and the OFF keyword off, globally.
        Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON"));
        Assert.False(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF"));

        // Disabling the component swaps the two keywords.
        pDisplace.enabled = false;

        Assert.False(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON"));
        Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF"));
        TestScene.Destroy(pDisplace.gameObject);
    }

    [Fact]
    public void SpecularLightingSetsTheLightDirectionOnTheWaterMaterial()
    {
        SpecularLighting pLighting = new GameObject("Water").AddComponent<SpecularLighting>();
        Material pMaterial = new Material();
        // SpecularLighting writes into the sharedMaterial of the WaterBase on its own object.
        pLighting.GetComponent<WaterBase>().sharedMaterial = pMaterial;
        pLighting.specularLight = new GameObject("Sun").transform;
        pLighting.specularLight.rotation = new Quaternion(0f, 0.7071068f, 0f, 0.7071068f); // 90 degrees about y

        EngineLoop.Step();

        Vector4 vDir = pMaterial.GetVector("_WorldLightDir");
        // Turning (0,0,1) by 90 degrees about y gives (1,0,0). Rounding to four places absorbs the
        // float error from 0.7071068.
        Assert.Equal((1f, 0f, 0f), (Round(vDir.x), Round(vDir.y), Round(vDir.z)));
        TestScene.Destroy(pLighting.gameObject, pLighting.specularLight.gameObject);
    }

    private static float Round(float f) => (float)System.Math.Round(f, 4);

    [Fact]
    public void PosteffectBlitsTheFrameThroughItsMaterial()
    {
        Posteffect pEffect = new GameObject("Camera").AddComponent<Posteffect>();
        pEffect.effect = new Material();
        RenderTexture pSource = new RenderTexture(), pDestination = new RenderTexture();

        // OnRenderImage is sent directly, with no camera render involved.
        EngineLoop.Send(pEffect, "OnRenderImage", pSource, pDestination);

        // The destination texture records the source and the material of the blit that drew it.
        Assert.Same(pSource, pDestination.drawnFrom);
        Assert.Same(pEffect.effect, pDestination.drawnWith);
        TestScene.Destroy(pEffect.gameObject);
    }
}
