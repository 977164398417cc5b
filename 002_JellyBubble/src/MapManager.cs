/*! \file MapManager.cs
 *  \brief The file contains MapManager class.
 */
using UnityEngine;
using System.Collections;
using JellyBubble;
using System.Collections.Generic;
using Protocol;

/// <summary>
/// \brief this class defines map manager behaviour
/// </summary>
public class MapManager : MonoBehaviour
{
    /// <summary>
    /// Tolerance used three ways: the default error in IsSameApproximate, the inset that keeps
    /// MultiRaycast's side rays just inside the item's edges, and the extra length added to the
    /// short boundary ray so it reaches just past the item's top.
    /// </summary>
    private const float _errDist     = 1e-5f;
	/// <summary>
	/// Fraction of the item's bounding-box area that an overlap must exceed before MapItemHittest
	/// removes an enemy.
	/// </summary>
	private const float _critHitRatio = 0.125f;

	/// <summary>
	/// One entry per generated semiboss row, holding the value OnGenerateSemibossRow returned for
	/// that row; the row's items store their index here in NumLine.
	/// </summary>
	private BetterList<int> _warnings = null;
	/// <summary>
	/// Index into _warnings of the semiboss row being watched; -1 means no semiboss section is
	/// being tracked, and CheckWarnings then does nothing.
	/// </summary>
	private int _idxCurrWarning       = -1;

    /// <summary>
    /// \brief map manager action commands
    /// </summary>
    public enum Action
    {
        /// <summary>
        /// Sent with arg1 set to the next row's _warnings entry, or with no arguments (both 0) once
        /// the last row has been passed.
        /// </summary>
        ChangeWarning       = 0,
        /// <summary>
        /// arg1 is the line's position relative to the camera and arg2 is the line in running-line
        /// units; the same holds for InsertRecordLine.
        /// </summary>
        InsertCritLine      = 1,
        InsertRecordLine    = 2,
        /// <summary>
        /// arg1 is the fraction of the current stage already run, for example 0.5 halfway between
        /// StageFromLine and StageToLine.
        /// </summary>
        MoveRunningLine     = 3,
        /// <summary>
        /// arg1 is the top edge of the start block's collider, reported once after Reset.
        /// </summary>
        JellykingStart      = 4,
        RecallInit          = 5,
        ChangedStage        = 6,
        /// <summary>
        /// arg1 is the line that was reached, either the record line or a height marking.
        /// </summary>
        PopFloatingScore    = 7,
    }
    /// <summary>
    /// arg1 and arg2 default to 0, and their meaning depends on the action.
    /// </summary>
    public delegate void MapManagerActionCommand(Action act, float arg1 = 0, float arg2 = 0);
    
    /// <summary>
    /// \brief map statuses
    /// </summary>
	public enum MapStatus
	{
		/// <summary>
		/// Flags are OR-ed into _status; IsStatOn(None) is always true because every status
		/// contains no bits.
		/// </summary>
		None                    = 0,
		/// <summary>
		/// Set while the FetchMap coroutine runs, so OnScrollMap starts no second fetch until this
		/// one clears it.
		/// </summary>
		Fetchmap                = 1 << 0,
		/// <summary>
		/// Set by Reset; nothing in this class tests it.
		/// </summary>
		GenNormal               = 1 << 1,
        /// <summary>
        /// Makes the next generated section a bonus section; it is cleared right after that section
        /// is fetched.
        /// </summary>
        GenBonus                = 1 << 2,
		/// <summary>
		/// Keeps LotteryBubble and LotteryPet looping; only ResetStat in this class clears it.
		/// </summary>
		RunBubblePop			= 1 << 3,
		/// <summary>
		/// A semiboss section has been inserted; reaching StageEndLine while this is on advances
		/// the stage.
		/// </summary>
		PopSemiBoss				= 1 << 4,
		/// <summary>
		/// The semiboss generation coroutine has been started for the pending stage, so it is not
		/// started twice.
		/// </summary>
		GenSemiBoss				= 1 << 5,
		/// <summary>
		/// GenerateSemiboss has finished all rows, which SetSemiBossPosition waits for before
		/// inserting the section.
		/// </summary>
		FinishedGenSemiBoss		= 1 << 6,
		StageChanging			= 1 << 7,
		/// <summary>
		/// BlockStart is placed only once per Reset, in the first section generated.
		/// </summary>
		AddedStartBlock			= 1 << 12,
		/// <summary>
		/// Asks InsertNewTerrain to report the start block's top through JellykingStart, then it is
		/// cleared.
		/// </summary>
		NeedReposition          = 1 << 13,
		/// <summary>
		/// Cleared at each semiboss insertion so that the first section of the next stage begins
		/// with an initial block.
		/// </summary>
		AddedStageStartBlock	= 1 << 14,
        /// <summary>
        /// On while a floating score is shown; it blocks further score pops until
        /// OnDepopFloatingScore clears it.
        /// </summary>
        PopFloatingScore        = 1 << 15,
    }

    /// <summary>
    /// \brief raycast start positions
    /// </summary>
    private enum CastPosition
    {
        /// <summary>
        /// MultiRaycast tries these in order and returns the first that hits; Count doubles as the
        /// "nothing hit" result.
        /// </summary>
        Center  = 0,
        Left    = 1,
        Right   = 2,
        Count   = 3,
    }

    /// <summary>
    /// Number of sections FetchMap keeps in AssocFloor2Terrain, recomputed by
    /// CalcCachingSectionCount on every fetch.
    /// </summary>
    int                         _cntSetMap = 0;
    GameObject                  _mainObject = null;
    /// <summary>
    /// Map configuration; wherever it is null, each method falls back to its own literal defaults.
    /// </summary>
    Constants                   _commonDef = null;
    Rectanglef                  _rectJellyking = null;
    MapProperty                 _propMap = null;
    Rectanglef                  _rectClient = null;
    /// <summary>
    /// Only y is used: 1 while scrolling up and -1 while scrolling down.
    /// </summary>
    Vector3f                    _dirScroll = null;
    /// <summary>
    /// Height of the next marking in running-line units; OnScrollMap raises it by the
    /// height_markings step each time it is passed.
    /// </summary>
    float                       _nextCritLine = 0f;
    /// <summary>
    /// Best score converted to running-line units; it is set to 0 once passed, and 0 turns every
    /// record-line check off.
    /// </summary>
    float                       _recordLine = 0f;
    /// <summary>
    /// Chained through each section generator, which receives the previous value and returns the
    /// new one so consecutive sections line up.
    /// </summary>
    float                       _lastBlockAlt = 0f;
    /// <summary>
    /// Cell size in world units, computed lazily on the first fetch after Reset; 0 means not yet
    /// computed.
    /// </summary>
    float                       _gridSize = 0.0f;
    /// <summary>
    /// Next dictionary key for a new section; it starts at 1, and sections generated while
    /// scrolling down get its negated value.
    /// </summary>
    int                         _incTerrain = 0;
    /// <summary>
    /// Sections generated since the last semiboss, in normal-section units; it drives both the
    /// bonus schedule and the semiboss trigger.
    /// </summary>
    int                         _incRun = 0;
    /// <summary>
    /// Value of _incRun at which the next bonus section is generated; 0 means none is scheduled.
    /// </summary>
    int                         _bonusSectionIndex = 0;
    /// <summary>
    /// Raised by SetNextSemiBossSection; while it is 0, FetchMap does no semiboss work.
    /// </summary>
    uint                        _idxNextStage = 0;
    MapStatus                   _status = MapStatus.None;

    /// <summary>
    /// Semiboss section built over several frames by GenerateSemiboss and held here until
    /// SetSemiBossPosition inserts it.
    /// </summary>
    MapTerrain                  _semiboss = null;

    /// <summary>
    /// Scratch buffers shared by many methods. A callee may overwrite a slot, so a value must be
    /// re-read after any call into another method here. Slot 3 is used only by GenerateSemiboss.
    /// </summary>
    Vector3f[]                  _tmpPos = null;
    Rectanglef[]                _tmpRect = null;
    /// <summary>
    /// A single instance that is filled and passed to HitObject.Add for every hit found.
    /// </summary>
    xInfo                       _tmpXObj = null;
    HitObject                   _tmpXObjsEx = null;
    /// <summary>
    /// Keys collected by SetJellykingFever, because entries cannot be removed from the dictionary
    /// while it is being enumerated.
    /// </summary>
    BetterList<int>             _delKeys = null;

    /// <summary>
    /// \brief delegate for map manager actions
    /// </summary>
    public MapManagerActionCommand OnMapManagerActionCommand = null;
    /// <summary>
    /// \brief properties definition
    /// </summary>

    public Rectanglef RectClient                                    { get { return _rectClient; } set { _rectClient = value; } }
	/// <summary>
	/// Live sections keyed by insertion counter; every hit test, drop and lottery method walks this
	/// dictionary.
	/// </summary>
	public Dictionary<int, MapTerrain> AssocFloor2Terrain           { get; set; }
    public MapProperty MapProp                                      { get { return _propMap; } set { _propMap = value; } }
	public BetterList<int> Warnings									{ get { return _warnings; } }

    /// <summary>
    /// \brief called when instance initialize
    /// </summary>
    void Awake()
    {
		_warnings = new BetterList<int>();
        _rectJellyking = new Rectanglef();
        _propMap = new MapProperty();
        _dirScroll = new Vector3f();
        // Four slots, because GenerateSemiboss needs slot 3 kept across frames while the other
        // methods reuse slots 0 to 2.
        _tmpPos = new Vector3f[4];
        _tmpRect = new Rectanglef[2];
		_tmpXObjsEx = new HitObject();
		_tmpXObj = new xInfo();
		_delKeys = new BetterList<int>();

        AssocFloor2Terrain = new Dictionary<int, MapTerrain>();
        // Every slot is given an instance here because the code calls Set on the slots and never
        // allocates them.
        for (int a = 0; a < _tmpPos.Length; a++)
        {
            _tmpPos[a] = new Vector3f();
        }
        for (int a = 0; a < _tmpRect.Length; a++)
        {
            _tmpRect[a] = new Rectanglef();
        }

        // Constants is looked up on this object; if the object is missing, Start throws.
        _mainObject = GameObject.Find("MainGameObject");
        if (_mainObject != null)
        {
            _commonDef = _mainObject.GetComponent<Constants>();
        }
    }

    /// <summary>
    /// \brief method is called when fist frame update is called on a frame
    /// </summary>
    void Start()
    {
        if (_mainObject == null)
        {
            // Thrown at start-up so a scene without MainGameObject fails at once instead of later
            // when _commonDef is null.
            throw new System.InvalidProgramException("Can't get primitive objects");
        }

        Reset();
    }

    /// <summary>
    /// \brief method is called when each frame update is called on a frame
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// \brief map resetter
    /// </summary>
    public void Reset()
    {
        // StopCoroutine by name only stops coroutines started by name, which is how FetchMap is
        // always started.
        StopCoroutine("FetchMap");
		ResetStat();
		RemoveAllTerrain();

        _incTerrain = 1;
        _incRun = 0;
        _idxNextStage = 0;
        _lastBlockAlt = 0;
        _idxCurrWarning = -1;
		_gridSize = 0f;
        _dirScroll.Set(0, 1, 0);
        AssocFloor2Terrain.Clear();
		_warnings.Clear();
		_status = MapStatus.GenNormal;

        _bonusSectionIndex = 0;

        MapProp.BaseLine = 0;
        MapProp.BaseLocalLine = 0;
        MapProp.RunningLine = 0;
        MapProp.StageFromLine = 0;
        MapProp.StageToLine = 0;
        MapProp.StageEndLine = 0;
        MapProp.CamAccTrans = 0;

        // A MaxScore of 0 gives a record line of 0, which turns the record line off.
        _recordLine = (float)UserDataManager.instance.MaxScore / Constants.GeneralConstants._RUNNING_MULT;

        MsgSetting set = GameDataManager.GetSetting("height_markings");
        // Falls back to 1000 when the height_markings setting is missing.
        _nextCritLine = set != null ? set.v_int / Constants.GeneralConstants._RUNNING_MULT : 1000;

        // The first section inserted after this point reports the start block through
        // JellykingStart.
        AddStat(MapStatus.NeedReposition);
        // Started by name so that the next Reset can stop it; fetching starts upward and without
        // fever.
        StartCoroutine("FetchMap", new FetchMapArgu(true, false));
    }

    /// <summary>
    /// \brief this method sets jellyking's size
    /// </summary>
    public void SetJellykingSize(Vector3 jellySize)
    {
        // Only the width and height are used; the rectangle sits at the origin.
        _rectJellyking.Set(0, 0, jellySize.x, jellySize.y);
    }

    /// <summary>
    /// \brief this method initializes game object to a new position when recall
    /// </summary>
    public void OnRecallInit(Vector3f translate)
    {
        // Every section except the one at key 0 is shifted by translate.y. Next the camera offset
        // is reduced by the same amount, and the centre and bottom lines are taken again from the
        // client rectangle.
        foreach(var i in AssocFloor2Terrain)
        {
            if(i.Key != 0)
            {
                MapTerrain terrain = i.Value;
                terrain.TranslateAltitude(translate.y);
            }
        }

        MapProp.CamAccTrans -= translate.y;
        ResetCenterLine();
        ResetBottomLine();
        MapProp.BaseLocalLine = MapProp.CenterLine;
    }

    /// <summary>
    /// \brief this method is called when map is scrolled
    /// </summary>
    public void OnScrollMap(float scrollAmount, float moveAmount, bool bScrollUp, bool isFeverOn, bool isResurrection)
    {
        // Both lines move down by moveAmount regardless of direction; BaseLine below grows only on
        // upward, non-resurrection scrolls.
        MapProp.CenterLine -= moveAmount;
        MapProp.BottomLine -= moveAmount;

        if (bScrollUp && !isResurrection)
        {
            MapProp.BaseLine += Mathf.Abs(moveAmount);
            MapProp.BaseLocalLine = MapProp.CenterLine;
        }

        // Fires once when the record is passed. With _recordLine at 0 this branch is still entered
        // on later calls, but the > 0 check stops any further pop.
        if (MapProp.RunningLine >= _recordLine && !IsStatOn(MapStatus.PopFloatingScore))
        {
            if (OnMapManagerActionCommand != null && _recordLine > 0)
            {
                AddStat(MapStatus.PopFloatingScore);
                OnMapManagerActionCommand.Invoke(Action.PopFloatingScore, _recordLine);
            }
            _recordLine = 0;
        }

        // Advances only one marking step per call. For example, with a 1000 step and the running
        // line at 2300 while the next marking is 1000, it takes two more calls to reach 3000. The
        // branch also waits while a record pop is showing.
        if (MapProp.RunningLine >= _nextCritLine && !IsStatOn(MapStatus.PopFloatingScore))
        {
            if (OnMapManagerActionCommand != null && _nextCritLine > 0)
            {
                AddStat(MapStatus.PopFloatingScore);
                OnMapManagerActionCommand.Invoke(Action.PopFloatingScore, _nextCritLine);
            }
            MsgSetting set = GameDataManager.GetSetting("height_markings");
            float critInc = set != null ? set.v_int / Constants.GeneralConstants._RUNNING_MULT : 1000;
            _nextCritLine += critInc;
        }

        // One fetch runs at a time; its flag is set inside FetchMap, so a fetch started on this
        // frame is already marked.
        if (!IsStatOn(MapStatus.Fetchmap))
        {
            StartCoroutine("FetchMap", new FetchMapArgu(bScrollUp, isFeverOn));
        }
    }

    /// <summary>
    /// \brief this method is called when pop-up floating text
    /// </summary>
    public void OnDepopFloatingScore()
    {
        RemoveStat(MapStatus.PopFloatingScore);
    }

    /// <summary>
    /// \brief this method checks whether direction is changed.
    /// </summary>
    public bool CheckChangeDirection(bool isGoingUp = true)
    {
        // Flips _dirScroll.y and returns true when the requested direction differs from the
        // current one. For example, with y = 1 and isGoingUp false, 1 > epsilon, so y becomes -1
        // and the result is true; a repeat call returns false.
        if (isGoingUp && _dirScroll.y < Constants.GeneralConstants._singleFloatEpsilonPico)
        {
            _dirScroll.y = isGoingUp ? 1 : -1;
            return true;
        }
        else if (!isGoingUp && _dirScroll.y > Constants.GeneralConstants._singleFloatEpsilonPico)
        {
            _dirScroll.y = isGoingUp ? 1 : -1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// \brief this method checks whether the status is on
    /// </summary>
    public bool IsStatOn(MapStatus checkStat)
    {
        // All bits of checkStat must be set, so passing combined flags asks whether every one of
        // them is on.
        return ((_status & checkStat) == checkStat);
    }

    /// <summary>
    /// \brief event handler gets called when block is hit to ground
    /// </summary>
    public void OnHitGround(BaseObject bo)
    {
        MapBlock block = bo as MapBlock;
        // Only blocks from BlockFragile1 through BlockFragile3 are removed when they land. This
        // relies on the enum ordering.
        if (block != null && block.Object.activeSelf && (block.Type >= BaseObject.ObjectType.BlockFragile1 && block.Type <= BaseObject.ObjectType.BlockFragile3))
        {
            // Only active blocks are removed; the true argument is passed to RemoveBlock.
            block.RemoveBlock(true);
        }
    }

    /// <summary>
    /// \brief event handler gets called when item is hit by jellyking
    /// </summary>
    public void OnGainItem(BaseObject bo)
    {
        MapItem item = bo as MapItem;
        if (item != null && item.Object.activeSelf)
        {
            // Only active items are removed, with false passed to RemoveItem.
            item.RemoveItem(false);
        }
    }

    /// <summary>
    /// \brief this method is called when jelly king is on fever state
    /// </summary>
    public void SetJellykingFever()
    {
        // Works in two passes. Bonus sections are collected for replacement, semiboss sections are
        // left alone, and every other section gets SetFever right away.
        _delKeys.Clear();

        foreach (KeyValuePair<int, MapTerrain> i in AssocFloor2Terrain)
        {
            if (i.Value.Type == BaseObject.ObjectType.TerrainSection_Bonus)
            {
                _delKeys.Add(i.Key);
            }
            else if(i.Value.Type != BaseObject.ObjectType.TerrainSection_Semiboss)
			{
				i.Value.SetFever(_gridSize);
			}
        }
        foreach (int key in _delKeys)
        {
            MapTerrain terrain = null;
            if (AssocFloor2Terrain.TryGetValue(key, out terrain))
            {
                // The replacement takes the old key and centre so the layout stays in place. The
                // replacement section gets SetFever once it is inserted.
                float centerOld = terrain.BBox.Center().y;
                ReleaseChildren(terrain.Children);
                AssocFloor2Terrain.Remove(key);
                GameDataManager.instance.ReturnObject(terrain);


                // OnGenerateNormal's return value is discarded here, so _lastBlockAlt is not
                // advanced by the replacement.
                MapTerrain newmapTerrain = GameDataManager.instance.FetchObject(BaseObject.ObjectType.TerrainSection_Normal) as MapTerrain;
                if (newmapTerrain != null)
                {
					newmapTerrain.OnGenerateNormal(RectClient, UserDataManager.instance.CurrentStage - 1, _gridSize, _lastBlockAlt, BaseObject.ObjectType.None, BaseObject.ObjectType.None);
					// The old key was removed above, so Add inside InsertNewTerrain cannot hit a
					// duplicate key.
					InsertNewTerrain(newmapTerrain, key, centerOld);
					newmapTerrain.SetFever(_gridSize);
                }

            }
        }
    }

    /// <summary>
    /// \brief this method is called when jelly king is off fever state
    /// </summary>
    public void ResetJellykingFever()
    {
        foreach (KeyValuePair<int, MapTerrain> i in AssocFloor2Terrain)
        {
            // Every section is reset, including the ones that never received SetFever.
            i.Value.ResetFever();
        }
    }

    /// <summary>
    /// \brief this method is called when map manager starts to pop-up bubble
    /// </summary>
    public void StartPopBubble()
    {
        // Each call starts one more pair of lottery coroutines; both stop on the frame after
        // RunBubblePop is cleared.
        AddStat(MapStatus.RunBubblePop);
        StartCoroutine("LotteryBubble");
        StartCoroutine("LotteryPet");
	}

	/// <summary>
	/// Picks an item's next float target. A short upward ray first checks for a block just above
	/// the item: if one is found, the item steps to the nearer side of that block's collider.
	/// Otherwise a full-length upward ray finds the next block overhead and the item moves under
	/// it. If there is no hit, the target is one screen height higher. The result is stored
	/// relative to the parent section's centre.
	/// </summary>
	public void EvaluateItemNextPosition(MapItem item)
	{
		if (item != null && item.Object != null)
		{
			RaycastHit2D xRes = new RaycastHit2D();
			CastPosition castPos;
			Bounds bboxItem = Util.GetObjectBound(item.Object);
			// Marks the target as unset; if no candidate is accepted below, NextPosition keeps its
			// previous value.
			_tmpPos[2].Invalid();
			float halfHorizon = bboxItem.size.x / 2f;
			float halfVer = bboxItem.size.y / 2f;
			// Boundary mode casts only half the item's height plus _errDist, so it hits only a
			// block touching the item's top.
			castPos = MultiRaycast(out xRes, item.Object, true);
			if (castPos < CastPosition.Count && xRes.collider != null)
			{
				_tmpPos[0].Set(xRes.collider.GetComponent<Collider2D>().bounds.min.x - halfHorizon
							 , xRes.point.y - halfVer
							 , 0);
				_tmpPos[1].Set(xRes.collider.GetComponent<Collider2D>().bounds.max.x + halfHorizon
							 , xRes.point.y - halfVer
							 , 0);

                float distMin = Mathf.Abs(xRes.point.x - xRes.collider.GetComponent<Collider2D>().bounds.min.x);
                float distMax = Mathf.Abs(xRes.point.x - xRes.collider.GetComponent<Collider2D>().bounds.max.x);

                // Starts with the side nearer the hit point: 1 (right) when the hit is closer to
                // the collider's max x, else 0 (left).
                int idxInner = (distMax < distMin) ? 1 : 0;

				for (int i = 0; i < 2; i++)
				{
					// On the first pass the index is unchanged; on the second it flips to the
					// other side, so both candidates are tried nearest-first.
					idxInner = (idxInner + i) % 2;
					// A candidate is accepted only if it lies strictly inside the client's
					// horizontal range.
					if (_tmpPos[idxInner].x > RectClient.Left() &&
						_tmpPos[idxInner].x < RectClient.Right())
					{
						_tmpPos[2].Set(_tmpPos[idxInner].Vec);
						break;
					}
				}
            }
			else
			{
				// No block touches the item, so the ray is cast again with unlimited length.
				castPos = MultiRaycast(out xRes, item.Object);
				if (castPos < CastPosition.Count && xRes.collider != null)
				{
					_tmpPos[2].Set(xRes.point.x, xRes.point.y - bboxItem.size.y / 2.0f, 0);
					switch (castPos)
					{
						// The left ray starts at the item's left edge, so the item's centre is
						// half a width to the right of the hit point; the right ray mirrors this.
						case CastPosition.Left: _tmpPos[2].x += bboxItem.size.x / 2f; break;
						case CastPosition.Right: _tmpPos[2].x -= bboxItem.size.x / 2f; break;
					}
				}
				else
				{
                    // Nothing overhead: the target is one client height straight up.
                    _tmpPos[2].Set(item.Position.x, item.Position.y + RectClient.Height(), 0);
                }
			}

			if(!_tmpPos[2].IsInvalid())
			{
				MapTerrain parent = item.Parent as MapTerrain;
				item.NextPosition.Set(_tmpPos[2].Vec);
				if (parent != null)
				{
					// Subtracting the parent's box centre turns the world-space target into the
					// parent-relative position NextPosition stores.
					_tmpPos[1].Set(-parent.BBox.Center());
					_tmpPos[2].Set(item.NextPosition.Vec + _tmpPos[1].Vec);
					item.NextPosition.Set(_tmpPos[2].Vec);
				}
			}
		}
	}

    /// <summary>
    /// \brief event handler gets called when shuriken is created
    /// </summary>
    public void OnCreateShuriken(Vector2 normPos, Vector3 posJellyking)
    {
        // Converts normPos from 0..1 fractions of the client rectangle into world coordinates. For
        // example, width 10 and min x -5 map normPos.x 0.5 to 0.
        float _epsilonY = Constants.GeneralConstants._singleFloatEpsilonPico;
        float xDest, yDest;

        xDest = normPos.x * RectClient.Width() + RectClient.Min.x;
        yDest = normPos.y * RectClient.Height() + RectClient.Min.y;

        _tmpPos[0].Set(posJellyking.x, posJellyking.y, 0);
        _tmpPos[1].Set(xDest, yDest, 0);
        _tmpPos[2].Set(_tmpPos[1].Vec - _tmpPos[0].Vec);
        _tmpPos[2].Normalize();

        // A downward direction has its y mirrored so that the shot always travels upward; a y of
        // exactly 0 stays 0.
        if (_tmpPos[2].y < _epsilonY)
            _tmpPos[2].y *= -1;

        PopShuriken(ref posJellyking, _tmpPos[2].Vec);
    }

    /// <summary>
    /// \brief this method hit-tests the map
    /// </summary>
    public int Hittest(int layerMask, Bounds queryBBox, ref BaseObject hitObj, ref Vector3f areaOverlap)
    {
        // Returns the first hit only, in dictionary order, among the direct children of on-screen
        // sections (no recursion), together with its layer; 0 is returned when nothing matches.
        if (AssocFloor2Terrain != null && RectClient != null && _tmpRect != null)
        {
            foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
            {
                if (ObjByIdx.Value.BBox.IsIntersect(RectClient))
                {
                    BetterList<BaseObject> items = ObjByIdx.Value.Children;
                    _tmpRect[0].Set(queryBBox.min, queryBBox.max);

                    for (int i = 0; i < items.size; i++)
                    {
                        BaseObject item = items[i];
                        if (!item.IsObjectStatOn(BaseObject.ObjectStat.Removed)
                           && !item.IsObjectStatOn(BaseObject.ObjectStat.Invisible)
                           && item.Object != null)
                        {
                            Bounds bboxItem = Util.GetObjectBound(item.Object);
                            // The item's layer bit must be present in layerMask.
                            int layerTarget = 1 << item.Layer;
                            _tmpRect[1].Set(bboxItem.min, bboxItem.max);

                            if ((layerTarget & layerMask) == layerTarget
                               && _tmpRect[0].IsIntersect(_tmpRect[1]))
                            {
                                // For two overlapping ranges, the smaller of the two cross
                                // distances is the overlap depth. For example, a query spanning y
                                // 0..2 and an item spanning y 1..5 give min(|0-5|, |2-1|) = 1.
                                areaOverlap.y = Mathf.Min(Mathf.Abs(_tmpRect[0].Bottom() - _tmpRect[1].Top()), Mathf.Abs(_tmpRect[0].Top() - _tmpRect[1].Bottom()));
                                areaOverlap.x = Mathf.Min(Mathf.Abs(_tmpRect[0].Right() - _tmpRect[1].Left()), Mathf.Abs(_tmpRect[0].Left() - _tmpRect[1].Right()));
                                hitObj = item;
                                return hitObj.Layer;
                            }
                        }
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// \brief this method resets center line
    /// </summary>
    void ResetCenterLine()
    {
        // Used by OnRecallInit to re-anchor the line after translating the sections.
        MapProp.CenterLine = RectClient.Center().y;
    }

    /// <summary>
    /// \brief this method resets bottom line
    /// </summary>
    void ResetBottomLine()
    {
        MapProp.BottomLine = RectClient.Bottom();
    }

    bool IsAffectByMagnet(BaseObject bo)
    {
        // Relies on the enum order: every type from Bubble_J to Bubble_Y and from Bubble_Pet1 to
        // Bubble_Pet10 counts.
        if (bo.Type == BaseObject.ObjectType.Gold
          || bo.Type == BaseObject.ObjectType.PotionSmall
          || bo.Type == BaseObject.ObjectType.Boost
          || (bo.Type >= BaseObject.ObjectType.Bubble_J && bo.Type <= BaseObject.ObjectType.Bubble_Y)
          || (bo.Type >= BaseObject.ObjectType.Bubble_Pet1 && bo.Type <= BaseObject.ObjectType.Bubble_Pet10)
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// \brief this method hit-tests the objects recursively
    /// </summary>
    void HittestChildren(BaseObject testee, int layerMask, Bounds queryBBox, ref HitObject hitObjsEx)
    {
        // Depth-first: an item's descendants are tested before the item itself, and both can be
        // added as hits.
        BetterList<BaseObject> items = testee.Children;
        _tmpRect[0].Set(queryBBox.min, queryBBox.max);
        for (int i = 0; i < items.size; i++)
        {
            BaseObject item = items[i];
            if (!item.IsObjectStatOn(BaseObject.ObjectStat.Removed)
               && !item.IsObjectStatOn(BaseObject.ObjectStat.Invisible)
               && item.Object != null)
            {
                if (item.Children.size > 0)
                {
                    // The recursive call overwrites _tmpRect[1], which is why the item's own
                    // rectangle is set only after it returns.
                    HittestChildren(item, layerMask, queryBBox, ref hitObjsEx);
                }

                int layerTarget = 1 << item.Layer;
                Bounds bboxItem = Util.GetObjectBound(item.Object);
                _tmpRect[1].Set(bboxItem.min, bboxItem.max);

                if ((layerTarget & layerMask) == layerTarget
                   && _tmpRect[0].IsIntersect(_tmpRect[1]))
                {
                    _tmpPos[0].y = Mathf.Min(Mathf.Abs(_tmpRect[0].Bottom() - _tmpRect[1].Top()), Mathf.Abs(_tmpRect[0].Top() - _tmpRect[1].Bottom()));
                    _tmpPos[0].x = Mathf.Min(Mathf.Abs(_tmpRect[0].Right() - _tmpRect[1].Left()), Mathf.Abs(_tmpRect[0].Left() - _tmpRect[1].Right()));
                    _tmpXObj.xObj = item;
                    _tmpXObj.xArea.Set(_tmpPos[0].Vec);
                    // The overlap depths on x and y are stored with the hit, in the same way as in
                    // the single-hit Hittest.
                    hitObjsEx.Add(_tmpXObj);
                }
            }
        }
    }

    /// <summary>
    /// \brief this method hit-tests the objects recursively
    /// </summary>
    void HittestMagnetChildren(BaseObject testee, float radius, Bounds queryBBox, ref BetterList<BaseObject> hitObjs)
    {
        // Selects magnet-affected items whose box centre is within radius of the query centre,
        // comparing squared distances. For example, radius 2 gives 4, and an offset of (1,1) gives
        // 2, which is included.
        float distSquare, radiusSquare = radius * radius;
        BetterList<BaseObject> items = testee.Children;
        _tmpRect[0].Set(queryBBox.min, queryBBox.max);
        for (int i = 0; i < items.size; i++)
        {
            BaseObject item = items[i];
            if (!item.IsObjectStatOn(BaseObject.ObjectStat.Removed)
               && !item.IsObjectStatOn(BaseObject.ObjectStat.Invisible)
               && item.Object != null)
            {
                if (item.Children.size > 0)
                {
                    HittestMagnetChildren(item, radius, queryBBox, ref hitObjs);
                }
                if (IsAffectByMagnet(item))
                {
                    Bounds bboxItem = Util.GetObjectBound(item.Object);
                    _tmpPos[0].Set(queryBBox.center);
                    _tmpPos[1].Set(bboxItem.center);
                    distSquare = _tmpPos[0].SqDistance(_tmpPos[1]);
                    if (distSquare <= radiusSquare)
                    {
                        hitObjs.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// \brief this method hit-tests the objects included in spatial set
    /// </summary>
    void HittestSpatialSet(MapTerrain testee, int layerMask, Bounds queryBBox, ref HitObject hitObjsEx)
    {
        // Tests only the spatial sets that overlap the query or lie wholly below its bottom. Each
        // set lists indices into the section's Children.
        _tmpRect[0].Set(queryBBox.min, queryBBox.max);
        for (int j = 0; j < testee.SpatialSets.size; j++)
        {
            if (_tmpRect[0].IsIntersect(testee.SpatialSets[j].BBox) || testee.SpatialSets[j].BBox.Top() < _tmpRect[0].Bottom())
            {
                BetterList<int> items = testee.SpatialSets[j].Indices;
                for (int i = 0; i < items.size; i++)
                {
                    // Indices beyond the current child count are skipped.
                    if (items[i] < testee.Children.size)
                    {
                        BaseObject item = testee.Children[items[i]];
                        if (!item.IsObjectStatOn(BaseObject.ObjectStat.Removed)
                           && !item.IsObjectStatOn(BaseObject.ObjectStat.Invisible)
                           && item.Object != null)
                        {
                            if (item.Children.size > 0)
                            {
                                HittestChildren(item, layerMask, queryBBox, ref hitObjsEx);
                            }

                            int layerTarget = 1 << item.Layer;
                            Bounds bboxItem = Util.GetObjectBound(item.Object);
                            _tmpRect[1].Set(bboxItem.min, bboxItem.max);

                            if ((layerTarget & layerMask) == layerTarget
                               && _tmpRect[0].IsIntersect(_tmpRect[1]))
                            {
                                _tmpPos[0].y = Mathf.Min(Mathf.Abs(_tmpRect[0].Bottom() - _tmpRect[1].Top()), Mathf.Abs(_tmpRect[0].Top() - _tmpRect[1].Bottom()));
                                _tmpPos[0].x = Mathf.Min(Mathf.Abs(_tmpRect[0].Right() - _tmpRect[1].Left()), Mathf.Abs(_tmpRect[0].Left() - _tmpRect[1].Right()));
                                _tmpXObj.xObj = item;
                                _tmpXObj.xArea.Set(_tmpPos[0].Vec);
                                hitObjsEx.Add(_tmpXObj);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// \brief this method opens multiple objects hit test
    /// </summary>
    public bool Hittest(int layerMask, Bounds queryBBox, ref HitObject hitObjsEx)
    {
        // Clears the results first and then collects every hit. Sections are searched when they
        // are on screen or wholly below the screen's bottom.
        if (AssocFloor2Terrain != null && RectClient != null && _tmpRect != null)
        {
            bool bFoundSet = false;
            hitObjsEx.Flush();
            foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
            {
                if (ObjByIdx.Value.BBox.IsIntersect(RectClient) || ObjByIdx.Value.BBox.Top() < RectClient.Bottom())
                {
                    bFoundSet = false;
                    // This is an exact type check, so subclasses of MapTerrain always use the
                    // plain child search.
                    if (ObjByIdx.Value.GetType() == typeof(MapTerrain))
                    {
                        MapTerrain mapObject = ObjByIdx.Value;
                        if (mapObject.SpatialSets.size > 0)
                        {
                            HittestSpatialSet(mapObject, layerMask, queryBBox, ref hitObjsEx);
                            // bFoundSet is reset for each section, so only a section that uses
                            // spatial sets skips its own plain child search.
                            bFoundSet = true;
                        }
                    }

                    if (!bFoundSet)
                    {
                        BetterList<BaseObject> items = ObjByIdx.Value.Children;
                        if (items.size > 0)
                        {
                            HittestChildren(ObjByIdx.Value, layerMask, queryBBox, ref hitObjsEx);
                        }
                    }
                }
            }
            // Returns true only when at least one hit was collected.
            if (hitObjsEx.size > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// \brief this method opens multiple objects hit test for magnet
    /// </summary>
    public bool HittestForMagnet(float radius, Bounds queryBBox, ref BetterList<BaseObject> hitObjs)
    {
        // Unlike Hittest, only sections overlapping the screen are searched.
        if (AssocFloor2Terrain != null && RectClient != null && _tmpRect != null)
        {
            hitObjs.Clear();
            foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
            {
                if (ObjByIdx.Value.BBox.IsIntersect(RectClient))
                {
                    BetterList<BaseObject> items = ObjByIdx.Value.Children;
                    if (items.size > 0)
                    {
                        HittestMagnetChildren(ObjByIdx.Value, radius, queryBBox, ref hitObjs);
                    }
                }
            }
            if (hitObjs.size > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// \brief this method returns warning object
    /// </summary>
    public GameObject CreateNewWarning()
    {
        // Instantiates a new copy of the pooled warning object under Root/Map; null when the pool
        // has none.
        GameObject goWarning = GameDataManager.instance.GetGameObject(BaseObject.ObjectType.Warning);
        if (goWarning != null)
        {
            GameObject goWarningClone = Instantiate(goWarning) as GameObject;
            goWarningClone.transform.parent = GameObject.Find("Root/Map").transform;
            return goWarningClone;
        }
        return null;
    }

    /// <summary>
    /// \brief this method updates the current score track
    /// </summary>
	public void UpdateRunningLine(float posY)
    {
		// Without a listener, nothing runs, not even the RunningLine update or the stage advance.
		// For example, a stage from 0 to 150 with posY 75 reports MoveRunningLine 0.5.
		if (OnMapManagerActionCommand != null)
        {
            float _epsilonY = Constants.GeneralConstants._singleFloatEpsilonPico;
            float stageLen, stagePos, ratio;

            MapProp.RunningLine = posY;

            stageLen = MapProp.StageToLine - MapProp.StageFromLine;
            stagePos = MapProp.RunningLine - MapProp.StageFromLine;
            if (stageLen > _epsilonY)
            {
                ratio = stagePos / stageLen;
				OnMapManagerActionCommand.Invoke(Action.MoveRunningLine, ratio);
            }

            // After Reset all stage lines are 0, so the first call reaches this branch and sets up
            // stage one through the two Set calls below.
            if (MapProp.RunningLine >= MapProp.StageEndLine)
            {
                // The semiboss has been run past: the stage number rises, and the listener gets
                // RecallInit before ChangedStage.
                if (IsStatOn(MapStatus.PopSemiBoss))
                {
                    RemoveStat(MapStatus.PopSemiBoss);
                    RemoveStat(MapStatus.StageChanging);
                    UserDataManager.instance.CurrentStage++;
					OnMapManagerActionCommand.Invoke(Action.RecallInit);
					OnMapManagerActionCommand.Invoke(Action.ChangedStage);
                }
                // The bonus schedule and the next stage range are both set from the new
                // StageEndLine.
                SetNextBounsSection();
                SetNextSemiBossSection();
            }
            CheckWarnings();
        }
    }

    /// <summary>
    /// \brief this method changes the flag to recall init
    /// </summary>
    public void OnStageChanging()
    {
        // Marks the change only while a semiboss is up, and only once.
        if (IsStatOn(MapStatus.PopSemiBoss) && !IsStatOn(MapStatus.StageChanging))
        {
            AddStat(MapStatus.StageChanging);
        }
    }

    /// <summary>
    /// \brief this method removes all terrain
    /// </summary>
    void RemoveAllTerrain()
    {
        // Children are returned to the pool before their section.
        foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
        {
            MapTerrain obj = ObjByIdx.Value;
            ReleaseChildren(obj.Children);
            GameDataManager.instance.ReturnObject(obj);
        }
        if (_semiboss != null)
        {
            ReleaseChildren(_semiboss.Children);
            GameDataManager.instance.ReturnObject(_semiboss);
            _semiboss = null;
        }
    }

    /// <summary>
    /// \brief this coroutine runs when map fetcher is started
    /// </summary>
    IEnumerator FetchMap(FetchMapArgu argu)
    {
        // With no client rectangle it waits one frame and then continues anyway.
        if (RectClient == null)
        {
            yield return null;
        }
        CalcCachingSectionCount();
        AddStat(MapStatus.Fetchmap);
        // Drops an off-screen section first, so that the count can fall below _cntSetMap and be
        // refilled.
        DirtyMap(argu.isGoingUp);
        if (_gridSize < Constants.GeneralConstants._singleFloatEpsilonPico)
        {
            _gridSize = GetGridSize();
        }

        // Generates at most one section per frame until the target count is reached.
        while (AssocFloor2Terrain.Count < _cntSetMap)
        {
            MsgSetting stageLengthSet = GameDataManager.GetSetting("stage_length");
            float sectionLength = _commonDef != null ? _commonDef.mapConfig._sectionLength : 20;
            // Sections per stage: the stage length converted to line units, divided by the section
            // length. For example, 200 line units with _sectionLength 20 gives 10. The defaults
            // here are 20 and 10.
            int critSemibossSection = stageLengthSet != null ? (int)(stageLengthSet.v_int / sectionLength / Constants.GeneralConstants._RUNNING_MULT) : 10;

            // Once a stage's sections are used up, no normal sections are made. Until the semiboss
            // has finished generating, SetSemiBossPosition returns at once and the loop only waits
            // a frame.
            if (_incRun >= critSemibossSection && _idxNextStage > 0)
            {
                if (!IsStatOn(MapStatus.PopSemiBoss))
                {
                    SetSemiBossPosition();
                }
            }
            else
            {
                // Generation of the semiboss section starts as soon as a stage is pending,
                // overlapping the normal sections still being made.
                if (_idxNextStage > 0 && !IsStatOn(MapStatus.GenSemiBoss))
                {
                    PopSemiBossSection();
                }

                bool bIsNormal = !IsStatOn(MapStatus.GenBonus);
                if (AssocFloor2Terrain.Count < _cntSetMap)
                {
                    MapTerrain terrain = null;
                    BaseObject.ObjectType typeInit = BaseObject.ObjectType.None;
                    // The first section of each stage starts with BlockNormal5; the very first
                    // after Reset uses BlockStart instead.
                    if (!IsStatOn(MapStatus.AddedStageStartBlock))
                    {
                        typeInit = BaseObject.ObjectType.BlockNormal5;
                        if (!IsStatOn(MapStatus.AddedStartBlock))
                        {
                            typeInit = BaseObject.ObjectType.BlockStart;
                            AddStat(MapStatus.AddedStartBlock);
                        }
                        AddStat(MapStatus.AddedStageStartBlock);
                    }

                    BaseObject.ObjectType typeLast = BaseObject.ObjectType.None;
                    // While the semiboss is up, new sections already use the next stage's index.
                    uint stageIndex = IsStatOn(MapStatus.PopSemiBoss) ? _idxNextStage : UserDataManager.instance.CurrentStage - 1;

                    if(bIsNormal)
                    {
                        terrain = GameDataManager.instance.FetchObject(BaseObject.ObjectType.TerrainSection_Normal) as MapTerrain;
                        if (terrain != null)
                        {
                            _lastBlockAlt = terrain.OnGenerateNormal(RectClient, stageIndex, _gridSize, _lastBlockAlt, typeInit, typeLast);
                            _incRun++;
                        }
                    }
                    else
                    {
                        terrain = GameDataManager.instance.FetchObject(BaseObject.ObjectType.TerrainSection_Bonus) as MapTerrain;
						if(terrain != null)
						{
							_lastBlockAlt = terrain.OnGenerateBonus(RectClient, stageIndex, _gridSize, _lastBlockAlt, typeInit, typeLast);
							float normalLength = _commonDef != null ? _commonDef.mapConfig._sectionLength : 10;
							float bonusLength = _commonDef != null ? _commonDef.mapConfig._bonusSectionLength : 20;
							// A bonus section counts as several normal sections. For example, 20 /
							// 10 adds 2 to _incRun.
							int inc = (int) (bonusLength / normalLength);
							_incRun += inc;
						}
						// The bonus request is cleared even if no bonus section could be fetched.
						RemoveStat(MapStatus.GenBonus);
					}
                    if (terrain != null)
                    {
                        float altitude = FindNewmapAltitude(terrain);
                        // Both directions advance the counter. For example, with _incTerrain at 3,
                        // scrolling down inserts key -3 and the counter becomes 4.
                        int incIdx = argu.isGoingUp ? _incTerrain++ : _incTerrain++ * -1;
                        InsertNewTerrain(terrain, incIdx, altitude);
                        CheckAndInsertCritLine(terrain);
                    }

                    // The bonus is requested once _incRun reaches the scheduled index, but not
                    // during fever; during fever the schedule is kept for a later fetch.
                    if (_bonusSectionIndex > 0 
                       && _incRun >= _bonusSectionIndex 
                       && !argu.isFeverOn)
                    {
                        AddStat(MapStatus.GenBonus);
                        _bonusSectionIndex = 0;
                    }
                }
            }
            yield return null;
        }

        if (argu.isFeverOn)
        {
            // Sections added during this fetch get fever applied, and bonus sections are replaced.
            SetJellykingFever();
        }
        RemoveStat(MapStatus.Fetchmap);

        yield break;
    }

    /// <summary>
    /// \brief this method drops terrain that left the screen
    /// </summary>
    bool DirtyMap(bool isUpper = true)
    {
        // Finds the lowest and highest sections by transform y. While scrolling up, it may drop
        // the lowest and remove its low blocks; while scrolling down, it may drop the highest. It
        // always returns false.
        int lowestKey, highestKey;
        // With an empty dictionary both keys stay 0, and the drops only act if key 0 exists.
        lowestKey = highestKey = 0;
        float lowestY = float.MaxValue;
        float highestY = float.MinValue;
        foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
        {
            MapTerrain item = ObjByIdx.Value;
            if (item.Object.transform.position.y < lowestY)
            {
                lowestKey = ObjByIdx.Key;
                lowestY = item.Object.transform.position.y;
            }
            if (item.Object.transform.position.y > highestY)
            {
                highestKey = ObjByIdx.Key;
                highestY = item.Object.transform.position.y;
            }
        }
        if (isUpper)
        {
            DropTerrain(lowestKey);
            // If the section was dropped just above, the lookup inside DropUnderBlocks fails and
            // nothing happens.
            DropUnderBlocks(lowestKey);
        }
        else
        {
            DropTerrain(highestKey);
        }
        return false;
    }

    /// <summary>
    /// \brief this method release children recursively
    /// </summary>
    void ReleaseChildren(BetterList<BaseObject> children)
    {
        // Depth-first: grandchildren are returned before their parent; the list itself is not
        // cleared here.
        for (int i = 0; i < children.size; i++)
        {
            if (children[i].Children.size > 0)
            {
                ReleaseChildren(children[i].Children);
            }
            GameDataManager.instance.ReturnObject(children[i]);
        }
    }

    /// <summary>
    /// \brief this method drops the object completely if possible
    /// </summary>
    void DropTerrain(int idxMap)
    {
        MapTerrain obj;
        if (AssocFloor2Terrain.TryGetValue(idxMap, out obj))
        {
            // Drops a section only when it is off screen and its top is more than half a screen
            // below the client bottom. For example, with bottom 0 and height 10, the top must be
            // below -5.
            if (!obj.BBox.IsIntersect(RectClient) && obj.BBox.Top() < RectClient.Bottom() - RectClient.Height() / 2)
            {
                ReleaseChildren(obj.Children);
                AssocFloor2Terrain.Remove(idxMap);
                GameDataManager.instance.ReturnObject(obj);
            }
        }
    }

    /// <summary>
    /// \brief this method finds valid new altitude
    /// </summary>
    float FindNewmapAltitude(MapTerrain terrain)
    {
        // With no sections, the value is the client bottom plus half the new height: clientCentre
        // + (h - H) / 2 = bottom + h / 2. Otherwise it is the highest existing top plus half the
        // new height, so a section placed with its centre there stacks directly above.
        float altitude = RectClient.Center().y + (terrain.BBox.Height() - RectClient.Height()) / 2;
        if (AssocFloor2Terrain.Count > 0)
        {
            altitude = float.MinValue;
            foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
            {
                MapTerrain item = ObjByIdx.Value;
                altitude = Mathf.Max(altitude, item.BBox.Top());
            }
            altitude += terrain.BBox.Height() / 2;
        }
        return altitude;
    }

    /// <summary>
    /// \brief this method finds the last section of the stage
    /// </summary>
    MapTerrain FindLastSection()
    {
        // Returns the section with the highest centre, or null when there are none.
        float top = float.MinValue;
        MapTerrain obj = null;
        foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
        {
            MapTerrain item = ObjByIdx.Value;
            if (item.BBox.Center().y > top)
            {
                obj = item;
                top = item.BBox.Center().y;
            }
        }
        return obj;
    }

    /// <summary>
    /// \brief this method drops the under blocks to release
    /// </summary>
    void DropUnderBlocks(int idxMap)
    {
        if (RectClient != null)
        {
            // Blocks more than a fifth of a screen below the client bottom are removed. For
            // example, with bottom 0 and height 10 the line is -2.
            float underLine = RectClient.Bottom() - RectClient.Height() / 5;
            MapTerrain obj = null;
            // Only runs for a section that is still partly on screen; one that is wholly off
            // screen is left to DropTerrain.
            if (
                AssocFloor2Terrain.TryGetValue(idxMap, out obj)
             && obj.BBox.IsIntersect(RectClient))
            {
                for (int i = 0; i < obj.Children.size; i++)
                {
                    if (obj.Children[i] != null)
                    {
                        BaseObject item = obj.Children[i];
                        if (IsMapBlock(item))
                        {
                            MapBlock block = item as MapBlock;
                            if (block != null 
                                && block.Object != null)
                            {
                                if (block.Object.transform.position.y < underLine)
                                {
                                    block.RemoveBlock(false);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// \brief this method inserts new terrain object
    /// </summary>
    void InsertNewTerrain(MapTerrain terrain, int incIdx, float altitude)
    {
        if (terrain != null)
        {
            // A key of int.MaxValue - 1 is replaced by 1.
            if (incIdx + 1 >= int.MaxValue)
            {
                incIdx = 1;
            }

            if (terrain.Object != null && !terrain.Object.activeSelf)
            {
                terrain.Object.SetActive(true);
            }
            // The section is moved to the given altitude before it is registered.
            terrain.TranslateAltitude(altitude);

            // The flag is cleared on the first insertion even when the first child is not
            // BlockStart, but only while a listener is attached.
            if (IsStatOn(MapStatus.NeedReposition) && OnMapManagerActionCommand != null)
            {
                if (terrain.Children.size > 0 && terrain.Children[0].Type == BaseObject.ObjectType.BlockStart)
                {
                    Bounds bbox = terrain.Children[0].Object.GetComponent<Collider2D>().bounds;
                    _tmpRect[0].Set(bbox.min, bbox.max);
                    OnMapManagerActionCommand.Invoke(Action.JellykingStart, _tmpRect[0].Top());
                }
                RemoveStat(MapStatus.NeedReposition);
            }

            // Dictionary.Add throws on an existing key, so every caller must pass a key that is
            // not yet present.
            AssocFloor2Terrain.Add(incIdx, terrain);
        }
    }

    /// <summary>
    /// \brief this method adjust set's positions to fit into a screen
    /// </summary>
    void AdjustAltitude(float altitude, MapTerrain terrain)
    {
        if (terrain != null)
        {
            terrain.TranslateAltitude(altitude);
        }
    }

    /// <summary>
    /// \brief this method evaluates difference between 2 passed variables
    /// </summary>
    private bool IsSameApproximate(float lhs, float rhs, float err = _errDist)
    {
        // True when the difference is under err plus a tiny epsilon. For example, 1.0 and 1.000005
        // differ by 5e-6 < 1e-5.
        if (Mathf.Abs(lhs - rhs) - err < Constants.GeneralConstants._singleFloatEpsilonPico)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// \brief this method finds block object is block
    /// </summary>
    bool IsMapBlock(BaseObject bo)
    {
        // Relies on the enum order: every type from BlockStart to BlockVertical2 counts as a
        // block.
        if (bo.Type >= BaseObject.ObjectType.BlockStart && bo.Type <= BaseObject.ObjectType.BlockVertical2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// \brief this coroutine runs when pop-up bubble
    /// </summary>
    IEnumerator LotteryBubble()
    {
        // On the first frame the rate is 0, so only the rate and an idle time are loaded. The idle
        // time then counts down in seconds. Once it has run out, a pop is attempted each frame
        // with chance ratePopBubble; for example, 0.1 gives about ten frames on average. A success
        // starts a new idle period.
        float _epsilonTime = Constants.GeneralConstants._singleFloatEpsilonPico;
        float idleTime = 0;
        float ratePopBubble = 0;

        do
        {
            if (idleTime < _epsilonTime)
            {
                // The idle window defaults to 20 to 90 seconds without a config.
                float minTimeRange = _commonDef != null ? _commonDef.mapConfig._minIdleBubbleTime : 20;
                float maxTimeRange = _commonDef != null ? _commonDef.mapConfig._maxIdleBubbleTime : 90;
                if (ratePopBubble > _epsilonTime)
                {
                    if (Random.Range(0f, 1f) < ratePopBubble)
                    {
                        PopBubble();
                        // The rate is reloaded from the same config value, so it does not change
                        // between pops.
                        ratePopBubble = _commonDef != null ? _commonDef.mapConfig._ratePopBubble : 0.1f;
                        idleTime = Random.Range(minTimeRange, maxTimeRange);
                    }
                }
                else
                {
                    ratePopBubble = _commonDef != null ? _commonDef.mapConfig._ratePopBubble : 0.1f;
                    idleTime = Random.Range(minTimeRange, maxTimeRange);
                }
            }
            else
            {
                idleTime -= Time.deltaTime;
            }
            yield return null;
        }
        while (IsStatOn(MapStatus.RunBubblePop));


        yield break;
    }

    /// <summary>
    /// \brief this coroutine runs when pop-up pet
    /// </summary>
    IEnumerator LotteryPet()
    {
        // Same timing and chance as LotteryBubble, with the same config values, but it pops a pet.
        float _epsilonTime = Constants.GeneralConstants._singleFloatEpsilonPico;
        float idleTime = 0;
        float ratePopBubble = 0;

        do
        {
            if (idleTime < _epsilonTime)
            {
                float minTimeRange = _commonDef != null ? _commonDef.mapConfig._minIdleBubbleTime : 20;
                float maxTimeRange = _commonDef != null ? _commonDef.mapConfig._maxIdleBubbleTime : 90;
                if (ratePopBubble > _epsilonTime)
                {
                    if (Random.Range(0f, 1f) < ratePopBubble)
                    {
                        PopPet();
                        ratePopBubble = _commonDef != null ? _commonDef.mapConfig._ratePopBubble : 0.1f;
                        idleTime = Random.Range(minTimeRange, maxTimeRange);
                    }
                }
                else
                {
                    ratePopBubble = _commonDef != null ? _commonDef.mapConfig._ratePopBubble : 0.1f;
                    idleTime = Random.Range(minTimeRange, maxTimeRange);
                }
            }
            else
            {
                idleTime -= Time.deltaTime;
            }
            yield return null;
        }
        while (IsStatOn(MapStatus.RunBubblePop));
    }

    /// <summary>
    /// \brief this method pops-up shuriken
    /// </summary>
    void PopShuriken(ref Vector3 posJellyking, Vector3 dirShoot)
    {
        // Finds the section whose box contains the jellyking, spawns a shuriken there relative to
        // that section's centre, aims it along dirShoot, and hit-tests it against enemies on each
        // HittestWeapon callback.
        int idxKeyMap = -1;
        float scale;
        BaseObject.ObjectType typeItem = BaseObject.ObjectType.WeaponShuriken;
        MapTerrain mbObj;

        scale = _commonDef != null ? _commonDef.mapConfig._commonScale : 0.7f;

        //Find current map object
        _tmpPos[0].Set(posJellyking);
        foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
        {
            Rectanglef rectMapObj = ObjByIdx.Value.BBox;
            if (rectMapObj.IsInside(_tmpPos[0].Vec))
            {
                idxKeyMap = ObjByIdx.Key;
                break;
            }
        }


        // -1 is the lookup key when no section contains the position.
        if (AssocFloor2Terrain.TryGetValue(idxKeyMap, out mbObj))
        {
			MapItem mapItem = GameDataManager.instance.FetchObject(typeItem) as MapItem;
            if (mapItem != null)
            {
                // Set takes the world position; the lines after it convert the position to an
                // offset from the section's centre.
                mapItem.Set(typeItem, _tmpPos[0], scale, mbObj);
                _tmpPos[0].Set(-mbObj.BBox.Center());
                _tmpPos[1].Set(mapItem.Position.Vec + _tmpPos[0].Vec);
                mapItem.SetPosition(_tmpPos[1]);

                _tmpPos[2].Set(dirShoot);
                JellykingWeapon weapon = mapItem.Object.GetComponent<JellykingWeapon>();
                weapon.Self = mapItem;
                weapon.SetWeapon(_tmpPos[2]);

                mapItem.OnItemAIActionCommand = (act, item) =>
                {
                    if (act == MapItem.Action.HittestWeapon)
                    {
                        // Each callback checks the weapon against enemies through MapItemHittest.
                        MapItemHittest(item);
                    }
                };
            }
        }
    }

    /// <summary>
    /// \brief this method pops-up bubble
    /// </summary>
    void PopBubble()
    {
        // Spawns a random letter bubble at a uniform random point inside the section with the
        // largest key, which is the most recent one while scrolling up.
        int idxKeyMap = -1, item, maxMapIdx, minMapIdx;
        float posX, posY, scale;

        scale = _commonDef != null ? _commonDef.mapConfig._commonScale : 0.7f;

        //Find random map object
        minMapIdx = int.MaxValue;
        maxMapIdx = int.MinValue;
        foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
        {
            minMapIdx = System.Math.Min(minMapIdx, ObjByIdx.Key);
            maxMapIdx = System.Math.Max(maxMapIdx, ObjByIdx.Key);
        }
        idxKeyMap = maxMapIdx;


        MapTerrain obj;
        if (AssocFloor2Terrain.TryGetValue(idxKeyMap, out obj))
        {
            posX = Random.Range(obj.BBox.Left(), obj.BBox.Right());
            posY = Random.Range(obj.BBox.Bottom(), obj.BBox.Top());
            //Random bubble
            item = Random.Range((int)BaseObject.ObjectType.Bubble_J, (int)BaseObject.ObjectType.Bubble_Y + 1);

            MapItem mapItem = GameDataManager.instance.FetchObject((BaseObject.ObjectType)item) as MapItem;
            if (mapItem != null)
            {
                _tmpPos[0].Set(posX, posY, 0);
                mapItem.Set((BaseObject.ObjectType)item, _tmpPos[0], scale, obj);
                _tmpPos[0].Set(-obj.BBox.Center());
                _tmpPos[1].Set(mapItem.Position.Vec + _tmpPos[0].Vec);
                mapItem.SetPosition(_tmpPos[1]);
                // The hit test reads the section's spatial sets: they are made again with the new item.
                obj.Regenerate();

                // The first float target is computed before the AI starts; later ones come from
                // EvaluateNextPosition callbacks.
                EvaluateItemNextPosition(mapItem);
                mapItem.StartAI();
                mapItem.OnItemAIActionCommand = (act, i) =>
                {
                    if (act == MapItem.Action.EvaluateNextPosition)
                    {
                        EvaluateItemNextPosition(i);
                    }
                };
            }
        }
    }

    /// <summary>
    /// \brief this method pops-up pet
    /// </summary>
    void PopPet()
    {
        // Same placement as PopBubble, using the pet range from Bubble_Pet1 to Bubble_Pet10.
        int idxKeyMap = -1, item, maxMapIdx, minMapIdx;
        MapTerrain mbObj;
        float posX, posY;
        float scale;

        scale = _commonDef != null ? _commonDef.mapConfig._commonScale : 0.7f;

        //Find random map object
        minMapIdx = int.MaxValue;
        maxMapIdx = int.MinValue;
        foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
        {
            minMapIdx = System.Math.Min(minMapIdx, ObjByIdx.Key);
            maxMapIdx = System.Math.Max(maxMapIdx, ObjByIdx.Key);
        }
        idxKeyMap = maxMapIdx;


        if (AssocFloor2Terrain.TryGetValue(idxKeyMap, out mbObj))
        {
            posX = Random.Range(mbObj.BBox.Left(), mbObj.BBox.Right());
            posY = Random.Range(mbObj.BBox.Bottom(), mbObj.BBox.Top());
            //Random pet
            item = Random.Range((int)BaseObject.ObjectType.Bubble_Pet1, (int)BaseObject.ObjectType.Bubble_Pet10 + 1);

            MapItem mapItem = GameDataManager.instance.FetchObject((BaseObject.ObjectType)item) as MapItem;
            if (mapItem != null)
            {
                _tmpPos[0].Set(posX, posY, 0);
                mapItem.Set((BaseObject.ObjectType)item, _tmpPos[0], scale, mbObj);
                _tmpPos[0].Set(-mbObj.BBox.Center());
                _tmpPos[1].Set(mapItem.Position.Vec + _tmpPos[0].Vec);
                mapItem.SetPosition(_tmpPos[1]);
                mbObj.Regenerate();
                EvaluateItemNextPosition(mapItem);

                mapItem.OnItemAIActionCommand = (act, i) =>
                {
                    if (act == MapItem.Action.EvaluateNextPosition)
                    {
                        EvaluateItemNextPosition(i);
                    }
                };
            }
        }
    }

    /// <summary>
    /// Casts upward on the Map layer from the item's centre, then from just inside its left edge,
    /// then its right edge. The side casts change only x, so they keep the centre's y. The first
    /// hit wins, and the depth range is -1 to 3.
    /// </summary>
    MapManager.CastPosition MultiRaycast(out RaycastHit2D xRes, GameObject queryObj, bool isBoundary = false)
    {
        float distance, ratio, radius;
        int layer;
        CastPosition castPos;
        Vector2 dir = new Vector2();
        Bounds bboxItem = Util.GetObjectBound(queryObj);

        xRes = new RaycastHit2D();
        dir.Set(0, 1);
        // Boundary mode reaches just past the item's top when cast from its centre; otherwise the
        // ray has unlimited length.
        radius = isBoundary ? (bboxItem.size.y / 2.0f + _errDist) : float.PositiveInfinity;
        layer = 1 << LayerMask.NameToLayer("Map");

        distance = 3;
        ratio = -1;
        for (castPos = CastPosition.Center; castPos < CastPosition.Count; castPos++)
        {
            switch (castPos)
            {
                case CastPosition.Center: _tmpPos[0].Set(queryObj.transform.position); break;
                case CastPosition.Left: _tmpPos[0].x = bboxItem.min.x + _errDist; break;
                case CastPosition.Right: _tmpPos[0].x = bboxItem.max.x - _errDist; break;
            }
            xRes = Physics2D.Raycast(_tmpPos[0].Vec, dir, radius, layer, ratio, distance);
            if (xRes.collider != null)
            {
                return castPos;
            }
        }
        // No ray hit anything.
        return CastPosition.Count;
    }

    /// <summary>
    /// \brief this method hit-tests the item with enemies
    /// </summary>
    void MapItemHittest(MapItem mi)
    {
        // Tests the item's box against the Enemy layer and removes each enemy whose overlap is
        // large enough, pushing it up and away from the item on the x axis.
        if (mi.Object != null)
        {
            int layerEnemy, ii;
            Bounds bboxItem = Util.GetObjectBound(mi.Object);

            _tmpXObjsEx.Flush();
            layerEnemy = 1 << LayerMask.NameToLayer("Enemy");
            if (Hittest(layerEnemy, bboxItem, ref _tmpXObjsEx))
            {
                for (ii = 0; ii < _tmpXObjsEx.size; ii++)
				{
					float itemArea, xArea;
					xInfo xinfo = _tmpXObjsEx[ii];
                    Bounds bboxEnemy = Util.GetObjectBound(xinfo.xObj.Object);
                    // An enemy dies when the overlap covers more than 1/8 of the item's area. For
                    // example, a 2×2 item needs an overlap area above 0.5.
                    itemArea = bboxItem.size.x * bboxItem.size.y;
					xArea = xinfo.xArea.x * xinfo.xArea.y;
					if(itemArea * _critHitRatio < xArea)
					{
						MapEnemy enemy = xinfo.xObj as MapEnemy;
						if(enemy != null)
						{
							if (xinfo.xObj.Object != null && mi.Object != null)
							{
								_tmpPos[0].Set(bboxEnemy.center - bboxItem.center);
								_tmpPos[0].Normalize();
								// Only the sign of x matters: an enemy right of the item gets
								// (0.5, 0.5), and one on the left gets (-0.5, 0.5).
								if (_tmpPos[0].x > 0)
								{
									_tmpPos[0].Set(0.5f, 0.5f, 0);
								}
								else
								{
									_tmpPos[0].Set(-0.5f, 0.5f, 0);
								}
							}
							else
							{
								_tmpPos[0].Set(0.5f, 0.5f, 0);
							}
							enemy.RemoveEnemy(_tmpPos[0]);
						}
					}
				}
            }
        }
    }

    /// <summary>
    /// \brief this method prepares to generate semiboss section
    /// </summary>
    void SetNextSemiBossSection()
    {
        // Opens the next stage where the last one ended. For example, with End 0 and 10 sections
        // of length 10, From becomes 0 and To and End become 100. SetSemiBossPosition later pushes
        // End past the semiboss.
        if (RectClient != null)
        {
            //Stage Changing
            _idxNextStage++;

            MsgSetting stageLengthSet = GameDataManager.GetSetting("stage_length");
            // Unlike FetchMap, the fallback section length here is 10.
            float sectionLength = _commonDef != null ? _commonDef.mapConfig._sectionLength : 10;
            int critSemibossSection = stageLengthSet != null ? (int)(stageLengthSet.v_int / sectionLength / Constants.GeneralConstants._RUNNING_MULT) : 10;

            MapProp.StageFromLine = MapProp.StageEndLine;
            MapProp.StageToLine = MapProp.StageFromLine + critSemibossSection * sectionLength;
            MapProp.StageEndLine = MapProp.StageToLine;
        }
    }

    /// <summary>
    /// \brief this method prepares to generate bonus section
    /// </summary>
    void SetNextBounsSection()
    {
        if (RectClient != null)
        {
            MsgSetting stageLengthSet = GameDataManager.GetSetting("stage_length");
            float sectionLength = _commonDef != null ? _commonDef.mapConfig._sectionLength : 10;
            float critSemibossSectionLength = stageLengthSet != null ? stageLengthSet.v_int / Constants.GeneralConstants._RUNNING_MULT : 150;
            // Leaves room for three sections at each end. For example, a stage length of 150 and
            // sections of 10 give (150 - 60) / 10 = 9, and the bonus lands at _incRun 3 to 12.
            int critBonusSecidx = (int)((critSemibossSectionLength - sectionLength * 3 * 2f) / sectionLength);
            _bonusSectionIndex = Random.Range(0, critBonusSecidx + 1) + 3;
        }
    }

    /// <summary>
    /// \brief this method pops-up semiboss section
    /// </summary>
    void PopSemiBossSection()
    {
        // The section is kept in _semiboss while its rows are built over several frames.
        _semiboss = GameDataManager.instance.FetchObject(BaseObject.ObjectType.TerrainSection_Semiboss) as MapTerrain;
        if (_semiboss != null)
        {
            StartCoroutine(GenerateSemiboss(_semiboss));
        }
    }

    /// <summary>
    /// \brief this method sets position to floting semiboss object
    /// </summary>
    void SetSemiBossPosition()
    {
        // Does nothing until generation has finished. Then it inserts the semiboss above the
        // highest section under a positive key, starts warning tracking at its first row, and
        // restarts the section count.
        if (_semiboss != null && IsStatOn(MapStatus.FinishedGenSemiBoss))
        {
            _semiboss.SetupSemiboss();
            float altitude = FindNewmapAltitude(_semiboss);
            int incKey = _incTerrain++;
            InsertNewTerrain(_semiboss, incKey, altitude);
            CheckAndInsertCritLine(_semiboss);
            // CheckWarnings walks this section's rows from its first one.
            _idxCurrWarning = ((MapItem)_semiboss.Children[0]).NumLine;
            _incRun = 0;
            // The stage ends only after running past the whole semiboss section.
            MapProp.StageEndLine = MapProp.StageToLine + _semiboss.BBox.Height();
            AddStat(MapStatus.PopSemiBoss);
            RemoveStat(MapStatus.AddedStageStartBlock);
            RemoveStat(MapStatus.GenSemiBoss);
            RemoveStat(MapStatus.FinishedGenSemiBoss);
            // The reference is dropped because the section now lives in the dictionary.
            _semiboss = null;
        }
    }

    /// <summary>
    /// \brief this method finds & inserts ideal positions of critical lines
    /// </summary>
    void CheckAndInsertCritLine(MapTerrain terrain)
    {
        // The section's box is moved into running-line units by adding StageFromLine. For example,
        // with From 100, bottom 20 and height 10 the span is 120 to 130, so a marking at 125 is
        // inserted. The bottom is exclusive and the top inclusive.
        float terrainBottom = MapProp.StageFromLine + terrain.BBox.Bottom();
        float terrainUpper = terrainBottom + terrain.BBox.Height();
        if (terrainBottom < _nextCritLine && terrainUpper >= _nextCritLine)
        {
			InsertCritLine();
        }
        if (_recordLine > 0 && terrainBottom < _recordLine && terrainUpper >= _recordLine)
        {
			InsertRecordLine();
        }
    }

    /// <summary>
    /// \brief this coroutine runs when generating semiboss
    /// </summary>
    IEnumerator GenerateSemiboss(MapTerrain terrain)
    {
        // Builds a semiboss section from a randomly chosen rainbow template, one row per frame,
        // recording each row's warning value. It marks the section finished so that FetchMap can
        // insert it.
        const float _divider = 1.0f;

        int row;
        int type = 0;
        int cntTypes = 1;
        Rectanglef rectItem = terrain.TempRect[1];
        // Slot 3 is used by no other method here, so the cursor keeps its value across the yields.
        Vector3f posPrev = _tmpPos[3];

        AddStat(MapStatus.GenSemiBoss);
        MsgSetting sectionLengthSet = GameDataManager.GetSetting("rainbow_section_length");
        // Section height in line units, 50 without the setting.
        float sectionLength = sectionLengthSet != null ? sectionLengthSet.v_int / Constants.GeneralConstants._RUNNING_MULT : 50;

        //Seter
        _tmpPos[0].Set(0, 0, 0);
        // The section sits at the origin of Root/Map while it is being built.
        terrain.Object.transform.parent = GameObject.Find("Root/Map").transform;
        terrain.Object.transform.localPosition = _tmpPos[0].Vec;
        terrain.Type = BaseObject.ObjectType.TerrainSection_Semiboss;
        List<MsgSection> sections = GameDataManager.instance.GetRainbowSection();
        cntTypes = sections.Count;
        type = Random.Range(0, cntTypes);
        // FinishedGenSemiBoss is set only for a template with rows.
        if (sections[type].section.Count > 0)
        {
            // Chosen once per section and passed to every row.
            bool invertSide = Random.Range(0, 2) == 1 ? true : false;
            int cntRows = sections[type].section.Count;
            int cntCols = sections[type].section[0].typeInteger.Length;

            //calcuate area
            for (int i = 0; i < cntRows; i++)
            {
                row = cntRows - i;
                for (int j = 0; j < cntCols; j++)
                {
                    // GetNumericValue returns -1 for a character that is not a digit, so such
                    // cells are skipped like zeros.
                    int itemType = (int)(System.Char.GetNumericValue(sections[type].section[i].typeInteger[j]));
                    if (itemType > 0)
                    {
                        _tmpPos[0].Set(j + 1, row, 0);
                        rectItem.Expand(_tmpPos[0].Vec);
                    }
                }
            }

            float col = _gridSize;
            _tmpPos[0].Set(0, 0, 0);
            terrain.BBox.Set(_tmpPos[0].Vec, RectClient.Width(), sectionLength);

            int cntItems = 0;
            cntRows = (int)(sections[type].section.Count * _divider);
            int cntColsTemplate = sections[type].section[0].typeInteger.Length;
            // Columns are capped at the screen's rounded column count. For example, width 10 and
            // cell size 1.1 give (int)(9.09 + 0.5) = 9.
            cntCols = System.Math.Min(cntColsTemplate, (int)((RectClient.Width() / col) + 0.5));
            int screenCols = (int)((RectClient.Width() / col) + 0.5);
            // Rows start one cell above the section's bottom and step one cell at a time until
            // they reach its top.
            posPrev.Set(0, terrain.BBox.Bottom() + col, 0);

            while (posPrev.y < terrain.BBox.Top())
            {
                // Template rows repeat from the last index down. For example, with 3 rows,
                // cntItems 0, 1, 2, 3 give rows 2, 1, 0, 2.
                row = (int)((cntRows - cntItems % cntRows - 1) / _divider);
                int first = terrain.Children.size;
                _warnings.Add(terrain.OnGenerateSemibossRow(cntItems, row, cntRows, cntCols, screenCols, type, col, invertSide));
                // A row's items carry its index in _warnings, the mask of its warning columns.
                for (int c = first; c < terrain.Children.size; c++)
                    ((MapItem)terrain.Children[c]).NumLine = _warnings.size - 1;

                cntItems++;
                posPrev.y += col;

                yield return null;
            }

            AddStat(MapStatus.FinishedGenSemiBoss);
            // Both calls run only after every row exists.
            terrain.SetCountableItem();
            terrain.Regenerate();
        }

        yield break;
    }

    /// <summary>
    /// \brief this method calculates item size
    /// </summary>
    float GetGridSize()
    {
        // Measures the first costume so that the grid size does not depend on the selected avatar,
        // and then restores the avatar. The raw size is snapped so that a whole number of columns
        // fills the width. For example, width 10 and raw 1.5 give 6 columns of 1.667. It returns 0
        // without a client rectangle, and FetchMap then retries on its next run.
        if (_rectClient != null)
        {
            List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
            Jellyking jellyking = GameObject.Find("Root/Jellyking").GetComponent<Jellyking>();
            uint selectedAvatar = UserDataManager.instance.SelectedAvatar;
            if (jellyking != null)
            {
                jellyking.ChangeAvatar(costumes[0].uid);
                float divider = Constants.GeneralConstants._GRID_DIVIDER;
                float gridSize = jellyking.GetComponent<Renderer>().bounds.size.x / divider;
                float cols = _rectClient.Width() / gridSize;
                int cntCols = (int)cols;
                gridSize = _rectClient.Width() / cntCols;
                jellyking.ChangeAvatar(selectedAvatar);
                return gridSize;
            }
        }
        return 0f;
    }

    /// <summary>
    /// \brief this method checks progress step of running & notifies to game scene
    /// </summary>
    void CheckWarnings()
    {
        // Moves forward at most one row per call. When any rainbow item of the current row is on
        // screen, the next row becomes current and the listener gets its warning value, or no
        // value once past the last row. Only the first semiboss section found is checked.
        if (_warnings != null)
        {
            int idxCritWarning, itemCnt;
            MapTerrain semibossSect = null;
            idxCritWarning = _idxCurrWarning;
            foreach (KeyValuePair<int, MapTerrain> ObjByIdx in AssocFloor2Terrain)
            {
                if (ObjByIdx.Value.Type == BaseObject.ObjectType.TerrainSection_Semiboss)
                {
                    semibossSect = ObjByIdx.Value;
                    break;
                }
            }
            if (semibossSect != null && _idxCurrWarning > -1)
            {
                for (itemCnt = 0; itemCnt < semibossSect.Children.size; itemCnt++)
                {
                    MapItem sem = semibossSect.Children[itemCnt] as MapItem;
                    Bounds bboxItem = Util.GetObjectBound(sem.Object);
                    if (sem.Object != null
                       && sem.Type >= BaseObject.ObjectType.RainbowRed
                       && sem.Type <= BaseObject.ObjectType.RainbowPurple
                       && sem.NumLine == _idxCurrWarning
                     )
                    {
                        _tmpRect[0].Set(bboxItem.min, bboxItem.max);
                        if (_tmpRect[0].IsIntersect(RectClient))
                        {
                            idxCritWarning = _idxCurrWarning + 1;
                            break;
                        }
                    }
                }
                if (idxCritWarning != _idxCurrWarning && OnMapManagerActionCommand != null)
                {
                    _idxCurrWarning = idxCritWarning;
                    if (_idxCurrWarning < _warnings.size)
                    {
						OnMapManagerActionCommand.Invoke(Action.ChangeWarning, _warnings[_idxCurrWarning]);
                    }
                    else
                    {
						OnMapManagerActionCommand.Invoke(Action.ChangeWarning);
                    }
                }
            }
        }
    }

    /// <summary>
    /// \brief this method checks measurable lines
    /// </summary>
    void InsertCritLine()
    {
        if (OnMapManagerActionCommand != null)
        {
            // Converts the line into a position relative to the camera. For example, marking 1000,
            // CamAccTrans 900 and height 10 give 1000 - 900 - 5 = 95.
            float relPos = _nextCritLine - MapProp.CamAccTrans - RectClient.Height() / 2f;
			OnMapManagerActionCommand.Invoke(Action.InsertCritLine, relPos, _nextCritLine);
        }
    }

	/// <summary>
	/// \brief this method checks measurable lines
	/// </summary>
	void InsertRecordLine()
	{
		if (OnMapManagerActionCommand != null)
		{
			// Same conversion as InsertCritLine, applied to the record line.
			float relPos = _recordLine - MapProp.CamAccTrans - RectClient.Height() / 2f;
			OnMapManagerActionCommand.Invoke(Action.InsertRecordLine, relPos, _recordLine);
		}
	}

    /// <summary>
    /// \brief this method calculates the number of caching section
    /// How does it works :
    /// map_height * 2 / section_height
    /// </summary>
    void CalcCachingSectionCount()
    {
        // Two is the count when there is no client rectangle. Otherwise it is two screen heights
        // divided by the section length, rounded up: a height of 15 with sections of 10 gives
        // ceil(3.0) = 3.
        _cntSetMap = 2;
        if (RectClient != null)
        {
            float mapHeight = RectClient.Height() * 2.0f;
            float normalSectioLength = _commonDef != null ? _commonDef.mapConfig._sectionLength : 10;
            _cntSetMap = (int)Mathf.Ceil(mapHeight / normalSectioLength);
        }
    }

    /// <summary>
    /// \brief this method returns valid item count
    /// </summary>
    int GetValidItemCount(MapTerrain terrain)
    {
        // Counts only children from RainbowRed to RainbowPurple.
        int ii, itemCnt = 0;
        for (ii = 0; ii < terrain.Children.size; ii++)
        {
            if (terrain.Children[ii].Type >= BaseObject.ObjectType.RainbowRed
               && terrain.Children[ii].Type <= BaseObject.ObjectType.RainbowPurple)
            {
                itemCnt++;
            }
        }
        return itemCnt;
    }

	/// <summary>
	/// \brief this method returns lowest terrain
	/// </summary>
	public MapTerrain GetCurrentTerrainLower()
	{
		// Returns the active section with the lowest centre, or null if none is active.
		MapTerrain terrain = null;
		float line = float.MaxValue;
		foreach (KeyValuePair<int, MapTerrain> aBlock in AssocFloor2Terrain)
		{
			if (aBlock.Value.Object != null
			    && aBlock.Value.Object.activeSelf)
			{
				if (aBlock.Value.BBox.Center().y < line)
				{
					terrain = aBlock.Value;
					line = aBlock.Value.BBox.Center().y;
				}
			}
		}

		return terrain;
	}

    /// <summary>
    /// \brief vital mechanism - set operator for status
    /// call it instead of typing |=
    /// </summary>
    protected void AddStat(MapStatus add)
    {
        _status |= add;
    }

    /// <summary>
    /// \brief vital mechanism - del operator for status
    /// call it instead of typing &= ~*
    /// </summary>
    protected void RemoveStat(MapStatus del)
    {
        // Clears every bit in del. For example, GenNormal|Fetchmap with Fetchmap removed leaves
        // GenNormal.
        _status &= ~del;
    }

    /// <summary>
    /// \brief vital mechanism - reset mechanism for status
    /// it sets current atatus to None
    /// </summary>
    protected void ResetStat()
    {
        // Clears every flag at once, including RunBubblePop, which ends both lottery coroutines.
        _status = MapStatus.None;
    }


}
