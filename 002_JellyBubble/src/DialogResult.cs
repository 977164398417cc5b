/*
 * Shows the end-of-round result dialog. SetResult stores score, play time, gold and pets and lays
 * out pet icons; StartFadein drops the panel in with three shrinking bounces, and the last bounce
 * starts ShowResult. ShowResult counts up score, time and gold in parallel child coroutines, then
 * reveals pets one at a time and pays gold for each. The ResultStat bits in _status order these
 * steps, let a touch skip to SetFinishResult, and decide when closing is allowed. Closing logs the
 * round, reports through OnDisMiss and destroys the object.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Protocol;

using JellyBubble;

public class DialogResult : MonoBehaviour {
	/// <summary>
	/// Timings are in seconds. _popDuration is the drop-in tween, and _bounceDuration is divided by
	/// the bounce count. _pauseDuration staggers the three counters, and _petPopDuration is the gap
	/// between pet reveals.
	/// </summary>
	const float _popDuration = 0.4f;
	const float _bounceDuration = 0.05f;
	const float _aniDuration = 2.0f;
	const float _pauseDuration = 0.3f;
	const float _petPopDuration = 0.2f;

	const float _BGM_VOLUME = 0.3f;
	/// <summary>
	/// _MAX_LINE_PET_REPO caps the pet grid at 6 rows of 5, so 30 icons. _NUM_POP_BOUNCE and
	/// _BOUNCE_PIXEL shape the landing bounce.
	/// </summary>
	const int _MAX_LINE_PET_REPO = 6;
	const int _NUM_POP_BOUNCE = 3;
	const int _BOUNCE_PIXEL = 10;

	UIWidget			_scorePanel;
	GameObject			_titleBar;
	GameObject			_scoreBar;
	GameObject			_elapedBar;
	GameObject			_goldBar;
	GameObject			_trophiesBar;
	GameObject			_bottomBar;
	GameObject			_advBar;
	GameObject			_continueBar;
	GameObject			_shareDlg;
	UIWidget			_trophiesPanel;

	GameObject			_recordIcon;
	UILabel				_record;
	UILabel				_elapsed;
	UILabel				_gold;
	UILabel				_noSignTxt;
	UILabel				_startTxt;
	UILabel				_advTxt;
	UILabel				_continueTxt;

	/// <summary>
	/// A plain object pushed onto the UserDataManager dialog stack while a Facebook feed is
	/// pending. The feed callback pops it again.
	/// </summary>
	object				_lockFacebook;

    public delegate void DialogDelegate();
	public delegate void DialogDelegateEx( bool isRecord, bool onResurrection, int paidGem );
	public delegate void DialogDelegateSetRank( string userName, uint gainScore );
	public DialogDelegateEx OnDisMiss;
	public DialogDelegate OnFinishResult;
	public DialogDelegateSetRank OnSetRank;

	Action<bool> OnTwitterCompletedDelegate;

	Coroutine					_corutine;

	ResultStat					_status;

	uint						_gainScore;
	ulong						_gainGold;
	uint						_addedPetNum;
	uint						_cntPopBounce;
	/// <summary>
	/// Gold thresholds, filled from settings in PopShareToReward, that pick which gold image the
	/// share dialog shows.
	/// </summary>
	uint[]						_critGolds;
	float						_elapsedPlay;

	bool						_isAvailContinue;
	int							_payGemToContinue;

	Rectanglef					_rectPetRepo;
	/// <summary>
	/// Scratch rectangle and vector, reused by every layout and position step so each call does not
	/// allocate.
	/// </summary>
	Rectanglef					_tmpRect;
	Vector3f					_tmpVec;
	Vector3f					_posStart;		// For single pop
	Vector3f					_posEnd;		// For single pop

	BetterList< GameObject >	_pets;

	/// <summary>
	/// Bit flags combined in _status. IsStatOn tests for any of the given bits and IsStatMultiOn
	/// for all of them. EndAllRecord is the combined mask ShowResult waits on until all three
	/// counters have finished.
	/// </summary>
	public enum ResultStat {
		None = 0,
		ShowAni = ( 1 << 0 ),
		EndAni = ( 1 << 1 ),
		SetRank = ( 1 << 2 ),
		BestRecord = ( 1 << 4 ),
		ShareToReward = ( 1 << 5 ),
		PopDown = ( 1 << 6 ),
		PopUp = ( 1 << 7 ),
		EndShowScore = ( 1 << 8 ),
		EndShowElapsed = ( 1 << 9 ),
		EndShowGold = ( 1 << 10 ),
		EndAllRecord = ( EndShowScore | EndShowElapsed | EndShowGold ),
		EndPlayBestRecord = ( 1 << 11 ),
	}

	/// <summary>
	/// Finds every widget by its scene name. These lookups must succeed before SetResult or the
	/// Set* methods run, because those dereference the fields directly.
	/// </summary>
	void Awake() {
		_scorePanel = GameObject.Find( "scorePanel" ).GetComponent< UIWidget >();

		_titleBar = GameObject.Find( "TitleBar" );
		_scoreBar = GameObject.Find( "RecordBar" );
		_elapedBar = GameObject.Find( "ElapsedTime" );
		_goldBar = GameObject.Find( "GainsGold" );
		_trophiesBar = GameObject.Find( "TrophiesLot" );
		_trophiesPanel = GameObject.Find( "TrophiesLot/bg" ).GetComponent< UIWidget >();
		_bottomBar = GameObject.Find( "StartNotice" );
		_advBar = GameObject.Find( "advNotice" );
		_continueBar = GameObject.Find( "btnContinue" );

		_recordIcon = GameObject.Find( "RecordBar/Icon" );
		_record = GameObject.Find( "RecordBar/Record" ).GetComponent< UILabel >();
		_elapsed = GameObject.Find( "ElapsedTime/Elapsed" ).GetComponent< UILabel >();
		_gold = GameObject.Find( "GainsGold/amount" ).GetComponent< UILabel >();
		_noSignTxt = GameObject.Find( "TrophiesLot/NoSign" ).GetComponent< UILabel >();
		_startTxt = GameObject.Find( "StartNotice/txt" ).GetComponent< UILabel >();
		_advTxt = GameObject.Find( "advNotice/txt" ).GetComponent< UILabel >();
		_continueTxt = GameObject.Find( "btnContinue/txt" ).GetComponent< UILabel >();

		_status = ResultStat.None;

		_isAvailContinue = false;

		_pets = new BetterList< GameObject >();
		_rectPetRepo = new Rectanglef();
		_tmpRect = new Rectanglef();
		_tmpVec = new Vector3f();
		_posStart = new Vector3f();
		_posEnd = new Vector3f();
		_critGolds = new uint[3];

		_lockFacebook = new object();

		_payGemToContinue = 0;
	}

	/// <summary>
	/// _payGemToContinue is read here, so the button text reflects only a value that SetResult set
	/// before this object's first frame. With no gem cost, or no gem string, the watch-ad text or
	/// its English fallback is used.
	/// </summary>
	void Start() {
		string strContinueTxt;
		string strGem = (StringTable.ExistString( "str.btn.pay.gem.to.continue" )) ? StringTable.Get( "str.btn.pay.gem.to.continue" ) : string.Empty;
		if ( !string.IsNullOrEmpty( strGem ) && _payGemToContinue > 0 ) {
			strContinueTxt = string.Format( strGem, _payGemToContinue );
		} else {
			strContinueTxt = (StringTable.ExistString( "str.btn.watch.adv.to.continue" )) ? StringTable.Get( "str.btn.watch.adv.to.continue" ) : "Watching ad. to continue";
		}
		if ( _continueTxt != null ) _continueTxt.text = strContinueTxt;

		this.SetBtnHandler( "btnContinue", "OnBtnContinue" );
		this.SetBtnHandler( "touchArea", "OnTouchClose" );

		// Any system language other than Korean or English swaps the named font on this hierarchy.
		if ( Application.systemLanguage != SystemLanguage.Korean && Application.systemLanguage != SystemLanguage.English ) {
			Util.ChangeFont( "BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform );
		}
	}

	/// <summary>
	/// The first touch during the animation skips it. Stopping all coroutines also stops the
	/// ShowScore, ShowElapsed and ShowGolds children, and SetFinishResult then fills in the final
	/// values. A later touch closes the dialog, but only after the animation has ended and while no
	/// share-for-reward popup is still pending.
	/// </summary>
	void OnTouchClose() {
		if ( SoundManager.instance != null ) 
			SoundManager.instance.PlayFx( FX.Button, true );

		if ( IsStatOn( ResultStat.ShowAni ) && _corutine != null ) {
			StopAllCoroutines();
			_corutine = null;
			SetFinishResult();

			if ( SoundManager.instance != null ) SoundManager.instance.StopFx( FX.ResultRecoding );
			RemoveStat( ResultStat.ShowAni );
			AddStat( ResultStat.EndAni );
		}
		else if ( IsStatOn( ResultStat.EndAni ) && !IsStatOn( ResultStat.ShareToReward ) ) {
			if ( SoundManager.instance != null ) SoundManager.instance.VolumeAdjust( BG.BGM_1, 1.0f );
			OnClose();
		}
	}

	/// <summary>
	/// Returns early unless this dialog passes IsPeakDialog, or while a share dialog is open, so
	/// touches cannot close it behind another popup. The web log is written before OnDisMiss, and
	/// Destroy comes last.
	/// </summary>
	void OnClose( bool onResurrection = false, int paidGem = 0 ) {
		if ( !UserDataManager.instance.IsPeakDialog( gameObject ) ) return;
		if ( _shareDlg != null ) return;

		if ( SoundManager.instance != null ) {
			SoundManager.instance.StopFx( FX.ResultRecoding );
			SoundManager.instance.PlayFx( FX.Button, true );
		}

        SSUnityGameLib.SSUnityGameWebLog.Log("stage_clear", "score", _gainScore.ToString(), "play_time", 
            _elapsedPlay.ToString(), "gold", _gainGold.ToString(), "pet_count", _pets.size.ToString());

		if (OnDisMiss != null) OnDisMiss(IsStatOn(ResultStat.BestRecord), onResurrection, paidGem );
		Destroy (gameObject);
	}

	/// <summary>
	/// With a gem price, the gems are paid only if affordable, and the caller gets onResurrection
	/// true plus the paid amount. Otherwise a notice opens one panel depth above this one and pops
	/// itself from the dialog stack when dismissed. With no price, continuing closes with
	/// onResurrection true and 0 gems.
	/// </summary>
	void OnBtnContinue() {
		if ( !UserDataManager.instance.IsPeakDialog( gameObject ) ) return;
		if ( _shareDlg != null ) return;

		if ( _payGemToContinue > 0 ) {
			uint gem = (uint)_payGemToContinue;
			if ( UserDataManager.instance.IsGemPayable( gem ) ) {
				UserDataManager.instance.PayGem( gem );
				OnClose( true, _payGemToContinue );
			} else {
                string strNotice = (StringTable.ExistString("str.msg.gem.insufficient")) ? StringTable.Get("str.msg.gem.insufficient") : "You need more diamonds";
                GameObject dialog = Util.ShowDialog("UI/Dialog_notice", strNotice);
                UserDataManager.instance.PushDialog( dialog );
                dialog.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 1;
                dialog.GetComponent<Dialog>().OnDisMiss = (confirmed) => { UserDataManager.instance.PopDialog(); };
			}
		} else {
			OnClose( true, 0 );
		}
	}

	/// <summary>
	/// Call once before StartFadein. It records the round, builds the pet icons (hidden) and hides
	/// every bar so ShowResult can reveal them in order. It also sets BestRecord and ShareToReward,
	/// which later control the red score, the new-record sound and the share popup.
	/// </summary>
	public void SetResult( uint score, float deltaTime, ulong gold, BetterList< BaseObject > pets,
						   int payGemCount, bool isAvailContinue, bool isRecord = false, bool eligibleShareToReward = false ) {
		uint	gainScore = score;

		_gainScore = gainScore;
		_elapsedPlay = deltaTime;
		_gainGold = gold;
		_isAvailContinue = isAvailContinue;
		_payGemToContinue = payGemCount;

		FitPetRepo( pets );

		_startTxt.text = (StringTable.ExistString( "str.touch.to.start" )) ? StringTable.Get( "str.touch.to.start" ) : "Touch to start";
		_noSignTxt.text = (StringTable.ExistString( "str.msg.no.gain.pet" )) ? StringTable.Get( "str.msg.no.gain.pet" ) : "No pets!";
		_recordIcon.SetActive( false );
		_scoreBar.SetActive( false );
		_elapedBar.SetActive( false );
		_goldBar.SetActive( false );
		_trophiesBar.SetActive( false );
		_bottomBar.SetActive( false );
		_advBar.SetActive( false );
		_continueBar.SetActive( false );

		if ( _shareDlg != null ) Destroy( _shareDlg );

		if ( isRecord ) AddStat( ResultStat.BestRecord );
		if ( eligibleShareToReward ) AddStat( ResultStat.ShareToReward );
	}

	/// <summary>
	/// Places the dialog at posStart and tweens it to posEnd. Every tween completion comes back to
	/// OnCompleteFadein, and PopDown marks a downward move.
	/// </summary>
	public void StartFadein( Vector3 posStart, Vector3 posEnd ) {
		_cntPopBounce = 0;

		_posStart.Set( posStart );
		_posEnd.Set( posEnd );
		transform.localPosition = _posStart.Vec;

		AddStat( ResultStat.PopDown );
		iTween.MoveTo( gameObject, iTween.Hash( "position", posEnd, "isLocal", true, "time", _popDuration, "easetype", iTween.EaseType.easeOutCubic,
													 "onComplete", "OnCompleteFadein", "oncompletetarget", gameObject ) );
	}

	/// <summary>
	/// After each downward move the count goes up and the dialog hops by _BOUNCE_PIXEL / count,
	/// using integer division, for _bounceDuration / count seconds. The upward move's completion
	/// sends it back to _posEnd. Heights are therefore 10, 5 and 3 over 0.05, 0.025 and about
	/// 0.0167 s. After the third return, ShowResult starts and its handle is kept so OnTouchClose
	/// can detect the running animation.
	/// </summary>
	void OnCompleteFadein() {
		if ( IsStatOn( ResultStat.PopDown ) ) {
			RemoveStat( ResultStat.PopDown );

			if ( _cntPopBounce < _NUM_POP_BOUNCE ) {
				_cntPopBounce++;
				AddStat( ResultStat.PopUp );
				_tmpVec.Set( _posEnd.x, _posEnd.y + (float)( _BOUNCE_PIXEL / _cntPopBounce ), 0 );
				iTween.MoveTo( gameObject, iTween.Hash( "position", _tmpVec.Vec, "isLocal", true, "time", _bounceDuration / (float)_cntPopBounce, "easetype", iTween.EaseType.easeOutCubic,
													 "onComplete", "OnCompleteFadein", "oncompletetarget", gameObject ) );
			} else {
				_corutine = StartCoroutine( ShowResult() );
			}
		} else {
			RemoveStat( ResultStat.PopUp );
			AddStat( ResultStat.PopDown );
			iTween.MoveTo( gameObject, iTween.Hash( "position", _posEnd.Vec, "isLocal", true, "time", _bounceDuration / (float)_cntPopBounce, "easetype", iTween.EaseType.easeOutCubic,
													 "onComplete", "OnCompleteFadein", "oncompletetarget", gameObject ) );
		}
	}

	/// <summary>
	/// Places one icon per pet in a grid of 5 columns, each cell a fifth of the panel wide and half
	/// its height, starting at the panel's bottom-left and going down one cell per row. Each new
	/// row from index 2 onward adds one cell height to expandHeight. For example, 12 pets fill rows
	/// 0 to 2, so expandHeight is one cellHeight.
	/// </summary>
	void FitPetRepo( BetterList< BaseObject > pets ) {
		int		width;
		int		height;
		int		cellWidth;
		int		cellHeight;
		int		col;
		int		row;
		int		lastRow;
		int		left;
		int		bottom;
		float	expandHeight;
		float	expandRight;
		float	expandLeft;

		width = _trophiesPanel.width;
		height = _trophiesPanel.height;

		_rectPetRepo.Reset();
		cellHeight = height / 2;
		cellWidth = width / 5;
		bottom = -height / 2;
		left = -width / 2;
		expandHeight = 0;
		lastRow = 0;
		foreach ( var pet in pets ) {
			// _pets.size is used as the running index, so col and row come from how many icons
			// have already been added.
			col = _pets.size % 5;
			row = _pets.size / 5;
			if ( row < _MAX_LINE_PET_REPO ) {
				expandLeft = left + ( cellWidth * col );
				expandRight = bottom - ( cellHeight * row );
				_tmpRect.Set( expandLeft, expandRight, expandLeft + cellWidth, expandRight + cellHeight );
				_rectPetRepo.Expand( _tmpRect );
				if ( row >= 2 && lastRow != row ) {
					expandHeight += cellHeight;
					lastRow = row;
				}
			} else {
				expandLeft = left + ( cellWidth * _BOUNCE_PIXEL );
				expandRight = bottom - ( cellHeight * _BOUNCE_PIXEL );
				_tmpRect.Set( expandLeft, expandRight, expandLeft + cellWidth, expandRight + cellHeight );
			}
			// The prefab name comes from pet.Type shifted by a fixed offset. A type whose prefab
			// does not load leaves prefab null before Instantiate.
			uint slotNumber = (uint)pet.Type - 71 + 1;
			string path = string.Format( "UI/Dialog_Pet{0}", slotNumber );
			GameObject prefab = Resources.Load( path ) as GameObject;
			GameObject item = UnityEngine.Object.Instantiate( prefab ) as GameObject;
			item.transform.parent = _trophiesBar.transform;
			_tmpVec.Set( _tmpRect.Center() );
			item.transform.localPosition = _tmpVec.Vec;
			item.transform.localScale = new Vector3( 1, 1, 1 );
			// Icons start inactive. ShowResult or SetPetRepoFinish activates them.
			item.SetActive( false );
			_pets.Add( item );
		}

		float		epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
		// When the grid needs more room, both panels grow by expandHeight. Items above the grid
		// move up by half of it and the bottom bars move down by half, so the layout stays centred
		// on the grown panel.
		if ( expandHeight > epsilon ) {
			float addY;

			addY = expandHeight / 2.0f;
			_scorePanel.height += (int)expandHeight;
			_trophiesPanel.height += (int)expandHeight;
			_tmpVec.Set( _scorePanel.transform.localPosition );
			_tmpVec.y += addY;
			_scorePanel.transform.localPosition = _tmpVec.Vec;

			_tmpVec.Set( _titleBar.transform.localPosition );
			_tmpVec.y += addY;
			_titleBar.transform.localPosition = _tmpVec.Vec;

			_tmpVec.Set( _scoreBar.transform.localPosition );
			_tmpVec.y += addY;
			_scoreBar.transform.localPosition = _tmpVec.Vec;

			_tmpVec.Set( _elapedBar.transform.localPosition );
			_tmpVec.y += addY;
			_elapedBar.transform.localPosition = _tmpVec.Vec;

			_tmpVec.Set( _goldBar.transform.localPosition );
			_tmpVec.y += addY;
			_goldBar.transform.localPosition = _tmpVec.Vec;

			_tmpVec.Set( _trophiesBar.transform.localPosition );
			_tmpVec.y += addY;
			_trophiesBar.transform.localPosition = _tmpVec.Vec;

			_tmpVec.Set( _bottomBar.transform.localPosition );
			_tmpVec.y -= addY;
			_bottomBar.transform.localPosition = _tmpVec.Vec;

			_tmpVec.Set( _advBar.transform.localPosition );
			_tmpVec.y -= addY;
			_advBar.transform.localPosition = _tmpVec.Vec;

			_tmpVec.Set(_continueBar.transform.localPosition);
			_tmpVec.y -= addY;
			_continueBar.transform.localPosition = _tmpVec.Vec;
		}

		// Counts how many pets have already paid gold. ShowResult raises it per reveal and
		// SetPetRepoFinish pays for the rest.
		_addedPetNum = 0;
	}

	void SetScore() {
		if ( _scoreBar != null && !_scoreBar.activeSelf ) _scoreBar.SetActive( true );

		string strScore;
		// The "#,###" custom format prints an empty string for zero, so zero is formatted plainly
		// to show "0m".
		if ( _gainScore == 0 ) {
			strScore = string.Format( "{0}m", _gainScore );
		} else {
			strScore = string.Format( "{0:#,###}m", _gainScore );
		}
		_record.text = strScore;
		// The new-record sound plays once per dialog, because EndPlayBestRecord is shared with
		// ShowScore. That holds whether the counter finished or was skipped.
		if ( IsStatOn( ResultStat.BestRecord ) ) {
			if ( _recordIcon != null && !_recordIcon.activeSelf ) _recordIcon.SetActive( true );
			if ( !IsStatOn( ResultStat.EndPlayBestRecord ) && SoundManager.instance != null ) {
				SoundManager.instance.PlayFx( FX.ResultNewRecord, true );
				AddStat( ResultStat.EndPlayBestRecord );
			}
			_record.color = Color.red;
		} else {
			_record.color = Color.black;
		}
	}

	/// <summary>
	/// Splits seconds into hours, minutes, seconds and hundredths. For example, 65.5 gives
	/// "01:05.50". The hours field appears only from one hour up.
	/// </summary>
	void SetElapsed() {
		string	strElapsed;
		int		minutes;
		int		seconds;
		int		hours;
		int		milliSec;
		float	remainSec;

		remainSec = _elapsedPlay;
		hours = (int)(remainSec / 3600.0f);
		remainSec -= hours * 3600.0f;
		minutes = (int)(remainSec / 60.0f);
		remainSec -= minutes * 60.0f;
		seconds = (int)remainSec;
		remainSec -= seconds;
		milliSec = (int)(remainSec * 100.0f);

		if ( _elapedBar != null && !_elapedBar.activeSelf ) _elapedBar.SetActive( true );

		if ( hours == 0 ) {
			strElapsed = string.Format( "{0:00}:{1:00}.{2:00}", minutes, seconds, milliSec );
		} else {
			strElapsed = string.Format( "{0:00}:{1:00}:{2:00}.{3:00}", hours, minutes, seconds, milliSec );
		}

		_elapsed.text = strElapsed;
	}

	/// <summary>
	/// Also called from the gold counting steps and the share rewards whenever _gainGold changes.
	/// The zero case avoids the empty "#,###" output.
	/// </summary>
	void SetGolds() {
		string strGold;


		_goldBar.SetActive( true );
		if ( _gainGold == 0 ) {
			strGold = string.Format( "{0}", _gainGold );
		} else {
			strGold = string.Format( "{0:#,###}", _gainGold );
		}
		_gold.text = strGold;
	}

	/// <summary>
	/// The skip path's version of the pet reveal. It shows every icon inside the grid rectangle at
	/// once and pays gold only for pets ShowResult has not paid yet. For example, with 7 pets
	/// skipped after 3, addNum is 4, and at the default 1000 per pet that adds 4000 gold.
	/// </summary>
	void SetPetRepoFinish() {
		if ( _trophiesBar != null && !_trophiesBar.activeSelf ) _trophiesBar.SetActive( true );
		if ( _pets.size > 0 ) _noSignTxt.gameObject.SetActive( false );

		foreach ( var itemPet in _pets ) {
			if ( !itemPet.activeSelf ) {
				_tmpVec.Set( itemPet.transform.localPosition );
				if ( _rectPetRepo.IsInside( _tmpVec.Vec ) ) {
					itemPet.SetActive( true );
				}
			}
		}

		if ( _addedPetNum != _pets.size ) {
			MsgSetting petGoldSet = GameDataManager.GetSetting( "pet_gold" );
			uint petGold = (uint)( petGoldSet != null ? petGoldSet.v_int : 1000 );
			uint addNum = (uint)_pets.size - _addedPetNum;
			uint restIncGold = addNum * petGold;
			_gainGold += restIncGold;
			SetGolds();
			UserDataManager.instance.GainGold( restIncGold );
		}
	}

	/// <summary>
	/// Shows either the continue button or the start notice, each blinking its text through
	/// OnComplete* callbacks. With the start notice, an ad notice appears when an ad is ready.
	/// </summary>
	void SetBottomBar() {
		if ( _isAvailContinue ) {
			if ( _continueBar != null && !_continueBar.activeSelf ) {
				_continueBar.SetActive( true );
				if ( _continueTxt != null ) {
					iTween.ValueTo( _continueTxt.gameObject, iTween.Hash( "from", 1.0f, "to", 0.0f, "time", 0.5f, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear,
											"onupdate", "OnUpdateContinueText", "onupdatetarget", gameObject, "oncomplete", "OnCompleteContinueText", "oncompletetarget", gameObject ) );
				}
			}
		} else {
			if ( _bottomBar != null && !_bottomBar.activeSelf ) _bottomBar.SetActive( true );
			if ( _startTxt != null ) {
				iTween.ValueTo( _startTxt.gameObject, iTween.Hash( "from", 1.0f, "to", 0.0f, "time", 0.5f, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear,
										"onupdate", "OnUpdateStartText", "onupdatetarget", gameObject, "oncomplete", "OnCompleteStartText", "oncompletetarget", gameObject ) );
			}

			if ( _advBar != null && _advTxt != null && UnityAdManager.instance.IsAdvertisementReady() ) {
				string strADV;
				// countDown of zero or less uses the show-ad string. Otherwise the condition
				// string is formatted with countDown as {0}.
				int countDown = UserDataManager.instance.NextAdCount - 1;
				if ( countDown <= 0 ) strADV = (StringTable.ExistString( "str.msg.show.adv" )) ? StringTable.Get( "str.msg.show.adv" ) : string.Empty;
				else strADV = (StringTable.ExistString( "str.msg.adv.condition" )) ? StringTable.Get( "str.msg.adv.condition" ) : string.Empty;
				if ( string.IsNullOrEmpty( strADV ) && _advBar.activeSelf ) _advBar.SetActive( false );
				else {
					if ( !_advBar.activeSelf ) _advBar.SetActive( true );
					_advTxt.text = string.Format( strADV, countDown );
				}
			} else if ( _advBar.activeSelf ) _advBar.SetActive( false );
		}
	}

	/// <summary>
	/// Ranking is sent only when isSetRankTime is false. That happens when the stored rank time is
	/// in a different month or year than now, or when a user id is set and this score is at most
	/// the stored best but above the current rank score. Any exception in those checks, such as an
	/// unparsable time, leaves it true and skips ranking.
	/// </summary>
	void SetRank( string userName ) {
		bool isSetRank = false;
		bool isSetRankTime = true;

		// Before updated by timer
		try {
			DateTime ti = DateTime.Now;
			DateTime updatedRankTime = Convert.ToDateTime( UserDataManager.instance.UpdatedRankTime );
			if ( ( updatedRankTime.Year != ti.Year ) || ( updatedRankTime.Month != ti.Month ) ) {
				isSetRankTime = false;
			}
			if ( RankingManager.Instance.IsSetUserId && ( _gainScore <= UserDataManager.instance.Score ) && ( _gainScore > RankingManager.Instance.MyRank.score ) ) {
				isSetRankTime = false;
			}
		} catch {
		}
			
		// Min limit ranking
		if ( !isSetRankTime ) {
			// Each stage spans stage_length plus rainbow_section_length, 2000 with the defaults.
			// At stage 3 the stored score must lie within 4000..6000, and play time must be at
			// least 7.25224 × 3, about 21.76 s.
			float minLimit = 0.0f;

			// Check limit ranking score
			MsgSetting rainbowSect = GameDataManager.GetSetting( "rainbow_section_length" );
			MsgSetting stageLen = GameDataManager.GetSetting( "stage_length" );

			uint minScore = 0;
			uint nextStagePivot = (uint)(stageLen != null ? stageLen.v_int : 1500 );
			nextStagePivot += (uint)(rainbowSect != null ? rainbowSect.v_int : 500 );
			minScore = nextStagePivot * ( UserDataManager.instance.CurrentStage - 1 );
			uint maxScore = nextStagePivot * ( UserDataManager.instance.CurrentStage );
			minLimit = 7.25224f * UserDataManager.instance.CurrentStage;
			if ( UserDataManager.instance.Score >= minScore && UserDataManager.instance.Score <= maxScore && _elapsedPlay >= minLimit ) {
				// Call setRank
				isSetRank = true;
			}
		}

		// SetRank is flagged only when the callback was actually invoked. SetFinishResult uses the
		// flag to hold back the share popup.
		if ( isSetRank && OnSetRank != null ) {
			OnSetRank( userName, _gainScore );
			AddStat( ResultStat.SetRank );
		}
	}

	/// <summary>
	/// Schedules the share popup one second later if sharing is still pending. CancelInvoke first
	/// keeps only one call queued.
	/// </summary>
	public void PopShareDialog() {
		if ( IsStatOn( ResultStat.ShareToReward ) ) {
			CancelInvoke( "PopShareToReward" );
			Invoke( "PopShareToReward", 1.0f );
		}
	}

	/// <summary>
	/// Shared end step for the natural finish and the skip. It writes final values, fires
	/// OnFinishResult, and, for scores at or above the nickname threshold (default 2000), ranks
	/// either immediately or after a nickname popup names the user. The share popup is queued only
	/// when no ranking was recorded. Otherwise the BGM volume is restored here unless sharing is
	/// pending.
	/// </summary>
	void SetFinishResult() {
		SetScore();
		SetElapsed();
		SetGolds();
		SetPetRepoFinish();
		SetBottomBar();
		if ( OnFinishResult != null ) OnFinishResult(); // Call report score

		// Question ranking nickname
		MsgSetting nicknamingCondition = GameDataManager.GetSetting( "share_reward_pop_condition_min" );
		uint nicknamingLimit = (uint)( nicknamingCondition != null ? nicknamingCondition.v_int : 2000 );
		if ( !IsStatOn( ResultStat.SetRank ) && _gainScore >= nicknamingLimit ) {
			string strUserNick = string.Empty;
			int nNickColor = 0;
			if ( UserDataManager.instance.GetUserNameToChat( out strUserNick, out nNickColor ) ) {
				// Show ranking popup
				SetRank( strUserNick );
			} else {
				GameObject dialog = Util.ShowChatPopupNick( 70f );
				if (dialog != null) {
					UserDataManager.instance.PushDialog( dialog );
					dialog.GetComponent< DialogPopupNick >().OnDisMiss = delegate( string name ) {
						JJChatManager.Instance.ResetUserName(name);
						UserDataManager.instance.user.name = name;
						UserDataManager.instance.PopDialog();
						// Call setRank
						SetRank( name );
					};
				}
			}
		}
		// Show share dialog
		if ( IsStatOn( ResultStat.ShareToReward ) ) {
			if ( !IsStatOn( ResultStat.SetRank ) ) {
				CancelInvoke( "PopShareToReward" );
				Invoke( "PopShareToReward", 1.0f );
			}
		} else {
			if ( SoundManager.instance != null ) SoundManager.instance.VolumeAdjust( BG.BGM_1, 1.0f );
		}
	}

	/// <summary>
	/// Reward gold is the score times share_reward_multiplier (default 10). The image index is 1
	/// plus the first threshold the reward is below, or 4 if none. For example, score 1234 gives
	/// 12340 gold, which is below 50000 but not 10000, so image 3.
	/// </summary>
	void PopShareToReward() {
		uint goldAmount = 9999999;
		string msg;
		string strClose;
		string strStart;
		string strShare;
		string strMsg;
		int rndRange, rndCnt, idxGoldImg;
		uint i, gold;
		float multiple;

		// This setting is shared world para.
		MsgSetting[] goldImgSet = new MsgSetting[ _critGolds.Length ];
		MsgSetting shareCritereaSet = GameDataManager.GetSetting( "share_reward_message_count" );
		MsgSetting tClonegoldMultiSet = GameDataManager.GetSetting( "share_reward_multiplier" );
		goldImgSet[ 0 ] = GameDataManager.GetSetting( "share_reward_gold_image_1" );
		goldImgSet[ 1 ] = GameDataManager.GetSetting( "share_reward_gold_image_2" );
		goldImgSet[ 2 ] = GameDataManager.GetSetting( "share_reward_gold_image_3" );
		_critGolds[ 0 ] = (uint)( goldImgSet[ 0 ] != null ? goldImgSet[ 0 ].v_int : 3000 );
		_critGolds[ 1 ] = (uint)( goldImgSet[ 1 ] != null ? goldImgSet[ 1 ].v_int : 10000 );
		_critGolds[ 2 ] = (uint)( goldImgSet[ 2 ] != null ? goldImgSet[ 2 ].v_int : 50000 );

		rndRange = shareCritereaSet != null ? shareCritereaSet.v_int : 1;
		multiple = tClonegoldMultiSet != null ? tClonegoldMultiSet.v_float : 10.0f;

		// Dialog that encourages sharing(When player satisfies the condition)
		goldAmount = (uint)Mathf.RoundToInt( (float)_gainScore * multiple );

		// Diaglog messages
		rndCnt = UnityEngine.Random.Range( 1, rndRange + 1 );
		strMsg = string.Format( "str.share.to.reward.notice.{0}", rndCnt );

		idxGoldImg = -1;
		gold = 0;
		// gold stays 0, so only the upper threshold limits the match.
		for ( i = 0; i < _critGolds.Length; i++ ) {
			if ( goldAmount >= gold && goldAmount < _critGolds[ i ] ) {
				idxGoldImg = (int)i + 1;
				break;
			}
		}
		if ( idxGoldImg < 0 ) idxGoldImg = _critGolds.Length + 1;
		msg = ( StringTable.ExistString( strMsg ) ) ? StringTable.Get( strMsg ) : "Wow! Finally you got here.\nThere is bonus for you if you share this.";
		strClose = ( StringTable.ExistString( "str.msg.share" ) ) ? StringTable.Get( "str.msg.close" ) : "Close";
		strStart = ( StringTable.ExistString( "str.msg.share" ) ) ? StringTable.Get( "str.msg.share" ) : "Share";
		strShare = ( StringTable.ExistString( "str.msg.share" ) ) ? StringTable.Get( "str.msg.share" ) : "Share";
		_shareDlg = Util.ShowPopupShare( msg, goldAmount, strClose, strStart, strShare );

		UserDataManager.instance.PushDialog( _shareDlg );
		DialogShare share = _shareDlg.GetComponent< DialogShare >();
		if ( share != null ) {
			share.SetGoldImage( idxGoldImg );
			// The dismiss handler clears _shareDlg after passing it to the share routine, so
			// OnClose and OnBtnContinue work again. The chosen share routine keeps the reference
			// and destroys the dialog on success.
			share.OnDisMiss = delegate ( bool confirmed, DialogShare.SocialType type ) {
				UserDataManager.instance.PopDialog();
				if ( SoundManager.instance != null ) 
					SoundManager.instance.VolumeAdjust( BG.BGM_1, 1.0f );
				if ( type == DialogShare.SocialType.Twitter ) {
					// Take a screenshot ( jpg )
					ToShareTwitter( _shareDlg, goldAmount );
				} else if ( type == DialogShare.SocialType.Facebook ) {
                    ToShareFacebook( _shareDlg, goldAmount );
				}

				_shareDlg = null;
			};
		}

		// Clearing ShareToReward lets OnTouchClose close the result dialog once this popup is
		// gone.
		RemoveStat( ResultStat.ShareToReward );
	}

	/// <summary>
	/// Lowers the BGM volume and starts the recording sound. The three counters then start 0.3 s
	/// apart and run side by side, and the loop waits for all three End bits. Pets are revealed
	/// every 0.2 s, each adding pet_gold to the display and the account, and SetFinishResult
	/// finalises everything.
	/// </summary>
	IEnumerator ShowResult() {
		if ( SoundManager.instance != null ) SoundManager.instance.VolumeAdjust( BG.BGM_1, _BGM_VOLUME );
		AddStat( ResultStat.ShowAni );

		if ( SoundManager.instance != null ) SoundManager.instance.PlayFx( FX.ResultRecoding, true );

		float delta = 0;

		while ( delta < _pauseDuration ) {
			delta += Time.deltaTime;
			yield return null;
		}
		StartCoroutine( ShowScore() );

		delta = 0;
		while ( delta < _pauseDuration ) {
			delta += Time.deltaTime;
			yield return null;
		}
		StartCoroutine( ShowElapsed() );

		delta = 0;
		while ( delta < _pauseDuration ) {
			delta += Time.deltaTime;
			yield return null;
		}
		StartCoroutine( ShowGolds() );

		while ( !IsStatMultiOn( ResultStat.EndAllRecord ) ) {
			yield return null;
		}
		MsgSetting petGoldSet = GameDataManager.GetSetting( "pet_gold" );
		uint petGold = (uint)( petGoldSet != null ? petGoldSet.v_int : 1000 );
		if ( _trophiesBar != null && !_trophiesBar.activeSelf ) _trophiesBar.SetActive( true );
		if ( _pets.size > 0 ) _noSignTxt.gameObject.SetActive( false );
		
		delta = 0;
		while ( delta < _petPopDuration ) {
			delta += Time.deltaTime;
			yield return null;
		}
		
		foreach ( var itemPet in _pets ) {
			delta = 0;
			while ( delta < _petPopDuration ) {
				delta += Time.deltaTime;
				yield return null;
			}
			if ( !itemPet.activeSelf ) {
				_tmpVec.Set( itemPet.transform.localPosition );
				if ( _rectPetRepo.IsInside( _tmpVec.Vec ) ) {
					itemPet.SetActive( true );
				}
			}
			_gainGold += petGold;
			SetGolds();
			UserDataManager.instance.GainGold( petGold );
			// Keeps the paid count in step so a skip at this point does not pay for this pet
			// twice.
			_addedPetNum += 1;

			if ( SoundManager.instance != null ) SoundManager.instance.PlayFx( FX.ResultPet, true );
		}
		
		SetFinishResult();

		RemoveStat( ResultStat.ShowAni );
		AddStat( ResultStat.EndAni );

		yield break;
	}
	
	/// <summary>
	/// Counts up in steps of about a 120th of the score, rounded, with a minimum of 3. For 1000
	/// that is 8 per frame, about 125 frames. A zero score skips the loop and SetScore shows "0m".
	/// Whichever counter finishes last stops the recording sound.
	/// </summary>
	IEnumerator ShowScore() {
		uint		incScore;
		uint		procScore;
		string		strScore;

		incScore = (uint)( _gainScore / 120.0f + 0.5f );
		if ( incScore < 3 ) incScore = 3;
		if ( _scoreBar != null && !_scoreBar.activeSelf ) _scoreBar.SetActive( true );

		if ( IsStatOn( ResultStat.BestRecord ) ) {
			_record.color = Color.red;
			if ( !IsStatOn( ResultStat.EndPlayBestRecord ) && SoundManager.instance != null ) {
				SoundManager.instance.PlayFx( FX.ResultNewRecord, true );
				AddStat( ResultStat.EndPlayBestRecord );
			}
		} else {
			_record.color = Color.black;
		}

		procScore = 0;
		strScore = "0m";
		_record.text = strScore;
		while ( procScore < _gainScore ) {
			procScore += incScore;
			if ( procScore > _gainScore ) procScore = _gainScore;
			strScore = string.Format( "{0:#,###}m", procScore );
			_record.text = strScore;

			yield return null;
		}
		SetScore();

		AddStat( ResultStat.EndShowScore );
		if ( IsStatMultiOn( ResultStat.EndAllRecord ) && SoundManager.instance != null ) 
			SoundManager.instance.StopFx( FX.ResultRecoding );
		yield break;
	}
	
	/// <summary>
	/// Same counting as ShowScore in time units. The step is a 120th of the play time, at least 0.1
	/// s, and each value uses the same hour, minute, second and hundredths split as SetElapsed.
	/// </summary>
	IEnumerator ShowElapsed() {
		float		autualSec;
		float		incSec;
		float		procSec;
		float		remainSec;
		string		strElapsed;
		int			hours, minutes, seconds, milliSec;
		
		autualSec = _elapsedPlay;
		incSec = autualSec / 120.0f;
		if ( incSec < 0.1f ) incSec = 0.1f;
		
		if ( _elapedBar != null && !_elapedBar.activeSelf ) _elapedBar.SetActive( true );

		procSec = 0;
		strElapsed = "00:00.00";
		_elapsed.text = strElapsed;
		while ( procSec < autualSec ) {
			procSec += incSec;
			if ( procSec > autualSec ) procSec = autualSec;

			remainSec = procSec;
			hours = (int)( remainSec / 3600.0f );
			remainSec -= hours * 3600.0f;
			minutes = (int)( remainSec / 60.0f );
			remainSec -= minutes * 60.0f;
			seconds = (int)remainSec;
			remainSec -= seconds;
			milliSec = (int)( remainSec * 100.0f );

			if ( hours == 0 ) {
				strElapsed = string.Format( "{0:00}:{1:00}.{2:00}", minutes, seconds, milliSec );
			} else {
				strElapsed = string.Format( "{0:00}:{1:00}:{2:00}.{3:00}", hours, minutes, seconds, milliSec );
			}

			_elapsed.text = strElapsed;

			yield return null;
		}
		SetElapsed();

		AddStat( ResultStat.EndShowElapsed );
		if ( IsStatMultiOn( ResultStat.EndAllRecord ) && SoundManager.instance != null ) 
			SoundManager.instance.StopFx( FX.ResultRecoding );
		yield break;
	}
	
	/// <summary>
	/// Counts _gainGold as it stood before pet rewards, in steps of about a 120th, at least 1 per
	/// frame.
	/// </summary>
	IEnumerator ShowGolds() {
		string		 strGold;
		
		ulong incGold = (ulong)(_gainGold / 120.0f + 0.5f);
		if ( incGold < 1 ) incGold = 1;
		if ( _goldBar != null && !_goldBar.activeSelf ) _goldBar.SetActive( true );
		
		ulong procGold = 0;
		strGold = "0";
		_gold.text = strGold;
		while ( procGold < _gainGold ) {
			procGold += incGold;
			if ( procGold > _gainGold ) procGold = _gainGold;
			strGold = string.Format( "{0:#,###}", procGold );
			_gold.text = strGold;

			yield return null;
		}
		SetGolds();

		AddStat( ResultStat.EndShowGold );
		if ( IsStatMultiOn( ResultStat.EndAllRecord ) && SoundManager.instance != null ) 
			SoundManager.instance.StopFx( FX.ResultRecoding );
		yield break;
	}

	/// <summary>
	/// Stores a completion callback and, on Android only, calls the native static shareTwitter with
	/// this object's name, the image path and the message. OnTwitterCompleted later runs the
	/// callback. On success the share dialog is destroyed, the shared flag is set, the reward is
	/// added and a notice is shown.
	/// </summary>
	void ToShareTwitter( GameObject dialog, uint rewardGolds ) {
		string					msg = string.Empty;
		string					filePath = string.Empty;
		msg = string.Format(StringTable.Get("str.msg.share.twitter"), _gainScore);
		filePath = ( LoginManager.Instance.GetFileFullPath( string.Format( "share_01_{0}.png", Util.GetLanguageCode() ) ) );
		if ( !string.IsNullOrEmpty( filePath ) && !string.IsNullOrEmpty( msg ) ) {
			OnTwitterCompletedDelegate = ( obj ) => {
				if ( obj ) {
					SSUnityGameLib.SSUnityGameWebLog.Log("share_sns", "platform", "Twitter", "gold", 
						UserDataManager.instance.userEnc.Gold.ToString(), "diamond", 
						UserDataManager.instance.userEnc.Gem.ToString());
					Destroy( dialog );
					UserDataManager.instance.user.twitter_shared = true;
					string strReward = (StringTable.ExistString( "str.msg.reward.gold" )) ? StringTable.Get( "str.msg.reward.gold" ) : "Reward! [ffc81f]{0:#,###}Golds[-]";
					string strMsg = string.Format( strReward, rewardGolds );
					_gainGold += rewardGolds;
					UserDataManager.instance.GainGold( rewardGolds );
					GameObject dialog2 = Util.ShowDialog( "UI/Dialog_notice", strMsg );
					UserDataManager.instance.PushDialog( dialog2 );
					dialog2.GetComponent<Dialog>().OnDisMiss = (confirmed) => { UserDataManager.instance.PopDialog(); };

					SetGolds();
				}
			};
			if ( Application.platform == RuntimePlatform.Android ) {
				string name = gameObject.name;
				using ( AndroidJavaClass jo = new AndroidJavaClass( "kr.co.zaldevik.jellybubble.UnityPlayerNativeActivity" ) ) {
					jo.CallStatic( "shareTwitter", name, filePath, msg );
				}
			}
		}
	}
	
	void ToShareFacebook( GameObject dialog, uint rewardGolds ) {
		string					strTitle = StringTable.Get( "str.title.facebook.share.common" );
		string					strCaption = StringTable.Get( "str.caption.facebook.share.common" );
		string					strMessage = string.Format(StringTable.Get("str.msg.share.facebook"), _gainScore);
		string					strPictureURL = StringTable.Get("str.url.link.common");
		// Nothing is shared unless all four strings are non-empty.
		if ( !string.IsNullOrEmpty( strTitle ) && !string.IsNullOrEmpty( strCaption ) && !string.IsNullOrEmpty( strMessage ) && !string.IsNullOrEmpty( strPictureURL ) ) {
            // PopDialog at the start runs on success and failure alike and releases the lock pushed
            // below.
            FacebookManager.instance.OnFeedResult = (succ) =>
            {
                UserDataManager.instance.PopDialog();
                    if (succ)
                    {
                        SSUnityGameLib.SSUnityGameWebLog.Log("share_sns", "platform", "Facebook", "gold", UserDataManager.instance.userEnc.Gold.ToString(), "diamond", UserDataManager.instance.userEnc.Gem.ToString());

                        Destroy(dialog);
                        string strReward = (StringTable.ExistString("str.msg.reward.gold")) ? StringTable.Get("str.msg.reward.gold") : "Reward! [ffc81f]{0:#,###}Golds[-]";
                        string strMsg = string.Format(strReward, rewardGolds);
                        _gainGold += rewardGolds;
                        UserDataManager.instance.GainGold(rewardGolds);
                        GameObject dialog2 = Util.ShowDialog("UI/Dialog_notice", strMsg);
                        UserDataManager.instance.PushDialog(dialog2);
                        dialog2.GetComponent<Dialog>().OnDisMiss = (confirmed) => { UserDataManager.instance.PopDialog(); };

                        SetGolds();
                    }
            };
            // Lock it until share is succeeded.
			UserDataManager.instance.PushDialog(_lockFacebook);
            // Feed with the facebook dialog
			FacebookManager.instance.Feed( strTitle, strCaption, strMessage, strPictureURL, string.Empty );
		}
	}

	/// <summary>
	/// Only the exact string "True" counts as success. Any other reply calls the callback with
	/// false.
	/// </summary>
	public void OnTwitterCompleted( string msg ) {
		if ( msg.Equals( "True" ) ) OnTwitterCompletedDelegate( true );
		else OnTwitterCompletedDelegate( false );
	}

	void OnUpdateStartText( float alpha ) {
		if ( _startTxt != null ) _startTxt.alpha = alpha;
	}

	void OnUpdateContinueText(float alpha)
	{
		if (_continueTxt != null) _continueTxt.alpha = alpha;
	}

	/// <summary>
	/// Each half-second fade reverses direction based on where the alpha ended, so the text blinks
	/// until the object is destroyed.
	/// </summary>
	void OnCompleteContinueText() {
		if ( _continueTxt != null ) {
			float			from = 0;
			float			to = 1.0f;
			
			if ( _continueTxt.alpha > 0.99 ) {
				from = 1.0f;
				to = 0.0f;
			}
			
			iTween.ValueTo( _continueTxt.gameObject, iTween.Hash( "from", from, "to", to, "time", 0.5f, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear,
									"onupdate", "OnUpdateContinueText", "onupdatetarget", gameObject, "oncomplete", "OnCompleteContinueText", "oncompletetarget", gameObject ) );
		}
	}

	void OnCompleteStartText() {
		if ( _startTxt != null ) {
			float			from = 0;
			float			to = 1.0f;
			
			if ( _startTxt.alpha > 0.99 ) {
				from = 1.0f;
				to = 0.0f;
			}
			
			iTween.ValueTo( _startTxt.gameObject, iTween.Hash( "from", from, "to", to, "time", 0.5f, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear,
									"onupdate", "OnUpdateStartText", "onupdatetarget", gameObject, "oncomplete", "OnCompleteStartText", "oncompletetarget", gameObject ) );
		}
	}

	/// <summary>
	/// Stops pending counters and the recording sound, and removes a share dialog that is still
	/// open so it does not outlive this dialog.
	/// </summary>
	void OnDestroy() {
		StopAllCoroutines();
		if ( SoundManager.instance != null ) SoundManager.instance.StopFx( FX.ResultRecoding );
		if ( _shareDlg != null ) Destroy( _shareDlg );
   	}

	bool IsStatOn( ResultStat checkStat ) {
		// True if any of the given bits is set. Used for single flags.
		return ( ( _status & checkStat ) != 0 ) ? true : false;
	}

	bool IsStatMultiOn( ResultStat checkStat ) {
		// True only if every given bit is set. Used for combined masks such as EndAllRecord.
		return ( ( _status & checkStat ) == checkStat ) ? true : false;
	}

	void AddStat( ResultStat add ) {
		_status |= add;
	}

	void RemoveStat( ResultStat del ) {
		_status &= ~del;
	}

	void ResetStat() {
		_status = ResultStat.None;
	}
}
