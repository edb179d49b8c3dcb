/*
 * Drives a simple notice popup. Awake finds its panel, labels and close button, hides the panel
 * with zero alpha and marks the popup ready. SetPopup fills in the texts, stores a URL and makes
 * the panel visible. The close button then opens that URL, but only after SetPopup has shown the
 * popup.
 */
using System;
using UnityEngine;

public class UI_Basic_Popup : MonoBehaviour
{
    public bool m_bIsReady { get; private set; }
    private bool m_bIsShow { get; set; }
    private string m_szUrl { get; set; }

    //텍스트 관련
    public UILabel lbl_Basic_Popup_Head_Text;
    public UILabel lbl_Basic_Popup_Contents_Text;
    public UILabel lbl_Basic_Close_Text;

    //버튼 관련
    public UIButton btn_Basic_Close;


    public UIPanel m_pUIPanel;

    void Awake()
    {
        m_pUIPanel = GetComponent<UIPanel>();
        if (m_pUIPanel != null)
        {
            //초기에 투명하게 설정
            m_pUIPanel.alpha = 0.0f;
            m_bIsShow = false;
        }
        UILabel[] arrLbl = GetComponentsInChildren<UILabel>();
        foreach (UILabel pLbl in arrLbl)
        {
            if (pLbl == null)
            {
                continue;
            }

            // Names are upper-cased before matching, so case does not matter. Labels with other
            // names are ignored, and a later label with the same name replaces an earlier match.
            switch (pLbl.gameObject.name.ToUpper())
            {
                case "LBL_BASIC_POPUP_HEAD_TEXT":
                    {
                        lbl_Basic_Popup_Head_Text = pLbl;
                    }
                    break;
                case "LBL_BASIC_POPUP_CONTENTS_TEXT":
                    {
                        lbl_Basic_Popup_Contents_Text = pLbl;
                    }
                    break;
                case "LBL_BASIC_CLOSE_TEXT":
                    {
                        lbl_Basic_Close_Text = pLbl;
                    }
                    break;
            }
        }

        // Only the first UIButton found becomes the close button, and its click handler is
        // attached here.
        btn_Basic_Close = GetComponentInChildren<UIButton>();

        if (btn_Basic_Close != null)
        {
            EventDelegate.Add(btn_Basic_Close.onClick, OnClick_Btn_Basic_Close);
        }

        //초기화 설정 끝
        m_bIsReady = true;
    }

    public void SetPopup(int nTheLang, string szTheUrl)
    {
        // Only language code 0 sets texts. Any other value leaves the labels unchanged but still
        // stores the URL and shows the panel.
        switch (nTheLang)
        {
            case 0:
                {
                    //언어 셋용 기본은 한국어
                    //텍스트 갱신
                    SetLabelText(lbl_Basic_Popup_Head_Text, "알림");

                    SetLabelText(lbl_Basic_Popup_Contents_Text, "새로운 버전이 있습니다.\n다운로드 페이지로 이동합니다.");

                    SetLabelText(lbl_Basic_Close_Text, "확인");

                }
                break;
        }

        m_szUrl = szTheUrl;
        //팝업 켜기
        if (m_pUIPanel != null)
        {
            m_pUIPanel.alpha = 1.0f;
            m_bIsShow = true;
        }
    }

    void OnClick_Btn_Basic_Close()
    {
        // Clicks do nothing until SetPopup has shown the panel, and they never work when there is
        // no panel.
        if (!m_bIsShow)
        {
            return;
        }
        else
        {
            Application.OpenURL(m_szUrl);
        }
    }


    void SetLabelText(UILabel pTheLabel, string szTheText)
    {
        if (pTheLabel == null)
        {
            return;
        }

        // An empty text hides the label's object instead of writing to it, while non-empty text is
        // set and shown.
        bool bIsNotEmpty = szTheText != string.Empty;

        if (bIsNotEmpty)
        {
            pTheLabel.text = szTheText;
        }

        SetActive(pTheLabel, bIsNotEmpty);
    }

    void SetActive(Component pTheComponent, bool bTheValue)
    {
        if (pTheComponent == null)
        {
            return;
        }
        else
        {
            if (pTheComponent.gameObject == null)
            {
                return;
            }
        }

        pTheComponent.gameObject.SetActive(bTheValue);
    }
}
