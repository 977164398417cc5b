/*
 * Small data holders, each pairing a Jellyking.Action in act with the inputs and result fields of
 * one scroll or hit-test query.
 */
using UnityEngine;
using JellyBubble;

public class DelegateRef
{
    public Jellyking.Action act;
}
public class ScrollInfo : DelegateRef
{
    public float scrollVal;
    public float moveVal;
}
public class HitObjectInfo : DelegateRef
{
    public BaseObject bo;
}
public class HittestInfo : DelegateRef
{
    /// <summary>
    /// A query box and a layer mask go in; result and the hit objects come back.
    /// </summary>
    public bool result;
    public int layerMask;
    public Bounds queryBBox;
    public HitObject hitObjsEx;
}
public class HittestSingleInfo : DelegateRef
{
    public bool result;
    public int layerMask;
    public Bounds queryBBox;
    public BaseObject hitObj;
    public Vector3f areaOverlap;
}
public class HittestMagnetInfo : DelegateRef
{
    public bool result;
    public float radius;
    public Bounds queryBBox;
    public BetterList< BaseObject > hitObjs;
}
