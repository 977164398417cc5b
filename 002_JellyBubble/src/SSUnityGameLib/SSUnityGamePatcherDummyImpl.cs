using UnityEngine;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace SSUnityGameLib
{
    /// <summary>
    /// The patcher's backend where no device plugin is: fetches the file list, downloads each file
    /// whose local checksum differs from the listed one into the app's data folder, and reports
    /// to SSUnityGamePatcher as the plugin would.
    /// </summary>
    public class SSUnityGamePatcherDummyImpl : MonoBehaviour
    {
        public void StartPatch(SSUnityGamePatcher patcher, string listUrl)
        {
            StartCoroutine(Patch(patcher, listUrl));
        }

        private IEnumerator Patch(SSUnityGamePatcher patcher, string listUrl)
        {
            WWW www = new WWW(listUrl);
            yield return www;

            if (www.error != null)
            {
                Debug.Log(string.Format("[Patcher] file list failed: {0}", www.error));
                patcher.OnListConfig(string.Empty);
                patcher.OnPatchComplete();
                yield break;
            }

            // Each entry: {checksum, url, localpath}.
            JArray files = JArray.Parse(patcher.OnListConfig(www.text));
            string patchDir = Path.Combine(Application.persistentDataPath, "patch");
            Directory.CreateDirectory(patchDir);

            patcher.OnDownloadStatus(0f);
            for (int i = 0; i < files.Count; i++)
            {
                string url = files[i]["url"].Value<string>();
                string localPath = Path.Combine(patchDir, files[i]["localpath"].Value<string>());

                if (!Md5Of(localPath).Equals(files[i]["checksum"].Value<string>()))
                {
                    WWW file = new WWW(url);
                    yield return file;

                    // A failed download leaves the old file, which the caller's check then finds.
                    if (file.error == null)
                    {
                        File.WriteAllBytes(localPath, file.bytes);
                    }
                    else
                    {
                        Debug.Log(string.Format("[Patcher] {0} failed: {1}", url, file.error));
                    }
                }
                patcher.OnFilePatched(url, localPath);
                patcher.OnDownloadStatus(100f * (i + 1) / files.Count);
            }

            patcher.OnPatchComplete();
        }

        private static string Md5Of(string path)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(File.ReadAllBytes(path));
                return System.BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
