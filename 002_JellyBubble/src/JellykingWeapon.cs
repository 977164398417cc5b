/// <summary>
/// Flies a weapon object in a straight line and has its owning map item hit-test it on every frame.
/// SetWeapon starts a linear iTween move at speed 15 toward a point 20 units along the given
/// direction. When that move ends, iTween calls OnWeaponDestroy, which removes the item. Update
/// sends HittestWeapon only while Self is set, has a command handler and is not flagged Removed.
/// </summary>
public class JellykingWeapon : UnityEngine.MonoBehaviour
{
    private const float _critDist = 20f;
    private const float _shootingSpeed = 15f;

    private Vector3f _tmpPos;
    private MapItem _self;
    private Vector3f _dirShoot;              // 슈팅 방향
    private Rectanglef _rectClient;

    public JellykingWeapon()
    {
    }


    public MapItem Self
    {
        get { return _self; }
        set { _self = value; }
    }

    public UnityEngine.Vector3 DirShoot
    {
        get { return _dirShoot.Vec; }
        set { _dirShoot.Vec = value; }
    }
    public Rectanglef RectClient
    {
        get { return _rectClient; }
        set { _rectClient = value; }
    }

    private void Awake()
    {
        _dirShoot = new Vector3f();
        _tmpPos = new Vector3f();
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        if (Self != null && Self.OnItemAIActionCommand != null)
        {
            if(Self.IsObjectStatOn(BaseObject.ObjectStat.Removed) == false)
                Self.OnItemAIActionCommand(MapItem.Action.HittestWeapon, Self);
        }
    }

    private void OnWeaponDestroy()
    {
        Self.RemoveItem(false);
    }

    // 무기를 쏜다.
    public void SetWeapon(Vector3f dirShoot, Rectanglef rectClient = null)
    {
        // _tmpPos first holds dirShoot * 20. It is then overwritten with the current local
        // position plus that offset, which gives the end point of the flight.
        _tmpPos = dirShoot * _critDist;
        _tmpPos.Set(transform.localPosition + _tmpPos.Vec);

        iTween.MoveTo(gameObject,
                iTween.Hash("position", _tmpPos.Vec,
                            "isLocal", true,
                            "speed", _shootingSpeed,
                            "easetype", iTween.EaseType.linear,
                            "onComplete", "OnWeaponDestroy",
                            "oncompletetarget", gameObject));

        // RectClient is replaced only when a rectangle is passed; a null argument keeps the
        // previous one.
        if (rectClient != null)
            RectClient = rectClient;
    }

}
