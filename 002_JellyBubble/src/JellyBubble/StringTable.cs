/*
 * Loads localized UI strings and an optional forbidden-word list from protobuf data into two
 * uid-keyed dictionaries, then serves lookups by uid or by string key. Load picks a language code
 * from the device language. It reads either a downloaded file or a bundled resource, depending on
 * the app setting, and falls back to English when the localized data is absent. String keys are
 * first mapped to a uid by the game data manager, and a uid of zero is treated as not found. The
 * shared instance is created and loaded on first access.
 */
using UnityEngine;
using System.Collections.Generic;
using Protocol;

namespace JellyBubble
{
	public class StringTable
	{
        public StringTable()
        {
            Load();
        }

        /// <summary>
        /// Both tables are cleared first so that Load can run again on the same instance without
        /// Dictionary.Add failing on uids that are already present.
        /// </summary>
        public void Load()
        {
            mStringTable.Clear();
            mForbiddenStringTable.Clear();

            // Any device language not listed below keeps "en". For example, Spanish reads
            // string.en and Korean reads string.ko. Chinese maps to "ch", so the data files must
            // use that code.
            string languageCode = "en";

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean: languageCode = "ko"; break;
                case SystemLanguage.Japanese: languageCode = "ja"; break;
                case SystemLanguage.Chinese: languageCode = "ch"; break;

                case SystemLanguage.Dutch: languageCode = "nl"; break;
                case SystemLanguage.French: languageCode = "fr"; break;
                case SystemLanguage.German: languageCode = "de"; break;
                case SystemLanguage.Italian: languageCode = "it"; break;
            }

            MsgGameString msgGameString = null;
            if (Constants.AppSetting._useDownloadData)
            {
                // There is only one fallback. If the localized file is missing, the English file
                // is used, and if that is missing too, ReadAllBytes throws.
                string filePath = MonoBehaviourSingleton<LoginManager>.Instance.GetFileFullPath(string.Format("string.{0}.pb", languageCode));
                if (System.IO.File.Exists(filePath) == false)
                {
                    languageCode = "en";
                    filePath = MonoBehaviourSingleton<LoginManager>.Instance.GetFileFullPath(string.Format("string.{0}.pb", languageCode));
                }

                byte[] buffer = System.IO.File.ReadAllBytes(filePath);
                Protocol.Serializer serializer = new Protocol.Serializer();
                System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer);

                msgGameString = serializer.Deserialize(ms, null, typeof(MsgGameString)) as MsgGameString;
            }
            else
            {
                // This follows the same English fallback as the download path, but a missing
                // resource is detected by Load returning null rather than by a file check.
                TextAsset assetFile = ResourceManager.instance.Load(string.Format("CommonData/string.{0}", languageCode)) as TextAsset;
                if (assetFile == null)
                {
                    languageCode = "en";
                    assetFile = ResourceManager.instance.Load(string.Format("CommonData/string.{0}", languageCode)) as TextAsset;
                }

                Protocol.Serializer serializer = new Protocol.Serializer();
                System.IO.MemoryStream ms = new System.IO.MemoryStream(assetFile.bytes);

                msgGameString = serializer.Deserialize(ms, null, typeof(MsgGameString)) as MsgGameString;
            }

            // Unlike the main table, the forbidden list has no language variant and is optional.
            // If it is missing, forbiddenText stays null and the forbidden table stays empty.
            MsgGameForbiddenString forbiddenText = null;
            if (Constants.AppSetting._useDownloadData)
            {
                string filePath = MonoBehaviourSingleton<LoginManager>.Instance.GetFileFullPath("string_forbidden.pb");
                if (System.IO.File.Exists(filePath) == true)
                {
                    byte[] buffer = System.IO.File.ReadAllBytes(filePath);
                    Protocol.Serializer serializer = new Protocol.Serializer();
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer);

                    forbiddenText = serializer.Deserialize(ms, null, typeof(MsgGameForbiddenString)) as MsgGameForbiddenString;
                }
            }
            else
            {
                TextAsset assetFile = ResourceManager.instance.Load("CommonData/string_forbidden") as TextAsset;
                if (assetFile != null)
                {
                    Protocol.Serializer serializer = new Protocol.Serializer();
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(assetFile.bytes);

                    forbiddenText = serializer.Deserialize(ms, null, typeof(MsgGameForbiddenString)) as MsgGameForbiddenString;
                }
            }

            // Dictionary.Add throws on a repeated uid, so each uid may appear only once in a
            // string data file.
            foreach (var text in msgGameString.strings)
            {
                mStringTable.Add(text.uid, text.text);
            }

            if (forbiddenText != null)
            {
                foreach (var text in forbiddenText.strings)
                {
                    mForbiddenStringTable.Add(text.uid, text.text);
                }
            }
        }

        private static StringTable mInstance;

		private Dictionary<uint, string> mStringTable = new Dictionary<uint, string>();
		private Dictionary<uint, string> mForbiddenStringTable = new Dictionary<uint, string>();

        /// <summary>
        /// Exposes the live dictionary itself, so callers see whatever the most recent Load put
        /// into it.
        /// </summary>
        public Dictionary<uint, string> ForbiddenStringTable
        {
            get
            {
                return mForbiddenStringTable;
            }
        }

        /// <summary>
        /// The first access constructs the table, which runs Load immediately, and later accesses
        /// return that same object.
        /// </summary>
        public static StringTable instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new StringTable();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Reports only whether the trimmed key maps to a non-zero uid. It does not check that the
        /// loaded table holds text for that uid.
        /// </summary>
        public static bool ExistString(string strUid)
        {
            strUid = strUid.Trim();

            uint uid = GameDataManager.instance.GetUidByString(strUid);

            if (uid > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false with strOut empty when the key maps to uid 0. A found uid returns true
        /// even when no text is loaded for it, and in that case strOut is the "uid_" text from
        /// GetFromUid.
        /// </summary>
        public bool TryGetString(string strUid, out string strOut)
        {
            strUid = strUid.Trim();
            strOut = string.Empty;

            uint uid = GameDataManager.instance.GetUidByString(strUid);

            if (uid > 0)
            {
                strOut = instance.GetFromUid(uid);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Falls back to returning the trimmed key itself, so Get(" TITLE ") with no matching uid
        /// yields "TITLE". strUid must not be null, because Trim is called on it first.
        /// </summary>
        public static string Get(string strUid)
        {
            strUid = strUid.Trim();

            uint uid = GameDataManager.instance.GetUidByString(strUid);

            if (uid > 0)
            {
                return instance.GetFromUid(uid);
            }

            return strUid;
        }

        public static string Get(uint uid)
        {
            return instance.GetFromUid(uid);
        }

        /// <summary>
        /// A uid with no loaded text yields "uid_" plus the number, so uid 42 returns "uid_42" and
        /// missing entries show up visibly instead of as null.
        /// </summary>
        private string GetFromUid(uint uid)
        {
            string str = null;;

            if (mStringTable.TryGetValue(uid, out str))
            {
                return str;
            }
            else
            {
                return "uid_" + uid;
            }
        }
    }
}
