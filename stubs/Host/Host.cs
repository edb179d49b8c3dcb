// Stand-in for the Unity player that starts this project: it builds the objects of the boot scene
// that InitScript and PatchMgr look up, adds InitScript, and runs frames until InitScript has
// removed its object or Application.Quit was called. A line typed on standard input is a click.
using System;
using System.Threading;
using UnityEngine;

public static class Host
{
    public static void Main()
    {
        bool bQuit = false;
        Application.quitting += () => bQuit = true;

        GameObject pRoot = BuildScene();
        pRoot.AddComponent<InitScript>();
        while (pRoot && !bQuit)
        {
            EngineLoop.Step();
            Thread.Sleep(16);
        }
        PlayerPrefs.Save();
        Console.WriteLine(bQuit ? "Host: Application.Quit, stopping" : "Host: InitScript removed itself, stopping");
    }

    /// <summary>The "/InitScript" object and the children that the boot scripts find by path.</summary>
    public static GameObject BuildScene()
    {
        GameObject pRoot = new GameObject("InitScript");
        Add(pRoot, "Lbl_State_Text").AddComponent<UILabel>();
        Add(pRoot, "Prb_Loading_Gauge").AddComponent<UIProgressBar>();
        string[] arrLabels =
        {
            "Trn_Basic_Popup_Panel/Trn_UIObj/Non_Basic_Popup_Head/Lbl_Basic_Popup_Head_Text",
            "Trn_Basic_Popup_Panel/Trn_UIObj/Non_Basic_Popup_Contents/Lbl_Basic_Popup_Contents_Text",
            "Trn_Basic_Popup_Panel/Trn_UIObj/Non_Basic_Popup_Contents/Lbl_Basic_Popup_Contents_Data",
            "Trn_Basic_Popup_Panel/Trn_UIObj/Btn_Basic_Apply/Lbl_Basic_Apply_Text",
            "Trn_GameWait/Canvas/Lbl_GameWait",
        };
        foreach (string szPath in arrLabels)
            Add(pRoot, szPath).AddComponent<UILabel>();
        for (int i = 0; i <= 5; ++i)
            Add(pRoot, "Font_Animation/Canvas/Lbl_Loading_Ward_0" + i).AddComponent<UILabel>();
        for (int i = 0; i <= 10; ++i)
        {
            Add(pRoot, "Non_ProgressBar_All/ProgressBar" + i);
            Add(pRoot, "Non_ProgressBar_Part/ProgressBar_Sub" + i);
        }
        return pRoot;
    }

    private static GameObject Add(GameObject pParent, string szPath)
    {
        Transform pAt = pParent.transform;
        foreach (string szName in szPath.Split('/'))
        {
            Transform pChild = pAt.Find(szName);
            if (pChild == null)
            {
                pChild = new GameObject(szName).transform;
                pChild.parent = pAt;
            }
            pAt = pChild;
        }
        return pAt.gameObject;
    }
}
