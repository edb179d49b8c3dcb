// Stand-in for Unity's assets, rendering and downloads: Resources, TextAsset, Sprite, Material,
// Shader, RenderTexture, Graphics, WWW and the math types the scripts use. There is no renderer:
// Blit only records what was drawn into the destination.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    /// <summary>Loads from the Resources folder beside the program, by name without extension.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string szDir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string szFile = Directory.Exists(szDir) ? Directory.GetFiles(szDir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (szFile == null)
                return null;
            // Any T other than Sprite gets a TextAsset, so a request for another asset type comes
            // back null after the cast. The Sprite holds no image data, unlike Unity, which loads
            // the asset of the requested type.
            Object pAsset = typeof(T) == typeof(Sprite) ? new Sprite() : new TextAsset(File.ReadAllBytes(szFile));
            pAsset.name = Path.GetFileName(path);
            return pAsset as T;
        }

        public static Object Load(string path) => Load<Object>(path);
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public override string ToString() => text;
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, Vector4> m_dicVectors = new System.Collections.Generic.Dictionary<string, Vector4>();
        public void SetVector(string name, Vector4 value) => m_dicVectors[name] = value;
        public Vector4 GetVector(string name) => m_dicVectors.TryGetValue(name, out Vector4 v) ? v : default;
    }

    /// <summary>Global shader keywords.</summary>
    public static class Shader
    {
        private static readonly System.Collections.Generic.HashSet<string> s_setKeywords = new System.Collections.Generic.HashSet<string>();
        public static void EnableKeyword(string keyword) => s_setKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_setKeywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => s_setKeywords.Contains(keyword);
    }

    public class RenderTexture : Object
    {
        /// <summary>What Graphics.Blit last drew into this texture, and through which material.</summary>
        public RenderTexture drawnFrom { get; internal set; }
        public Material drawnWith { get; internal set; }
    }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            // A null dest throws here, while Unity's Blit draws to the screen for a null
            // destination. No shader runs and no pixels change.
            dest.drawnFrom = source;
            dest.drawnWith = mat;
        }
    }

    /// <summary>Downloads on a worker through WebRequest, so the system proxy setting applies.</summary>
    public class WWW : IDisposable
    {
        private readonly Task<byte[]> m_pDownload;
        private float m_fProgress;

        public WWW(string url) { m_pDownload = Task.Run(() => Download(url)); }

        public bool isDone => m_pDownload.IsCompleted;
        public float progress => isDone ? 1f : m_fProgress;
        /// <summary>Empty when the download failed; the failure is written to standard error.</summary>
        public byte[] bytes => m_pDownload.Result;
        /// <summary>Null, or why the download failed.</summary>
        public string error { get; private set; }

        /// <summary>
        /// Does nothing in this stub, so the download keeps running, unlike Unity's WWW, whose
        /// Dispose aborts it.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s, Encoding e) => HttpUtility.UrlEncode(s, e);

        private byte[] Download(string szUrl)
        {
            try
            {
                using (WebResponse pResponse = WebRequest.Create(szUrl).GetResponse())
                using (Stream pStream = pResponse.GetResponseStream())
                using (MemoryStream pBuffer = new MemoryStream())
                {
                    byte[] arrChunk = new byte[16384];
                    int nRead;
                    while ((nRead = pStream.Read(arrChunk, 0, arrChunk.Length)) > 0)
                    {
                        pBuffer.Write(arrChunk, 0, nRead);
                        if (pResponse.ContentLength > 0)
                            m_fProgress = (float)pBuffer.Length / pResponse.ContentLength;
                    }
                    return pBuffer.ToArray();
                }
            }
            catch (WebException ex)
            {
                error = ex.Message;
                Console.Error.WriteLine("WWW " + szUrl + ": " + ex.Message);
                return Array.Empty<byte>();
            }
        }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => System.Random.Shared.Next(min, Math.Max(min, max));
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>Rotates the vector: v + 2w(q x v) + 2 q x (q x v).</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float cx = q.y * v.z - q.z * v.y, cy = q.z * v.x - q.x * v.z, cz = q.x * v.y - q.y * v.x;
            return new Vector3(
                v.x + 2f * (q.w * cx + q.y * cz - q.z * cy),
                v.y + 2f * (q.w * cy + q.z * cx - q.x * cz),
                v.z + 2f * (q.w * cz + q.x * cy - q.y * cx));
        }
    }
}
