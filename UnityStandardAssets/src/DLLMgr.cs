/*
 * Decrypts encrypted assembly files from the app's persistent data folder and loads them into the
 * running process, keeping each loaded Assembly in a dictionary keyed by the name it was loaded
 * under, so LoadType can later fetch types by that name. A lazily created singleton holds that
 * dictionary and a password built from two MD5 hashes, which the constructor hands to the
 * decryptor before any load can happen. Loading runs either on a worker thread that fires a
 * callback when it finishes, or as a float iterator that the caller steps through. OnDestroy
 * clears the dictionary and marks the manager as quit, after which every static entry point
 * returns null or does nothing.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/**
 * @brief   DLL Manager class.\n
 *          - Initialize : this class does decoding & loading DLL 
 *            to memory
 */
public class DLLMgr
{
    /// <summary>
    /// Signature of the completion callback for the threaded load; it takes no arguments and is
    /// invoked on the worker thread, not the thread that started the load.
    /// </summary>
    public delegate void DLLMgrDele();

    private DLLMgr()
    {
        m_dicAssembly = new Dictionary<string, Assembly>();

        // Both keys are hashed and interleaved into a 16-character hex string by GetMd5Hash, and
        // that string is the password used for every later Decrypt call.
        m_szPassWord = GetMd5Hash(
            "KEY1_PLACEHOLDER",
            "KEY2_PLACEHOLDER");

        // Installs an empty error handler only when none is set, so a handler assigned elsewhere
        // is kept.
        if (Packer.Zip.OnErr == null)
            Packer.Zip.OnErr = (s) => { };

        // Setting the password here means it is in place before any load, because every load path
        // first reaches the constructor through Instance.
        H2Cryptor.Cryptor.SetPassword(m_szPassWord);
    }

    private static DLLMgr Instance
    {
        get
        {
            // The quit flag is never cleared, so after Destroy no new instance is created and all
            // callers get null.
            if (m_bApplicationQuit)
                return null;

            if (m_pInstance == null)
            {
                m_pInstance = new DLLMgr();
            }

            return m_pInstance;
        }
    }

    private string m_szPassWord { get; set; }
    private string m_szPersistentDataPath { get; set; }

    /// <summary>
    /// Finalization also runs Destroy, which sets the same static quit flag and clears the static
    /// instance.
    /// </summary>
    ~DLLMgr()
    {
        Destroy();
    }

    /**
     * @brief   Destroy
     */
    private void Destroy()
    {
        Debug.Log("Destroy DLLMgr");
        m_dicAssembly.Clear();

        // From here on Instance returns null, so LoadDLL, LoadType and OnDestroy all return early.
        m_bApplicationQuit = true;
        m_pInstance = null;
    }

    /**
     * @brief   Final release
     */
    public static void OnDestroy()
    {
        // If no manager exists yet, this read creates one, which Destroy then clears at once while
        // setting the quit flag.
        if (Instance == null)
            return;

        Instance.Destroy();
    }

    // <summary> Load DLLs on a thread </summary>
    public static void LoadDLL(DLLMgr.DLLMgrDele deleTheLoadDLL, string szThePersistentDataPath)
    {
        if (Instance == null)
            return;

        // Returns as soon as the worker thread is started; completion is signalled only through
        // the callback.
        Instance._LoadDLL(deleTheLoadDLL, szThePersistentDataPath);
    }

    public static IEnumerator<float> LoadDLL()
    {
        if (Instance == null)
            return null;

        // Only the iterator is returned; no file is read until the caller advances it, each
        // MoveNext running up to the next yield.
        return Instance._LoadDLL();
    }

    private IEnumerator<float> _LoadDLL()
    {
        Debug.Log("Dll Coruntine start");
        // A coroutine runs on the main thread and reads the path itself; the thread is handed it.
        m_szPersistentDataPath = Application.persistentDataPath;

        // Each yield hands control back to the caller, so one file is loaded per step.
        yield return 0.0f;
        LoadDLLFromFile("ch.sycoforge.Decal.gdl");

        yield return 0.0f;
        LoadDLLFromFile("ch.sycoforge.Logging.gdl");

        yield return 0.0f;
        LoadDLLFromFile("ch.sycoforge.Unity.Runtime.gdl");

        {
            // Twenty empty steps before and after each of these loads spread the heavier files
            // across more steps of the caller's loop.
            for (int i = 0; i < 20; i++)
            {
                yield return 0.0f;
            }

            LoadDLLFromFile("_MissionLib.gdl");
            for (int i = 0; i < 20; i++)
            {
                yield return 0.0f;
            }

            LoadDLLFromFile("_Preset.gdl");
            for (int i = 0; i < 20; i++)
            {
                yield return 0.0f;
            }

            LoadDLLFromFile("H2OBox.gdl");
            for (int i = 0; i < 20; i++)
            {
                yield return 0.0f;
            }

            LoadDLLFromFile("H2OBoxData.gdl");
            for (int i = 0; i < 20; i++)
            {
                yield return 0.0f;
            }

            LoadDLLFromFile("InfozLib.gdl");
            for (int i = 0; i < 20; i++)
            {
                yield return 0.0f;
            }

            LoadDLLFromFile("HIS2.gdl");
            for (int i = 0; i < 20; i++)
            {
                yield return 0.0f;
            }
        }

        yield return 0.0f;
        LoadDLLFromFile("Pathfinding.ClipperLib.gdl");

        yield return 0.0f;
        LoadDLLFromFile("Pathfinding.Ionic.Zip.Reduced.gdl");

        yield return 0.0f;
        LoadDLLFromFile("Pathfinding.Poly2Tri.gdl");

        yield return 0.0f;
        LoadDLLFromFile("MsgPack.gdl");

        yield return 0.0f;
        LoadDLLFromFile("SuperSocket.ClientEngine.gdl");

        yield return 0.0f;
        LoadDLLFromFile("SuperSocket.ProtoBase.gdl");

        yield return 0.0f;
        LoadDLLFromFile("ZeroFormatter.gdl");

        yield return 0.0f;
        LoadDLLFromFile("ZeroFormatter.Interfaces.gdl");

        // A final step after the last load lets the caller see one more value before the iterator
        // ends.
        yield return 0.0f;
    }

    private void _LoadDLL(DLLMgr.DLLMgrDele deleTheLoadDLL, string szThePersistentDataPath)
    {
        // Both fields must be set before the thread starts, because the thread reads them instead
        // of taking parameters.
        m_deleLoadDLL = deleTheLoadDLL;
        m_szPersistentDataPath = szThePersistentDataPath;

        System.Threading.ThreadStart pTheThreadStart = new System.Threading.ThreadStart(_LoadDLL_Thread);
        System.Threading.Thread pTheThread = new System.Threading.Thread(pTheThreadStart);
        // The thread is neither joined nor kept, so this call never blocks the caller.
        pTheThread.Start();
    }

    private void _LoadDLL_Thread()
    {
        Debug.Log("Dll Thread start");

        // Files are loaded strictly in this order on the one thread, and a failure in one is
        // logged without stopping the rest.
        LoadDLLFromFile("ch.sycoforge.Decal.gdl");
        LoadDLLFromFile("ch.sycoforge.Logging.gdl");
        LoadDLLFromFile("ch.sycoforge.Unity.Runtime.gdl");
        LoadDLLFromFile("Packer.gdl");
        LoadDLLFromFile("PatchLib.gdl");
        LoadDLLFromFile("_MissionLib.gdl");
        LoadDLLFromFile("_Preset.gdl");
        LoadDLLFromFile("H2OBox.gdl");
        LoadDLLFromFile("H2OBoxData.gdl");
        LoadDLLFromFile("InfozLib.gdl");
        LoadDLLFromFile("HIS2.gdl");
        LoadDLLFromFile("Pathfinding.ClipperLib.gdl");
        LoadDLLFromFile("Pathfinding.Ionic.Zip.Reduced.gdl");
        LoadDLLFromFile("Pathfinding.Poly2Tri.gdl");
        LoadDLLFromFile("MsgPack.gdl");
        LoadDLLFromFile("SuperSocket.ClientEngine.gdl");
        LoadDLLFromFile("SuperSocket.ProtoBase.gdl");
        LoadDLLFromFile("ZeroFormatter.gdl");
        LoadDLLFromFile("ZeroFormatter.Interfaces.gdl");
        LoadDLLFromFile("UDP.gdl");

        // Reached after all twenty files have been attempted, whether or not each one loaded,
        // because LoadDLLFromFile catches its own exceptions.
        if (m_deleLoadDLL != null)
            m_deleLoadDLL();
    }

    private void LoadDLLFromFile(string szTheFileName)
    {
        Debug.LogFormat("Load DLL : {0}", szTheFileName);
        byte[] byteTheDLL = null;
        // With a persistent path of "/data" and the name "HIS2.gdl", the format yields
        // "/data/res/HIS2.gdl".
        string szTheDLLPath = string.Format(HIS2_RES_PATH, m_szPersistentDataPath, szTheFileName);
        // A file that is missing or cannot be loaded is reported, and the next one is loaded.
        try
        {
            using (FileStream pTheStream = new FileStream(szTheDLLPath, FileMode.Open, FileAccess.Read))
            {
                // The whole file is read into one array sized from the stream length, which is
                // cast to int for Read.
                byteTheDLL = new byte[pTheStream.Length];
                pTheStream.Read(byteTheDLL, 0, (int)pTheStream.Length);
                // The decrypted bytes are stored under the file name including ".gdl", so LoadType
                // must be called with that same name, such as "HIS2.gdl".
                LoadAssembly(szTheFileName, H2Cryptor.Cryptor.Decrypt(byteTheDLL));
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(string.Format("Load DLL failed : {0}\n{1}", szTheFileName, ex));
        }
    }

    // privates_ :
    private const string HIS2_DLL_RES = "res/HIS2.res";
    /// <summary>
    /// Placeholder 0 is the persistent data folder and 1 is the file name.
    /// </summary>
    private const string HIS2_RES_PATH = "{0}/res/{1}";

    /// <summary>
    /// Loads named entries from an in-memory archive one at a time, yielding a rising fraction from
    /// 0 to 1 that a caller can show as progress.
    /// </summary>
    private IEnumerator<float> LoadDLLFromBytez(byte[] byteTheDLLz)
    {
        using (Packer.Zip pTheRes = new Packer.Zip(byteTheDLLz, string.Empty))
        {
            // When the archive fails to open, the iterator ends at once without ever yielding 1.0.
            if (!pTheRes.isOpen)
                yield break;

            string szTempDLLName = string.Empty;

            szTempDLLName = "ch.sycoforge.Decal.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.0f;

            szTempDLLName = "ch.sycoforge.Device.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.03f;

            szTempDLLName = "ch.sycoforge.Imaging.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.06f;

            szTempDLLName = "ch.sycoforge.Imaging.Unity.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.09f;

            szTempDLLName = "ch.sycoforge.Interop.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.12f;

            szTempDLLName = "ch.sycoforge.Logging.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.15f;

            szTempDLLName = "ch.sycoforge.Types.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.18f;

            szTempDLLName = "ch.sycoforge.Unity.TextureUtil.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.2f;

            szTempDLLName = "ch.sycoforge.Util.Attributes.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.25f;

            szTempDLLName = "_MissionLib.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.3f;

            szTempDLLName = "_Preset.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.35f;

            szTempDLLName = "H2OBox.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.4f;

            szTempDLLName = "H2OBoxData.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.45f;

            szTempDLLName = "HIS2.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.5f;

            szTempDLLName = "InfozLib.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.55f;

            szTempDLLName = "Pathfinding.ClipperLib.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.6f;

            szTempDLLName = "Pathfinding.Ionic.Zip.Reduced.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.65f;

            szTempDLLName = "Pathfinding.Poly2Tri.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.7f;

            szTempDLLName = "MsgPack.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.75f;

            szTempDLLName = "SuperSocket.ClientEngine.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.8f;

            szTempDLLName = "SuperSocket.ProtoBase.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.85f;

            szTempDLLName = "ZeroFormatter.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.9f;

            szTempDLLName = "ZeroFormatter.Interfaces.dll";
            LoadAssembly(szTempDLLName, pTheRes.GetFile(szTempDLLName));
            yield return 0.95f;
        }

        // Yielded after the archive is disposed, so 1.0 marks the end of the whole sequence.
        yield return 1.0f;
    }

    /// <summary>
    /// Add or replace: a name seen again overwrites the earlier assembly under that key.
    /// </summary>
    private void LoadAssembly(string szTheName, byte[] byteTheAssembly)
    {
        if (!m_dicAssembly.ContainsKey(szTheName))
            m_dicAssembly.Add(szTheName, null);
        // The key is added before Assembly.Load runs, so if loading throws, the name stays in the
        // dictionary with a null value, which LoadTypeFromAssembly treats as having no types.
        m_dicAssembly[szTheName] = Assembly.Load(byteTheAssembly);
    }

    /// <summary>
    /// Reads a whole file and returns its decrypted bytes, or null when the manager has already
    /// been destroyed.
    /// </summary>
    private static byte[] GetDecryptData(string szTheResPath)
    {
        if (Instance == null)
            return null;

        byte[] byteTheRes = null;
        using (System.IO.FileStream pTheStream = new System.IO.FileStream(szTheResPath, FileMode.Open, FileAccess.Read))
        {
            byteTheRes = new byte[pTheStream.Length];
            pTheStream.Read(byteTheRes, 0, (int)pTheStream.Length);
        }
        if (byteTheRes == null)
            return null;

        // byte 단위의 data decoding 즉 byteData = decoding(encoding data)
        return H2Cryptor.Cryptor.Decrypt(byteTheRes);
    }

    // Parameterized Load Type :

    public static System.Type LoadType(string szTheDLLName, string szTheTypeName)
    {
        if (Instance == null)
            return null;

        // Returns null both after destruction and when the name or type is not found.
        return Instance.LoadTypeFromAssembly(szTheDLLName, szTheTypeName);
    }

    /**
     * @brief       Load Assembly from res file
     * @param       szTheDLLName [IN] : DLL name
     * @param       szTheResPath [IN] : Res path
     * @return      bool : 
     */
    private bool LoadDLLFromRes(string szTheDLLName, string szTheResPath)
    {
        // Opens the archive file, pulls one entry by name and loads it as an assembly under that
        // same name.
        using (FileStream pResStream = new FileStream(szTheResPath, FileMode.Open, FileAccess.Read))
        {
            byte[] byteTheDLL = null;
            using (Packer.Zip pTheRes = new Packer.Zip(pResStream, string.Empty))
            {
                if (pTheRes.isOpen)
                {
                    // When the archive does not open, byteTheDLL stays null and
                    // Assembly.Load(null) throws, leaving a null entry for this name.
                    byteTheDLL = pTheRes.GetFile(szTheDLLName);
                }
            }
            if (!m_dicAssembly.ContainsKey(szTheDLLName))
                m_dicAssembly.Add(szTheDLLName, null);
            m_dicAssembly[szTheDLLName] = Assembly.Load(byteTheDLL);
        }

        // The result reports only whether a non-null assembly ended up stored under the name.
        if (m_dicAssembly[szTheDLLName] == null)
            return false;

        return true;
    }

    /**
     * @brief   Load type from assembly
     * @param   szTheDLLName [IN]   DLL名
     * @param   szTheTypeName [IN]  クラス名
	 * @return  System.Type : 取得したクラスのタイプ
     */
    private System.Type LoadTypeFromAssembly(string szTheDLLName, string szTheTypeName)
    {
        // The name must match the key used at load time exactly, including its extension.
        if (!m_dicAssembly.ContainsKey(szTheDLLName))
            return null;
        // Assembly.GetType returns null when the assembly has no type with that full,
        // namespace-qualified name.
        return m_dicAssembly[szTheDLLName]?.GetType(szTheTypeName);
    }

    /**
     * @brief       Get MD5 Hash
     * @param       szTheKey1 : key 1
     * @param       szTheKey2 : key 2
     * @return      string : encryped pw
     */
    private string GetMd5Hash(string szTheKey1, string szTheKey2)
    {
        // Both keys are hashed with the same MD5 instance, each producing a 16-byte digest.
        MD5 pMD5 = MD5.Create();

        byte[] byteData = pMD5.ComputeHash(Encoding.Default.GetBytes(szTheKey1));
        byte[] byteData2 = pMD5.ComputeHash(Encoding.Default.GetBytes(szTheKey2));

        // Both digests are 16 bytes long, so the loop runs 16 times.
        int iTheDataCount = Mathf.Min(byteData.Length, byteData2.Length);

        StringBuilder sb = new StringBuilder();

        for (int inum_ = 0; inum_ < iTheDataCount; ++inum_)
        {
            // Each pass appends two hex digits from the first digest and then two from the second,
            // building 64 characters in all.
            sb.Append(byteData[inum_].ToString("x2"));
            sb.Append(byteData2[inum_].ToString("x2"));
        }
        // Characters 8 to 23 are kept, which are the hex digits of bytes 2 to 5 from each digest,
        // giving a 16-character password.
        return sb.ToString().Substring(8, 16);
    }

    /// <summary>
    /// Static so that it outlives the instance and keeps Instance from rebuilding the manager after
    /// Destroy.
    /// </summary>
    private static bool m_bApplicationQuit = false;
    private static DLLMgr m_pInstance;

    // <summary>
    // Assembly dictionary
    // Key : file name
    // Value : loaded assembly
    // </summary>
    private Dictionary<string, Assembly> m_dicAssembly;

    /// <summary>
    /// Set by the threaded LoadDLL and invoked once at the end of the worker thread.
    /// </summary>
    private DLLMgrDele m_deleLoadDLL;
}
