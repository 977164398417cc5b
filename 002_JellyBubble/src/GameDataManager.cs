/*
 * Holds the game's loaded data tables and its per-type object pools behind one lazily created
 * singleton. On first access, the instance loads one prefab per object type from Resources into a
 * list indexed by enum value. PrepareObjectPool then finds the scene parents and builds a
 * CircularObjectPool for each type that has a prefab; CachingObjects warms those pools, and
 * FetchObject and ReturnObject hand objects out and take them back. LoadGameData deserializes the
 * game data message and rebuilds the uid, string, costume, section and quiz lookups that the
 * getters read. The local-push methods turn that data, plus UserDataManager's stored dates, into
 * scheduled notifications and a random reward, while bit flags in _status record which setup steps
 * have finished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.IO;
using System.Linq;

using SSUnityGameLib;
using JellyBubble;


using Protocol;

/// <summary>
/// Reached through the instance property. The getters for loaded tables assume LoadGameData has
/// run, and FetchObject assumes PrepareObjectPool has run.
/// </summary>
public class GameDataManager : ScriptableObject
{
	/// <summary>
	/// Backing field for the singleton. It is public, so code elsewhere can replace it or set it to
	/// null; after a null, the next read of instance builds a fresh object whose tables are empty.
	/// </summary>
	public static GameDataManager _instance = null;
	public static GameDataManager instance{
		get{
			// Lazy creation: the first reader creates the instance and runs Init, which loads
			// every prefab at once, so the first access carries that loading cost. There is no
			// locking, so access is assumed to come from one thread.
			if( _instance == null )
			{
				_instance = CreateInstance<GameDataManager>();
				_instance.Init();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Each flag is a distinct power of two, so several finished steps can be recorded together.
	/// For example, after PrepareObjectPool and LoadGameData, _status holds 1 | 2 = 3.
	/// </summary>
	private enum DataStat
	{
		None		  = 0,
		SetObjectPool = 1 << 0,
		LoadGameData  = 1 << 1,
		CacheObject   = 1 << 2,
	}
	/// <summary>
	/// Stays null until LoadGameData runs; the properties that read it throw NullReferenceException
	/// before then.
	/// </summary>
	private MsgGameData _gameData = null;
	private DataStat _status = DataStat.None;
	/// <summary>
	/// _pool and _clientArea wrap scene objects found in PrepareObjectPool. Pooled UI objects are
	/// parented under _clientArea and every other pooled object under _pool.
	/// </summary>
	private BaseObject _pool = null;
	private BaseObject _clientArea = null;
	/// <summary>
	/// Scratch vector that is zeroed before pool creation and passed to MapItem.Set in
	/// CreateGoldPool.
	/// </summary>
	private Vector3f _tmpPos;
	
	/// <summary>
	/// Entry i holds the prefab for ObjectType i, as filled by PrepareBaseObject. A type with no
	/// path case, or whose resource is missing, holds null.
	/// </summary>
	private BetterList<GameObject> _baseObjectList = null;
	public BetterList<GameObject> BaseObjects { get{ return _baseObjectList; } }
	
	/// <summary>
	/// Number of round slots in a quiz set (time_1..time_5 with round_1..round_5) that
	/// GetOpenRoundCategory scans.
	/// </summary>
	public const int MAX_QUIZ_ROUND = 5;
	
	/// <summary>
	/// These lookups are cleared and refilled by LoadGameData. The uid and string-id maps are
	/// filled together, so GetUidByString and GetStringByUid invert each other for every loaded
	/// uid.
	/// </summary>
	private Dictionary<uint,MsgUid 				> _assocUid2Msg 	  = new Dictionary<uint,MsgUid>();
	private Dictionary<string,uint				> _assocStr2Uid 	  = new Dictionary<string,uint>();
	private Dictionary<uint,string				> _assocUid2Str 	  = new Dictionary<uint,string>();
	private Dictionary<uint,MsgSetting			> _assocUid2Setting   = new Dictionary<uint,MsgSetting>();
	private Dictionary<uint,MsgStage			> _assocUid2Stage 	  = new Dictionary<uint,MsgStage>();
	private Dictionary<uint,MsgGoldPig			> _assocUid2Goldpig   = new Dictionary<uint,MsgGoldPig>();
	private Dictionary<uint,MsgShopCostume		> _assocUid2Costume   = new Dictionary<uint,MsgShopCostume>();
	/// <summary>
	/// Keyed by name.GetHashCode() rather than by the name itself; GetCostumeByName hashes its
	/// argument the same way to look it up.
	/// </summary>
	private Dictionary<int,MsgShopCostume		> _assocName2Costume  = new Dictionary<int,MsgShopCostume>();
	private Dictionary<uint,MsgLocalpush		> _assocUid2Localpush = new Dictionary<uint,MsgLocalpush>();
	
	/// <summary>
	/// Gold sections in load order. The int lists in _assocGoldDifficulty hold positions in this
	/// list for Normal, and positions in _arrGoldDifficulty for Hard and Hell.
	/// </summary>
	private List<MsgSection			> _arrGoldSection  = new List<MsgSection>();
	private List<MsgSectionDifficulty> _arrGoldDifficulty  = new List<MsgSectionDifficulty>();
	private List<MsgSection			> _arrRainbowSection = new List<MsgSection>();
	/// <summary>
	/// Costumes that passed the version filter, sorted by ordering; the Costumes property returns
	/// this list.
	/// </summary>
	private List<MsgShopCostume		 > _arrIntegratedCostume = new List<MsgShopCostume>();
	
	private Dictionary<SectionDifficultyType,List<int>> _assocGoldDifficulty = new Dictionary<SectionDifficultyType,List<int>>();
	
	/// <summary>
	/// Today's quizzes grouped by category uid, each group in the order the data lists them;
	/// EnumerateTodayQuiz hands out one of these lists.
	/// </summary>
	private Dictionary<uint, List<MsgQuizData>> _assocCate2Quiz =  new Dictionary<uint, List<MsgQuizData>>();
	
	/// <summary>
	/// One dictionary of pools per object class, so FetchObject and ReturnObject can reach a pool
	/// of the right element type. They are created empty in Init and filled in PrepareObjectPool.
	/// </summary>
	private Dictionary<BaseObject.ObjectType, CircularObjectPool<MapTerrain >> _poolBases  = null;
	private Dictionary<BaseObject.ObjectType, CircularObjectPool<MapBlock   >> _poolBlocks = null;
	private Dictionary<BaseObject.ObjectType, CircularObjectPool<MapItem    >> _poolItems  = null;
	
	private Dictionary<BaseObject.ObjectType, CircularObjectPool<MapEnemy   >> _poolEnemies = null;
	private Dictionary<BaseObject.ObjectType, CircularObjectPool<Pet  		>> _poolPets = null;
	
	private Dictionary<BaseObject.ObjectType, CircularObjectPool<UIObject   >> _poolUis = null;
	
	public GameDataManager()
	{
		
	}
	 
	/// <summary>
	/// Runs once, from the instance getter. The pool dictionaries must exist before
	/// PrepareObjectPool is called. PrepareBaseObject runs last because it fills the
	/// _baseObjectList created above.
	/// </summary>
	private void Init()
	{
		_baseObjectList = new BetterList<GameObject>();
		
		_poolBases		= new Dictionary<BaseObject.ObjectType, CircularObjectPool<MapTerrain >>();		
		_poolBlocks		= new Dictionary<BaseObject.ObjectType, CircularObjectPool<MapBlock   >>();
		_poolItems		= new Dictionary<BaseObject.ObjectType, CircularObjectPool<MapItem    >>();
		
		_poolEnemies	= new Dictionary<BaseObject.ObjectType, CircularObjectPool<MapEnemy   >>();
		_poolPets		= new Dictionary<BaseObject.ObjectType, CircularObjectPool<Pet   	  >>();
		
		_poolUis		= new Dictionary<BaseObject.ObjectType, CircularObjectPool<UIObject   >>();
		
		_tmpPos = new Vector3f();
		
		_pool = new BaseObject();
		_clientArea = new BaseObject();
		
		
		PrepareBaseObject();
	}
	
	/// <summary>
	/// Rebuilds the prefab list so that entry i is the prefab for ObjectType i. Every index from 0
	/// to Count-1 gets an entry, even when it is null, because GetGameObject indexes the list by
	/// enum value; skipping one Add would shift every later prefab onto the wrong type.
	/// </summary>
	private void PrepareBaseObject()
	{
		if( _baseObjectList == null )
			return;
		
		_baseObjectList.Clear();	
		
		for( int i = 0; i < (int)BaseObject.ObjectType.Count; i++ )
		{
			GameObject go = null;
			
			// A type with no case keeps the empty path. Resources.Load then finds nothing, the
			// list holds null for that type, and that type later gets no pool.
			string strPath = string.Empty;
			
			switch( (BaseObject.ObjectType)i )
			{			
			case BaseObject.ObjectType.TerrainSection_Normal  : strPath = "Map/TerrainSection_Normal"; break;
			case BaseObject.ObjectType.TerrainSection_Bonus  : strPath = "Map/TerrainSection_Bonus"; break;				
			case BaseObject.ObjectType.TerrainSection_Semiboss : strPath = "Map/TerrainSection_Semiboss"; break;				
					
			case BaseObject.ObjectType.BlockStart     : strPath = "Map/Block_start"; break;
			case BaseObject.ObjectType.BlockNormal1    : strPath = "Map/Block_normal1"; break;
			case BaseObject.ObjectType.BlockNormal2    : strPath = "Map/Block_normal2"; break;
			case BaseObject.ObjectType.BlockNormal3    : strPath = "Map/Block_normal3"; break;
			case BaseObject.ObjectType.BlockNormal4    : strPath = "Map/Block_normal4"; break;
			case BaseObject.ObjectType.BlockNormal5    : strPath = "Map/Block_normal5"; break;					
			case BaseObject.ObjectType.BlockFragile1   : strPath = "Map/Block_fragile1"; break;
			case BaseObject.ObjectType.BlockFragile2   : strPath = "Map/Block_fragile2"; break;
			case BaseObject.ObjectType.BlockFragile3   : strPath = "Map/Block_fragile3"; break;
			
			case BaseObject.ObjectType.BlockHorizontal1	: strPath = "Map/Block_horizontal1"; break;
			case BaseObject.ObjectType.BlockHorizontal2	: strPath = "Map/Block_horizontal2"; break;
			
			case BaseObject.ObjectType.BlockVertical1      : strPath = "Map/Block_vertical1";      break;
			case BaseObject.ObjectType.BlockVertical2      : strPath = "Map/Block_vertical2";      break;
			
			case BaseObject.ObjectType.Warning		: strPath = "Map/Semiboss_warning"; break;
			case BaseObject.ObjectType.CritLine		: strPath = "Map/LineScore"; break;
			case BaseObject.ObjectType.RecordLine	: strPath = "Map/LineRecord"; break;
			case BaseObject.ObjectType.FloatingScore	: strPath = "Map/FloatingScore"; break;
			
            case BaseObject.ObjectType.Gold : strPath = "Item/Item_gold_small"; break;
				
			case BaseObject.ObjectType.Boost	: strPath = "Item/Item_boost"; break;
			case BaseObject.ObjectType.PotionSmall		: strPath = "Item/Item_life";	break;
			case BaseObject.ObjectType.EmptyJump : strPath = "Item/Item_empty_jump"; break;
			case BaseObject.ObjectType.RainbowRed : strPath = "Item/Item_rainbow_red"; break;
			case BaseObject.ObjectType.RainbowOrange : strPath = "Item/Item_rainbow_orange"; break;
			case BaseObject.ObjectType.RainbowYellow : strPath = "Item/Item_rainbow_yellow"; break;
			case BaseObject.ObjectType.RainbowGreen  : strPath = "Item/Item_rainbow_green"; break;
			case BaseObject.ObjectType.RainbowBlue   : strPath = "Item/Item_rainbow_blue"; break;
			case BaseObject.ObjectType.RainbowPurple : strPath = "Item/Item_rainbow_purple"; break;
				
			case BaseObject.ObjectType.Bubble_J		: strPath = "Item/Item_Bubble_J"; break;
			case BaseObject.ObjectType.Bubble_E		: strPath = "Item/Item_Bubble_E"; break;
			case BaseObject.ObjectType.Bubble_LL	: strPath = "Item/Item_Bubble_LL"; break;
			case BaseObject.ObjectType.Bubble_LR	: strPath = "Item/Item_Bubble_LR"; break;
			case BaseObject.ObjectType.Bubble_Y		: strPath = "Item/Item_Bubble_Y"; break;
				
			case BaseObject.ObjectType.Bubble_Pet1		: strPath = "Item/Item_Bubble_Pet1"; break;
			case BaseObject.ObjectType.Bubble_Pet2		: strPath = "Item/Item_Bubble_Pet2"; break;
			case BaseObject.ObjectType.Bubble_Pet3		: strPath = "Item/Item_Bubble_Pet3"; break;
			case BaseObject.ObjectType.Bubble_Pet4		: strPath = "Item/Item_Bubble_Pet4"; break;
			case BaseObject.ObjectType.Bubble_Pet5   	: strPath = "Item/Item_Bubble_Pet5"; break;
			case BaseObject.ObjectType.Bubble_Pet6	: strPath = "Item/Item_Bubble_Pet6"; break;
			case BaseObject.ObjectType.Bubble_Pet7		: strPath = "Item/Item_Bubble_Pet7"; break;
			case BaseObject.ObjectType.Bubble_Pet8	: strPath = "Item/Item_Bubble_Pet8"; break;
			case BaseObject.ObjectType.Bubble_Pet9		: strPath = "Item/Item_Bubble_Pet9"; break;
			case BaseObject.ObjectType.Bubble_Pet10	: strPath = "Item/Item_Bubble_Pet10"; break;
				
			case BaseObject.ObjectType.Flower   : strPath = "Item/Item_flower"; break;
			case BaseObject.ObjectType.Ninja    : strPath = "Item/Item_potion_ninja"; break;
			case BaseObject.ObjectType.Overwhelming   : strPath = "Item/Item_shield"; break;
			case BaseObject.ObjectType.Jetpack  : strPath = "Item/Item_jetpack"; break;					
			case BaseObject.ObjectType.Giant    : strPath = "Item/Item_giant"; break;
			case BaseObject.ObjectType.Magnet   : strPath = "Item/Item_magnet"; break;
			case BaseObject.ObjectType.WeaponShuriken : strPath = "Item/Item_shuriken"; break;
				
			case BaseObject.ObjectType.EnemyGhost :         strPath = "Enemy/ghost/Enemy_ghost";    break;
			case BaseObject.ObjectType.EnemySpike :         strPath = "Enemy/spike/Enemy_spike";    break;
				
			case BaseObject.ObjectType.Pet1		: strPath = "Char/Pet1"; break;
			case BaseObject.ObjectType.Pet2		: strPath = "Char/Pet2"; break;
			case BaseObject.ObjectType.Pet3		: strPath = "Char/Pet3"; break;
			case BaseObject.ObjectType.Pet4		: strPath = "Char/Pet4"; break;
			case BaseObject.ObjectType.Pet5		: strPath = "Char/Pet5"; break;
			case BaseObject.ObjectType.Pet6		: strPath = "Char/Pet6"; break;
			case BaseObject.ObjectType.Pet7		: strPath = "Char/Pet7"; break;
			case BaseObject.ObjectType.Pet8		: strPath = "Char/Pet8"; break;
			case BaseObject.ObjectType.Pet9		: strPath = "Char/Pet9"; break;
			case BaseObject.ObjectType.Pet10	: strPath = "Char/Pet10"; break;				
				
			case BaseObject.ObjectType.UICombo		: strPath = "Bg/Combo"; break;
            case BaseObject.ObjectType.UIPerfect	: strPath = "Bg/Perfect"; break;
			case BaseObject.ObjectType.UIReward	: strPath = "Bg/RewardGold"; break;
			case BaseObject.ObjectType.UIGold		: strPath = "Bg/UIGold"; break;
				
			case BaseObject.ObjectType.JetPackLobby		: strPath = "Item/Lobby/Item_jetpack_lobby"; break;
			case BaseObject.ObjectType.LifeLobby		: strPath = "Item/Lobby/Item_life_lobby"; break;
			case BaseObject.ObjectType.MagnetLobby		: strPath = "Item/Lobby/Item_magnet_lobby"; break;
			case BaseObject.ObjectType.OverwhelmingLobby	: strPath = "Item/Lobby/Item_overwhelming_lobby"; break;
			case BaseObject.ObjectType.NinjaLobby		: strPath = "Item/Lobby/Item_ninja_lobby"; break;				
				
			case BaseObject.ObjectType.BgCloud1_1				: strPath = "Map/Cloud1_1"; break;
			case BaseObject.ObjectType.BgCloud1_2				: strPath = "Map/Cloud1_2"; break;						
			}
			
			// Resources.Load reads from a Resources folder. The as-cast yields null when nothing
			// is found or the asset is not a GameObject.
			go = Resources.Load(strPath) as GameObject;
			_baseObjectList.Add( go );
		}
	}
	
	/// <summary>
	/// Needs the two named scene objects to exist, so call it after the scene is loaded and before
	/// any FetchObject. GameObject.Find returns null for a path it cannot find. Calling this again
	/// reuses each pool already in the dictionaries and passes it to Initialize a second time.
	/// </summary>
	public void PrepareObjectPool()
	{
		_pool.Object = GameObject.Find( "Root/Objects Pool" );		
		_clientArea.Object = GameObject.Find( "UI Root/ClientArea" );
		
		CreateTerrainPool();
		CreateBlockPool();
		CreateItemPool();
		
		CreateEnemyPool();
		CreatePetPool();
		
		CreateUIObjectPool();
		
		// Set last, so IsSetObjectPool reports true only after all six pool builders have
		// returned.
		AddStat( DataStat.SetObjectPool );
	}
	
	public bool IsSetObjectPool(){ return IsStatOn( DataStat.SetObjectPool ); }
	
	/// <summary>
	/// Warms the pools by fetching a fixed number of objects per type and then returning them all.
	/// Each loop covers an enum range s..e-1 and reads its count from array position k = i - s, so
	/// each count array needs at least e - s entries. Any type with a nonzero count must have a
	/// pool: otherwise FetchObject returns null and the next statement dereferences it.
	/// </summary>
	public void CachingObjects()
	{
		int i, j, k, s, e;
		
		BetterList<BaseObject> list = new BetterList<BaseObject>();
		
		int[]  arrMapCachingCnt = { 9, 9, 3 };
		int[]  arrBlockCachingCnt = { 3, 33, 33, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25 };
		                   // start - normal1 - normal2 - normal3 - normal4 - normal5 - fragile1 - fragile2 - fragile3 - horizontal1 - horizontal2 - vertical1 - vertical2
		int[]  arrItemCachingCnt = { 0, 501, 11, 11, 9, 201, 201, 201, 201, 201, 201, 17, 17, 17, 17, 17, 33, 33, 33, 33, 33, 33, 17, 17, 17, 17, 17, 17, 17, 17, 17, 17, 49 };
		
		int[]  arrEnemyCachingCnt = { 33, 33 };
		int[]  arrPetCachingCnt = { 17, 17, 17, 17, 17, 17, 17, 17, 17, 17 }; // total 170
		
		// UI entries follow enum order from UICombo through NinjaLobby; the zero entries warm
		// nothing.
		int[]  arrUiCachingCnt = { 9, 9, 9, 0, 0, 0, 0, 0, 0 };
		
		
		
		// @ FOR_MAP_TERRAIN 		
		s = (int)BaseObject.ObjectType.TerrainSection_Normal;
		e = (int)BaseObject.ObjectType.TerrainSection_Semiboss + 1;
		
		// All objects of one type are held in list until the last fetch, so no object returns to
		// the pool while that type is still being fetched. bo.Type is set so that ReturnObject
		// finds the matching pool.
		for( i = s, k = 0; i < e; i++, k++ )
		{
			list.Clear();
			for( j = 0; j < arrMapCachingCnt[k]; j++ )
			{
				BaseObject bo = FetchObject( (BaseObject.ObjectType)i );
				bo.Type = (BaseObject.ObjectType)i;
				list.Add( bo );
			}
			
			for( j = 0; j < list.size; j++ )
			{
				ReturnObject( list[j] );
			}
		}
		// @ FOR_MAP_BLOCKS
		s = (int)BaseObject.ObjectType.BlockStart;
		e = (int)BaseObject.ObjectType.BlockVertical2 + 1;
		
		for( i = s, k = 0; i < e; i++, k++ )
		{
			list.Clear();
			for( j = 0; j < arrBlockCachingCnt[k]; j++ )
			{
				BaseObject bo = FetchObject( (BaseObject.ObjectType)i );
				bo.Type = (BaseObject.ObjectType)i;
				list.Add( bo );
			}
			
			for( j = 0; j < list.size; j++ )
			{
				ReturnObject( list[j] );
			}
		}
		// @ FOR_ITEM_CACHING
		s = (int)BaseObject.ObjectType.Gem;
		e = (int)BaseObject.ObjectType.WeaponShuriken + 1;
		
		// The item range starts at Gem, so arrItemCachingCnt[0] belongs to Gem, and its 0 means no
		// Gem objects are fetched.
		for( i = s, k = 0; i < e; i++, k++ )
		{
			list.Clear();
			for( j = 0; j < arrItemCachingCnt[k]; j++ )
			{
				BaseObject bo = FetchObject( (BaseObject.ObjectType)i );
				bo.Type = (BaseObject.ObjectType)i;
				list.Add( bo );
			}
			
			for( j = 0; j < list.size; j++ )
			{
				ReturnObject( list[j] );
			}
		}
		// @ FOR_ENEMY_CACHING
		s = (int)BaseObject.ObjectType.EnemyGhost;
		e = (int)BaseObject.ObjectType.EnemySpike + 1;
		
		for( i = s, k = 0; i < e; i++, k++ )
		{
			list.Clear();
			for( j = 0; j < arrEnemyCachingCnt[k]; j++ )
			{
				BaseObject bo = FetchObject( (BaseObject.ObjectType)i );
				bo.Type = (BaseObject.ObjectType)i;
				list.Add( bo );
			}
			
			for( j = 0; j < list.size; j++ )
			{
				ReturnObject( list[j] );
			}
		}
		
		// @ FOR_PET_CACHING
		s = (int)BaseObject.ObjectType.Pet1;
		e = (int)BaseObject.ObjectType.Pet10 + 1;
		
		for( i = s, k = 0; i < e; i++, k++ )
		{
			list.Clear();
			for( j = 0; j < arrPetCachingCnt[k]; j++ )
			{
				BaseObject bo = FetchObject( (BaseObject.ObjectType)i );
				bo.Type = (BaseObject.ObjectType)i;
				list.Add( bo );
			}
			
			for( j = 0; j < list.size; j++ )
			{
				ReturnObject( list[j] );
			}
		}
		
		
		// @ FOR_UI_OBJECT		
		s = (int)BaseObject.ObjectType.UICombo;
		e = (int)BaseObject.ObjectType.NinjaLobby + 1;
		
		for( i = s, k = 0; i < e; i++, k++ )
		{
			list.Clear();
			for( j = 0; j < arrUiCachingCnt[k]; j++ )
			{
				BaseObject bo = FetchObject( (BaseObject.ObjectType)i );
				bo.Type = (BaseObject.ObjectType)i;
				list.Add( bo );
			}
			
			for( j = 0; j < list.size; j++ )
			{
				ReturnObject( list[j] );
			}
		}
		
		
		// Set only after every range has been fetched and returned.
		AddStat( DataStat.CacheObject );
	}
	
	/// <summary>
	/// The same fetch-then-return warm-up as CachingObjects, applied to the Gold item type only. It
	/// does not set the CacheObject flag.
	/// </summary>
	public void CachingLobbyItems()
	{
		
		int j;
				
		BetterList<BaseObject> list = new BetterList<BaseObject>();		
		int[]  arrItemCachingCnt = { 501 };
		
		
		list.Clear();
		for( j = 0; j < arrItemCachingCnt[0]; j++ )
		{
			BaseObject bo = FetchObject( BaseObject.ObjectType.Gold );
			bo.Type = BaseObject.ObjectType.Gold;
			list.Add( bo );
		}
		
		for( j = 0; j < list.size; j++ )
		{
			ReturnObject( list[j] );
		}
		
	}
	
	public bool IsCachingObject(){ return IsStatOn( DataStat.CacheObject ); }
	
	/// <summary>
	/// POOLS...
	/// </summary>
	private void CreateTerrainPool()
	{
		_tmpPos.Set( 0f, 0f, 0f );
		// The range is half-open: CountTerrain itself gets no pool.
		for( int i = (int)BaseObject.ObjectType.TerrainSection_Normal; i < (int)BaseObject.ObjectType.CountTerrain; i++ )
		{			
			// GetGameObject indexes _baseObjectList, so PrepareBaseObject must already have filled
			// it. A null prefab leaves the type without a pool, and FetchObject then returns null
			// for it.
			GameObject prefab = GetGameObject((BaseObject.ObjectType)i);
			
			if( prefab != null )
			{
				CircularObjectPool<MapTerrain> subPool;
				// Reuses a pool already registered for the type, so a repeated call never hits
				// Dictionary.Add with a duplicate key.
				if( _poolBases.TryGetValue( (BaseObject.ObjectType)i, out subPool) == false )
				{
					subPool = new CircularObjectPool<MapTerrain>();
					_poolBases.Add( (BaseObject.ObjectType)i, subPool );
				}
				
				// The template records the prefab, _pool as parent, a zero position and the type;
				// ReturnObject later uses that type as the pool key.
				MapTerrain obj = new MapTerrain();
				
				obj.Object = prefab;
				obj.Parent = _pool;
				obj.Position.Set( 0f, 0f, 0f );
				obj.Type = (BaseObject.ObjectType)i;
				
				
				subPool.Initialize( obj, 5000 );
			}			
		}
	}
	
	private void CreateBlockPool()
	{		
		for( int i = (int)BaseObject.ObjectType.BlockStart; i < (int)BaseObject.ObjectType.CountBlock; i++ )
		{			
			
			GameObject prefab = GetGameObject( (BaseObject.ObjectType)i );
			
			if( prefab != null )
			{
				CircularObjectPool<MapBlock> subPool;
				if( _poolBlocks.TryGetValue( (BaseObject.ObjectType)i, out subPool) == false )
				{
					subPool = new CircularObjectPool<MapBlock>();
					_poolBlocks.Add( (BaseObject.ObjectType)i, subPool );
				}
				
				MapBlock obj = new MapBlock();
				
				obj.Object = prefab;
				obj.Parent = _pool;
				obj.Position.Set( 0f, 0f, 0f );
				// Block templates differ from the others only by also setting BlockSize to 1.
				obj.BlockSize = 1f;
				obj.Type = (BaseObject.ObjectType)i;
				
				subPool.Initialize( obj, 5000 );
			}			
		}
	}

	private void CreateItemPool()
	{		
		for( int i = (int)BaseObject.ObjectType.Gem; i < (int)BaseObject.ObjectType.CountItem; i++ )
		{			
			GameObject prefab = GetGameObject( (BaseObject.ObjectType)i );
			
			if( prefab != null )
			{
				CircularObjectPool<MapItem> subPool;
				if( _poolItems.TryGetValue( (BaseObject.ObjectType)i, out subPool) == false )
				{
					subPool = new CircularObjectPool<MapItem>();
					_poolItems.Add( (BaseObject.ObjectType)i, subPool );
				}
				
				MapItem obj = new MapItem();
								
				obj.Object = prefab;
				obj.Parent = _pool;
				obj.Position.Set( 0f, 0f, 0f );
				obj.Type = (BaseObject.ObjectType)i;				
				
				subPool.Initialize( obj, 5000 );
			}			
		}
	}
	
	private void CreateEnemyPool()
	{
		_tmpPos.Set( 0f, 0f, 0f );
		for( int i = (int)BaseObject.ObjectType.EnemyGhost; i < (int)BaseObject.ObjectType.CountEnemy; i++ )
		{			
			GameObject prefab = GetGameObject((BaseObject.ObjectType)i);
			
			if( prefab != null )
			{
				CircularObjectPool<MapEnemy> subPool;
				if( _poolEnemies.TryGetValue( (BaseObject.ObjectType)i, out subPool) == false )
				{
					subPool = new CircularObjectPool<MapEnemy>();
					_poolEnemies.Add( (BaseObject.ObjectType)i, subPool );
				}
				
				MapEnemy obj = new MapEnemy();
				
				obj.Object = prefab;
				obj.Parent = _pool;
				obj.Position.Set( 0f, 0f, 0f );
				obj.Type = (BaseObject.ObjectType)i;
				
				subPool.Initialize( obj, 5000 );
			}			
		}
	}
	
	private void CreatePetPool()
	{
		_tmpPos.Set( 0f, 0f, 0f );
		for( int i = (int)BaseObject.ObjectType.Pet1; i < (int)BaseObject.ObjectType.CountPet; i++ )
		{			
			GameObject prefab = GetGameObject((BaseObject.ObjectType)i);
			
			if( prefab != null )
			{
				CircularObjectPool<Pet> subPool;
				if( _poolPets.TryGetValue( (BaseObject.ObjectType)i, out subPool) == false )
				{
					subPool = new CircularObjectPool<Pet>();
					_poolPets.Add( (BaseObject.ObjectType)i, subPool );
				}
				
				Pet obj = new Pet();
				
				obj.Object = prefab;
				obj.Parent = _pool;
				obj.Position.Set( 0f, 0f, 0f );
				obj.Type = (BaseObject.ObjectType)i;
				
				subPool.Initialize( obj, 5000 );
			}			
		}
	}
	
	private void CreateUIObjectPool()
	{
		_tmpPos.Set( 0f, 0f, 0f );
		for( int i = (int)BaseObject.ObjectType.UICombo; i < (int)BaseObject.ObjectType.CountUI; i++ )
		{			
			GameObject prefab = GetGameObject((BaseObject.ObjectType)i);
			
			if( prefab != null )
			{
				CircularObjectPool<UIObject> subPool;
				if( _poolUis.TryGetValue( (BaseObject.ObjectType)i, out subPool) == false )
				{
					subPool = new CircularObjectPool<UIObject>();
					_poolUis.Add( (BaseObject.ObjectType)i, subPool );
				}
				
				UIObject obj = new UIObject();
				
				obj.Object = prefab;
				// UI templates are parented to the client area instead of the pool root, matching
				// where ReturnObject puts UI objects back.
				obj.Parent = _clientArea;
				obj.Position.Set( 0f, 0f, 0f );
				obj.Type = (BaseObject.ObjectType)i;
				
				subPool.Initialize( obj, 5000 );
			}			
		}
	}
	
	
	/// <summary>
	/// Builds a Gold-only item pool, using MapItem.Set instead of field assignments. It registers
	/// the pool with Dictionary.Add, which throws if a Gold pool is already in _poolItems.
	/// </summary>
	private void CreateGoldPool()
	{
		BaseObject.ObjectType t = BaseObject.ObjectType.Gold;
		
		CircularObjectPool<MapItem> subPool = new CircularObjectPool<MapItem>();									
		MapItem obj = new MapItem();
		
		_tmpPos.Set( 0f, 0f, 0f );
		obj.Set( GetGameObject(t), t, _tmpPos, 1f, _pool );		
		
		subPool.Initialize( obj, 5000 );
		
		_poolItems.Add( t, subPool );
	}
	
	
	/// <summary>
	/// POOLS...
	/// </summary>
	
	public GameObject GetGameObject( BaseObject.ObjectType type ){ return _baseObjectList[(int)type]; }
	
	/// <summary>
	/// Picks the pool by which enum range type falls in, using the same ranges the Create*Pool
	/// methods loop over. It returns null when type is outside every range, has no pool, or the
	/// pool yields null or an object without a GameObject. A returned object is active, visible in
	/// the hierarchy and has its renderer color reset to white, which undoes the hiding done in
	/// ReturnObject.
	/// </summary>
	public BaseObject FetchObject( BaseObject.ObjectType type )
	{
		BaseObject bo = null;
		
		if( type >= BaseObject.ObjectType.TerrainSection_Normal && type < BaseObject.ObjectType.CountTerrain  )
		{
			CircularObjectPool<MapTerrain> subPool;
			if( _poolBases.TryGetValue( type, out subPool) )
			{
				bo = subPool.GrabFront();
			}
		}
		else if( type >= BaseObject.ObjectType.BlockStart && type < BaseObject.ObjectType.CountBlock )
		{
			CircularObjectPool<MapBlock> subPool;
			if( _poolBlocks.TryGetValue( type, out subPool) )
			{
				bo = subPool.GrabFront();
			}
		}
		else if( type >= BaseObject.ObjectType.Gem && type < BaseObject.ObjectType.CountItem )
		{
			CircularObjectPool<MapItem> subPool;		
			
			if( _poolItems.TryGetValue( type, out subPool) )
			{
				bo = subPool.GrabFront();
			}
		}
		else if( type >= BaseObject.ObjectType.EnemyGhost && type < BaseObject.ObjectType.CountEnemy )
		{
			CircularObjectPool<MapEnemy> subPool;
			if( _poolEnemies.TryGetValue( type, out subPool) )
			{
				bo = subPool.GrabFront();
			}
		}
		else if( type >= BaseObject.ObjectType.Pet1 && type < BaseObject.ObjectType.CountPet )
		{
			CircularObjectPool<Pet> subPool;
			if( _poolPets.TryGetValue( type, out subPool) )
			{
				bo = subPool.GrabFront();
			}
		}
		else if( type >= BaseObject.ObjectType.UICombo && type < BaseObject.ObjectType.CountUI )
		{
			CircularObjectPool<UIObject> subPool;
			if( _poolUis.TryGetValue( type, out subPool) )
			{
				bo = subPool.GrabFront();
			}
		}
		
		if( bo != null && bo.Object != null )
		{
			if( bo.Object.activeSelf == false )
				bo.Object.SetActive( true );
			
			bo.Object.hideFlags = HideFlags.None;
			Renderer r = Util.GetObjectRenderer( bo.Object);
			if( r != null )
				r.material.color = Color.white;
			
			return bo;
		}
		return null;
	}
	
	/// <summary>
	/// Dispatches on the exact runtime class, so an object of a class derived from one of these six
	/// matches no branch and is not pooled. The pool key is bo.Type, so the object must still carry
	/// the type it was fetched with. An object whose type has no pool is left as it is, still
	/// active.
	/// </summary>
	public void ReturnObject( BaseObject bo )
	{
		if( bo != null )
		{
			if( bo.GetType() == typeof( MapTerrain) )
			{
				CircularObjectPool<MapTerrain> subPool;
				if( _poolBases.TryGetValue( bo.Type, out subPool) )
				{
					MapTerrain mt = (MapTerrain)(object)bo;
					
					mt.Reset();				
					// This statement needs mt.Object to be non-null. Reparenting before PushBack
					// keeps returned objects under the pool root.
					mt.Object.transform.parent = _pool.Object.transform;
					
					if( mt.Object != null )
					{
						// Hiding in the hierarchy and deactivating are what FetchObject reverses.
						// The activeSelf test avoids calling SetActive on an object that is
						// already inactive.
						mt.Object.hideFlags = HideFlags.HideInHierarchy;
						if( mt.Object.activeSelf == true )
							mt.Object.SetActive( false );
					}
					
					subPool.PushBack( (MapTerrain)(object)bo );
				}
			}
			else if( bo.GetType() == typeof( MapBlock) )
			{
				CircularObjectPool<MapBlock> subPool;
				if( _poolBlocks.TryGetValue( bo.Type, out subPool) )
				{
					MapBlock mt = (MapBlock)(object)bo;
					
					mt.Reset();
					mt.Object.transform.parent = _pool.Object.transform;
					
					if( mt.Object != null )
					{
						mt.Object.hideFlags = HideFlags.HideInHierarchy;						
						if( mt.Object.activeSelf == true )
							mt.Object.SetActive( false );
					}
					
					subPool.PushBack( (MapBlock)(object)bo );
				}
			}
			else if( bo.GetType() == typeof( MapItem) )
			{
				CircularObjectPool<MapItem> subPool = null;
				if( _poolItems.TryGetValue( bo.Type, out subPool) )
				{
					MapItem mt = (MapItem)(object)bo;
					
					mt.Reset();
					
					mt.Object.transform.parent = _pool.Object.transform;
					
					if( mt.Object != null )
					{
						mt.Object.hideFlags = HideFlags.HideInHierarchy;
						if( mt.Object.activeSelf == true )
							mt.Object.SetActive( false );
						
					}					
					
					subPool.PushBack( (MapItem)(object)bo );	
				}
			}
			else if( bo.GetType() == typeof( MapEnemy) )
			{
				CircularObjectPool<MapEnemy> subPool;
				if( _poolEnemies.TryGetValue( bo.Type, out subPool) )
				{
					MapEnemy mt = (MapEnemy)(object)bo;
					
					mt.Reset();
					mt.Object.transform.parent = _pool.Object.transform;
					
					if( mt.Object != null )
					{
						mt.Object.hideFlags = HideFlags.HideInHierarchy;
						if( mt.Object.activeSelf == true )
							mt.Object.SetActive( false );
					}
					
					subPool.PushBack( (MapEnemy)(object)bo );
				}
			}	
			else if( bo.GetType() == typeof( Pet) )
			{
				CircularObjectPool<Pet> subPool;
				if( _poolPets.TryGetValue( bo.Type, out subPool) )
				{
					Pet mt = (Pet)(object)bo;
					
					mt.Reset();
					mt.Object.transform.parent = _pool.Object.transform;
					
					if( mt.Object != null )
					{
						mt.Object.hideFlags = HideFlags.HideInHierarchy;
						if( mt.Object.activeSelf == true )
							mt.Object.SetActive( false );
					}
					
					subPool.PushBack( (Pet)(object)bo );
				}
			}
			else if( bo.GetType() == typeof( UIObject) )
			{
				CircularObjectPool<UIObject> subPool;
				if( _poolUis.TryGetValue( bo.Type, out subPool) )
				{
					UIObject mt = (UIObject)(object)bo;
					
					mt.Reset();
					// UI objects go back under the client area, not under the pool root.
					mt.Object.transform.parent = _clientArea.Object.transform;
					
					if( mt.Object != null )
					{
						mt.Object.hideFlags = HideFlags.HideInHierarchy;
						if( mt.Object.activeSelf == true )
							mt.Object.SetActive( false );
					}
					
					subPool.PushBack( (UIObject)(object)bo );
				}
			}
			
		}
		
	}
			
	/// <summary>
	/// These read _gameData directly, so they need LoadGameData to have run. They return the
	/// deserialized lists unfiltered, unlike Costumes and CashItems, which return lists built by
	/// LoadGameData.
	/// </summary>
	public uint Version { get{ return _gameData.version; } }	
	public List<MsgStage> Stages { get{ return _gameData.stages; } }
	public List<MsgShopCostume> Costumes { get{ return _arrIntegratedCostume; } }
	public List<MsgLocalpush> LocalPushs { get{ return _gameData.localPush; } }
	public List<MsgRewardItem> RewardItems { get{ return _gameData.rewardItems; } }
	public List<MsgAchievement> Achievements { get{ return _gameData.achievement; } }
	
	private List<MsgCashItem> _filteredCashItems = new List<MsgCashItem>();
	public List<MsgCashItem> CashItems { get{ return _filteredCashItems; } }
	
	public List<MsgTodayQuizSet> QuizSets { get{ return _gameData.todayQuizSet; } }
	public List<MsgQuizCategory> QuizCategories { get{ return _gameData.quizCategories; } }
	public List<MsgQuizData> QuizList { get{ return _gameData.todayQuiz; } }
	
	/// <summary>
	/// An unknown uid gives string.Empty.
	/// </summary>
	public string GetStringByUid( uint uid )
	{
		string str = string.Empty;
		if( _assocUid2Str.TryGetValue( uid, out str ) )
			return str;
		return string.Empty;
	}	
	/// <summary>
	/// An unknown string gives 0, so callers that chain this into a uid lookup end up looking up
	/// uid 0.
	/// </summary>
	public uint GetUidByString( string str_uid )
	{
		uint uid = 0;
		if( _assocStr2Uid.TryGetValue( str_uid, out uid ) )
			return uid;
		return 0;
	}
	
	public MsgSetting GetSetting( uint uid )
	{
		MsgSetting settingInfo;
		if( _assocUid2Setting.TryGetValue( uid, out settingInfo ) )
			return settingInfo;
		return null;
	}
	/// <summary>
	/// Maps the string id to a uid, then looks the setting up by that uid. An unknown string
	/// resolves to uid 0 and returns null unless a setting with uid 0 exists. Going through
	/// instance, it creates the singleton if it does not exist yet.
	/// </summary>
	public static MsgSetting GetSetting( string strUid) 
	{
		uint uid = instance.GetUidByString( strUid);
		MsgSetting settingInfo = instance.GetSetting(uid);
		return settingInfo;
	}

	
	public MsgStage GetStage( uint uid )
	{
		MsgStage infoStage;
		if( _assocUid2Stage.TryGetValue( uid, out infoStage ) )
			return infoStage;
		return null;
	}
	
	/// <summary>
	/// Takes a position in the loaded stage list, not a uid. An index at or past the end gives
	/// null, while a negative index reaches the list indexer, which throws.
	/// </summary>
	public MsgStage GetStageByIndex( int stageIndex )
	{
		if( stageIndex < Stages.Count )
			return Stages[stageIndex];
		
		return null;
	}
	
	/// <summary>
	/// Needs at least one stage: with an empty list, Count-1 is -1 and the indexer throws.
	/// </summary>
	public MsgStage GetLastStage( )
	{
		return Stages[Stages.Count-1];
	}

	
	
	public MsgGoldPig GetGoldPig( uint uid )
	{
		MsgGoldPig goldpig = null;
		if( _assocUid2Goldpig.TryGetValue( uid, out goldpig ) )
			return goldpig;
		return null;
	}
	/// <summary>
	/// Same two-step lookup as the static GetSetting: an unknown string goes through uid 0.
	/// </summary>
	public static MsgGoldPig GetGoldPig(string strUid)
	{
		uint uid = instance.GetUidByString(strUid);
		MsgGoldPig pig = instance.GetGoldPig(uid);
		return pig;
	}

	
	public MsgShopCostume GetCostume( uint uid )
	{
		MsgShopCostume msg;
		if( _assocUid2Costume.TryGetValue( uid, out msg ) )
			return msg;
		return null;
	}
	public static MsgShopCostume GetCostume( string strUid)
	{
		uint uid = instance.GetUidByString(strUid);
		MsgShopCostume costume = instance.GetCostume(uid);
		return costume;
	}
	/// <summary>
	/// Hashes the name the same way LoadGameData did when building the dictionary.
	/// </summary>
	public MsgShopCostume GetCostumeByName( string strName )
	{
		MsgShopCostume msg;
		int key = strName.GetHashCode();
		if( _assocName2Costume.TryGetValue( key, out msg ) )
			return msg;
		return null;
	}
	
	
	public List<MsgSection> GetGoldSections(){ return _arrGoldSection; }
	public List<MsgSectionDifficulty> GetGoldSectionDifficulty(){ return _arrGoldDifficulty; }
	
	/// <summary>
	/// Returns the stored index list itself, or null when that difficulty had no entries in the
	/// last load. Normal lists index GetGoldSections(); Hard and Hell lists index
	/// GetGoldSectionDifficulty().
	/// </summary>
	public List<int> GetGoldSectionDifficulty( SectionDifficultyType type )
	{
		List<int> sections = null;
		if( _assocGoldDifficulty.TryGetValue( type, out sections ) )
		{
			return sections;
		}
		return null;
	}
	
	public List<MsgSection> GetRainbowSection(){ return _arrRainbowSection; }
	
	/// <summary>
	/// Finds the quiz set and round open at currTime and returns that round's category uid, or 0.
	/// Date-ranged sets (weekday 0 or less, with open and close strings) are tried first, and
	/// weekday sets only if that pass yields category 0. weekday is 1-based from Sunday: a Monday
	/// has DayOfWeek 1, which gives weekday 2. The out values can be set even when 0 is returned,
	/// for example quizSet when a set matched but none of its rounds was open.
	/// </summary>
	public uint EnumerateTodayQuiz( DateTime currTime, out MsgTodayQuizSet quizSet, out List<MsgQuizData> todayQuiz, out int cntBadge )
	{
		int weekday = (int)currTime.DayOfWeek + 1;
		uint openCategory = 0;		
		
		cntBadge = 0;
		quizSet = null;
		todayQuiz = null;
		
		foreach( MsgTodayQuizSet qs in QuizSets )
		{			
			if( qs.weekday > 0 || string.IsNullOrEmpty( qs.open ) || string.IsNullOrEmpty( qs.close ) )
				continue;
			
			DateTime openTime = Convert.ToDateTime(qs.open);
			DateTime closeTime = Convert.ToDateTime(qs.close);
						
			TimeSpan ts1 = currTime.Subtract(openTime);
			TimeSpan ts2 = currTime.Subtract(closeTime);
			
			// Both ends of the window are inclusive, so a currTime equal to open or close counts
			// as inside. The first set containing currTime wins, even if none of its rounds is
			// open.
			if( ts1.TotalSeconds >= 0 && ts2.TotalSeconds <= 0 )
			{
				quizSet = qs;
				
				openCategory = GetOpenRoundCategory( currTime, qs, out cntBadge );
				break;
			}
		}
		
		if( openCategory == 0 )
		{
			foreach( MsgTodayQuizSet qs in QuizSets )
			{				
				if( qs.weekday > 0 && weekday == qs.weekday )
				{						
					quizSet = qs;
					
					openCategory = GetOpenRoundCategory( currTime, qs, out cntBadge );
					break;
				}
			}
		}
		
		// A category with no quizzes in _assocCate2Quiz also gives 0, and TryGetValue leaves
		// todayQuiz null in that case.
		if( openCategory != 0 )
		{
			if (_assocCate2Quiz.TryGetValue(openCategory, out todayQuiz)) return openCategory;
		}

		return 0;
	}
	
	/// <summary>
	/// Scans round slots 1 to 5 and returns the category of the first slot whose time window
	/// contains currTime, or 0. A slot string such as "10:00~10:30" splits on '~' or '-' into two
	/// parts; a string that does not split into exactly two parts is skipped. A time-only string
	/// parses to that time on the current date. cntBadge becomes 1 when the open round's bit in
	/// QuizCompleteStat is clear (round 3, cnt 2, tests 1u&lt;&lt;2 = 4) and stays 0 otherwise.
	/// </summary>
	private uint GetOpenRoundCategory( DateTime currTime, MsgTodayQuizSet qs, out int cntBadge )
	{
		int cnt;
		
		uint category = 0;
		uint quizCategory = 0;
		char[] arrSeparator = new char[]{ '~', '-'};
		cntBadge = 0;
		for( cnt = 0; cnt < MAX_QUIZ_ROUND; cnt++ )
		{
			string strTemp = null;
			string[] arrTemp = null;
			
			switch(cnt)
			{
			case 0: strTemp = qs.time_1; quizCategory = qs.round_1; arrTemp = strTemp.Split( arrSeparator ); break;
			case 1: strTemp = qs.time_2; quizCategory = qs.round_2; arrTemp = strTemp.Split( arrSeparator );break;
			case 2: strTemp = qs.time_3; quizCategory = qs.round_3; arrTemp = strTemp.Split( arrSeparator );break;
			case 3: strTemp = qs.time_4; quizCategory = qs.round_4; arrTemp = strTemp.Split( arrSeparator );break;
			case 4: strTemp = qs.time_5; quizCategory = qs.round_5; arrTemp = strTemp.Split( arrSeparator );break;
			}
			
			
			if( arrTemp.Length == 2 )
			{
				DateTime open = Convert.ToDateTime(arrTemp[0]);
				DateTime close = Convert.ToDateTime(arrTemp[1]);
				
				TimeSpan ts1 = currTime.Subtract(open);
				TimeSpan ts2 = currTime.Subtract(close);
				
				if( ts1.TotalSeconds >= 0 && ts2.TotalSeconds <= 0 )
				{
					category = quizCategory;
					if( (UserDataManager.instance.QuizCompleteStat & (1u << cnt)) == 0 )
						++cntBadge;
					break;
				}
			}
		}
		
		return category;
	}
	
	/// <summary>
	/// Loads and indexes the game data. It reads either the downloaded gamedata.pb file or the
	/// bundled CommonData/gamedata text asset, as the app setting chooses, and deserializes it into
	/// MsgGameData. Every lookup is cleared before it is refilled, so a second call replaces the
	/// earlier data. Dictionary.Add throws on a duplicate uid or string id, which leaves the later
	/// tables unbuilt and the LoadGameData flag unset.
	/// </summary>
	public void LoadGameData()
	{		
		
		if( Constants.AppSetting._useDownloadData == true )
		{
			string str_path = JellyBubble.MonoBehaviourSingleton<LoginManager>.Instance.GetFileFullPath( "gamedata.pb" );
			
			// File.ReadAllBytes throws if the downloaded file is missing or cannot be read.
			byte[] databuffer = File.ReadAllBytes( str_path );
			
			Serializer serializer = new Serializer();
			MemoryStream mem = new MemoryStream( databuffer );
			
			_gameData = serializer.Deserialize( mem, null, typeof(MsgGameData) ) as MsgGameData;	
		}
		else
		{
			TextAsset textAsset = ResourceManager.instance.Load("CommonData/gamedata") as TextAsset;
			
			Serializer serializer = new Serializer();
			MemoryStream mem = new MemoryStream( textAsset.bytes );
			
			_gameData = serializer.Deserialize( mem, null, typeof(MsgGameData) ) as MsgGameData;
		}

		_assocUid2Msg.Clear();
		_assocStr2Uid.Clear();	
		_assocUid2Str.Clear();
		
		foreach( MsgUid msg in _gameData.uids )
		{
			_assocUid2Msg.Add( msg.uid, msg );
			_assocStr2Uid.Add( msg.str_uid, msg.uid );
			_assocUid2Str.Add( msg.uid, msg.str_uid );
		}
		
		_assocUid2Setting.Clear();
		foreach( MsgSetting msg in _gameData.settings )
		{
			_assocUid2Setting.Add( msg.uid, msg );
		}
		
		_assocUid2Stage.Clear();
		foreach( MsgStage msg in _gameData.stages )
		{
			_assocUid2Stage.Add( msg.uid, msg );
		}
		
		_assocUid2Goldpig.Clear();
		foreach( MsgGoldPig msg in _gameData.goldPig )
		{
			_assocUid2Goldpig.Add( msg.uid, msg );
		}
		
		// Merges the base and extended costume lists, keyed by ordering. A base entry passes when
		// its appVer is at most the data version; an extended entry also needs an appVer above 0.
		// The first entry seen for an ordering wins, so a base costume shadows an extended costume
		// with the same ordering.
		Dictionary<int, MsgShopCostume> msgCostumes = new Dictionary<int, MsgShopCostume>();
		_arrIntegratedCostume.Clear();
		_assocUid2Costume.Clear();
		_assocName2Costume.Clear();
		foreach( MsgShopCostume msg in _gameData.shopCostume )
		{
			if( _gameData.version >= msg.appVer )
			{
				if( msgCostumes.ContainsKey( msg.ordering ) == false )
					msgCostumes.Add( msg.ordering, msg );
			}
		}
		foreach( MsgShopCostume msg in _gameData.shopCostumeExt )
		{
			if( msg.appVer > 0 && _gameData.version >= msg.appVer )
			{
				if( msgCostumes.ContainsKey( msg.ordering ) == false )
				{
					msgCostumes.Add( msg.ordering, msg );
				}
			}
		}
			
		// Sorting the keys puts the costumes in ascending ordering whatever their order in the
		// data; for example, orderings 7, 2, 5 become 2, 5, 7.
		List<int> orderList = msgCostumes.Keys.ToList<int>();
		orderList.Sort();
		foreach( int ordering in orderList )
		{			
			MsgShopCostume msg = msgCostumes[ordering];
			_assocUid2Costume.Add( msg.uid, msg );
			// The hash of the name is the key, so two costumes whose names hash to the same value
			// make Add throw.
			_assocName2Costume.Add( msg.name.GetHashCode(), msg );
			
			_arrIntegratedCostume.Add( msg );
		}

		_assocUid2Localpush.Clear();
		foreach( MsgLocalpush msg in _gameData.localPush )
		{
			_assocUid2Localpush.Add( msg.uid, msg );
		}
		
		// @_ FOR_SECTION		 		
		_arrGoldSection.Clear();
		_arrRainbowSection.Clear();
		_arrGoldDifficulty.Clear();
		
		_assocGoldDifficulty.Clear();
		
		List<int> assocTemp = null;
		// Each gold section's index is recorded under S_Gold_Normal before the section is
		// appended, so the recorded value is its position in _arrGoldSection. For example, gold,
		// rainbow, gold gives the Normal list [0, 1]. Section types other than gold and rainbow
		// are ignored.
		foreach( MsgSection sections in _gameData.sections )
		{
			switch( sections.type )
			{
			case SectionType.S_Gold: 
			
				if( _assocGoldDifficulty.ContainsKey( SectionDifficultyType.S_Gold_Normal ) == false )
					_assocGoldDifficulty.Add( SectionDifficultyType.S_Gold_Normal, new List<int>() );
				
				if( _assocGoldDifficulty.TryGetValue( SectionDifficultyType.S_Gold_Normal, out assocTemp ) )
				{
					assocTemp.Add( _arrGoldSection.Count );
				}				
				_arrGoldSection.Add( sections ); 
				break;
			case SectionType.S_Rainbow: _arrRainbowSection.Add( sections ); break;
			}
		}
		
		foreach( MsgSectionDifficulty msgDifficulty in _gameData.sectionDifficulty )
		{
			// Only Hard and Hell entries are kept. Their stored numbers index _arrGoldDifficulty,
			// not _arrGoldSection.
			switch( msgDifficulty.type )
			{
			case SectionDifficultyType.S_Gold_Hard: 
			case SectionDifficultyType.S_Gold_Hell:
			
				if( _assocGoldDifficulty.ContainsKey( msgDifficulty.type ) == false )
					_assocGoldDifficulty.Add( msgDifficulty.type, new List<int>() );
				
				if( _assocGoldDifficulty.TryGetValue( msgDifficulty.type, out assocTemp ) )
				{					
					// The index is taken before the append, so Hard, Hell, Hard gives Hard [0, 2]
					// and Hell [1].
					assocTemp.Add( _arrGoldDifficulty.Count );
				}				
				_arrGoldDifficulty.Add( msgDifficulty ); 
				break;
			}
		}
		
		
		_assocCate2Quiz.Clear();
		
		List<MsgQuizData> todayQuiz = QuizList;
		// Groups the quizzes by category and keeps each quiz's order from the data within its
		// group.
		foreach( MsgQuizData quiz in todayQuiz )
		{
			List<MsgQuizData> subList = null;
			
			if( _assocCate2Quiz.TryGetValue( quiz.category, out subList ) == false ) 
			{
				subList = new List<MsgQuizData>();
				_assocCate2Quiz.Add( quiz.category, subList );
			}
			
			if( subList != null )
			{
				subList.Add( quiz );
			}
		}
		
		// Filters the cash items against the data version. From Version 26 upward, items whose ver
		// is at or above the version are kept; below 26, items whose ver is below it are kept. For
		// example, Version 30 keeps ver 30 and drops 29, while Version 20 keeps ver 19 and drops
		// 20.
		_filteredCashItems.Clear();
		List<MsgCashItem> arrCurrCashItem = _gameData.cashItem;
		foreach( MsgCashItem cashItem in arrCurrCashItem )
		{
			if( Version >= 26 )
			{
				if(cashItem.ver >= Version )
					_filteredCashItems.Add( cashItem );
			}
			else if( cashItem.ver < Version )
			{
				_filteredCashItems.Add( cashItem );
			}
		}
		
		// Set last, so IsLoadGameData is true only after every table was rebuilt without an
		// exception.
		AddStat( DataStat.LoadGameData );
	}
	
	/// <summary>
	/// Grants one random reward item when a scheduled local push fired recently. It needs both
	/// reward items and fire dates. availableTime is the localpush_reward_duration setting in
	/// seconds, or 3600 when that setting is missing. Fire dates and rewarded dates are paired by
	/// index, as RefreshLocalPushNormalStuff writes them.
	/// </summary>
	public void CheckLocalPushReward()
	{
		if( instance.RewardItems.Count > 0 && UserDataManager.instance.LocalPushFireDates.Count > 0 )
		{			
			int i, loopCnt, availableTime;
			bool bAvailable = false;
			
			DateTime dtNow = DateTime.Now;
			MsgSetting msg = GetSetting("localpush_reward_duration" );
			availableTime = msg != null ? msg.v_int : 3600;
			
			
			loopCnt = -1;
			// The first fire date that lies at most availableTime seconds in the past and has an
			// empty rewarded slot is chosen; a push that fired 20 minutes ago gives 1200 s, inside
			// the default 3600. A date that fails to parse throws inside the try, and that entry
			// is skipped.
			for( i = 0; i < UserDataManager.instance.LocalPushFireDates.Count; i++ )
			{
				string fireDate = null;
				string popped = UserDataManager.instance.LocalPushFireDates[i];
		
				if( i < UserDataManager.instance.LocalPushRewardedDates.Count )
					fireDate = UserDataManager.instance.LocalPushRewardedDates[i];
				
				try
				{
					DateTime time1 = Convert.ToDateTime(popped);
					TimeSpan ts1 = dtNow.Subtract(time1);
					
					if( ts1.TotalSeconds >= 0 && ts1.TotalSeconds <= availableTime )
					{
						if( string.IsNullOrEmpty(fireDate) == false )
						{							
							DateTime time2 = Convert.ToDateTime(fireDate);				
							TimeSpan ts2 = time2.Subtract( time1 );
							
							if( ts2.TotalSeconds < 0 && ts2.TotalSeconds > availableTime )
							{
								bAvailable = true;
								loopCnt = i;
								break;
							}
						}
						else
						{
							bAvailable = true;
							loopCnt = i;
							break;
						}
					}
				}
				catch (Exception)
				{
				}
			}
					
			
			// Stamping the rewarded slot with the current time makes it non-empty, so the same
			// fire date no longer matches through the empty-slot branch.
			if( bAvailable == true && 
				loopCnt > -1 && loopCnt < UserDataManager.instance.LocalPushRewardedDates.Count )
			{				
				UserDataManager.instance.LocalPushRewardedDates[loopCnt] = DateTime.Now.ToString();

				float rand = 0f;
				
				// The inventory is replaced by a single item. It starts as the first reward, so
				// there is a result even when no weight is hit.
				UserDataManager.instance.Inventory.Clear();
				UserDataManager.instance.Inventory.Add( instance.RewardItems[0] );
				
				
				// Weighted pick: rand is reduced by each ratePop until it falls below one. With
				// weights 0.2 and 0.5 and rand 0.6, the first test fails, rand becomes 0.4, and
				// 0.4 < 0.5 picks the second item. If the weights add up to less than rand, the
				// first item stays.
				rand = UnityEngine.Random.Range(0f,1f);
				foreach( MsgRewardItem msgItem in instance.RewardItems )
				{
					if( rand < msgItem.ratePop ) 
					{
						UserDataManager.instance.Inventory[0] = msgItem;
						break;
					}
					
					rand -= msgItem.ratePop;
				}

				UserDataManager.instance.AddStat( UserDataManager.UserStat.GotLocalPushRewardItem );
			}
		}
	}
	
	/// <summary>
	/// Removes every scheduled push when the user date lists exist or quiz sets are present, then
	/// reschedules. Quiz pushes are added only when bAppStart is false and the system language is
	/// Korean. Normal pushes are always rebuilt, and that step also clears and refills the fire and
	/// rewarded date lists.
	/// </summary>
	public void RefreshLocalPush( bool bAppStart = true )
	{
		List<string> fireDates = UserDataManager.instance.LocalPushFireDates;
		List<string> rewardedDates = UserDataManager.instance.LocalPushRewardedDates;

		List<MsgTodayQuizSet> todayQuizSet = instance.QuizSets;
		if( ( fireDates != null && rewardedDates != null ) ||
			( todayQuizSet != null && todayQuizSet.Count > 0 ) )
		{
			SSUnityGameLocalPush.RemoveAllLocalPushes();
		}
		
		if( bAppStart == false && Application.systemLanguage == SystemLanguage.Korean )
		{
			RefreshLocalPushQuizStuff();
		}
		
		RefreshLocalPushNormalStuff(bAppStart);
	}
	
	
	/// <summary>
	/// Clears both date lists and rebuilds them in step, with one fire date and one empty rewarded
	/// slot per push, so that CheckLocalPushReward's index pairing holds.
	/// </summary>
	private void RefreshLocalPushNormalStuff( bool bAppStart )
	{
		List<string> fireDates = UserDataManager.instance.LocalPushFireDates;
		List<string> rewardedDates = UserDataManager.instance.LocalPushRewardedDates;

		if( fireDates == null || rewardedDates == null )
			return;
		
		fireDates.Clear();
		rewardedDates.Clear();
		
		List<MsgLocalpush> arrLocalPushList = instance.LocalPushs;
		
		foreach( MsgLocalpush msg in arrLocalPushList )
		{
			string strDate = string.Empty;
			
			// fireDay 0 with a positive fireTime means a delay from now, read as HHMMSS after
			// zero-padding to six digits: 13000 becomes "013000", which is 1*3600 + 30*60 + 0 =
			// 5400 s. These pushes are scheduled only when bAppStart is false.
			if( msg.fireDay == 0 && msg.fireTime > 0 )
			{
				if( bAppStart == false )
				{
					string strHourMinSec = msg.fireTime.ToString("D6");
					
					if( string.IsNullOrEmpty( strHourMinSec ) == false )
					{				
						float targetTime = 0f;
						targetTime = ( int.Parse(strHourMinSec.Substring(0,2)) * 3600 +
						        int.Parse(strHourMinSec.Substring(2,2)) * 60 + 
						        int.Parse(strHourMinSec.Substring(4,2)) );
						
						DateTime pushTime = DateTime.Now.AddSeconds( targetTime );
						strDate = pushTime.ToString( "yyyyMMddHHmmss" );
						
						fireDates.Add( pushTime.ToString() );
				   		rewardedDates.Add( string.Empty);
					}
				}
			}
			else
			{
				// Otherwise the push is at a clock time fireDay days ahead: fireDay 1 with
				// fireTime 93000 gives tomorrow at 09:30:00, and strDate is the yyyyMMdd date
				// followed by 093000. fireDay 0 with fireTime 0 lands here as today at midnight. A
				// negative fireTime pads to seven characters including the sign and fails the
				// length test.
				DateTime afterDate = DateTime.Now.AddDays( msg.fireDay );
				string strHourMinSec = msg.fireTime.ToString("D6");
				
				if( string.IsNullOrEmpty( strHourMinSec ) == false && strHourMinSec.Length == 6)
				{
					strDate = afterDate.ToString("yyyyMMdd") + strHourMinSec;
					
					int hour = int.Parse(strHourMinSec.Substring(0,2));
					int minute = int.Parse(strHourMinSec.Substring(2,2));
					int sec = int.Parse(strHourMinSec.Substring(4,2));
					
					DateTime pushTime = new DateTime(afterDate.Year, afterDate.Month, afterDate.Day, hour, minute, sec );					
					
					fireDates.Add( pushTime.ToString() );
					rewardedDates.Add( string.Empty);
				}
				
				
			}
			
			// Only entries that produced a date string are scheduled. The push id is the message
			// uid, and the Korean text is used on Korean systems.
			if( string.IsNullOrEmpty(strDate) == false )
			{				
				string strMessage = msg.message;
				if( Application.systemLanguage == SystemLanguage.Korean )
					strMessage = msg.messageKo;
				
				SSUnityGameLocalPush.AddLocalPush( msg.uid.ToString(), strDate, strMessage, 1, string.Empty );
			}
		}
		
	}
	
	/// <summary>
	/// Schedules one push per listed round of each quiz set, on that set's next weekday. The round
	/// list comes from the quiz_local_push_round setting, or "1, 3" when it is missing. Splitting
	/// on comma and space turns "1, 3" into "1", "" and "3", and the empty part is skipped.
	/// </summary>
	private void RefreshLocalPushQuizStuff()
	{
		int i,j,k,m;
		int cnt;
		
		string[] arrTimesParts;
		string strTimeLine;
		string strMessage;
		string strNotiKey;
		string strPushTime;
		
		char[] arrSeparator = new char[]{ ',', ' '};
		
		List<MsgTodayQuizSet> todayQuizSet = instance.QuizSets;
		List<MsgQuizCategory> arrQuizCategory = instance.QuizCategories;
		

		MsgSetting msg = GetSetting( "quiz_local_push_round" );
		DateTime dtNow = DateTime.Now;
		
		m = 0;
		strTimeLine = msg != null ? msg.v_string : "1, 3";
		arrTimesParts = strTimeLine.Split( arrSeparator );
		
		foreach( MsgTodayQuizSet qs in todayQuizSet )
		{		
			// Converts weekday (1 = Sunday, as in EnumerateTodayQuiz) into a number of days ahead.
			// For weekday 3, i is 2; on a Thursday (DayOfWeek 4) cnt is -2, which wraps to 5, the
			// next Tuesday. weekday 1 gives i 7, so a Sunday set seen on a Sunday is placed 7 days
			// ahead.
			i = (int)qs.weekday - 1;
			if( i == 0 )
				i = 7;
			
			cnt = i - (int)dtNow.DayOfWeek;
			if( cnt < 0 )
				cnt = 7 + cnt;
		
			DateTime onDate = dtNow.AddDays( cnt );
			
			for( j = 0; j < arrTimesParts.Length; j++ )
			{	
				if( arrTimesParts[j].Length <= 0 )
					continue;
				
				int qssHour = 0, qssMinute = 0, qssSecond = 0;
				uint qssQuizCategory = 0;
				strMessage = string.Format( "str.msg.localpush.quiz.{0}", arrTimesParts[j] );
				
				string property1 = string.Format( "time_{0}", arrTimesParts[j] );
				string property2 = string.Format( "round_{0}", arrTimesParts[j] );
				
				// Reflection reads time_N and round_N by name, so each listed part must be a round
				// number that exists as a property on the quiz set. Otherwise GetProperty returns
				// null and the call throws.
				strPushTime = (string)qs.GetType().GetProperty(property1).GetValue(qs,null);
				qssQuizCategory = (uint)qs.GetType().GetProperty(property2).GetValue(qs,null);
				
				// Hour and minute come from fixed character positions, so "21:00~21:30" gives 21
				// and 00. A string of four characters or fewer leaves the time at midnight, and
				// seconds always stay 0.
				if( strPushTime.Length > 4 )
				{		
					qssHour = int.Parse(strPushTime.Substring(0,2));
					qssMinute = int.Parse(strPushTime.Substring(3,2));
				}
				
				DateTime pushDate = new DateTime( onDate.Year, onDate.Month, onDate.Day,
					qssHour, qssMinute, qssSecond );
				
				TimeSpan ts = pushDate.Subtract(dtNow);			
				// Only times still ahead of now are scheduled, so a round that already started
				// today is skipped rather than moved a week on.
				if( ts.TotalSeconds >= 0 )
				{
					string strRound = string.Empty;
					
					// The round name comes from the category whose uid matches the slot's round
					// value; when none matches, the name stays empty.
					for( k = 0; k < arrQuizCategory.Count; k++ )
					{
						if( arrQuizCategory[k].uid == qssQuizCategory )
						{
							strRound = arrQuizCategory[k].name_category;
							break;
						}
					}
					
					string strFormat = StringTable.ExistString( strMessage ) ? StringTable.Get( strMessage ) : "{0} Round {1} Quiz has just started!";
					string message = string.Format( strFormat, arrTimesParts[j], strRound );
					
					// m counts scheduled quiz pushes across all sets, so each push gets a distinct
					// key, and the key's hash code is passed as the push id.
					strNotiKey = string.Format( "quiz_push_{0}", m++ );
					
					string mmddHHmmss = onDate.ToString("yyyyMMdd") + qssHour.ToString("D2") + qssMinute.ToString("D2") + qssSecond.ToString("D2");
					SSUnityGameLocalPush.AddLocalPush( strNotiKey.GetHashCode().ToString(), mmddHHmmss, message, 1, string.Empty );
				}
			}
		}
	}
	
	public bool IsLoadGameData(){ return IsStatOn( DataStat.LoadGameData ); }
	

	// status
	private int GetStat(){ return (int)_status; }
	
	/// <summary>
	/// True when any of the given bits is set; IsStatMultiOn requires all of them.
	/// </summary>
	private bool IsStatOn( DataStat checkStat ){ return ( _status & checkStat ) != 0 ? true : false;  }
	private bool IsStatMultiOn( DataStat checkStat ){ return ( _status & checkStat ) == checkStat ? true : false; }
	
	/// <summary>
	/// AddStat sets bits with OR and RemoveStat clears them with AND-NOT, so both leave the other
	/// flags as they were.
	/// </summary>
	private void AddStat( DataStat add ){ _status |= add; }
	private void RemoveStat( DataStat del ){ _status &= ~del; }
	private void ResetStat() { _status = DataStat.None;  }
}
