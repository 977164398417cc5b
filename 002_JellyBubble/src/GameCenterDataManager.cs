/*
 * Turns a saved-game string into a MsgUser and reports it through OnReadComplete. The literal
 * "False" marks a failed read. Any other non-empty string is Base64-decoded and decrypted with
 * UserDataManager's default key; if that fails, it is decrypted with a key from LoginManager's
 * user id, but only once Game Center authentication has completed. The decrypted bytes are then
 * deserialized.
 */
using UnityEngine;
using System;
using System.IO;
using Protocol;
using JellyBubble;
using SSUnityGameLib;

public class GameCenterDataManager : MonoBehaviour
{
	public delegate void GameCenterReadDelegate(bool isSucc, MsgUser userdata);

	public GameCenterDataManager.GameCenterReadDelegate OnReadComplete;

	//-------------------------------------------
	public static GameCenterDataManager instance = null;

	private void Awake()
	{
		// Singleton setup: the first instance is kept across scenes and any duplicate destroys
		// itself.
		if (GameCenterDataManager.instance == null)
		{	GameCenterDataManager.instance = this;	}
		else if (GameCenterDataManager.instance != this)
		{
			GameObject.Destroy(gameObject);
			return;
		}
		GameObject.DontDestroyOnLoad(gameObject); 
	}

	// Use this for initialization
	private void Start()
	{
	}
	
	private void Update()
	{
	}

	public void ReadSavedGame()
	{
		string gameObjName = this.gameObject.name;	
	}
	
	public void WriteSavedGame(string data)
	{
		string gameObjName = this.gameObject.name;		
	}

	private void OnReadGameComplete(string data)
	{
		MsgUser userdata = null;
		bool isSucc = true;

		if (!string.IsNullOrEmpty(data))
		{
			if (data.Equals("False"))
			{
				isSucc = false;
			}		
			else
			{
				byte[] read_data = null;
				byte[] tmp_data = null;
				try
				{
					tmp_data = Convert.FromBase64String(data);
					read_data = UserDataManager.instance.Decrypt(tmp_data);
				}
				catch
				{
					try
					{
						read_data = null;
						//retry with the user id as the key to decode gs data
						if (SSUnitySingleton<SSUnityGameCenter>.Instance.DidGameCenterAuthenticationComplete())
						{
							read_data = UserDataManager.instance.DecryptWithKey(tmp_data, MonoBehaviourSingleton<LoginManager>.Instance.UserId);
							Debug.Log ("(cloud) Read data with another key");
						}
					}
					catch
					{
						Debug.Log ("(cloud) Read Game Binary failed");
					}
				}
				finally
				{
					// The finally block runs after either decryption path, so userdata stays null
					// when both fail or the fallback is skipped.
					if (read_data != null)
					{
						Protocol.Serializer retdata = new Serializer();
						userdata = retdata.Deserialize(new MemoryStream(read_data), null, typeof(MsgUser)) as MsgUser;
					}
					else
					{
						userdata = null;
					}
				}
			}
		}

		// Listeners get isSucc true with a null userdata for both empty input and undecodable
		// data. Only "False" yields false.
		if (OnReadComplete != null)
		{	OnReadComplete(isSucc, userdata);	}
	}
}
