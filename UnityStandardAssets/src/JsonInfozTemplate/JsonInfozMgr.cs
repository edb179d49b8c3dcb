/*
 * Loads a table of localized strings from JSON into a static dictionary keyed by each row's nIdx,
 * then returns a row's text in the column chosen for a COUNTRY value. The country is either passed
 * in or taken from m_nCountry. SetLang fills m_nCountry from a saved PlayerPrefs setting or, when
 * none is saved, from the device's system language. ParsePatchViewStringInfoz must run before any
 * lookup can find text, and SetLang must run before the one-argument lookup.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace JsonInfozTemplate
{
    /// <summary>
    /// One row of the table holds its key nIdx plus one string per language column, and each is
    /// filled from the JSON key of the same name.
    /// </summary>
    public class PatchViewStringInfoz
    {
        public virtual string szString_GER { get; set; }
        public virtual string szString_POL { get; set; }
        public virtual string szString_POR { get; set; }
        public virtual string szString_SWE { get; set; }
        public virtual string szString_ESP { get; set; }
        public virtual string szString_FRA { get; set; }
        public virtual string szString_TWN { get; set; }
        public virtual string szString_IRI { get; set; }
        public virtual string szString_TUR { get; set; }
        public virtual string szString_THA { get; set; }
        public virtual string szString_ITA { get; set; }
        public virtual int nIdx { get; set; }
        public virtual string szString_KOR { get; set; }   
        public virtual string szString_PHI { get; set; }
        public virtual string szString_FIN { get; set; }
        public virtual string szString_RAU { get; set; }
        public virtual string szString_CHN { get; set; }
        public virtual string szString_NED { get; set; }
        public virtual string szString_JPN { get; set; }
        public virtual string szString_VIE { get; set; }
        public virtual string szString_ENG { get; set; }
        public virtual string szString_RUS { get; set; }
        public virtual string szString_HUN { get; set; }
        public virtual string szString_IND { get; set; }
        public virtual string szString_INA { get; set; }   

        /// <summary>
        /// US, GB, CA and any country without its own case return the English text. Several
        /// countries share a column: ES, PE and MX use ESP, BR and PT use POR, and ID and MY use INA.
        /// </summary>
        public string GetString(COUNTRY nTheLang)
        {
            switch (nTheLang)
            {
                case COUNTRY.US:
                case COUNTRY.GB:
                case COUNTRY.CA:
                // The default case sits with US, GB and CA, so values outside the enum also return
                // szString_ENG. This includes the -1 that m_nCountry holds before SetLang runs,
                // unless COUNTRY defines -1.
                default:
                    return szString_ENG;

                case COUNTRY.DE:
                    return szString_GER;

                case COUNTRY.RU:
                    return szString_RUS;

                case COUNTRY.FR:
                    return szString_FRA;
                                        
                case COUNTRY.ES:
                case COUNTRY.PE:
                case COUNTRY.MX:
                    return szString_ESP;

                case COUNTRY.PL:
                    return szString_POL;

                case COUNTRY.NL:
                    return szString_NED;
                                        
                case COUNTRY.TR:
                    return szString_TUR;

                case COUNTRY.BR:
                case COUNTRY.PT:
                    return szString_POR;

                case COUNTRY.KR:
                    return szString_KOR;
                                        
                case COUNTRY.JP:
                    return szString_JPN;
                    
                case COUNTRY.TW:
                    return szString_TWN;

                case COUNTRY.CN:
                    return szString_CHN;

                case COUNTRY.ID:
                case COUNTRY.MY:
                    return szString_INA;
                    
                case COUNTRY.TH:
                    return szString_THA;
                    
                case COUNTRY.VN:
                    return szString_VIE;
                    
                case COUNTRY.PH:
                    return szString_PHI;


                case COUNTRY.IT:
                    return szString_ITA;
                    
                case COUNTRY.SE:
                    return szString_SWE;
                    
                case COUNTRY.FI:
                    return szString_FIN;

                case COUNTRY.HU:
                    return szString_HUN;
                    
                // GetLang maps SystemLanguage.Arabic to AE, so devices set to Arabic read the RAU
                // column.
                case COUNTRY.AE:
                    return szString_RAU;
                    
                case COUNTRY.IR:
                    return szString_IRI;
            }
        }
    }
    
    public class JsonInfozMgr
    {
        /// <summary>
        /// This is the PlayerPrefs key GetLang reads for a saved language choice, stored as an int
        /// COUNTRY value. A missing key reads as -1, which means no choice is saved.
        /// </summary>
        public const string OPTION_KEY_ETC_LANGUAGE = "HIS2.Option.ETC.Language";

        /// <summary>
        /// Only ParsePatchViewStringInfoz fills this, and all lookups share it; no method here
        /// removes entries.
        /// </summary>
        private static Dictionary<int, PatchViewStringInfoz> _patchViewStringInfoz = new Dictionary<int, PatchViewStringInfoz>();
        /// <summary>
        /// Holds the cached COUNTRY value for the one-argument lookup and stays -1 until SetLang
        /// runs.
        /// </summary>
        private static int m_nCountry = -1;

        public static void ParsePatchViewStringInfoz(string strTheJsonData)
        {
            // Each child of the root is one row and is read field by field below, whether the root
            // is a JSON array or an object.
            JSONNode root = JSON.Parse(strTheJsonData);

            foreach (JSONNode jNode in root.Children)
            {
                PatchViewStringInfoz temp = new PatchViewStringInfoz();
                temp.szString_GER = jNode["szString_GER"];
                temp.szString_POL = jNode["szString_POL"];
                temp.szString_POR = jNode["szString_POR"];
                temp.szString_SWE = jNode["szString_SWE"];
                temp.szString_ESP = jNode["szString_ESP"];
                temp.szString_FRA = jNode["szString_FRA"];
                temp.szString_TWN = jNode["szString_TWN"];
                temp.szString_IRI = jNode["szString_IRI"];
                temp.szString_TUR = jNode["szString_TUR"];
                temp.szString_THA = jNode["szString_THA"];
                temp.szString_ITA = jNode["szString_ITA"];
                temp.nIdx = jNode["nIdx"].AsInt;
                temp.szString_KOR = jNode["szString_KOR"];
                temp.szString_PHI = jNode["szString_PHI"];
                temp.szString_FIN = jNode["szString_FIN"];
                temp.szString_RAU = jNode["szString_RAU"];
                temp.szString_CHN = jNode["szString_CHN"];
                temp.szString_NED = jNode["szString_NED"];
                temp.szString_JPN = jNode["szString_JPN"];
                temp.szString_VIE = jNode["szString_VIE"];
                temp.szString_ENG = jNode["szString_ENG"];
                temp.szString_RUS = jNode["szString_RUS"];
                temp.szString_HUN = jNode["szString_HUN"];
                temp.szString_IND = jNode["szString_IND"];
                temp.szString_INA = jNode["szString_INA"];
                
                // Add throws ArgumentException on a repeated nIdx, so two rows sharing a key, or
                // parsing the same data twice, stops the loop there. Rows added before that point
                // stay in the dictionary.
                _patchViewStringInfoz.Add(temp.nIdx, temp);
            }
        }

        public static string GetPatchViewStringInfoz(int nTheIdx, COUNTRY nTheCountry)
        {
            // An index with no row yields string.Empty instead of throwing.
            if (_patchViewStringInfoz.TryGetValue(nTheIdx, out PatchViewStringInfoz infoz))
                return infoz.GetString(nTheCountry);
            
            return string.Empty;
        }
        
        public static string GetPatchViewStringInfoz(int nTheIdx)
        {
            // Uses the country cached by SetLang, so a later change to the saved setting has no
            // effect here until SetLang runs again.
            if (_patchViewStringInfoz.TryGetValue(nTheIdx, out PatchViewStringInfoz infoz))
                return infoz.GetString((COUNTRY)m_nCountry);
            
            return string.Empty;
        }

        public static string GetRandPatchViewStringInfoz(COUNTRY nTheCountry)
        {
            // Unity's integer Range excludes the upper bound, so the draw runs from 0 to Count - 1
            // and is used directly as a key. Every row can be reached only when the keys run from
            // 0 to Count - 1. With keys 1, 2 and 3, a draw of 0 returns string.Empty and key 3
            // never comes up. With nothing parsed, Range(0, 0) gives 0 and the result is
            // string.Empty.
            int nRand = Random.Range(0, _patchViewStringInfoz.Count);
            return GetPatchViewStringInfoz(nRand, nTheCountry);
        }

        public static void SetLang()
        {
            // Call this again after the saved language option changes.
            m_nCountry = GetLang();
        }
        
        private static int GetLang()
        {
            // A saved value wins over the system language and is returned as stored, without
            // checking that it names a COUNTRY member.
            int nRet = PlayerPrefs.GetInt(OPTION_KEY_ETC_LANGUAGE, -1);

            if (nRet == -1)
            {
                // Maps the device language to a COUNTRY value whose column GetString will read.
                // Languages without a case, such as Dutch, log a warning and fall back to US, the
                // English column, even though a NED column exists. Portuguese maps to PT and
                // Spanish to ES, and each shares a column with other countries in GetString. The
                // result is returned but not written back to PlayerPrefs, so detection repeats on
                // each call until a value is saved.
                switch (Application.systemLanguage)
                {
                    default:
                        Debug.LogWarning("Log systemLanguage default : " + Application.systemLanguage);
                        nRet = (int)COUNTRY.US;
                        break;
                    case SystemLanguage.Hungarian:
                        nRet = (int)COUNTRY.HU;
                        break;
                    case SystemLanguage.Russian:
                        nRet = (int)COUNTRY.RU;
                        break;
                    case SystemLanguage.English:
                        nRet = (int)COUNTRY.US;
                        break;
                    case SystemLanguage.French:
                        nRet = (int)COUNTRY.FR;
                        break;
                    case SystemLanguage.Spanish:
                        nRet = (int)COUNTRY.ES;
                        break;
                    case SystemLanguage.German:
                        nRet = (int)COUNTRY.DE;
                        break;
                    case SystemLanguage.Finnish:
                        nRet = (int)COUNTRY.FI;
                        break;
                    case SystemLanguage.Italian:
                        nRet = (int)COUNTRY.IT;
                        break;
                    case SystemLanguage.Polish:
                        nRet = (int)COUNTRY.PL;
                        break;
                    case SystemLanguage.Swedish:
                        nRet = (int)COUNTRY.SE;
                        break;
                    case SystemLanguage.Portuguese:
                        nRet = (int)COUNTRY.PT;
                        break;
                    case SystemLanguage.Korean:
                        nRet = (int)COUNTRY.KR;
                        break;
                    case SystemLanguage.Thai:
                        nRet = (int)COUNTRY.TH;
                        break;
                    case SystemLanguage.Turkish:
                        nRet = (int)COUNTRY.TR;
                        break;
                    case SystemLanguage.ChineseSimplified:
                        nRet = (int)COUNTRY.CN;
                        break;
                    case SystemLanguage.ChineseTraditional:
                        nRet = (int)COUNTRY.TW;
                        break;
                    case SystemLanguage.Japanese:
                        nRet = (int)COUNTRY.JP;
                        break;
                    case SystemLanguage.Vietnamese:
                        nRet = (int)COUNTRY.VN;
                        break;
                    case SystemLanguage.Indonesian:
                        nRet = (int)COUNTRY.ID;
                        break;
                    case SystemLanguage.Arabic:
                        nRet = (int)COUNTRY.AE;
                        break;

                }
            }

            return nRet;
        }
    }
}
