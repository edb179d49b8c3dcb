using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MovementEffects;

public class InitScript : MonoBehaviour 
{
	//여기서 저장하는 스트링이 두군데서 쓰이고 있음으로, 고치려면 다른 한쪽도 고쳐줘야 함
	private const string PRE_OPTION_KEY_LOGIN	  	  	= "_HIS2_LOGIN_";
	private const string PRE_OPTION_KEY_SERVER	  		= "_HIS2_SERVER_";
	private const string PRE_OPTION_KEY_PATCH		  	= "_HIS2_PATCH_";
	private const string PRE_OPTION_KEY_LOG			  	= "_HIS2_LOG_";
	private const string PRE_OPTION_KEY_SCRIPT		  	= "_HIS2_SCRIPT_";
	private const string PRE_OPTION_KEY_DEVICEINFO	  	= "_HIS2_DEVICEINFO_";

	private const string DLL_SCRIPT_READY_CHECK			= "_HIS2_READY_";
	
	private UILabel 		lbl_State_Text;
	private UITexture 		txr_Init_Background;
	private UIProgressBar 	prb_Loaing_Gauge;
	
	private PatchMgr 			m_pPatchMgr;
	private ExceptionCatcher 	m_pExceptionCatcher;
	
	public GameObject _Trn_Basic_Popup_Panel;
	public GameObject m_Trn_Basic_Popup_Panel { get { // NGUIBasicPopup 이 사용할 해당 변수를 체크
		if(_Trn_Basic_Popup_Panel != null) return _Trn_Basic_Popup_Panel;
		_Trn_Basic_Popup_Panel = GameObject.Find("/InitScript/Trn_Basic_Popup_Panel");
		return _Trn_Basic_Popup_Panel;
	}}
	
	void Awake()
	{
		lbl_State_Text = (UILabel) FindObjectOfType(typeof(UILabel));
		prb_Loaing_Gauge = (UIProgressBar)FindObjectOfType(typeof(UIProgressBar));
		Transform t = m_Trn_Basic_Popup_Panel.transform.Find("Trn_UIObj");	// NGUIBasicPopup 셋팅 용으로 여기서 비활성화 해둔다
		t.gameObject.SetActive(false);	// 후에 InitScript 가 사라지면 해당 객체도 사라지기 때문에, 비활성화.

		SetPreOptionValue();
	}

	void SetPreOptionValue()
	{
		string szKeyValue = string.Empty;

		//Login 값 셋팅하기
		#if UNITY_IOS && !UNITY_EDITOR
		szKeyValue = "CENTESKRIOS";
		#elif UNITY_ANDROID && !UNITY_EDITOR
		szKeyValue = "GOOGLEPLAY";
		#else //배포 Editor
		szKeyValue = "GOOGLEPLAY"; //Google 스토어
		#endif

		PlayerPrefs.SetString(PRE_OPTION_KEY_LOGIN, szKeyValue);
		Debug.LogFormat("Login {0}",szKeyValue);

		//Server 값 셋팅하기
		#if UNITY_IOS && !UNITY_EDITOR
		szKeyValue = "IDC1";
		#elif UNITY_ANDROID && !UNITY_EDITOR
		szKeyValue = "IDC1";
		#else //배포 Editor
		szKeyValue = "IDC1";
		#endif

		PlayerPrefs.SetString(PRE_OPTION_KEY_SERVER, szKeyValue);
		Debug.LogFormat("Server {0}",szKeyValue);

		//Patch
		#if UNITY_IOS && !UNITY_EDITOR
		szKeyValue = "RELEASE";
		#elif UNITY_ANDROID && !UNITY_EDITOR
		szKeyValue = "RELEASE";
		#else //배포 Editor
		szKeyValue = "RELEASE";
		#endif

		PlayerPrefs.SetString(PRE_OPTION_KEY_PATCH, szKeyValue);
		Debug.LogFormat("Patch {0}",szKeyValue);

		//LOG Hide
		#if UNITY_IOS && !UNITY_EDITOR
		szKeyValue = "HIDE";
		#elif UNITY_ANDROID && !UNITY_EDITOR
		szKeyValue = "HIDE";
		#else //배포 Editor
		szKeyValue = "HIDE";
		#endif

		PlayerPrefs.SetString(PRE_OPTION_KEY_LOG, szKeyValue);
		 Debug.LogFormat("Log {0}",szKeyValue);

		//SCRIPT DLL
		#if UNITY_IOS && !UNITY_EDITOR
		szKeyValue = "DLL";
		#elif UNITY_ANDROID && !UNITY_EDITOR
		szKeyValue = "DLL";
		#else //배포 Editor
		szKeyValue = "DLL";
		#endif

		PlayerPrefs.SetString(PRE_OPTION_KEY_SCRIPT, szKeyValue);
		 Debug.LogFormat("Script {0}",szKeyValue);

		PlayerPrefs.Save();
	}
	
	void Start()
	{
		m_pExceptionCatcher = ExceptionCatcher.Instance;

		Application.backgroundLoadingPriority = ThreadPriority.Low;
		Input.gyro.enabled = true;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Timing.RunCoroutine(WaitForPatch());
	}
	
	//모든 초기화는 여기서!!
	private IEnumerator<float> WaitForPatch()
	{
		m_pPatchMgr = NGUITools.AddChild<PatchMgr>(new GameObject("PatchMgr"));
		while (m_pPatchMgr.m_bPatchFinish == false)
		{
			yield return 0.0f;
		}
		
		//Patch가 끝나기 전에 호출하면 Persistent가 없는 패치 잠금 에러 발생한다
		//DLL 로딩
		#region LoadDLL
		//  로컬에 있는 DLL 로딩
		bool bTempLoadDLL = false;
		DLLMgr.LoadDLL(()=>{bTempLoadDLL = true;}, Application.persistentDataPath);
		// 로딩되는 시간이 조금이라도 발생하게 된다.
		for (int i = 0; i<20; ++i) {
			yield return 0.0f;
		}
		#endregion LoadDLL

		while (m_pPatchMgr.m_bPatchFinish == false)
		{
			yield return 0.0f;
		}
		System.Type pTempType = null;
		bool bTempGameStarted = false;
		if(lbl_State_Text != null)
		{
			lbl_State_Text.text = "Game will be start soon...";
		}

		//DLL 로딩이 끝날 때까지 기다린다.
		#region wait LoadDLL
		while(bTempLoadDLL==false)
		{
			yield return 0.0f;
		}
		#endregion wait LoadDLL
		pTempType = DLLMgr.LoadType("HIS2.gdl", "BellaFen.HIS2.GameMgr");
		
		yield return 0.0f;
		yield return 0.0f;
		//GameMgrDLL 에 'CreateInstance' 스태틱 함수를 통해 패치셋팅과 서버 정보를 전달 <- 이부분도 DLL에서 가져오기 때문에 문제 없음
		if (pTempType != null)
		{
			PlayerPrefs.SetInt(DLL_SCRIPT_READY_CHECK, 0);
			PlayerPrefs.Save();
			object[] arrArgs = { m_pPatchMgr.m_lstPersistentDataz, m_pPatchMgr.m_bIsService, m_pPatchMgr.m_pPatch.GetServerUrl(), m_pPatchMgr.m_pPatch.GetServerPort(), m_pPatchMgr.m_pPatch.LastestVersion()};
			MethodInfo pStartInstance = pTempType.GetMethod("CreateInstance");

			if (pStartInstance != null)
			{
				pStartInstance.Invoke(null, arrArgs);
				bTempGameStarted = true;
			}
		}
		
		GameObject.Destroy(m_pPatchMgr.transform.parent.gameObject);
		GameObject.Destroy(m_pPatchMgr);
		
		yield return 0.0f;

		//SystemInit 이 처리되어 PlayerPrefs 에 준비 값이 기록될 때까지 기다린다.
		// Only a started game records it: without GameMgr.CreateInstance there is nothing to wait for.
		int nTempValue = 0;
		while(bTempGameStarted && nTempValue == 0)
		{
			nTempValue = PlayerPrefs.GetInt(DLL_SCRIPT_READY_CHECK, 0);
			yield return 0.0f;
		}
		
		GameObject.Destroy(m_pExceptionCatcher.gameObject);
		GameObject.Destroy(m_pExceptionCatcher);
		
		GameObject.Destroy(gameObject);
		Destroy(this);
	}
}
