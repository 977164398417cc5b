/// <summary>
/// Makes a pet hop along parabolic arcs onto a target object and then stay attached to it.
/// ReserveFollow computes one arc from the pet to the top of the target, pushes it into the
/// trajectory queue and remembers the target. StartFollow then reparents the pet and lets the PetAI
/// component play the queued arcs. Set must run first, because it fetches the PetAI component that
/// StartFollow and FollowUniformSpeed call into. Reset clears the base state, stops the AI and
/// reinitialises the queue.
/// </summary>
public class Pet : BaseObject
{
    public enum Action
    {
        StartFollow,
        LostParent,
    }
    public delegate void PetActionCommand(Action act, Pet ownSelf);
    private TrajectoryPos _tmpTraj;

    private PetUtil.PetTrajectoryQueue<TrajectoryPos> _trajQueue;
    private Vector3f[] _tmpPos;

    private PetAI _ai;
    private BaseObject _petBase;
    private Rectanglef _rectClient;
    private BaseObject _parent;

    public PetActionCommand OnPetActionCommand;

    public Pet()
    {
        _tmpTraj = new TrajectoryPos();
        _trajQueue = new PetUtil.PetTrajectoryQueue<TrajectoryPos>();
        _tmpPos = new Vector3f[]{new Vector3f(), new Vector3f()};

        // At construction _ai is still null, so Reset skips StopAllAI here.
        Reset();
    }

    public PetUtil.PetTrajectoryQueue<TrajectoryPos> TrajectoryQueue
    {
        get { return _trajQueue; }
    }
    public Rectanglef RectClient
    {
        get { return _rectClient; }
        set { _rectClient = value; }
    }
    public BaseObject Parent
    {
        get { return _parent; }
        set { _parent = value; }
    }


    /// <summary>
    /// A follow is queued and started only when initMap has a live Object. Otherwise the pet is
    /// placed but does nothing until ReserveFollow is called.
    /// </summary>
    private void AddPet(BaseObject initMap)
    {
        // 부모 1차포인트 
        if (initMap != null && initMap.Object != null)
        {
            ReserveFollow(initMap);
            StartFollow();
        }
    }
    public void Set(BaseObject.ObjectType type, UnityEngine.Vector3 posInit, Rectanglef rectClient, BaseObject initMap, BaseObject parent = null)
    {
        Object.transform.position = posInit;
        _ai = Object.GetComponent<PetAI>();
        if (_ai != null)
            _ai.Self = this;

        Type = type;
        RectClient = rectClient;
        Parent = parent;
        AddPet(initMap);
    }

    public void ReserveFollow(BaseObject nextObj)
    {
        iTween.Stop(Object);

        float fPosHalfX;

        float fPeakHeight;
        float fPeakRate;

        // 움직이는 상대방의 바운드 Half길이를 구함.
        float fEpsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
        UnityEngine.Bounds objRenderBoundPos = JellyBubble.Util.GetObjectBound(nextObj.Object);

        // 시작위치
        _tmpPos[0].Set(Object.transform.position);
        // If the point half a unit above the pet lies outside RectClient, the arc starts half a
        // unit below the rectangle's bottom edge at the pet's x, so the pet rises into view.
        _tmpPos[0].y += 0.5f;
        if (RectClient.IsOutside(_tmpPos[0].Vec) == true)
        {
            // 화면 아래에서 포물선을 그리며 위로 솓고
            _tmpPos[1].Set(Object.transform.position);
            _tmpPos[1].y = RectClient.Bottom() - 0.5f;
            _tmpTraj.PosStart.Set(_tmpPos[1].Vec);
        }
        else
        {
            _tmpTraj.PosStart.Set(Object.transform.position);
        }

        _tmpTraj.PosEnd.Set(nextObj.Object.transform.position);
        // The end point is raised by half the target's render height, and MoveRange keeps half its
        // width and height for the later idle wandering.
        _tmpTraj.PosEnd.y += objRenderBoundPos.size.y / 2f;
        _tmpTraj.MoveRange.Set(objRenderBoundPos.size.x / 2f, objRenderBoundPos.size.y / 2f, 0f);

        // 최고점.
        _tmpPos[0].Set(_tmpTraj.PosEnd.Vec - _tmpTraj.PosStart.Vec);
        fPosHalfX = _tmpPos[0].x / 4f;

        if (fPosHalfX < 0.2f) fPosHalfX = 0.2f;
        else if (fPosHalfX > 1f) fPosHalfX = 1f;

        // fPeakRate is the extra height added to the peak, falling linearly from 0.84 at the
        // clamped value 0.2 to 0 at 1. Example: start (0,0), end (2,3) gives fPosHalfX 0.5,
        // fPeakRate 0.525 and fPeakHeight 1. Because the end is higher, the peak is (1, 3.525);
        // otherwise it would be offset from the start.
        fPeakRate = -1.05f * fPosHalfX + 1.05f;

        fPeakHeight = _tmpPos[0].x / 2f;
        if (_tmpPos[0].y > fEpsilon)
        {
            _tmpTraj.PosPeak.Set(_tmpTraj.PosEnd.x - fPeakHeight, _tmpTraj.PosEnd.y + fPeakRate, 0f);
        }
        else
        {
            _tmpTraj.PosPeak.Set(_tmpTraj.PosStart.x + fPeakHeight, _tmpTraj.PosStart.y + fPeakRate, 0f);
        }
        // Push copies the values into a queue slot, so reusing _tmpTraj on the next call leaves
        // queued arcs unchanged.
        _trajQueue.Push(_tmpTraj);

        _petBase = nextObj;
    }

    public void StartFollow(UnityEngine.Transform petRepo = null)
    {
        if (_petBase != null)
        {
            // A target of type Pet1..Pet10 puts the pet under petRepo when one is given. Any other
            // target becomes the pet's parent, so the AI's local-coordinate idle moves happen
            // around it.
            if (((int)_petBase.Type) >= ((int)BaseObject.ObjectType.Pet1) && ((int)_petBase.Type) <= ((int)BaseObject.ObjectType.Pet10) && petRepo != null)
                Object.transform.parent = petRepo;
            else
                Object.transform.parent = _petBase.Object.transform;

            _ai.StartFollow();
        }
        else
        {
            _petBase = null;
            if (_trajQueue.Size() > 0)
                _trajQueue.Pop();
        }
    }

    public void FollowUniformSpeed(Vector3f targetPos)
    {
        _ai.FollowUniformSpeed(targetPos);
    }

    public void RecallInit(Vector3f translate)
    {
        iTween.Stop(Object);                // 떨어지는 뱃지는 없다 치고...
        // Only y is shifted, by translate.y; x is kept and z is set to 0.
        _tmpPos[0].Set(Object.transform.position.x, translate.Vec.y + Object.transform.position.y , 0f);
        Object.transform.position = _tmpPos[0].Vec;
    }

    public new void Reset()
    {
        base.Reset();
        if (_ai != null)
            _ai.StopAllAI();
        _trajQueue.Initialize(10);      // 10개 static는 가질 수있다..(애니를 실행할 수 있다.)
    }
}
