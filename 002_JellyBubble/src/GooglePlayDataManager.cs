/*
 * A single persistent component that loads and stores the player's data in one Google Play Games
 * saved-game file. ReadSavedGame opens the file, resolving conflicts by longest play time.
 * mReadCallback keeps the opened metadata and, on the first read, fetches the bytes for
 * mReadBinaryCallback, which decrypts them, deserializes a MsgUser and hands it to OnReadComplete.
 * WriteSavedGame runs a coroutine that waits for open metadata, then commits the bytes. A
 * successful commit reopens the file to refresh the metadata. All three callbacks are built in
 * Start, so reads and writes depend on Start having run.
 */
using System.Collections;
using UnityEngine;
using SSUnityGameLib;
using Protocol;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

using System;
using System.IO;

public class GooglePlayDataManager : MonoBehaviour
{
    public static GooglePlayDataManager instance = null;

    string mFilename = string.Empty;
    private ISavedGameMetadata mCurrentGameMetaData;

    private System.Action<SavedGameRequestStatus, ISavedGameMetadata> mWriteCallback;

    private System.Action<SavedGameRequestStatus, byte[]> mReadBinaryCallback;
    private System.Action<SavedGameRequestStatus, ISavedGameMetadata> mReadCallback;

    /// <summary>
    /// Set false by the first binary read whatever its status, so only that first read fetches data
    /// and reports it.
    /// </summary>
    bool mIsFirstRead = true;

    public delegate void GooglePlayReadDelegate(MsgUser userdata);
    public GooglePlayReadDelegate OnReadComplete;
    /// <summary>
    /// While a save coroutine is running, a further WriteSavedGame returns at once and its bytes
    /// are dropped, not queued.
    /// </summary>
    private bool _isSaving;

    void Awake ()
    {
        // Any later copy destroys its own object, so only the first instance is used, and it
        // survives scene loads.
        if (instance == null)
            instance = this;
        else if (instance != this) {
            Destroy (gameObject);
            return;
        }

        DontDestroyOnLoad (gameObject);
    }

    private void Start()
    {
        mIsFirstRead = true;

        // Reopening after a commit replaces mCurrentGameMetaData with freshly opened metadata;
        // mReadCallback then skips the binary read once mIsFirstRead is false.
        mWriteCallback =
        (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            Debug.Log("(cloud) Saved Game Write: " + status);
            if (status == SavedGameRequestStatus.Success)
            {
                var saveClient = PlayGamesPlatform.Instance.SavedGame;
                saveClient.OpenWithAutomaticConflictResolution(
                   mFilename,
                   DataSource.ReadCacheOrNetwork,
                   ConflictResolutionStrategy.UseLongestPlaytime,
                   mReadCallback);
            }
        };

        mReadBinaryCallback = (status, data) =>
        {
            Debug.Log("(cloud) Saved Game Binary Read: " + status);
            var serializer = new Serializer();

            MsgUser msgUser = null;
            if (status == SavedGameRequestStatus.Success)
            {
                byte[] userbyte = null;

                // Decrypt with the default key first; if that throws and Game Center
                // authentication is complete, retry with a key made from LoginManager's user id.
                try
                {
                    userbyte = UserDataManager.instance.Decrypt(data);
                }
                catch
                {
                    try
                    {
                        userbyte = null;

                        if (SSUnityGameCenter.Instance.DidGameCenterAuthenticationComplete())
                        {
                            userbyte = UserDataManager.instance.DecryptWithKey(data, LoginManager.Instance.UserId);
                            Debug.Log("(cloud) Read data with another key");
                        }
                    }
                    catch
                    {
                        Debug.Log("(cloud) Read Game Binary failed");
                    }
                }
                finally
                {
                    // msgUser stays null if the status failed or both decrypt attempts failed, and
                    // OnReadComplete then receives null.
                    if (userbyte != null)
                    {
                        MemoryStream ms = new MemoryStream(userbyte);

                        msgUser = (MsgUser)serializer.Deserialize(ms, null, typeof(MsgUser));
                    }
                }
            }

            if (mIsFirstRead && OnReadComplete != null)
            {
                OnReadComplete(msgUser);
            }

            mIsFirstRead = false;
        };

        mReadCallback =
        (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            Debug.Log("(cloud) Saved Game Read: " + status);

            if (status == SavedGameRequestStatus.Success)
            {
                Debug.Log(string.Format("(umgre) Saved Game File name : {0}", game.Filename));

                mCurrentGameMetaData = game;

                Debug.Log("(cloud) Saved Game Read: " + status);
                if ( mIsFirstRead ) 
					PlayGamesPlatform.Instance.SavedGame.ReadBinaryData (game, mReadBinaryCallback);
            }
        };
    }

    void Update()
    {
    }
    
    public void ReadSavedGame(string filename)
    {
        Debug.Log("(cloud) Start Game Read");

        // Remembered so that mWriteCallback can reopen the same file after a commit.
        mFilename = filename;

        var saveClient = PlayGamesPlatform.Instance.SavedGame;

        saveClient.OpenWithAutomaticConflictResolution(
            filename,
            DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime,
            mReadCallback);
    }

    public void WriteSavedGame(string filename, byte[] savedData)
    {
        StartCoroutine(CoWriteSavedGame(filename, savedData));
    }

    IEnumerator CoWriteSavedGame(string filename, byte[] savedData)
    {
        Debug.Log ("(cloud) Start Saving..");

        if (_isSaving) {

            yield break;

        }

        _isSaving = true;

        if ((mCurrentGameMetaData == null) || !mCurrentGameMetaData.IsOpen) {

            Debug.Log ("(cloud) mCurrentGameMetaData is null or not opened, trying read them");

            float delta = 0;

            ReadSavedGame (filename);

            // Each loop adds only one frame's Time.deltaTime but waits 0.1 s, so at 60 fps the 5.0
            // cap is reached after about 300 loops, roughly 30 s.
            while (((mCurrentGameMetaData == null) || !(mCurrentGameMetaData.IsOpen)) && (delta < 5.0f)) {

                delta += Time.deltaTime;

                yield return new WaitForSeconds (0.1f);

            }

        }

        // If no open metadata arrived in time, nothing is committed and the method only logs.
        if ((mCurrentGameMetaData != null) && mCurrentGameMetaData.IsOpen) {

            Debug.Log (string.Format ("(cloud) Start Game Save at : {0}", mCurrentGameMetaData.Filename));

            Debug.Log (string.Format ("(cloud) Description : {0}", mCurrentGameMetaData.Description));
            Debug.Log (string.Format ("(cloud) IsOpen : {0}", mCurrentGameMetaData.IsOpen));
            Debug.Log (string.Format ("(cloud) LastModifiedTimestamp : {0}", mCurrentGameMetaData.LastModifiedTimestamp));
            Debug.Log (string.Format ("(cloud) TotalTimePlayed : {0}", mCurrentGameMetaData.TotalTimePlayed));

            int golds = (int)UserDataManager.instance.user.accumulatedGold;
            int score = (int)UserDataManager.instance.user.maxScore;
            // Play time is set to golds plus score in hours; for example, 120 gold and 30 score
            // give 150 hours (6.06:00:00). UseLongestPlaytime therefore keeps the save with the
            // larger total.
            TimeSpan playTime = new TimeSpan (golds + score, 0, 0);

            Debug.Log (string.Format ("(cloud) span : {0}", playTime));

            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder ().WithUpdatedPlayedTime (playTime).WithUpdatedDescription ("Saved at: " + DateTime.Now);
            SavedGameMetadataUpdate updatedMetadata = builder.Build ();
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.CommitUpdate (mCurrentGameMetaData, updatedMetadata, savedData, mWriteCallback);
        } else {
            Debug.Log ("(cloud) mCurrentGameMetaData is null");
        }

        // Cleared as soon as the commit is issued, not when mWriteCallback reports, so a new save
        // can start while the commit is still pending.
        _isSaving = false;

        yield break;

    }
}
