using UnityEngine;
using System;
using System.Collections.Generic;

using System.IO;
using System.Security.Cryptography;
using System.Text;

using JellyBubble;


using Protocol;

/// <summary>
/// The player's data: the saved MsgUser with its economy masked in userEnc, the state of the run,
/// the avatars, the quiz and local push records, the UserStat flags and the stack of open dialogs.
/// </summary>
public class UserDataManager : ScriptableObject
{
	/// <summary>
	/// The first access creates the instance. Nothing is loaded until Init, so user stays null
	/// until then and UserStat.Loaded tells whether Init has run.
	/// </summary>
	public static UserDataManager _instance = null;
	public static UserDataManager instance{
		get{
			if( _instance == null )
			{
				_instance = CreateInstance<UserDataManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Bit flags. The five bubbles are the bits BubbleJ << i (J, E, L, L, Y), as MapTerrain,
	/// MainSceneUI and Jellyking compute them. OnJetpack is the union of the three jetpack phases,
	/// so IsStatOn(OnJetpack) is true in any phase and RemoveStat(OnJetpack) clears them all.
	/// </summary>
	public enum UserStat
	{
		None					= 0,
		Loaded					= 1 << 0,
		NeedToSaveServer		= 1 << 1,
		GotLocalPushRewardItem	= 1 << 2,
		PauseGame				= 1 << 3,
		PauseJumping			= 1 << 4,
		GameOver				= 1 << 5,
		StageChanging			= 1 << 6,
		RecallInit				= 1 << 7,
		BubbleJ					= 1 << 8,
		BubbleAll				= 0x1F00,
		OnFever					= 1 << 13,
		OnJetpackAccel			= 1 << 14,
		OnJetpackUniMotion		= 1 << 15,
		OnJetpackDeaccel		= 1 << 16,
		OnJetpack				= OnJetpackAccel | OnJetpackUniMotion | OnJetpackDeaccel,
		OnNinja					= 1 << 17,
		NinjaFadeout			= 1 << 18,
		OnOverwhelming			= 1 << 19,
		OverwhelmingFadeout		= 1 << 20,
		ImmuneDamage			= 1 << 21,
		ImmuneDamageFadeout		= 1 << 22,
		OnReact					= 1 << 23,
		OnFreezing				= 1 << 24,
		LongJump				= 1 << 25,
		FreeFall				= 1 << 26,
		Transparency			= 1 << 27,
		JellykingDead			= 1 << 28,
		JellykingDisappear		= 1 << 29,
	}
	/// <summary>
	/// The flags that outlive a run: Reset clears every other one.
	/// </summary>
	private const UserStat KEEP_ON_RESET = UserStat.Loaded | UserStat.NeedToSaveServer | UserStat.GotLocalPushRewardItem;

	/// <summary>
	/// The name of the saved game, on the device (a file in persistentDataPath) and in the cloud.
	/// </summary>
	private const string SAVE_NAME = "userinfo";
	private const string DEFAULT_KEY = "userinfo.default.key";

	private const int BASIC_LIFE_DECK_NUM = 3;
	/// <summary>
	/// The HP bar has four slots (MainLogic.PlayerStartDeckNum.Max); the fourth one is the life
	/// start item's.
	/// </summary>
	private const int MAX_LIFE_DECK_NUM = 4;

	private const int NINJA_TUTORIAL_COUNT = 3;
	private const int EXIT_COUNT_TO_REVIEW = 3;

	private UserStat _status = UserStat.None;
	private Stack<object> _dialogs = new Stack<object>();

	public MsgUser user = null;
	public UserEncData userEnc = new UserEncData();
	/// <summary>
	/// Set once the start-up has settled which copy wins (LoginManager.CheckCloudData); until then
	/// SaveUser never writes the cloud copy.
	/// </summary>
	public bool SaveToServer = false;

	// the run
	public float HP = BASIC_LIFE_DECK_NUM;
	public float MaxHP = BASIC_LIFE_DECK_NUM;
	public uint CurrentStage = 1;
	public float PlayTime = 0f;
	public uint GainedGold = 0;
	public float WeightPayGem = 0f;
	public int NextAdCount = 0;
	public MapItem StartItem = null;
	public GameObject DarkerBg = null;

	// records, kept in user by SaveUser
	public uint MaxStage = 0;
	public float BestRecordSec = -1f;
	public int DeadCount = 0;
	public int GainedBerryCount = 0;
	public int GainedJetpackCount = 0;
	public int GainedBoostCount = 0;
	public int GainedNinjaCount = 0;
	public int GainedOverwhelmingCount = 0;
	public int GainedPetCount = 0;
	public int ShownTutorialCount = 0;
	public string UpdatedRankTime = null;	// null until a rank is first set: the month check reads it as long ago

	// avatars: costume uid -> index in GameDataManager.Costumes
	public uint SelectedAvatar = 0;
	public Dictionary<uint, uint> CollectedAvatars = new Dictionary<uint, uint>();
	public Dictionary<uint, uint> DeservedAvarars = new Dictionary<uint, uint>();
	public uint NewAvatarCount = 0;

	// quiz and local pushes
	public uint QuizCompleteStat = 0;
	public uint QuizParticipateStat = 0;
	public string QuizLastDate = string.Empty;
	/// <summary>
	/// Index-parallel: entry i of both lists is the same push. They are the user's own lists
	/// once Init has run.
	/// </summary>
	public List<string> LocalPushFireDates = new List<string>();
	public List<string> LocalPushRewardedDates = new List<string>();
	public List<MsgRewardItem> Inventory = new List<MsgRewardItem>();

	public UserDataManager()
	{

	}

	private static string SavePath
	{
		get { return Path.Combine( Application.persistentDataPath, SAVE_NAME ); }
	}

	/// <summary>
	/// Loads the user saved on the device, or starts a new one when there is none or it can't be
	/// read, and resets the run.
	/// </summary>
	public void Init()
	{
		MsgUser saved = null;
		if( File.Exists( SavePath ) )
		{
			try
			{
				byte[] data = Decrypt( File.ReadAllBytes( SavePath ) );
				saved = (MsgUser)new Serializer().Deserialize( new MemoryStream( data ), null, typeof(MsgUser) );
			}
			catch( Exception e )
			{
				Debug.Log( "(user) The saved user can't be read: " + e.Message );
			}
		}

		SetUser( saved != null ? saved : NewUser() );
		Reset();
		AddStat( UserStat.Loaded );
	}

	/// <summary>
	/// Adopts the cloud copy and keeps it on the device.
	/// </summary>
	public void ReplaceUserData( MsgUser userdata )
	{
		SetUser( userdata );
		SaveUser();
	}

	/// <summary>
	/// Keeps the user on the device. The cloud copy is written too once the start-up allows it
	/// (SaveToServer) and a save to the server was asked for (NeedToSaveServer).
	/// </summary>
	public void SaveUser()
	{
		if( user == null )
			return;

		user.gold = userEnc.Gold;
		user.gem = userEnc.Gem;
		user.maxScore = userEnc.MaxScore;
		user.score = userEnc.Score;
		user.stage_index = CurrentStage;
		user.maxStage = MaxStage;
		user.bestRecordSec = BestRecordSec;
		user.deadCount = (ulong)DeadCount;
		user.gainBerryCount = (ulong)GainedBerryCount;
		user.gainJetpackCount = (ulong)GainedJetpackCount;
		user.gainBoostCount = (ulong)GainedBoostCount;
		user.gainNinjaCount = (ulong)GainedNinjaCount;
		user.gainOverwhelmingCount = (ulong)GainedOverwhelmingCount;
		user.gainPetCount = (ulong)GainedPetCount;
		user.shown_tutorial = (uint)ShownTutorialCount;
		user.update_rank_date = UpdatedRankTime;
		user.selected_avatar = SelectedAvatar;
		user.quizComplete = QuizCompleteStat;
		user.quizParticipated = QuizParticipateStat;
		user.quizLastDate = QuizLastDate;

		MemoryStream ms = new MemoryStream();
		new Serializer().Serialize( ms, user );
		byte[] data = Encrypt( ms.ToArray(), DEFAULT_KEY );

		Directory.CreateDirectory( Application.persistentDataPath );
		File.WriteAllBytes( SavePath, data );

		if( SaveToServer && IsStatOn( UserStat.NeedToSaveServer ) && GooglePlayDataManager.instance != null )
		{
			RemoveStat( UserStat.NeedToSaveServer );
			GooglePlayDataManager.instance.WriteSavedGame( SAVE_NAME, data );
		}
	}

	/// <summary>
	/// Reads what SaveUser wrote. Throws when the data was written with another key.
	/// </summary>
	public byte[] Decrypt( byte[] data )
	{
		return DecryptWithKey( data, DEFAULT_KEY );
	}

	public byte[] DecryptWithKey( byte[] data, string key )
	{
		using( Aes aes = Aes.Create() )
		{
			byte[] iv = new byte[aes.BlockSize / 8];
			Array.Copy( data, iv, iv.Length );
			aes.Key = MakeKey( key );
			aes.IV = iv;
			using( ICryptoTransform decryptor = aes.CreateDecryptor() )
			{
				return decryptor.TransformFinalBlock( data, iv.Length, data.Length - iv.Length );
			}
		}
	}

	/// <summary>
	/// AES with the key's SHA-256, the random IV ahead of the data.
	/// </summary>
	private static byte[] Encrypt( byte[] data, string key )
	{
		using( Aes aes = Aes.Create() )
		{
			aes.Key = MakeKey( key );
			aes.GenerateIV();
			using( ICryptoTransform encryptor = aes.CreateEncryptor() )
			{
				byte[] encrypted = encryptor.TransformFinalBlock( data, 0, data.Length );
				byte[] result = new byte[aes.IV.Length + encrypted.Length];
				Array.Copy( aes.IV, result, aes.IV.Length );
				Array.Copy( encrypted, 0, result, aes.IV.Length, encrypted.Length );
				return result;
			}
		}
	}

	private static byte[] MakeKey( string key )
	{
		using( SHA256 sha = SHA256.Create() )
		{
			return sha.ComputeHash( Encoding.UTF8.GetBytes( key ) );
		}
	}

	private static MsgUser NewUser()
	{
		MsgUser newUser = new MsgUser();
		newUser.bestRecordSec = -1f;
		newUser.hp = BASIC_LIFE_DECK_NUM;
		newUser.maxHp = BASIC_LIFE_DECK_NUM;
		newUser.stage_index = 1;
		newUser.name = string.Empty;
		newUser.private_key = string.Empty;
		newUser.public_key = string.Empty;
		newUser.playing_date = string.Empty;
		return newUser;
	}

	private void SetUser( MsgUser newUser )
	{
		user = newUser;
		userEnc = new UserEncData( user );

		MaxStage = (uint)user.maxStage;
		BestRecordSec = user.bestRecordSec;
		DeadCount = (int)user.deadCount;
		GainedBerryCount = (int)user.gainBerryCount;
		GainedJetpackCount = (int)user.gainJetpackCount;
		GainedBoostCount = (int)user.gainBoostCount;
		GainedNinjaCount = (int)user.gainNinjaCount;
		GainedOverwhelmingCount = (int)user.gainOverwhelmingCount;
		GainedPetCount = (int)user.gainPetCount;
		ShownTutorialCount = (int)user.shown_tutorial;
		UpdatedRankTime = user.update_rank_date;
		SelectedAvatar = user.selected_avatar;
		QuizCompleteStat = user.quizComplete;
		QuizParticipateStat = user.quizParticipated;
		QuizLastDate = user.quizLastDate;
		LocalPushFireDates = user.localpush_fire_dates;
		LocalPushRewardedDates = user.localpush_rewarded_dates;

		CollectedAvatars.Clear();
		foreach( uint uid in user.collected_costume )
		{
			int idx = GameDataManager.instance.Costumes.FindIndex( c => c.uid == uid );
			CollectedAvatars[uid] = (uint)Math.Max( idx, 0 );
		}
		DeservedAvarars.Clear();
		NewAvatarCount = 0;
	}

	/// <summary>
	/// The reset of a run: score, HP, stage and the run's gold, and every flag but those in
	/// KEEP_ON_RESET. The life start item adds a slot of HP, up to MAX_LIFE_DECK_NUM, before the
	/// run's HUD shows them; the start item stays for the run to use.
	/// </summary>
	public void Reset()
	{
		Score = 0;
		MaxHP = BASIC_LIFE_DECK_NUM;
		if( StartItem != null && StartItem.Type == BaseObject.ObjectType.LifeLobby )
		{
			float life = 1f;
			StartItem.GetReward( ref life );
			MaxHP = Mathf.Min( MaxHP + life, MAX_LIFE_DECK_NUM );
		}
		HP = MaxHP;
		CurrentStage = 1;
		GainedGold = 0;
		_status &= KEEP_ON_RESET;
	}

	/// <summary>
	/// Called when the run has taken its start item (Jellyking applies the others; the life item
	/// counted in Reset).
	/// </summary>
	public void ResetStartItem()
	{
		StartItem = null;
	}

	public int BasicLifeDeckNum()
	{
		return BASIC_LIFE_DECK_NUM;
	}

	public int MaxLifeDeckNum()
	{
		return Math.Min( (int)Math.Ceiling( MaxHP ), MAX_LIFE_DECK_NUM );
	}

	/// <summary>
	/// The jump_duration setting, shortened by the current stage's speed (the last stage's past
	/// the end of the list).
	/// </summary>
	public float GetCurrentStageJumpDuration()
	{
		MsgSetting jumpDuration = GameDataManager.GetSetting( "jump_duration" );
		float duration = ( jumpDuration != null ) ? jumpDuration.v_float : 0.43f;

		if( GameDataManager.instance.IsLoadGameData() && GameDataManager.instance.Stages.Count > 0 )
		{
			MsgStage stage = GameDataManager.instance.GetStageByIndex( (int)CurrentStage - 1 );
			if( stage == null )
				stage = GameDataManager.instance.GetLastStage();

			if( stage.speed > 0f )
				duration /= stage.speed;
		}

		return duration;
	}

	// economy
	public ulong Gold
	{
		get { return userEnc.Gold; }
		set { userEnc.Gold = value; }
	}

	public ulong Gem
	{
		get { return userEnc.Gem; }
		set { userEnc.Gem = value; }
	}

	public uint Score
	{
		get { return userEnc.Score; }
		set { userEnc.Score = value; }
	}

	public uint MaxScore
	{
		get { return userEnc.MaxScore; }
		set { userEnc.MaxScore = value; }
	}

	/// <summary>
	/// Gold earned also counts to the run's GainedGold and to the user's accumulated gold, and
	/// raises the user's best gold of a run.
	/// </summary>
	public void GainGold( uint gold )
	{
		Gold += gold;
		GainedGold += gold;

		user.accumulatedGold += gold;
		if( user.gainedGold < GainedGold )
			user.gainedGold = GainedGold;
	}

	public void GainGem( uint gem )
	{
		Gem += gem;
	}

	public bool IsPayable( uint gold )
	{
		return Gold >= gold;
	}

	public bool IsGemPayable( uint gem )
	{
		return Gem >= gem;
	}

	public void PayGold( uint gold )
	{
		Gold -= gold;
	}

	public void PayGem( uint gem )
	{
		Gem -= gem;
	}

	// avatars
	public void CollectAvatar( MsgShopCostume costume, uint idx )
	{
		CollectedAvatars[costume.uid] = idx;
		DeservedAvarars.Remove( costume.uid );

		if( !user.collected_costume.Contains( costume.uid ) )
			user.collected_costume.Add( costume.uid );
	}

	/// <summary>
	/// A costume the user doesn't own is deserved once the user's record of its achieveType
	/// reaches its achieveValue, and stays so (user.unlocked_costume). NewAvatarCount counts the
	/// ones deserved for the first time.
	/// </summary>
	public void UpdateDeservedAvatar()
	{
		List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
		for( int i = 0; i < costumes.Count; i++ )
		{
			MsgShopCostume costume = costumes[i];
			if( CollectedAvatars.ContainsKey( costume.uid ) )
			{
				DeservedAvarars.Remove( costume.uid );
				continue;
			}

			if( !user.unlocked_costume.Contains( costume.uid ) && IsAchieved( costume ) )
			{
				user.unlocked_costume.Add( costume.uid );
				NewAvatarCount++;
			}

			if( user.unlocked_costume.Contains( costume.uid ) )
				DeservedAvarars[costume.uid] = (uint)i;
		}
	}

	/// <summary>
	/// A_Time is the best time of a stage (BestRecordSec), so it is reached at or below the
	/// value; the others are reached at or above it.
	/// </summary>
	private bool IsAchieved( MsgShopCostume costume )
	{
		double record = 0;
		switch( costume.achieveType )
		{
		case AchievementType.A_Time:
			return BestRecordSec >= 0f && BestRecordSec <= costume.achieveValue;
		case AchievementType.A_Distance:				record = MaxScore; break;
		case AchievementType.A_AccGold:					record = user.accumulatedGold; break;
		case AchievementType.A_GainGold:				record = user.gainedGold; break;
		case AchievementType.A_Stage:					record = MaxStage; break;
		case AchievementType.A_DeadCount:				record = DeadCount; break;
		case AchievementType.A_ItemBerryCount:			record = GainedBerryCount; break;
		case AchievementType.A_ItemJetpackCount:		record = GainedJetpackCount; break;
		case AchievementType.A_ItemBoostCount:			record = GainedBoostCount; break;
		case AchievementType.A_ItemNinjaCount:			record = GainedNinjaCount; break;
		case AchievementType.A_ItemOverwhelmingCount:	record = GainedOverwhelmingCount; break;
		case AchievementType.A_ItemPetCount:			record = GainedPetCount; break;
		}
		return record >= costume.achieveValue;
	}

	// dialogs
	/// <summary>
	/// The dialog may be a GameObject, a Dialog or any object that locks the dialogs below.
	/// DarkerBg is shown while the stack holds one.
	/// </summary>
	public void PushDialog( object dialog )
	{
		_dialogs.Push( dialog );

		if( DarkerBg != null && !DarkerBg.activeSelf )
			DarkerBg.SetActive( true );
	}

	public void PopDialog()
	{
		if( _dialogs.Count > 0 )
			_dialogs.Pop();

		if( _dialogs.Count == 0 && DarkerBg != null && DarkerBg.activeSelf )
			DarkerBg.SetActive( false );
	}

	public bool IsShowDialog()
	{
		return _dialogs.Count > 0;
	}

	/// <summary>
	/// True for the dialog on top, and for a dialog shown without a push while no pushed one is
	/// open (the chat alerts, the result dialog).
	/// </summary>
	public bool IsPeakDialog( GameObject dialog )
	{
		if( _dialogs.Count == 0 )
			return true;

		return object.ReferenceEquals( _dialogs.Peek(), dialog );
	}

	public void ResetDialogStack()
	{
		_dialogs.Clear();
	}

	// chat, tutorials, review, ranking, facebook
	/// <summary>
	/// True once a chat nickname is set. id is the stored user id, 0 when there is none; a user
	/// with a nickname and no id is given one here, kept with the user from then on.
	/// </summary>
	public bool GetUserNameToChat( out string name, out int id )
	{
		name = ( user != null ) ? user.name : string.Empty;
		if( !string.IsNullOrEmpty( name ) && user.user_id == 0 )
			user.user_id = (ulong)new System.Random().Next( 1, int.MaxValue );
		id = ( user != null ) ? (int)user.user_id : 0;

		return !string.IsNullOrEmpty( name );
	}

	public bool IsProperToShowTutorialNinja()
	{
		return PlayerPrefs.GetInt( "ninja_tutorial_count", 0 ) < NINJA_TUTORIAL_COUNT;
	}

	public void IncShowNinjaToturialCnt()
	{
		PlayerPrefs.SetInt( "ninja_tutorial_count", PlayerPrefs.GetInt( "ninja_tutorial_count", 0 ) + 1 );
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The exit dialog asks for a review from the EXIT_COUNT_TO_REVIEW-th exit on, until the user
	/// has gone to write one.
	/// </summary>
	public bool IsProperToShowReviewExitDlg()
	{
		return PlayerPrefs.GetInt( "did_write_review", 0 ) == 0 && PlayerPrefs.GetInt( "exit_count", 0 ) >= EXIT_COUNT_TO_REVIEW;
	}

	public void CheckWriteReview()
	{
		PlayerPrefs.SetInt( "did_write_review", 1 );
		PlayerPrefs.Save();
	}

	public void IncExitCnt()
	{
		PlayerPrefs.SetInt( "exit_count", PlayerPrefs.GetInt( "exit_count", 0 ) + 1 );
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reserves the ranking to be shown when the start-up moves on (LoginManager.MoveToNext).
	/// </summary>
	public void SetToForaceShowRanking()
	{
		LoginManager.SetReserveShowRanking( null );
	}

	public void FacebookLoginComplete()
	{
		user.facebook_login = true;
		SaveUser();
	}

	// status
	/// <summary>
	/// True when any bit of checkStat is set.
	/// </summary>
	public bool IsStatOn( UserStat checkStat ){ return ( _status & checkStat ) != 0 ? true : false; }
	/// <summary>
	/// True only when every bit of checkStat is set.
	/// </summary>
	public bool IsStatMultiOn( UserStat checkStat ){ return ( _status & checkStat ) == checkStat ? true : false; }

	public void AddStat( UserStat add ){ _status |= add; }
	public void RemoveStat( UserStat del ){ _status &= ~del; }
}
