using UnityEngine;
using System;
using System.Collections.Generic;

namespace SSUnityGameLib
{
    /// <summary>
    /// Brings the app's resource files up to date with the resource server. InitPatcher starts the
    /// patch; it runs on the next frames, so the caller sets the SetOn* delegates right after it.
    /// The backend that fetches and stores the files is a component on the same object
    /// (SSUnityGamePatcherDummyImpl where no device plugin is); it reports back through the
    /// On* methods.
    /// </summary>
    public class SSUnityGamePatcher : SSUnitySingleton<SSUnityGamePatcher>
    {
        public delegate void deleEventPopupClosed(bool willBeLaunchOtherApp);

        /// <summary>
        /// In Unity mode, gets the server's file list (json) and returns the files to check as a
        /// json array of {checksum, url, localpath}.
        /// </summary>
        public Func<string, string> SetOnCheckToBeUpdatedFileUnity;
        /// <summary>
        /// Progress of the patch in percent, 0 to 100.
        /// </summary>
        public Action<float> SetOnDownloadStatus;
        public Action SetOnPatchComplete;
        public deleEventPopupClosed SetOnEventPopupClosed;

        private bool mUnityMode = false;
        private string mListConfig = string.Empty;
        private Dictionary<string, string> mUrlToPath = new Dictionary<string, string>();

        public void InitPatcher(string cmsId, string appId, string resourceDomain)
        {
            mListConfig = string.Empty;
            mUrlToPath.Clear();

            SSUnityGamePatcherDummyImpl impl = GetComponent<SSUnityGamePatcherDummyImpl>();
            if (impl == null)
            {
                impl = gameObject.AddComponent<SSUnityGamePatcherDummyImpl>();
            }
            impl.StartPatch(this, string.Format("{0}/filelist?cms_id={1}&app_id={2}", resourceDomain.TrimEnd('/'), cmsId, appId));
        }

        /// <summary>
        /// On, the file list goes through SetOnCheckToBeUpdatedFileUnity; off, the server's list is
        /// taken as the array of files to check.
        /// </summary>
        public void SetUnityMode(bool unityMode)
        {
            mUnityMode = unityMode;
        }

        /// <summary>
        /// The server's file list of the last patch; empty when it could not be fetched.
        /// </summary>
        public string GetListConfig()
        {
            return mListConfig;
        }

        /// <summary>
        /// The local path of the file patched from url, empty for a url the patch did not list.
        /// </summary>
        public string GetPatchFilePath(string url)
        {
            string path;
            if (mUrlToPath.TryGetValue(url, out path))
            {
                return path;
            }
            return string.Empty;
        }

        /// <summary>
        /// Shows the server's event popups, then reports them closed. The resource server has
        /// no events, so none is shown.
        /// </summary>
        public void ShowEvents()
        {
            if (SetOnEventPopupClosed != null)
            {
                SetOnEventPopupClosed(false);
            }
        }

        //-------------------------------------------------------
        //   Backend callbacks
        //-------------------------------------------------------
        public string OnListConfig(string listConfig)
        {
            mListConfig = listConfig;
            if (mUnityMode && SetOnCheckToBeUpdatedFileUnity != null)
            {
                return SetOnCheckToBeUpdatedFileUnity(listConfig);
            }
            return listConfig;
        }

        public void OnFilePatched(string url, string localPath)
        {
            mUrlToPath[url] = localPath;
        }

        public void OnDownloadStatus(float percent)
        {
            if (SetOnDownloadStatus != null)
            {
                SetOnDownloadStatus(percent);
            }
        }

        public void OnPatchComplete()
        {
            if (SetOnPatchComplete != null)
            {
                SetOnPatchComplete();
            }
        }
    }
}
