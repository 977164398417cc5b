/*
 * Sets up the intro screen: it scales the background to cover the camera view, then runs the patch
 * and download through LoginManager and shows progress on a bar. Once patching completes, it
 * registers store products, logs into the game center and registers push. MoveToNext is scheduled
 * two seconds after Awake, and a failed login that was requested here shows a notice dialog whose
 * dismissal also calls MoveToNext. Update turns the back key into a double-press quit within the
 * same two-second window.
 */
using UnityEngine;
using SSUnityGameLib;

public class IntroScene : BaseScene {
	/// <summary>
	/// Serves both as the delay before MoveToNext and as the back-key double-press window in
	/// Update.
	/// </summary>
	private const float WaitTimeToNext = 2f;
	
	private static SSUnityGamePatcher.deleEventPopupClosed su;
	
	private Camera _mainCam;
	private UISprite _progress;
	private GameObject _dialogRoot;
	private Rectanglef _rectClient;
	/// <summary>
	/// Zero means no earlier back press has been recorded.
	/// </summary>
	private float _lastBackBtnTime;

	protected override void Awake()
	{
		base.Awake ();

		_mainCam = GameObject.Find("Main Camera").GetComponent< Camera > ();
		_progress = GameObject.Find("UI Root/Progress/Bar").GetComponent< UISprite >();
		_dialogRoot = GameObject.Find("UI Root/Dialog Root");
		_rectClient = new Rectanglef ();

		var bg = GameObject.Find("Root/Bg");
		// Awake runs before Start, so Start takes the patch branch unless other code clears this
		// flag in between.
		Constants.AppSetting._useDownloadData = true;
		Invoke("MoveToNext", WaitTimeToNext);

		// One uniform scale keeps the background's aspect ratio. For a 12x8 view and 10x10 bounds,
		// scaleX is 1.2 and scaleY is 0.8, so 1.2 is used and both axes are covered.
		JellyBubble.Util.EvaluateWorldBoundBox(_mainCam, ref _rectClient);
		if(_rectClient.Width() > bg.GetComponent <Renderer>().bounds.size.x || 
		   _rectClient.Height() > bg.GetComponent <Renderer>().bounds.size.y) {
			float scaleX = _rectClient.Width() / bg.GetComponent <Renderer>().bounds.size.x;
			float scaleY = _rectClient.Height() / bg.GetComponent <Renderer>().bounds.size.y;
			float scale = Mathf.Max (scaleX, scaleY);
			bg.transform.localScale = new Vector3 (scale, scale, 1);
		}
	}
	
	protected override void Start ()
	{
		base.Start ();

        _progress.fillAmount = 0.0f;

		if (_progress == null)
		{
			throw new System.InvalidProgramException("Can't get primitive objects");
		}

		UserDataManager.instance.SetToForaceShowRanking();

		if (!Constants.AppSetting._useDownloadData)
		{
            SceneManager.SwitchScene("LobbyScene");
		}
		else
		{
			var loginManager = JellyBubble.MonoBehaviourSingleton< LoginManager >.Instance;

			loginManager.SetOnPatchProgress = (float f) => 
			{
                // Patch progress arrives as a percentage, so 45 becomes a fill of 0.45. Download
                // progress is used directly as a fraction.
                _progress.fillAmount = f / 100f;
			};

			loginManager.SetOnDownloadProgress = delegate(float f1, float f2, string msg) {
				_progress.fillAmount = f1;
			};

			loginManager.SetOnPatchCompleted = delegate(bool ok) 
			{
				SSUnitySingleton< SSUnityGamePatcher >.Instance.SetOnEventPopupClosed = delegate(bool willBeLaunchOtherApp) 
				{
				};
				SSUnitySingleton< SSUnityGamePatcher >.Instance.ShowEvents ();

				InitSSUnityGameIAP ();

				// The result handler is assigned before Login is called at the end of this block,
				// so the result has a handler when it arrives.
				SSUnitySingleton< SSUnityGameCenter >.Instance.SetOnLoginResult = delegate(bool isSucc) 
				{
					// Results are handled only for a login requested through SetRequestLogin.
					// Resetting the flag makes any further callback skip this handling.
					if (LoginManager.IsRequestedLogin()) {
						LoginManager.ResetRequestLogin ();

						if (isSucc) {
							LoginManager.CheckAchievement (UserDataManager.instance.MaxScore);
							LoginManager.CheckCloudData ();
						} else {
							string msg = string.Empty;
							// The message depends on which scene is loaded when the result
							// arrives, and each falls back to English text if the string table
							// lacks the key.
							if (Application.loadedLevelName.Equals ("IntroScene") ) {
								msg = JellyBubble.StringTable.ExistString ("str.msg.cloud.not.connected.android") ? JellyBubble.StringTable.Get ("str.msg.cloud.not.connected.android") : "Google Play login required.\nData will not saved after delete app\n unless login Google Play account";								
							} else {
								msg = JellyBubble.StringTable.ExistString ("str.msg.cloud.login.failed") ? JellyBubble.StringTable.Get ("str.msg.cloud.login.failed") : "Failed to login";
							}

							GameObject dialog = JellyBubble.Util.ShowDialog ("UI/Dialog_notice", msg);
							Dialog d = dialog.GetComponent<Dialog>();
							if (null != d) {
								UserDataManager.instance.PushDialog(dialog);
								// Dismissing the dialog pops it from the dialog stack and then
								// advances the scene.
								d.OnDisMiss = delegate(bool confirmed) {				
									UserDataManager.instance.PopDialog();
									MoveToNext ();
								};
							}
						}
					}
				};	

				LoginManager.SetRequestLogin ();
				SSUnitySingleton< SSUnityGameCenter >.Instance.Login ();

				SSUnityGamePush.RegisterPush ();
			};
			
			loginManager.StartPatch ();
		}
	}

	void InitSSUnityGameIAP()
	{
		foreach(Protocol.MsgCashItem item in GameDataManager.instance.CashItems) {
			SSUnityGameIAP.ProductInfo productInfo = new SSUnityGameIAP.ProductInfo ();
			productInfo.productId = item.playStoreId;

			// Cash items without a store id are never registered as products.
			if (!string.IsNullOrEmpty (productInfo.productId)) {

				string title = JellyBubble.StringTable.ExistString ("str.title.buy.diamond.cashitem") ? JellyBubble.StringTable.Get ("str.title.buy.diamond.cashitem") : "Buy {0} diamonds" ;
				// The table text is a format pattern, so a quantity of 100 gives "Buy 100
				// diamonds", and a price of 0.99 becomes "$0.99".
				productInfo.title = string.Format (title, item.quantity);
				productInfo.readablePrice = string.Format("${0}", item.playStorePrice);
				productInfo.valuePrice = item.playStorePrice;
				productInfo.countryCode = "US";
				productInfo.currencyCode = "USD";
				productInfo.itemType = SSUnityGameIAP.ItemType.ItemTypeConsumable;

				Debug.Log ("IAP> 1." + productInfo.readablePrice + "/ " + productInfo.valuePrice+"/ "+productInfo.countryCode+"/ "+productInfo.currencyCode);

				if (!string.IsNullOrEmpty (productInfo.readablePrice)) {
					SSUnitySingleton< SSUnityGameIAP >.Instance.AddProductInfo( productInfo ); 
				}
			}
		}

		// 구매 가능한 상품정보 요청
		SSUnitySingleton< SSUnityGameIAP >.Instance.RequestAllProductInfos();
	}

	void MoveToNext()
	{
		LoginManager.MoveToNext ();
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// A press at 10s is recorded. Another at 11.5s quits, while one at 13s only records
			// the new time.
			if (_lastBackBtnTime == 0f || Time.time - _lastBackBtnTime > WaitTimeToNext) {
				_lastBackBtnTime = Time.time;
			} else
				Application.Quit();
		}
	}

	/// <summary>
	/// Both depth helpers measure dialogs relative to the Dialog Root object found in Awake.
	/// </summary>
	public int GetDialogDepth(Transform dialog)
	{
		return JellyBubble.Util.GetDialogDepth (_dialogRoot, dialog);
	}

	public int GetMaxDialogDepth()
	{
		return JellyBubble.Util.GetMaxDialogDepth (_dialogRoot);
	}
}
