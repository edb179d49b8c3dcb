/*
 * Runs the startup patch screen. It reads the bundled build number and fetches a JSON version
 * manifest. It then either sends the player to install a newer build and quits, or downloads
 * changed resource files into a "res" folder under the persistent data path. Start does the
 * version check synchronously and launches PatchWork as a tagged Timing coroutine. PatchWork
 * builds the download list, waits for the player to accept the total size, and steps PatchApply by
 * hand so that each download's progress drives the per-file and overall step indicators. Scene
 * objects are reached through lazily cached properties that look them up by hierarchy path.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using MovementEffects;
using System.Security.Cryptography;
using System;
using System.Text;
using MTGCoverViewConsts;
using Packer;
using PatchLib;
using JsonInfozTemplate;


public class PatchMgr : MonoBehaviour
{
    /// <summary>
    /// Public UI fields may be assigned in the Inspector. Each matching m_ property returns that
    /// reference first and searches the scene only while it is null, so an Inspector assignment
    /// overrides the path lookup.
    /// </summary>
    public UILabel _lblState;

    public UILabel _lbl_Loading_Ward_00;
    public UILabel _lbl_Loading_Ward_01;
    public UILabel _lbl_Loading_Ward_02;
    public UILabel _lbl_Loading_Ward_03;
    public UILabel _lbl_Loading_Ward_04;
    public UILabel _lbl_Loading_Ward_05;

    /// <summary>
    /// Filled only through their properties below. They are private, so no Inspector assignment can
    /// take the place of the scene search.
    /// </summary>
    private UIProgressBar _prb_Loaing_Gauge;
    private UI2DSprite _txr_DrabetiaLogo;

    public GameObject _ProgressBar0;
    public GameObject _ProgressBar1;
    public GameObject _ProgressBar2;
    public GameObject _ProgressBar3;
    public GameObject _ProgressBar4;
    public GameObject _ProgressBar5;
    public GameObject _ProgressBar6;
    public GameObject _ProgressBar7;
    public GameObject _ProgressBar8;
    public GameObject _ProgressBar9;
    public GameObject _ProgressBar10;
    public GameObject _ProgressBar_Sub0;
    public GameObject _ProgressBar_Sub1;
    public GameObject _ProgressBar_Sub2;
    public GameObject _ProgressBar_Sub3;
    public GameObject _ProgressBar_Sub4;
    public GameObject _ProgressBar_Sub5;
    public GameObject _ProgressBar_Sub6;
    public GameObject _ProgressBar_Sub7;
    public GameObject _ProgressBar_Sub8;
    public GameObject _ProgressBar_Sub9;
    public GameObject _ProgressBar_Sub10;
    public GameObject _Font_Animation;
    public GameObject _Non_ProgressBar_All;
    public GameObject _Non_ProgressBar_Part;
    public GameObject _Trn_GameWait;
    public GameObject _Trn_Basic_Popup_Panel;
    public UILabel _lbl_Basic_Popup_Head_Text;
    public UILabel _lbl_Basic_Popup_Contents_Text;
    public UILabel _lbl_Basic_Popup_Contents_Data;
    public UILabel _lbl_Basic_Apply_Text;
    public UILabel _Lbl_GameWait;


    /// <summary>
    /// Gate for the size prompt in PatchWork. It is released by OnClick_Btn_CanDownload or by a
    /// left mouse press while the prompt loop is polling.
    /// </summary>
    public bool m_bCanDownload = false;
    /// <summary>
    /// Overall progress in percent. It is recomputed on each download step from the files started
    /// over the files planned, not from bytes received.
    /// </summary>
    public float m_fpercent;

    /// <summary>
    /// Address of the version manifest that Start downloads. Every call returns the same fixed
    /// literal.
    /// </summary>
    private string PATCH_ADDRESS
    {
        get
        {
            string szTempAddress = string.Empty;

            szTempAddress = "http://cdn.patch-host.example/origin/patch/android/version.json";

            return szTempAddress;
        }
    }

    /// <summary>
    /// Status label. On first use the object at this path is found and its UILabel cached. If the
    /// path is missing, a warning is logged and GetComponent on the null result then throws, so the
    /// scene must contain the object.
    /// </summary>
    public UILabel m_lblState
    {
        get
        {
            if(null != _lblState)
                return _lblState;
            
            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Lbl_State_Text");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null Lbl_State_Text");

            _lblState = TempGO.GetComponent<UILabel>();
            return _lblState;
        }
    }
    
    /// <summary>
    /// The six saying labels use the same lookup under Font_Animation/Canvas. GameObject.Find only
    /// sees active objects, so these must be resolved before anything hides them, as Awake does.
    /// </summary>
    public UILabel m_lbl_Loading_Ward_00
    {
        get
        {
            if(null != _lbl_Loading_Ward_00)
                return _lbl_Loading_Ward_00;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Font_Animation/Canvas/Lbl_Loading_Ward_00");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null Lbl_Loading_Ward_00");

            _lbl_Loading_Ward_00 = TempGO.GetComponent<UILabel>();
            return _lbl_Loading_Ward_00;
        }
    }

    public UILabel m_lbl_Loading_Ward_01
    {
        get
        {
            if(null != _lbl_Loading_Ward_01)
                return _lbl_Loading_Ward_01;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Font_Animation/Canvas/Lbl_Loading_Ward_01");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null Lbl_Loading_Ward_01");

            _lbl_Loading_Ward_01 = TempGO.GetComponent<UILabel>();
            return _lbl_Loading_Ward_01;
        }
    }

    public UILabel m_lbl_Loading_Ward_02
    {
        get
        {
            if(null != _lbl_Loading_Ward_02)
                return _lbl_Loading_Ward_02;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Font_Animation/Canvas/Lbl_Loading_Ward_02");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null Lbl_Loading_Ward_02");

            _lbl_Loading_Ward_02 = TempGO.GetComponent<UILabel>();
            return _lbl_Loading_Ward_02;
        }
    }

    public UILabel m_lbl_Loading_Ward_03
    {
        get
        {
            if(null != _lbl_Loading_Ward_03)
                return _lbl_Loading_Ward_03;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Font_Animation/Canvas/Lbl_Loading_Ward_03");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null Lbl_Loading_Ward_03");

            _lbl_Loading_Ward_03 = TempGO.GetComponent<UILabel>();
            return _lbl_Loading_Ward_03;
        }
    }

    public UILabel m_lbl_Loading_Ward_04
    {
        get
        {
            if(null != _lbl_Loading_Ward_04)
                return _lbl_Loading_Ward_04;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Font_Animation/Canvas/Lbl_Loading_Ward_04");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null Lbl_Loading_Ward_04");

            _lbl_Loading_Ward_04 = TempGO.GetComponent<UILabel>();
            return _lbl_Loading_Ward_04;
        }
    }

    public UILabel m_lbl_Loading_Ward_05
    {
        get
        {
            if(null != _lbl_Loading_Ward_05)
                return _lbl_Loading_Ward_05;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Font_Animation/Canvas/Lbl_Loading_Ward_05");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null Lbl_Loading_Ward_05");

            _lbl_Loading_Ward_05 = TempGO.GetComponent<UILabel>();
            return _lbl_Loading_Ward_05;
        }
    }

    /// <summary>
    /// Takes the first UIProgressBar anywhere in the scene rather than one found by path. On first
    /// discovery it is set to fill left to right and reset to 0. Later calls return the cached bar
    /// untouched.
    /// </summary>
    private UIProgressBar m_prb_Loaing_Gauge
    {
        get 
        {
            if (null != _prb_Loaing_Gauge)
                return _prb_Loaing_Gauge;

            _prb_Loaing_Gauge = FindObjectOfType<UIProgressBar>();

            if (null != _prb_Loaing_Gauge)
            {
                _prb_Loaing_Gauge.fillDirection = UIProgressBar.FillDirection.LeftToRight;
                _prb_Loaing_Gauge.value = 0f;
            }

            return _prb_Loaing_Gauge;
        }
    }

    /// <summary>
    /// First UI2DSprite found anywhere in the scene. PatchWork swaps its nextSprite while files
    /// download, and a null result simply skips those swaps.
    /// </summary>
    private UI2DSprite m_txr_DrabetiaLogo
    {
        get 
        {
            if (null != _txr_DrabetiaLogo)
                return _txr_DrabetiaLogo;

            _txr_DrabetiaLogo = FindObjectOfType<UI2DSprite>();
            return _txr_DrabetiaLogo;
        }
    }

    /// <summary>
    /// Overall step indicators 0 to 10 under Non_ProgressBar_All. Unlike the label getters, these
    /// return null without a warning when the path is missing. Every caller tests them with Unity's
    /// implicit bool before use.
    /// </summary>
    public GameObject m_ProgressBar0
    {
        get
        {
            if (null != _ProgressBar0)
                return _ProgressBar0;

            _ProgressBar0 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar0");
   
            return _ProgressBar0;
        }
    }

    public GameObject m_ProgressBar1
    {
        get
        {
            if (null != _ProgressBar1)
                return _ProgressBar1;

            _ProgressBar1 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar1");

            return _ProgressBar1;
        }
    }

    public GameObject m_ProgressBar2
    {
        get
        {
            if (null != _ProgressBar2)
                return _ProgressBar2;

            _ProgressBar2 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar2");

            return _ProgressBar2;
        }
    }

    public GameObject m_ProgressBar3
    {
        get
        {
            if (null != _ProgressBar3)
                return _ProgressBar3;

            _ProgressBar3 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar3");

            return _ProgressBar3;
        }
    }

    public GameObject m_ProgressBar4
    {
        get
        {
            if (null != _ProgressBar4)
                return _ProgressBar4;

            _ProgressBar4 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar4");
   
            return _ProgressBar4;
        }
    }

    public GameObject m_ProgressBar5
    {
        get
        {
            if (null != _ProgressBar5)
                return _ProgressBar5;

            _ProgressBar5 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar5");

            return _ProgressBar5;
        }
    }

    public GameObject m_ProgressBar6
    {
        get
        {
            if (null != _ProgressBar6)
                return _ProgressBar6;

            _ProgressBar6 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar6");

            return _ProgressBar6;
        }
    }

    public GameObject m_ProgressBar7
    {
        get
        {
            if (null != _ProgressBar7)
                return _ProgressBar7;

            _ProgressBar7 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar7");

            return _ProgressBar7;
        }
    }

    public GameObject m_ProgressBar8
    {
        get
        {
            if (null != _ProgressBar8)
                return _ProgressBar8;

            _ProgressBar8 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar8");

            return _ProgressBar8;
        }
    }

    public GameObject m_ProgressBar9
    {
        get
        {
            if (null != _ProgressBar9)
                return _ProgressBar9;

            _ProgressBar9 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar9");

            return _ProgressBar9;
        }
    }

    public GameObject m_ProgressBar10
    {
        get
        {
            if (null != _ProgressBar10)
                return _ProgressBar10;

            _ProgressBar10 = GameObject.Find("/InitScript/Non_ProgressBar_All/ProgressBar10");

            return _ProgressBar10;
        }
    }

    /// <summary>
    /// Per-file step indicators 0 to 10 under Non_ProgressBar_Part. PatchWork drives them from the
    /// progress value of the download in flight.
    /// </summary>
    public GameObject m_ProgressBar_Sub0
    {
        get
        {
            if (null != _ProgressBar_Sub0)
                return _ProgressBar_Sub0;

            _ProgressBar_Sub0 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub0");
   
            return _ProgressBar_Sub0;
        }
    }

    public GameObject m_ProgressBar_Sub1
    {
        get
        {
            if (null != _ProgressBar_Sub1)
                return _ProgressBar_Sub1;

            _ProgressBar_Sub1 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub1");

            return _ProgressBar_Sub1;
        }
    }

    public GameObject m_ProgressBar_Sub2
    {
        get
        {
            if (null != _ProgressBar_Sub2)
                return _ProgressBar_Sub2;

            _ProgressBar_Sub2 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub2");

            return _ProgressBar_Sub2;
        }
    }

    public GameObject m_ProgressBar_Sub3
    {
        get
        {
            if (null != _ProgressBar_Sub3)
                return _ProgressBar_Sub3;

            _ProgressBar_Sub3 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub3");

            return _ProgressBar_Sub3;
        }
    }

    public GameObject m_ProgressBar_Sub4
    {
        get
        {
            if (null != _ProgressBar_Sub4)
                return _ProgressBar_Sub4;

            _ProgressBar_Sub4 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub4");
   
            return _ProgressBar_Sub4;
        }
    }

    public GameObject m_ProgressBar_Sub5
    {
        get
        {
            if (null != _ProgressBar_Sub5)
                return _ProgressBar_Sub5;

            _ProgressBar_Sub5 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub5");

            return _ProgressBar_Sub5;
        }
    }

    public GameObject m_ProgressBar_Sub6
    {
        get
        {
            if (null != _ProgressBar_Sub6)
                return _ProgressBar_Sub6;

            _ProgressBar_Sub6 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub6");

            return _ProgressBar_Sub6;
        }
    }

    public GameObject m_ProgressBar_Sub7
    {
        get
        {
            if (null != _ProgressBar_Sub7)
                return _ProgressBar_Sub7;

            _ProgressBar_Sub7 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub7");

            return _ProgressBar_Sub7;
        }
    }

    public GameObject m_ProgressBar_Sub8
    {
        get
        {
            if (null != _ProgressBar_Sub8)
                return _ProgressBar_Sub8;

            _ProgressBar_Sub8 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub8");

            return _ProgressBar_Sub8;
        }
    }

    public GameObject m_ProgressBar_Sub9
    {
        get
        {
            if (null != _ProgressBar_Sub9)
                return _ProgressBar_Sub9;

            _ProgressBar_Sub9 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub9");

            return _ProgressBar_Sub9;
        }
    }

    public GameObject m_ProgressBar_Sub10
    {
        get
        {
            if (null != _ProgressBar_Sub10)
                return _ProgressBar_Sub10;

            _ProgressBar_Sub10 = GameObject.Find("/InitScript/Non_ProgressBar_Part/ProgressBar_Sub10");

            return _ProgressBar_Sub10;
        }
    }

    /// <summary>
    /// Parent of the saying labels. PatchEndView hides it, which also hides whichever saying is
    /// showing.
    /// </summary>
    public GameObject m_Font_Animation
    {
        get
        {
            if (null != _Font_Animation)
                return _Font_Animation;

            _Font_Animation = GameObject.Find("/InitScript/Font_Animation");

            return _Font_Animation;
        }
    }

    public GameObject m_Non_ProgressBar_All
    {
        get
        {
            if (null != _Non_ProgressBar_All)
                return _Non_ProgressBar_All;

            _Non_ProgressBar_All = GameObject.Find("/InitScript/Non_ProgressBar_All");
   
            return _Non_ProgressBar_All;
        }
    }

    public GameObject m_Non_ProgressBar_Part
    {
        get
        {
            if (null != _Non_ProgressBar_Part)
                return _Non_ProgressBar_Part;

            _Non_ProgressBar_Part = GameObject.Find("/InitScript/Non_ProgressBar_Part");

            return _Non_ProgressBar_Part;
        }
    }

    /// <summary>
    /// Waiting panel shown once patching ends. Awake caches it before deactivating it. This matters
    /// because GameObject.Find cannot locate it again while it is inactive.
    /// </summary>
    public GameObject m_Trn_GameWait
    {
        get
        {
            if (null != _Trn_GameWait)
                return _Trn_GameWait;

            _Trn_GameWait = GameObject.Find("/InitScript/Trn_GameWait");

            return _Trn_GameWait;
        }
    }

    /// <summary>
    /// Root of the size confirmation popup. It must be active when first looked up. Its child
    /// Trn_UIObj is reached through transform.Find, which also finds inactive children.
    /// </summary>
    public GameObject m_Trn_Basic_Popup_Panel
    {
        get
        {
            if (null != _Trn_Basic_Popup_Panel)
                return _Trn_Basic_Popup_Panel;

            _Trn_Basic_Popup_Panel = GameObject.Find("/InitScript/Trn_Basic_Popup_Panel");

            return _Trn_Basic_Popup_Panel;
        }
    }

    /// <summary>
    /// The popup labels sit under Trn_UIObj. PatchWork activates Trn_UIObj before the first of
    /// these lookups; otherwise GameObject.Find would not see them.
    /// </summary>
    public UILabel m_lbl_Basic_Popup_Head_Text
    {
        get
        {
            if(null != _lbl_Basic_Popup_Head_Text)
                return _lbl_Basic_Popup_Head_Text;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Trn_Basic_Popup_Panel/Trn_UIObj/Non_Basic_Popup_Head/Lbl_Basic_Popup_Head_Text");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null _lbl_Basic_Popup_Head_Text");

            _lbl_Basic_Popup_Head_Text = TempGO.GetComponent<UILabel>();
            return _lbl_Basic_Popup_Head_Text;
        }
    }

    public UILabel m_lbl_Basic_Popup_Contents_Text
    {
        get
        {
            if(null != _lbl_Basic_Popup_Contents_Text)
                return _lbl_Basic_Popup_Contents_Text;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Trn_Basic_Popup_Panel/Trn_UIObj/Non_Basic_Popup_Contents/Lbl_Basic_Popup_Contents_Text");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null _lbl_Basic_Popup_Contents_Text");

            _lbl_Basic_Popup_Contents_Text = TempGO.GetComponent<UILabel>();
            return _lbl_Basic_Popup_Contents_Text;
        }
    }

    public UILabel m_lbl_Basic_Popup_Contents_Data
    {
        get
        {
            if(null != _lbl_Basic_Popup_Contents_Data)
                return _lbl_Basic_Popup_Contents_Data;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Trn_Basic_Popup_Panel/Trn_UIObj/Non_Basic_Popup_Contents/Lbl_Basic_Popup_Contents_Data");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null _lbl_Basic_Popup_Contents_Data");

            _lbl_Basic_Popup_Contents_Data = TempGO.GetComponent<UILabel>();
            return _lbl_Basic_Popup_Contents_Data;
        }
    }

    public UILabel m_lbl_Basic_Apply_Text
    {
        get
        {
            if(null != _lbl_Basic_Apply_Text)
                return _lbl_Basic_Apply_Text;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Trn_Basic_Popup_Panel/Trn_UIObj/Btn_Basic_Apply/Lbl_Basic_Apply_Text");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null _lbl_Basic_Apply_Text");

            _lbl_Basic_Apply_Text = TempGO.GetComponent<UILabel>();
            return _lbl_Basic_Apply_Text;
        }
    }

    /// <summary>
    /// Label inside Trn_GameWait. Awake reads it to set its text before deactivating Trn_GameWait,
    /// so the cached reference is still there for PatchEndView.
    /// </summary>
    public UILabel m_Lbl_GameWait
    {
        get
        {
            if(null != _Lbl_GameWait)
                return _Lbl_GameWait;

            GameObject TempGO = null;
            TempGO = GameObject.Find("/InitScript/Trn_GameWait/Canvas/Lbl_GameWait");

            if(null == TempGO)
                Debug.LogWarning("Log TempGO == null _Lbl_GameWait");

            _Lbl_GameWait = TempGO.GetComponent<UILabel>();
            return _Lbl_GameWait;
        }
    }

    /// <summary>
    /// Read-only outside this class. m_bPatchFinish turns true half a second after PatchWork starts
    /// PatchEndView. m_bPatchResult stays true only when every PatchApply call wrote its file.
    /// </summary>
    public bool m_bPatchFinish { get; private set; }
    /// <summary>
    /// Raised by PatchWork once its first file loop has finished, before the main download list is
    /// fetched. It is raised even if a file in that group failed.
    /// </summary>
    public bool m_bDLLPatchFinish { get; private set; }
    public bool m_bPatchResult { get; private set; }

    /// <summary>
    /// Applied patch version kept in PlayerPrefs, read as 0 when the key has never been written.
    /// The setter calls PlayerPrefs.Save at once, so the value is written out without waiting for
    /// application exit.
    /// </summary>
    public int m_nPatchVersion
    {
        get { return PlayerPrefs.GetInt("HIS2.PATCH", 0); }
        set
        {
            PlayerPrefs.SetInt("HIS2.PATCH", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Manifest object created in Start. OnDestroy and PatchWork both dereference it, so they rely
    /// on Start having run first.
    /// </summary>
    public Patch m_pPatch;
    public bool m_bIsService = false;

    /// <summary>
    /// The six saying labels in index order 0 to 5, as filled by Awake. DoRandFamousSaying picks
    /// from this list by index.
    /// </summary>
    private List<UILabel> m_lstFamousSayingz = new List<UILabel>();

    /// <summary>
    /// Every manifest entry PatchWork receives, keyed by filename. Dictionary.Add throws on a
    /// repeated name, so the patch list must name each file only once.
    /// </summary>
    public Dictionary<string, _FileInfo> m_lstPersistentDataz = new Dictionary<string, _FileInfo>();

    /// <summary>
    /// Kills the tagged Timing coroutines by the same strings passed to RunCoroutine. A tag changed
    /// in one place must be changed in the other.
    /// </summary>
    void OnDestroy()
    {
        StopCoroutine(DownloadNewVersion(m_pPatch.InstallUrl()));

        Timing.KillCoroutines("PatchWork");
        Timing.KillCoroutines("DoRandFamousSaying");
        Timing.KillCoroutines("PatchEndView");
    }

    /// <summary>
    /// Resets the result flags, loads the patch view strings from a Resources text asset and fills
    /// the labels. The property reads here also cache every object before it is hidden, since
    /// GameObject.Find would miss it afterwards.
    /// </summary>
    void Awake()
    {
        m_bPatchFinish  = false;
        m_bPatchResult  = false;

        // Resources.Load returns null when the asset is absent, and calling ToString on that would
        // throw, so the build must include this asset.
        TextAsset TempTextPatch = Resources.Load<TextAsset>("PatchViewStringInfoz");
        JsonInfozMgr.ParsePatchViewStringInfoz(TempTextPatch.ToString());
        JsonInfozMgr.SetLang();

        // String indexes 0 to 5 go to the saying labels and 6 to the wait label. The popup uses
        // indexes 7 to 9 later, in PatchWork.
        m_lbl_Loading_Ward_00.text = JsonInfozMgr.GetPatchViewStringInfoz(0);
        m_lbl_Loading_Ward_01.text = JsonInfozMgr.GetPatchViewStringInfoz(1);
        m_lbl_Loading_Ward_02.text = JsonInfozMgr.GetPatchViewStringInfoz(2);
        m_lbl_Loading_Ward_03.text = JsonInfozMgr.GetPatchViewStringInfoz(3);
        m_lbl_Loading_Ward_04.text = JsonInfozMgr.GetPatchViewStringInfoz(4);
        m_lbl_Loading_Ward_05.text = JsonInfozMgr.GetPatchViewStringInfoz(5);
        m_Lbl_GameWait.text = JsonInfozMgr.GetPatchViewStringInfoz(6);

        m_lstFamousSayingz.Add(m_lbl_Loading_Ward_00);
        m_lstFamousSayingz.Add(m_lbl_Loading_Ward_01);
        m_lstFamousSayingz.Add(m_lbl_Loading_Ward_02);
        m_lstFamousSayingz.Add(m_lbl_Loading_Ward_03);
        m_lstFamousSayingz.Add(m_lbl_Loading_Ward_04);
        m_lstFamousSayingz.Add(m_lbl_Loading_Ward_05);

        // All sayings start hidden. DoRandFamousSaying later shows one at a time.
        foreach(var TheLabel in m_lstFamousSayingz)
        {
            TheLabel.gameObject.SetActive(false);
        }

        // Each test runs the cached lookup first and then hides the object. An object that is not
        // found is skipped.
        if(m_ProgressBar0)             m_ProgressBar0.SetActive(false);
        if(m_ProgressBar1)             m_ProgressBar1.SetActive(false);
        if(m_ProgressBar2)             m_ProgressBar2.SetActive(false);
        if(m_ProgressBar3)             m_ProgressBar3.SetActive(false);
        if(m_ProgressBar4)             m_ProgressBar4.SetActive(false);
        if(m_ProgressBar5)             m_ProgressBar5.SetActive(false);
        if(m_ProgressBar6)             m_ProgressBar6.SetActive(false);
        if(m_ProgressBar7)             m_ProgressBar7.SetActive(false);
        if(m_ProgressBar8)             m_ProgressBar8.SetActive(false);
        if(m_ProgressBar9)             m_ProgressBar9.SetActive(false);
        if(m_ProgressBar10)            m_ProgressBar10.SetActive(false);
        if(m_ProgressBar_Sub0)         m_ProgressBar_Sub0.SetActive(false);
        if(m_ProgressBar_Sub1)         m_ProgressBar_Sub1.SetActive(false);
        if(m_ProgressBar_Sub2)         m_ProgressBar_Sub2.SetActive(false);
        if(m_ProgressBar_Sub3)         m_ProgressBar_Sub3.SetActive(false);
        if(m_ProgressBar_Sub4)         m_ProgressBar_Sub4.SetActive(false);
        if(m_ProgressBar_Sub5)         m_ProgressBar_Sub5.SetActive(false);
        if(m_ProgressBar_Sub6)         m_ProgressBar_Sub6.SetActive(false);
        if(m_ProgressBar_Sub7)         m_ProgressBar_Sub7.SetActive(false);
        if(m_ProgressBar_Sub8)         m_ProgressBar_Sub8.SetActive(false);
        if(m_ProgressBar_Sub9)         m_ProgressBar_Sub9.SetActive(false);
        if(m_ProgressBar_Sub10)        m_ProgressBar_Sub10.SetActive(false);
        if(m_Trn_GameWait)             m_Trn_GameWait.SetActive(false);

    }

    /// <summary>
    /// Checks the build against the manifest, then either redirects to an install or starts
    /// patching. The manifest request is synchronous, so this frame blocks until the response
    /// arrives. A network error throws here, before PatchWork is ever started.
    /// </summary>
    void Start()
    {
        TextAsset asset = Resources.Load<TextAsset>("Version");
        // A missing Version asset gives "ERR". int.TryParse then fails and sets nApkVersion to 0,
        // replacing the -1 it was initialised with.
        string szApkVersion = (asset != null) ? asset.ToString() : "ERR";
        if (null != m_lblState)
            m_lblState.text = string.Format("Apk Version : {0}", szApkVersion);

        int nApkVersion = -1;

        int.TryParse(szApkVersion, out nApkVersion);

        // The parsed build number is stored under the revision key on every start, whether or not
        // patching follows.
        PlayerPrefs.SetInt("HIS2.REVISION", nApkVersion);
        PlayerPrefs.Save();

        System.Net.WebRequest request = System.Net.WebRequest.Create(PATCH_ADDRESS);
        System.Net.WebResponse response = request.GetResponse();
        System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream());
        string szJsonString = sr.ReadToEnd();
        sr.Close();
        response.Close();

        // IsService is called on the new Patch before LoadPatchData parses the manifest text.
        m_pPatch = new Patch();
        m_bIsService = m_pPatch.IsService();
        m_pPatch.LoadPatchData(szJsonString);

        if (null != m_lblState)
            m_lblState.text = string.Format("Apk Version : {0}, Limit : {1}", szApkVersion, m_pPatch.LimitVersion());

        // Builds below the manifest's limit version do not patch; DownloadNewVersion opens the
        // install page and quits. For example, build 120 against limit 125 takes this branch,
        // while 125 against 125 falls through to patching.
        if (nApkVersion < m_pPatch.LimitVersion())
        {
            StartCoroutine(DownloadNewVersion(m_pPatch.InstallUrl()));
            return;
        }

        if (null != m_lblState)
            m_lblState.text = string.Format("Patch Version : {0}, Lastest Version : {1}", m_nPatchVersion, m_pPatch.LastestVersion());

        if (null != m_lblState)
            m_lblState.text = "Patch Start";

        // Tagged so that OnDestroy can kill it.
        Timing.RunCoroutine(PatchWork(), "PatchWork");
    }

    /// <summary>
    /// Shows one random saying every 5 seconds, with no exit of its own; only OnDestroy kills it by
    /// tag. After patching, PatchEndView hides Font_Animation, the labels' parent, so later picks
    /// are not visible.
    /// </summary>
    IEnumerator<float> DoRandFamousSaying()
    {
        while(true)
        {
            // Random.Range with int arguments excludes the upper bound, so with six labels the
            // index is 0 to 5. The same index can come up twice in a row.
            SetActiveFamousSaying(UnityEngine.Random.Range(0, m_lstFamousSayingz.Count));

            yield return Timing.WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Activates only the label at nTheIdx and hides all the others. An index outside the list
    /// hides every label.
    /// </summary>
    private void SetActiveFamousSaying(int nTheIdx)
    {
        int nTempIdx = 0;
        foreach(var TheLabel in m_lstFamousSayingz)
        {
            TheLabel.gameObject.SetActive(nTempIdx == nTheIdx);

            ++nTempIdx;
        }
    }

    /// <summary>
    /// Reports whether a Resources text asset matches a manifest entry, by byte length and then
    /// MD5. Names containing ".gdl" or ".infoz" always count as not latest, and so does an entry
    /// whose asset cannot be loaded.
    /// </summary>
    bool IsLatestFile_ResourcesPath(_FileInfo TheFI)
    {
        if(TheFI.filename.Contains(".gdl") || TheFI.filename.Contains(".infoz"))
            return false;

        TextAsset TempAsset = null;
        TempAsset = Resources.Load<TextAsset>(TheFI.filename);

        if(null == TempAsset)
            return false;

        // Size is compared first, so a hash is only computed for assets of the right length.
        if (TempAsset.bytes.Length != TheFI.size)
            return false;

        if (TheFI.checksum != GetMd5Hash(TempAsset.bytes))
            return false;

        return true;
    }

    /// <summary>
    /// Looks for an up-to-date copy under persistentDataPath/res. The manifest filename is appended
    /// to that folder and the separators are normalised to the platform's. The file counts only if
    /// it exists, its length equals the manifest size, and its MD5 hex equals the manifest
    /// checksum. The checksums are compared as exact strings, so letter case matters.
    /// </summary>
    bool IsLatestFile_PersistentDataPath(_FileInfo TheFI)
    {
        FileInfo TempFI = null;
        string szTempFullPath = string.Empty;

        szTempFullPath = Path.Combine(Application.persistentDataPath, "res");
        szTempFullPath = Path.Combine(szTempFullPath, TheFI.filename);
        szTempFullPath = ChangePathDirDiv(szTempFullPath, Path.DirectorySeparatorChar.ToString());

        TempFI = new FileInfo(szTempFullPath);

        // Length is checked before the file is opened, so a size mismatch skips hashing entirely.
        if(TempFI.Exists && TempFI.Length == TheFI.size)
        {
            using (FileStream TempStream = TempFI.OpenRead())
            {
                if(TheFI.checksum == GetMd5Hash(TempStream))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Rewrites every separator form into strTheDiv. Doubled separators are handled before single
    /// ones, so a double collapses to one divider. Example with strTheDiv "/": "res\\a\b" becomes
    /// "res/a\b" after the "\\" pass and "res/a/b" after the "\" pass. The while test needs the
    /// separator at an index above 0. Once one is found there, Replace rewrites every occurrence,
    /// including one at index 0.
    /// </summary>
    public static string ChangePathDirDiv(string strThePath, string strTheDiv)
    {
        string strRet = string.Copy(strThePath);

        string[] strDivList = new string[] { @"//", @"\\", @"/", @"\" };
        foreach(string TheDiv in strDivList)
        {
            if(TheDiv == strTheDiv)
                continue;

            while (strRet.IndexOf(TheDiv) > 0)
            {
                strRet = strRet.Replace(TheDiv, strTheDiv);
            }
        }
        
        return strRet;
    }

    /// <summary>
    /// The button-driven alternative to the mouse press. It sets the flag that PatchWork's wait
    /// loop checks on each step.
    /// </summary>
    public void OnClick_Btn_CanDownload()
    {
        Debug.LogWarning("OnClick_Btn_CanDownload");
        m_bCanDownload = true;
    }

    /// <summary>
    /// Only logs the names of the object and button it receives.
    /// </summary>
    public void onBtnEvent(GameObject _obj, UIButton _btn)
    {
        Debug.Log("onBtnEvent = " + _obj.name);
        Debug.Log("onBtnEvent _btn = " + _btn.name);
    }

    /// <summary>
    /// Pairs an object with its expected type as an EventDelegate parameter.
    /// </summary>
    private EventDelegate.Parameter MakeParameter(UnityEngine.Object _value, System.Type _type)
    {
        return new EventDelegate.Parameter { obj = _value, expectedType = _type };
    }

    /// <summary>
    /// Main patch coroutine. It reads the last recorded version and asks the manifest for the files
    /// to fetch. It waits for confirmation when there is anything to download, fetches the files
    /// one by one through PatchApply, and records the latest version only if none failed. It drives
    /// each PatchApply enumerator itself with MoveNext, so it can read every yielded progress value
    /// before passing it on.
    /// </summary>
    IEnumerator<float> PatchWork()
    {
        // This key stays 0 until a patch completes without failure. That first-run value also
        // enables the local-file check below.
        int nTempVersion = PlayerPrefs.GetInt("LastestVersion", 0);

        List<_FileInfo> lstTempPatchz = m_pPatch.GetPatchList(nTempVersion);
        List<_FileInfo> lstTempDLLz = new List<_FileInfo>();
        _FileInfo pTempInfozInfo = null;
        List<_FileInfo> lstTempDownloadz = new List<_FileInfo>();

        int nTempTotalSize = 0;

        if (null != m_lblState)
            m_lblState.text = "Preparing to take off...";

        // PatchApply clears this when a file fails; only a patch with no failure is recorded.
        m_bPatchResult = true;

        // On a first run, files already present with a matching size and checksum are skipped; on
        // later runs every listed file is downloaded. The total, in bytes, counts only the files
        // that will be fetched.
        foreach (var TheFI in lstTempPatchz)
        {
            m_lstPersistentDataz.Add(TheFI.filename, TheFI);

            if (0 == nTempVersion && IsLatestFile_PersistentDataPath(TheFI))
                continue;

            lstTempDownloadz.Add(TheFI);
            nTempTotalSize += TheFI.size;
        }

        // The popup appears only when there are bytes to fetch. With nothing to download the wait
        // loop is skipped entirely.
        if (0 < nTempTotalSize)
        {
            Transform Trn_UIObj = null;
            Trn_UIObj = m_Trn_Basic_Popup_Panel.transform.Find("Trn_UIObj");
            Trn_UIObj.gameObject.SetActive(true);

            m_lbl_Basic_Popup_Head_Text.text = JsonInfozMgr.GetPatchViewStringInfoz(7);
            m_lbl_Basic_Popup_Contents_Text.text = JsonInfozMgr.GetPatchViewStringInfoz(8);
            m_lbl_Basic_Popup_Contents_Data.text = GetFileSize(nTempTotalSize);
            m_lbl_Basic_Apply_Text.text = JsonInfozMgr.GetPatchViewStringInfoz(9);

            // Polled once per step. A left mouse press anywhere, or OnClick_Btn_CanDownload, ends
            // the loop. Only the mouse path hides Trn_UIObj here.
            while (false == m_bCanDownload)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    m_bCanDownload = true;
                    Trn_UIObj.gameObject.SetActive(false);
                }

                yield return 0.0f;
            }
        }

        // Counts the files started so far across all three loops. It is incremented before each
        // download, so progress includes the file in flight. Example: during the second of four
        // files it is 2, which gives 50%.
        int nTempIdx = 0;
        IEnumerator<float> iTempPatchApply = null;

        // Files in this first group are fetched before m_bDLLPatchFinish is raised. Each step
        // reloads and assigns the first logo sprite.
        for (int i = 0; i < lstTempDLLz.Count; ++i)
        {
            _FileInfo pTheFileInfo = lstTempDLLz[i];
            iTempPatchApply = PatchApply(m_pPatch.GetFullUrl(pTheFileInfo), pTheFileInfo);
            nTempIdx++;

            while (iTempPatchApply.MoveNext())
            {
                if (null != m_txr_DrabetiaLogo)
                {
                    Sprite sprLogoPNG = Resources.Load<Sprite>("HIS2Logo_Icon_1");
                    m_txr_DrabetiaLogo.nextSprite = sprLogoPNG;
                }

                yield return iTempPatchApply.Current;
            }
        }

        m_bDLLPatchFinish = true;

        // Three empty yields separate this stage from the next.
        for (int i = 0; i < 3; ++i)
            yield return 0.0f;

        // A single extra entry, when present, is fetched between the first group and the main
        // list. It counts as one file in the percentage divisor.
        if (null != pTempInfozInfo)
        {
            iTempPatchApply = PatchApply(m_pPatch.GetFullUrl(pTempInfozInfo), pTempInfozInfo);
            nTempIdx++;

            while (iTempPatchApply.MoveNext())
            {
                if (null != m_txr_DrabetiaLogo)
                {
                    Sprite sprLogoPNG = Resources.Load<Sprite>("HIS2Logo_Icon_2");
                    m_txr_DrabetiaLogo.nextSprite = sprLogoPNG;
                }

                yield return iTempPatchApply.Current;
            }
        }

        for (int i = 0; i < 3; ++i)
            yield return 0.0f;

        // Sayings rotate only when there is something to download.
        if (0 < lstTempDownloadz.Count)
            Timing.RunCoroutine(DoRandFamousSaying(), "DoRandFamousSaying");

        for (int i = 0; i < lstTempDownloadz.Count; ++i)
        {
            _FileInfo pTheFileInfo = lstTempDownloadz[i];
            iTempPatchApply = PatchApply(m_pPatch.GetFullUrl(pTheFileInfo), pTheFileInfo);
            nTempIdx++;
         
            while (iTempPatchApply.MoveNext())
            {

                // Exactly one per-file step is active, chosen by the current progress value. 0
                // shows Sub0; values above 0 and below 0.10 show Sub1; 0.35 shows Sub4; 0.90 to
                // 1.00 show Sub10. The 0 that PatchApply yields after each download brings Sub0
                // back.
                if (m_ProgressBar_Sub0) m_ProgressBar_Sub0.SetActive(iTempPatchApply.Current == 0);
                if (m_ProgressBar_Sub1) m_ProgressBar_Sub1.SetActive(iTempPatchApply.Current > 0 && iTempPatchApply.Current < 0.10f);
                if (m_ProgressBar_Sub2) m_ProgressBar_Sub2.SetActive(iTempPatchApply.Current >= 0.10f && iTempPatchApply.Current < 0.20f);
                if (m_ProgressBar_Sub3) m_ProgressBar_Sub3.SetActive(iTempPatchApply.Current >= 0.20f && iTempPatchApply.Current < 0.30f);
                if (m_ProgressBar_Sub4) m_ProgressBar_Sub4.SetActive(iTempPatchApply.Current >= 0.30f && iTempPatchApply.Current < 0.40f);
                if (m_ProgressBar_Sub5) m_ProgressBar_Sub5.SetActive(iTempPatchApply.Current >= 0.40f && iTempPatchApply.Current < 0.50f);
                if (m_ProgressBar_Sub6) m_ProgressBar_Sub6.SetActive(iTempPatchApply.Current >= 0.50f && iTempPatchApply.Current < 0.60f);
                if (m_ProgressBar_Sub7) m_ProgressBar_Sub7.SetActive(iTempPatchApply.Current >= 0.60f && iTempPatchApply.Current < 0.70f);
                if (m_ProgressBar_Sub8) m_ProgressBar_Sub8.SetActive(iTempPatchApply.Current >= 0.70f && iTempPatchApply.Current < 0.80f);
                if (m_ProgressBar_Sub9) m_ProgressBar_Sub9.SetActive(iTempPatchApply.Current >= 0.80f && iTempPatchApply.Current < 0.90f);
                if (m_ProgressBar_Sub10) m_ProgressBar_Sub10.SetActive(iTempPatchApply.Current >= 0.90f && iTempPatchApply.Current <= 1.00f);

                // Percent of files started, with every planned file in the divisor. Example: 3
                // started of 8 gives 37.5, shown as 38. The size in the label is the fixed total,
                // not the amount received so far.
                m_fpercent = ((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0))) * 100f;
                m_lblState.text = string.Format("Download Total {0} ... [{1}%]", GetFileSize(nTempTotalSize), Mathf.RoundToInt(m_fpercent));

                if (null != m_txr_DrabetiaLogo)
                {
                    Sprite sprLogoPNG = Resources.Load<Sprite>("HIS2Logo_Icon_3");
                    m_txr_DrabetiaLogo.nextSprite = sprLogoPNG;
                }

                // The same ratio, as a fraction, picks one overall step. With 2 of 8 it is 0.25,
                // so only ProgressBar3 is active. The last file, 8 of 8, lands in ProgressBar10.
                if (m_ProgressBar0) m_ProgressBar0.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0))== 0);
                if (m_ProgressBar1) m_ProgressBar1.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) > 0f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) < 0.10f);
                if (m_ProgressBar2) m_ProgressBar2.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) >= 0.10f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) < 0.20f);
                if (m_ProgressBar3) m_ProgressBar3.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) >= 0.20f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) < 0.30f);
                if (m_ProgressBar4) m_ProgressBar4.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) >= 0.30f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) < 0.40f);
                if (m_ProgressBar5) m_ProgressBar5.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) >= 0.40f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) < 0.50f);
                if (m_ProgressBar6) m_ProgressBar6.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) >= 0.50f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) < 0.60f);
                if (m_ProgressBar7) m_ProgressBar7.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) >= 0.60f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) < 0.70f);
                if (m_ProgressBar8) m_ProgressBar8.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) >= 0.70f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) < 0.80f);
                if (m_ProgressBar9) m_ProgressBar9.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) >= 0.80f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) < 0.90f);
                if (m_ProgressBar10) m_ProgressBar10.SetActive((float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) >= 0.90f && (float)nTempIdx / (lstTempDLLz.Count + lstTempDownloadz.Count + ((null != pTempInfozInfo) ? 1 : 0)) <= 1.00f);

                // Passes the download's current progress value on as this coroutine's own yield.
                yield return iTempPatchApply.Current;
            }
        }

        // A single failed file leaves both stored versions unchanged. The next start then reads
        // the earlier version and requests its patch list again.
        if (m_bPatchResult)
        {
            m_nPatchVersion = m_pPatch.LastestVersion();
            PlayerPrefs.SetInt("LastestVersion", m_nPatchVersion);
        }

        // Hides every saying once downloading is over.
        foreach(var TheLabel in m_lstFamousSayingz)
        {
            TheLabel.gameObject.SetActive(false);
        }

        // PatchEndView switches to the waiting panel. m_bPatchFinish is raised half a second
        // later, after that view is up.
        Timing.RunCoroutine(PatchEndView(), "PatchEndView");

        yield return Timing.WaitForSeconds(0.5f);

        m_bPatchFinish = true;
    }

    /// <summary>
    /// Hides the loading visuals and the status label and shows the waiting panel, all within its
    /// first step. It relies on references cached earlier, because the panel is inactive and
    /// GameObject.Find could not locate it now.
    /// </summary>
    IEnumerator<float> PatchEndView()
    {
        m_Font_Animation.gameObject.SetActive(false);
        m_Non_ProgressBar_All.gameObject.SetActive(false);
        m_Non_ProgressBar_Part.gameObject.SetActive(false);
        m_lblState.gameObject.SetActive(false);
        m_Trn_GameWait.gameObject.SetActive(true);
        m_Lbl_GameWait.gameObject.SetActive(true);

        yield break;
    }

    IEnumerator<float> PatchApply(string szTheUrl, _FileInfo TheFI)
    {
        // The using block disposes the request when the enumerator finishes, including after the
        // early yield break.
        using (WWW pTheWWW = new WWW(szTheUrl))
        {
            while (!pTheWWW.isDone)
                yield return pTheWWW.progress;

            yield return 0;

            // A failed download, or one whose bytes are not the manifest's, is not written.
            if (!string.IsNullOrEmpty(pTheWWW.error) || TheFI.checksum != GetMd5Hash(pTheWWW.bytes))
            {
                Debug.LogWarning(string.Format("Patch file not applied : {0} {1}", szTheUrl, pTheWWW.error ?? "checksum mismatch"));
                m_bPatchResult = false;
                yield break;
            }

            // The saved name is the last segment of the URL path, so each file is written directly
            // into res. A URL ending in /data/a.bytes becomes res/a.bytes, and an existing file of
            // that name is overwritten.
            Uri pTempUri = new Uri(szTheUrl);
            string szTempFullPath = Path.Combine(Application.persistentDataPath, "res");

            // Created on demand, because WriteAllBytes needs the folder to exist.
            if (!Directory.Exists(szTempFullPath))
                Directory.CreateDirectory(szTempFullPath);

            szTempFullPath = Path.Combine(szTempFullPath, Path.GetFileName(pTempUri.LocalPath));
            File.WriteAllBytes(szTempFullPath, pTheWWW.bytes);
        }
    }

    /// <summary>
    /// Extracts a zip archive into persistentDataPath/res when it opens. It then reports completion
    /// and deletes the archive, whether or not the archive opened.
    /// </summary>
    void UnZipPatch(string szThePatchFile)
    {
        using (Packer.Zip pZip = new Packer.Zip(szThePatchFile, string.Empty))
        {
            if (pZip.isOpen)
            {
                string szTempFullPath = Path.Combine(Application.persistentDataPath, "res");

                if (!Directory.Exists(szTempFullPath))
                    Directory.CreateDirectory(szTempFullPath);

                pZip.ExtractAllTo(szTempFullPath);
            }
        }

        if (null != m_lblState)
            m_lblState.text = "Patch is done";

        File.Delete(szThePatchFile);
    }

    /// <summary>
    /// Ignores its argument and opens the manifest's install URL, then asks the application to
    /// quit. There is no yield before that, so both happen on the first step after Start launches
    /// it.
    /// </summary>
    IEnumerator<float> DownloadNewVersion(string szTheUrl)
    {
        Application.OpenURL(m_pPatch.InstallUrl());
        Application.Quit();
        yield break;
    }

    /// <summary>
    /// Formats a byte count with up to two decimals and a unit, using strict greater-than
    /// thresholds. 1536 gives "1.5KB", 1024 stays "1024byte", 1048576 gives "1024KB" and 3145728
    /// gives "3MB".
    /// </summary>
    string GetFileSize(int nTheByte)
    {
        float size = 0f;
        string unit = string.Empty;

        if (nTheByte > 1048576)
        {
            size = nTheByte / 1048576f;
            unit = "MB";
        }
        else if (nTheByte > 1024)
        {
            size = nTheByte / 1024f;
            unit = "KB";
        }
        else
        {
            size = nTheByte;
            unit = "byte";
        }

        return string.Format("{0:0.##}{1}", size, unit);
    }

    /// <summary>
    /// Returns the MD5 of the stream's bytes, read from the current position to the end, as 32
    /// lower-case hex characters. This is the form compared with the manifest checksums.
    /// </summary>
    string GetMd5Hash(Stream pTheStream)
    {
        byte[] hash = null;

        using (var hashObj = new MD5CryptoServiceProvider())
        {
            hash = hashObj.ComputeHash(pTheStream);
        }
      
        var sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Same digest and hex format for an in-memory buffer. It is used for Resources assets and for
    /// downloaded bytes.
    /// </summary>
    string GetMd5Hash(byte[] Thebyte)
    {
        byte[] hash = null;

        using (var hashObj = new MD5CryptoServiceProvider())
        {
            hash = hashObj.ComputeHash(Thebyte);
        }

        var sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }

        return sb.ToString();
    }
}
