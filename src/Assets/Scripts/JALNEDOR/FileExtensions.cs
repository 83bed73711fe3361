/*
 * Reads and writes small text files under a base directory that is resolved once. That directory
 * is the Android external storage path followed by the company name and application identifier, or
 * Application.persistentDataPath when that lookup fails or yields nothing. CreateFile makes any
 * missing folder, then replaces or appends to the file, and logs failures through ErrorLog before
 * returning null. WriteTextFile and ReadTextFile put BasePath in front of the given path and make
 * sure it carries a .txt suffix before using it.
 */
using System.IO;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// ファイル拡張メソッド管理
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// ログ出力メソッド
        /// </summary>
        private static System.Action<string, string, System.Exception> ErrorLog = (string _title, string _path, System.Exception _exception) =>
        {
            // Adds hints to each message that storage permission or the external write-access
            // player setting may be missing.
            Debug.Log(_title
            + "\nPath : " + _path
            + "\nException : " + _exception
            + "\nパーミッションを許可していない可能性があります"
            + "\nOtherSettingsのWriteAccessがExternal(SDCard)になっていない可能性があります");
        };

        /// <summary>
        /// パス
        /// </summary>
        private static string _basePath = string.Empty;
        /// <summary>
        /// Computed on first read and cached in a static field, so the choice between external
        /// storage and persistentDataPath holds for the rest of the session.
        /// </summary>
        public static string BasePath
        {
            get
            {
                if (string.IsNullOrEmpty(_basePath))
                {
                    try
                    {
                        using (AndroidJavaClass android = new AndroidJavaClass("android.os.Environment"))
                        {
                            using (AndroidJavaObject path = android.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
                            {
                                _basePath = path.Call<string>("getPath");
                            }
                        }
                    }
                    catch (System.Exception exception)
                    {
                        // Any exception from the Java lookup is logged and leaves _basePath empty,
                        // so the fallback below is used.
                        ErrorLog("外部ストレージ取得失敗", "android.os.Environment", exception);
                    }
                    if (string.IsNullOrEmpty(_basePath))
                    {
                        _basePath = Application.persistentDataPath;
                    }
                    else
                    {
                        // The company and identifier folders are added only on the external path;
                        // the fallback path is used as is.
                        _basePath += "/" + Application.companyName + "/" + Application.identifier;
                    }
                }
                return _basePath;
            }
        }

        /// <summary>
        /// ファイル作成
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static FileStream CreateFile(string path)
        {
            // Defaults to force, so an existing file is deleted and created anew.
            return CreateFile(path, true);
        }

        /// <summary>
        /// ファイル作成
        /// </summary>
        /// <param name="path"></param>
        /// <param name="force"></param>
        /// <returns></returns>
        public static FileStream CreateFile(string path, bool force)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // A failure to make the folder is logged and returns null before the file is touched.
            string directoryPath = Path.GetDirectoryName(path);
            if (!Directory.Exists(directoryPath))
            {
                try
                {
                    Directory.CreateDirectory(directoryPath);
                }
                catch (System.Exception exception)
                {
                    ErrorLog("フォルダ作成失敗", directoryPath, exception);
                    return null;
                }
            }
            FileStream fileStream = null;
            System.Func<FileStream> create = () =>
            {
                try
                {
                    return File.Create(path);
                }
                catch (System.Exception exception)
                {
                    ErrorLog("ファイル作成失敗", path, exception);
                    return null;
                }
            };
            // With force, a failed delete leaves fileStream null. Without force, the existing file
            // is opened in Append mode, so writes go after its current end. The caller owns the
            // returned stream and must close it.
            if (File.Exists(path))
            {
                if (force)
                {
                    bool delete = false;
                    try
                    {
                        File.Delete(path);
                        delete = true;
                    }
                    catch (System.Exception exception)
                    {
                        ErrorLog("ファイル削除失敗", path, exception);
                    }
                    if (delete)
                    {
                        fileStream = create();
                    }
                }
                else
                {
                    try
                    {
                        fileStream = File.Open(path, FileMode.Append);
                    }
                    catch (System.Exception exception)
                    {
                        ErrorLog("ファイルオープン失敗", path, exception);
                    }
                }
            }
            else
            {
                fileStream = create();
            }
            return fileStream;
        }

        /// <summary>
        /// テキストファイルを書き込む
        /// </summary>
        /// <param name="path"></param>
        /// <param name="text"></param>
        public static void WriteTextFile(string path, string text)
        {
            // A null text writes an empty file.
            if (text == null)
            {
                text = string.Empty;
            }
            path = BasePath + "/" + path;
            // The check looks for ".txt" anywhere in the path: "name" becomes "name.txt", while
            // "GenerateId.txt" and also "a.txt.bak" get no suffix.
            if (!path.Contains(".txt"))
            {
                path += ".txt";
            }
            Debug.Log("FileExtensions.WriteTextFile(string path, string text) Path : " + path);
            // CreateFile is used here only to make the folders and a fresh file. Its stream is
            // closed at once, and a StreamWriter with append false writes the content. If
            // CreateFile returns null, nothing is written and the caller gets no signal.
            FileStream fs = CreateFile(path);
            if (fs != null)
            {
                fs.Close();
                using (var sw = new StreamWriter(path, false))
                {
                    int length = text.Length;
                    for (int i = 0; i < length; i++)
                    {
                        // Writing one char at a time gives the same file content as writing the
                        // whole string.
                        sw.Write(text[i]);
                    }
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// テキストファイルを読み込む
        /// </summary>
        /// <param name="path"></param>
        public static string ReadTextFile(string path)
        {
            path = BasePath + "/" + path;
            if (!path.Contains(".txt"))
            {
                path += ".txt";
            }
            Debug.Log("FileExtensions.ReadTextFile(string path) Path : " + path);
            // A missing file and an empty file both return an empty string.
            if (File.Exists(path))
            {
                string text = string.Empty;
                using (var sr = new StreamReader(path))
                {
                    text = sr.ReadToEnd();
                    sr.Close();
                }
                // Logs the whole content that was read.
                Debug.Log(text);
                return text;
            }
            return string.Empty;
        }
    }
}
