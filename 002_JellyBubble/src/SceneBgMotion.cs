/*
 * Drifts background clouds to the right across the screen. Awake finds up to seven anchor objects
 * by path. Reset puts one randomly chosen cloud prefab under each found anchor and supplies the
 * screen rectangle, and CloudMove advances each anchor's first child every frame. A cloud whose
 * speed is zero first gets a new scale, alpha and random speed. When its left edge passes the
 * rectangle's right side plus a margin, it jumps left and its speed is zeroed, so it is restyled
 * on the next frame. Movement stops while the game is paused, until Reset supplies a rectangle,
 * and after FallClouds sets the Fall flag, which only Reset clears.
 */
using UnityEngine;
using System;

/// <summary>
/// Lobby의 BG 모션. 일단 구름만..
/// </summary>
public class SceneBgMotion : MonoBehaviour 
{
	enum BgStat {
		None = 0,
		Fall = 1 << 0,
	}

	/// <summary>
	/// Bounds of the random per-frame x step; it is added once per frame and not scaled by frame
	/// time.
	/// </summary>
	const float _frMoveSpeed = 0.0016666667f;
	const float _toMoveSpeed = 0.006666667f;
	const float _margine = 0.1f;
	const int _cloudMaxCount = 7;

	GameObject[] _posBgClouds;
	
	Rectanglef _rectClient;
	float[] _speeds;
	
	/// <summary>
	/// _scaleCloud and _alphaCloud are read together at the same _scaleFactor index, so each scale
	/// has a matching alpha.
	/// </summary>
	float[] _scaleCloud;
	float[] _alphaCloud;
	
	/// <summary>
	/// Scratch vectors reused every frame instead of allocating new ones.
	/// </summary>
	Vector3f[] _tmpVec;
	BgStat _status;
	int _scaleFactor;
	
	void Awake()
	{
		_posBgClouds = new GameObject[_cloudMaxCount];
		
		_tmpVec = new Vector3f[2]{ new Vector3f(), new Vector3f() };
		_speeds = new float[_cloudMaxCount];
		 _scaleCloud = new float[]{1, 0.8f, 0.6f};
		_alphaCloud = new float[]{0.8f, 0.6f, 0.3f};
		// Anchors are pos1 to pos7; any that are not found stay null and CloudMove and Reset skip
		// them.
		for (int vi = 0; vi < _posBgClouds.Length; ++vi) {
			string path = string.Format("Root/Theme/Clouds/pos{0}", vi+1);
			_posBgClouds[vi] = GameObject.Find(path);
		}
	}
	
	void Start ()
	{
		CloudMove();
	}
	
	void Update () 
	{
		CloudMove();
	}
	
	void CloudMove()
	{
		if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseGame))
		{
			return;
		}
		
		if (_rectClient!=null && !IsStatOn(SceneBgMotion.BgStat.Fall))
		{
			float epsi = Constants.GeneralConstants._singleFloatEpsilonPico;
			
			for (int idx=0;idx<_posBgClouds.Length;++idx)
			{
				if (_posBgClouds[idx] == null) {
					continue;
				}
				
				if (_posBgClouds[idx].transform.childCount > 0)
				{
					Transform cloud 	= _posBgClouds[idx].transform.GetChild(0);
					
					//	speed init
					if (_speeds[idx] < epsi)
					{
						_tmpVec[0].Set(_scaleCloud[_scaleFactor], _scaleCloud[_scaleFactor], 1);
						cloud.localScale = _tmpVec[0].Vec;
						Color color = cloud.GetComponent<Renderer>().material.color;
						color.a = _alphaCloud[_scaleFactor];
						cloud.GetComponent<Renderer>().material.color = color;
						_speeds[idx] = UnityEngine.Random.Range(_frMoveSpeed, _toMoveSpeed);
						// Stepping by 2 modulo 3 cycles the style index, e.g. 0, 2, 1, 0, so
						// successive restyled clouds take all three scale and alpha pairs.
						_scaleFactor += 2;
						_scaleFactor %= _scaleCloud.Length;
					}
					
					// Adds the anchor's offset to the cloud's for the bounds test; the offset is
					// subtracted again before the position is written back.
					_tmpVec[0].Set(cloud.localPosition + _posBgClouds[idx].transform.localPosition);
					_tmpVec[0].x += _speeds[idx];
					
					var center = cloud.GetComponent<Renderer>().bounds.size.x/2;
					float lt = (_tmpVec[0].x - center);
					
					if (lt > _rectClient.Right()+_margine)
					{
						// Moves the cloud left by its width plus the rectangle width, e.g. a
						// width-2 cloud in a width-10 rectangle goes back 12 units.
						_tmpVec[0].x -= (cloud.GetComponent<Renderer>().bounds.size.x + _rectClient.Width());
						
						//	for wait
						_speeds[idx] = 0;
					}
					
					_tmpVec[1].Set(_tmpVec[0].Vec - _posBgClouds[idx].transform.localPosition);
					cloud.localPosition = _tmpVec[1].Vec;
				}
			}	//	for each
		}
	}	//	CloudMove
	
	public void Reset(Rectanglef rectClient = null)
	{
		// The int overload of Random.Range excludes the upper bound, so this picks 0, 1 or 2.
		_scaleFactor = UnityEngine.Random.Range(0, 3);
		int cnt=0;
		// Object types BgCloud1_1 to BgCloud1_2 inclusive are the cloud prefabs picked at random.
		const int curr = (int)BaseObject.ObjectType.BgCloud1_1;
		const int max = (int)BaseObject.ObjectType.BgCloud1_2;
		//	init
		for (int idx=0;idx<_posBgClouds.Length;++idx)
		{
			if (_posBgClouds[idx] == null) {
				continue;
			}
			
			for (cnt=_posBgClouds[idx].transform.childCount-1;cnt>=0;--cnt)
			{
				Transform child = _posBgClouds[idx].transform.GetChild(cnt);
				Destroy(child.gameObject);
			}
			
			// The upper bound is max+1 because the int overload of Random.Range excludes it, which
			// keeps BgCloud1_2 selectable.
			BaseObject.ObjectType type	= (BaseObject.ObjectType)UnityEngine.Random.Range(curr, max+1);
			GameObject goObj			= GameDataManager.instance.GetGameObject(type);
			GameObject obj	 			= GameObject.Instantiate(goObj) as GameObject;
			
			_tmpVec[0].Set(1f, 1f, 1f);
			obj.transform.parent		= _posBgClouds[idx].transform;
			obj.transform.localScale	= _tmpVec[0].Vec;
			obj.transform.localPosition	= new Vector3(0, 0, 0);

			// A zero speed makes the next CloudMove apply a scale, alpha and speed to the new
			// cloud.
			_speeds[idx] = 0;
		}

		_rectClient = rectClient;
		ResetStat();
	}
	
	public void FallClouds(float scrollAmount)
	{
		if (!IsStatOn(BgStat.Fall)) {
			AddStat(BgStat.Fall);
		}
		
		for (int idx=0;idx<_posBgClouds.Length;++idx)
		{
			for (int cnt=_posBgClouds[idx].transform.childCount-1;cnt>=0;--cnt)
			{
				Transform cloud	= _posBgClouds[idx].transform.GetChild(cnt);
				
				_tmpVec[1].Set(cloud.position);
				// Shifts every child, not only the first, by scrollAmount on the world y axis.
				_tmpVec[1].y += scrollAmount;
				cloud.position = _tmpVec[1].Vec;
			}
		}	//	for (int idx=0;idx<_posBgClouds.Length;++idx)
	}	//	FallClouds
	
	//	-----------------------------------------------------------------------------
	//		status
	//	-----------------------------------------------------------------------------
	int GetStat() {
		return (int)_status;
	}
	
	bool IsStatOn(BgStat checkStat) {
		// True when any bit of checkStat is set; IsStatMultiOn requires all of them.
		return ((_status & checkStat) != 0)? true : false;
	}
	
	//	다중 플래그비트를 조사할 때..
	bool IsStatMultiOn(BgStat checkStat) {
		return ((_status & checkStat) == checkStat)? true : false;
	}
	
	void AddStat(BgStat add) {
		_status |= add;
	}
	
	void RemoveStat(BgStat del) {
		_status = _status & ~del;
	}
	
	void ResetStat() {
		_status = BgStat.None;
	}
}   //  SceneBgMotion
