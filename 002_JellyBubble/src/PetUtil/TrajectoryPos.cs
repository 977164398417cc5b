/// <summary>
/// Holds one pet arc as four vectors and keeps such arcs in a reusable queue. TrajectoryPos creates
/// its vectors once. TypeUtility copies values between instances, and PetTrajectoryQueue uses it to
/// copy pushed data into the slots held by the CircularQueue base. Slots are allocated on first use
/// and refilled afterwards. When the queue is full, the most recently pushed slot is overwritten
/// rather than older entries being dropped.
/// </summary>
public class TrajectoryPos
{
    private Vector3f _posStart;
    private Vector3f _posEnd;

    private Vector3f _posPeak;      // 시작에서 끝으로 갈 때, 최대 높이 
    private Vector3f _moveRange;    // 움직임 범위 (포물선으로 쏴주고, 그 후에, 사각형 범위 안에 이동함)

    public TrajectoryPos()
    {
        _posStart = new Vector3f();
        _posEnd = new Vector3f();
        _posPeak = new Vector3f();
        _moveRange = new Vector3f();
    }

    public Vector3f PosStart
    {
        get { return _posStart; }
        set { _posStart = value; }
    }
    public Vector3f PosEnd
    {
        get { return _posEnd; }
        set { _posEnd = value; }
    }
    public Vector3f PosPeak
    {
        get { return _posPeak; }
        set { _posPeak = value; }
    }
    public Vector3f MoveRange
    {
        get { return _moveRange; }
        set { _moveRange = value; }
    }
}

namespace PetUtil
{
    public class TypeUtility : ITypeUtility<TrajectoryPos>, ITypeUtility<Vector3f>
    {
        /// <summary>
        /// The clone gets its own new vectors, filled through Set from the source's Vec values.
        /// </summary>
        TrajectoryPos ITypeUtility<TrajectoryPos>.DuplicateFrom(TrajectoryPos from)
        {
            TrajectoryPos clone = new TrajectoryPos();
            clone.PosStart.Set(from.PosStart.Vec);
            clone.PosEnd.Set(from.PosEnd.Vec);
            clone.PosPeak.Set(from.PosPeak.Vec);
            clone.MoveRange.Set(from.MoveRange.Vec);
            return clone;
        }

        void ITypeUtility<TrajectoryPos>.SetFrom(TrajectoryPos dst, TrajectoryPos src)
        {
            dst.PosStart.Set(src.PosStart.Vec);
            dst.PosEnd.Set(src.PosEnd.Vec);
            dst.PosPeak.Set(src.PosPeak.Vec);
            dst.MoveRange.Set(src.MoveRange.Vec);
        }

        Vector3f ITypeUtility<Vector3f>.DuplicateFrom(Vector3f from)
        {
            Vector3f clone = new Vector3f();
            clone.Set(from.Vec);
            return clone;
        }

        void ITypeUtility<Vector3f>.SetFrom(Vector3f dst, Vector3f src)
        {
            dst.Set(src.Vec);
        }
    }

    public class PetTrajectoryQueue<_QueueData> : CircularQueue<_QueueData> where _QueueData : TrajectoryPos
    {
        protected ITypeUtility<_QueueData> _iTypeUtil;

        public PetTrajectoryQueue()
        {
            // The as cast yields null if TypeUtility does not implement ITypeUtility for
            // _QueueData, and Push then ignores every item.
            _iTypeUtil = new TypeUtility() as ITypeUtility<_QueueData>;
        }

        public void Push(_QueueData data)
        {
            if (_iTypeUtil == null)
                return;

            // A capacity of 0 also makes Push do nothing.
            if (_maxQueueData == 0)
                return;

            if (Full())
            {
                // 마지막 데이터만 갈아치운다.
                int lastIndex = _pushIndicator - 1;
                // lastIndex is the slot just before the push position, with wrap-around: with
                // _pushIndicator 0 and capacity 10, it is 9.
                if (lastIndex < 0)
                    lastIndex = _maxQueueData - 1;

                // The caller's values are copied into the existing slot object, so later edits to
                // the caller's object do not change the queued entry.
                _iTypeUtil.SetFrom(_container[lastIndex], data);
                return;
            }
            else
            {
                int containerCnt = _container.Count;

                // 데이터 생성.
                if (_pushIndicator >= containerCnt)
                {
                    // A slot object is created only when the push position reaches the end of the
                    // list, so the list grows one object at a time; later passes reuse those
                    // objects through SetFrom.
                    _QueueData newVal = _iTypeUtil.DuplicateFrom(data);
                    _container.Add(newVal);
                }
                else
                {
                    _QueueData dstVal = _container[_pushIndicator];
                    _iTypeUtil.SetFrom(dstVal, data);
                }

                ++_pushIndicator;
                // Wraps the write position, so with capacity 10, 9 + 1 becomes 0.
                _pushIndicator %= _maxQueueData;
            }
        }

        // 실제 레퍼런스가 가리키는 위치 
        public int GetRefPosition()
        {
            return _refIndicator;
        }
    }
}
