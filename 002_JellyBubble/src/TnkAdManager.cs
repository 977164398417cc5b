/*
 * Connects an offer-wall ad plugin to the game. Start registers the device ID as the user name,
 * ShowOfferWall opens the list and stores a callback, and closing the list triggers a point query.
 * Any positive balance is spent on "gold", and the purchase reply turns the balance difference
 * into a reward for OnResult.
 */
using UnityEngine;
using TnkAd;

public class TnkAdManager : TnkAd.EventHandler
{
	public static TnkAdManager	instance		= null;

	public delegate void deleResult( bool succ, int reward );


	public deleResult OnResult;
	/// <summary>
	/// Balance from the last point query, used as the starting value when the purchase reply
	/// arrives.
	/// </summary>
	private int mPointOnQuery = 0;
	
	void Awake()
	{
		if (instance == null)
			instance = this;
		else if (instance != this)
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{

		setUserName( SSUnityGameLib.SSUnityGameWebLog.GetDeviceID() );
		Plugin.Instance.applicationStarted();
	}

	/// <summary>
	/// 사용자 이름(유니크) 설정(TNK쪽에서 ID를 알고 싶다고 해서)
	/// </summary>
	/// <param name="name"></param>
	public void setUserName( string name )
	{
		Plugin.Instance.setUserName( name );
	}

	/// <summary>
	/// 광고 리스트 띄우기
	/// </summary>
	/// <param name="title"></param>
	/// <param name="_onResult"></param>
	public void ShowOfferWall( string title,  deleResult _onResult )
	{
		// The object's name is passed so that the plugin's replies reach this handler. A new
		// callback replaces any earlier one.
		Plugin.Instance.popupAdList( title, this.gameObject.name ); 
		OnResult = _onResult;

	}

	/// <summary>
	/// 포인트 적립 요청
	/// </summary>
	public void GetUserPoint( )
	{
		Plugin.Instance.queryPoint( this.gameObject.name );
	}

	public override void onShow()
	{
	}

	public override void onClose(int type)
	{
		GetUserPoint ();
	}

	public override void onReturnQueryPoint(int point)
	{
		mPointOnQuery = point;

		if (point > 0) {
			Plugin.Instance.purchaseItem (point, "gold", this.gameObject.name);

		}
	}
	//토탈 설치 포인트가 들어옴
	public override void onReturnPurchaseItem (long curPoint, long seqId)
	{
		// For example, a query of 300 and a purchase that leaves 0 give a reward of 300 and
		// OnResult(true, 300). An unchanged balance gives 0 and OnResult(false, 0).
		int reward = (int)(mPointOnQuery - curPoint);

		if ( reward > 0 ) {
			if (OnResult != null)
				OnResult ( true, reward );
		}
		else
		{
			if ( OnResult != null)
				OnResult ( false, reward );
		}
	}
}
