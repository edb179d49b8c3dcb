/*
 * Wraps a SharpZipLib ZipFile so an archive can be opened from a path, a FileStream or a byte
 * array, with an optional password. Each constructor sets the library-wide ZipStrings.CodePage to
 * the system default before opening. On failure it reports through the static OnErr callback and
 * leaves zf null, which isOpen exposes. GetFile reads one entry fully into memory. ExtractAllTo
 * writes every file entry under a target directory. Dispose closes the archive, and the finalizer
 * calls it too.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Packer {
    //压缩
    public class Zip : IDisposable {
        //压缩文件 
        ZipFile zf;

        #region 是否打开了文件

        /// <summary>
        /// 是否打开了文件
        /// </summary>
        public bool isOpen => zf != null;

        #endregion

        #region 释放

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose() {
            // The null check and the reset below make repeated Dispose calls, including the
            // finalizer's, harmless, and isOpen becomes false afterwards.
            if (zf != null) {
                zf.Close();
            }
            zf = null;
        }

        #endregion

        //记录异常信息
        public static Action<string> OnErr;

        #region 压缩文件

        /// <summary>
        /// 压缩文件构造函数
        /// </summary>
        /// <param name="strTheZipFilePath">压缩文件的路径</param>
        /// <param name="strThePassword">解压密码</param>
        public Zip(string strTheZipFilePath, string strThePassword = "") {
            try {
                // CodePage is static, so this setting applies to every ZipFile in the process; it
                // is set before opening so entry names are decoded with the system default code
                // page.
                ZipStrings.CodePage = System.Text.Encoding.Default.CodePage;
                //打开压缩文件
                zf = new ZipFile(strTheZipFilePath);
            } catch (Exception ex) {
                OnErr?.Invoke(ex.ToString());
                // Returning here skips the password step because zf is null; callers should check
                // isOpen.
                return;
            }
            // An empty password leaves the archive's Password unset.
            if (strThePassword.Length > 0) {
                zf.Password = strThePassword;
            }
        }

        /// <summary>
        /// 压缩文件构造函数
        /// </summary>
        /// <param name="TheZipFileStream">压缩文件的文件流</param>
        /// <param name="strThePassword">解压密码</param>
        public Zip(FileStream TheZipFileStream, string strThePassword = "") {
            try {
                ZipStrings.CodePage = System.Text.Encoding.Default.CodePage;
                //打开压缩文件
                zf = new ZipFile(TheZipFileStream);
            } catch (Exception ex) {
                OnErr?.Invoke(ex.ToString());
                return;
            }
            if (strThePassword.Length > 0) {
                zf.Password = strThePassword;
            }
        }

        /// <summary>
        /// 压缩文件构造函数
        /// </summary>
        /// <param name="TheZipData">压缩文件数据</param>
        /// <param name="strThePassword">解压密码</param>
        public Zip(byte[] TheZipData, string strThePassword = "") {
            try {
                // A null array throws here inside the try, so it is reported through OnErr like
                // any other open failure.
                Stream TheZipDataStream = new MemoryStream(TheZipData);
                ZipStrings.CodePage = System.Text.Encoding.Default.CodePage;
                //打开压缩文件
                zf = new ZipFile(TheZipDataStream);
            } catch (Exception ex) {
                OnErr?.Invoke(ex.ToString());
                return;
            }
            if (strThePassword.Length > 0) {
                zf.Password = strThePassword;
            }
        }

        #endregion

        #region 析构函数

        ~Zip() {
            Dispose();
        }

        #endregion

        #region 将stream读入到byte[]

        /// <summary>
        /// 将stream读入到byte[]
        /// </summary>
        /// <param name="input">stream</param>
        /// <returns>byte[]</returns>
        internal static byte[] ReadFully(Stream input) {
            // Reads in 16 KB chunks until Read returns zero, so the whole remaining stream ends up
            // in the returned array.
            byte[] buffer = new byte[16384];
            using (MemoryStream ms = new MemoryStream()) {
                while (true) {
                    int read = input.Read(buffer, 0, buffer.Length);
                    if (read <= 0) {
                        return ms.ToArray();
                    }
                    ms.Write(buffer, 0, read);
                }
            }
        }

        #endregion

        #region 获取文件

        /// <summary>
        /// 获取文件
        /// </summary>
        /// <param name="strTheFileName">文件在压缩包内的路径和文件名</param>
        /// <returns>文件数据</returns>
        public byte[] GetFile(string strTheFileName) {
            // The name is lower-cased, backslashes become slashes, and at most one leading dot and
            // then one leading slash are removed, e.g. ".\\Data\\A.txt" becomes "./data/a.txt" and
            // then "data/a.txt".
            string strFileName = strTheFileName.ToLower().Replace("\\", "/");
            if (strFileName.IndexOf(".") == 0) {
                strFileName = strFileName.Substring(1);
            }
            if (strFileName.IndexOf("/") == 0) {
                strFileName = strFileName.Substring(1);
            }
            try {
                //找到文件
                ZipEntry TheEntry = zf.GetEntry(strFileName);
                // A missing entry returns null without calling OnErr, unlike a read failure.
                if (TheEntry == null) {
                    return null;
                }
                // The stream decrypts with the Password set in the constructor; a wrong password
                // throws and lands in the catch.
                Stream TheInputStream = zf.GetInputStream(TheEntry);
                if (TheInputStream != null) {
                    return ReadFully(TheInputStream);
                }
            } catch (Exception ex) {
                OnErr?.Invoke(ex.ToString());
                return null;
            }
            return null;
        }

        #endregion

        #region 解压全部文件到目录

        /// <summary>
        /// 解压全部文件到目录
        /// </summary>
        /// <param name="strTheToPath">解压到此目录</param>
        /// <returns>是否解压成功</returns>
        public bool ExtractAllTo(string strTheToPath) {
            if (zf == null) {
                return false;
            }
            // A null or empty target resolves to the current directory, so basePath is always
            // absolute.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(strTheToPath) ? "." : strTheToPath);
            // The trailing separator keeps the prefix check below from accepting a sibling, e.g.
            // base "C:\out\" does not match "C:\out2\x".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
                basePath += Path.DirectorySeparatorChar;
            }
            // An entry that cannot be read or written (a wrong password, a damaged archive) is
            // reported through OnErr and the extraction stops with false.
            try {
                foreach (ZipEntry zipEntry in zf) {
                    if (zipEntry.IsFile) {
                        //找到一个文件
                        string name = zipEntry.Name;
                        // The written path uses the target as given, while the check below uses
                        // the resolved basePath; both resolve against the same current directory.
                        string fileFullName = Path.Combine(strTheToPath ?? string.Empty, name);
                        string entryFullPath = Path.GetFullPath(Path.Combine(basePath, name));
                        // Entries whose names resolve outside the target, such as "../x", are
                        // reported and skipped while extraction goes on.
                        if (!entryFullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) {
                            OnErr?.Invoke("Entry path is outside the target directory: " + name);
                            continue;
                        }
                        Stream zipStream = zf.GetInputStream(zipEntry);
                        //根据文件夹名称创建文件夹
                        string directoryName = Path.GetDirectoryName(fileFullName);
                        byte[] buffer = new byte[4096];//4k缓冲
                        // For an entry at the root with an empty target, GetDirectoryName yields
                        // an empty string and no directory is created.
                        if (directoryName.Length > 0) {
                            Directory.CreateDirectory(directoryName);
                        }
                        using (FileStream streamWriter = File.Create(fileFullName)) {
                            StreamUtils.Copy(zipStream, streamWriter, buffer);
                        }
                    }
                }
            } catch (Exception ex) {
                OnErr?.Invoke(ex.ToString());
                return false;
            }
            // True even when entries were skipped by the path check above.
            return true;
        }

        #endregion
    }
}
