using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;

public class ExceptionCatcher  : MonoBehaviour
{
	private static ExceptionCatcher instance = null;

	//이 주소에 pilotidx, message요 두가지 값이 전달되어지면 메세지가 저장되는 그런거에요 ㅎㅎ
	private string SEND_ADDRESS{get{
		string szRtn = string.Empty;
		#if KOR_CSM_ZONE
			szRtn = "https://crashlog.example:1433/his2/dev/api/log.php?pilotidx={0}&message={1}";
 		#elif LOCAL_CSM_ZONE
 			szRtn = "https://crashlog-test.example:1433/HIS2/api/log.php?pilotidx={0}&message={1}";
 		#else
			szRtn = "https://crashlog-test.example:1433/HIS2/api/log.php?pilotidx={0}&message={1}";
		#endif
		return szRtn;
	}}
	
	private const int MAX_STACK = 5; //이전 로그의 최대 갯수
	private List<string> m_lstPreStackz; //이전 로그가 저장되는 리스트

	public static ExceptionCatcher Instance
	{
		get
		{
			if( instance == null )
			{
				instance = (ExceptionCatcher)FindObjectOfType(typeof(ExceptionCatcher));

				if( instance == null)
				{
					GameObject gameObject = new GameObject("ExceptionCatcher");
					instance = gameObject.AddComponent<ExceptionCatcher>();
				}
			}
			return instance;
		}
	}

	// Use this for initialization
	void Awake () {
		m_lstPreStackz = new List<string>();
		Application.logMessageReceived += Application_logMessageReceived;
	}
	void OnDestroy(){
		Application.logMessageReceived -= Application_logMessageReceived;
		m_lstPreStackz.Clear();
	}

	public void Application_logMessageReceived(string condition, string stackTrace, LogType type) {
		if( type == LogType.Exception || type == LogType.Error ) {
			//이전 크래시인지 파악
			if (CheckIsNewMessage(condition)==false){ //이전 crash 가 발견되었을 경우 바로 return 해버린다.
				return;
			}
			//여기까지 도달했다면 CrashLog 를 날린다.
			string urlEncodeCondition = UrlEncode(string.Format("{0} : {1}", condition, stackTrace));
			string url = string.Format(SEND_ADDRESS, -1, urlEncodeCondition);
			WebRequest request = WebRequest.Create(url);
			request.BeginGetResponse(null, null);
		}//if(type==
	}
	
	
	//해당 소스는 UTF8 인코딩을 수행해준다.
	private string UrlEncode(string szTheMsg) {
		if (szTheMsg == null)
			return null;

		return WWW.EscapeURL(szTheMsg, System.Text.Encoding.UTF8);
	}

	//이전 에러로그를 기억 해놨다가, 5개 이상이 되면 삭제 해 나간다
	private bool CheckIsNewMessage(string szTheCondition) {
		bool bRtnValue = true;

		if( m_lstPreStackz.Contains(szTheCondition) ) {
			bRtnValue = false;
			//이전 에러로그에 같은게 이미 존재하고 있는 상태이므로
			//아이템을 지우고, 다시 추가해서 삭제되지 않도록 조치
			m_lstPreStackz.Remove(szTheCondition);
			m_lstPreStackz.Add(szTheCondition);
		}else { 
			bRtnValue = true;
			//이전 에러로그에 같은게 존재 하지 않으므로
			//제일 오래된 아이템을 지우고, 에러로그를 기록해 둔다.
			//이때문에 이전 기록을 5개까지 밖에 저장하지 않게 된다.
			if( m_lstPreStackz.Count >= MAX_STACK ) m_lstPreStackz.RemoveAt(0);
			m_lstPreStackz.Add(szTheCondition);
		}//if( m_lstPreStackz
		return bRtnValue;
	}
}
