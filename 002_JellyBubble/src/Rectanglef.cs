/*
 * An axis-aligned 2D rectangle stored as a min corner and a max corner. It offers setters, size
 * queries, growth to cover points or rectangles, overlap and containment tests, moving, and matrix
 * mapping. Nothing forces min to stay at or below max; IsValid and HasValidSize report whether it
 * is. Point tests come in three edge rules: half-open (min edge in, max edge out), weak (both
 * edges in) and strict (both edges out). Each has an exact complement among the Outside tests.
 */
using UnityEngine;


public class Rectanglef  {

	// Fields
	Vector2 _min;
	Vector2 _max;
	
	public Rectanglef () {
	}
	
	public Vector2 Min {
		get {
			return _min;
		}
		set {
			_min = value;
		}
	}
	
	public Vector2 Max {
		get {
			return _max;
		}
		set {
			_max = value;
		}
	}
	
	/// <summary>
	/// IsValid accepts zero width or height (a point or a line); HasValidSize needs positive extent
	/// on both axes.
	/// </summary>
	public bool IsValid ()  {
		return Min.x <= Max.x &&
			Min.y <= Max.y;
	}
	
	public bool HasValidSize ()  {
		return Min.x < Max.x &&
			Min.y < Max.y;
	}
	
	/// <summary>
	/// This inverts the corners, so the first Expand snaps onto a point. For example, Reset then
	/// Expand(2,3) gives min (2,3) and max (2,3); a further Expand(5,1) gives min (2,1) and max
	/// (5,3).
	/// </summary>
	public void Reset()  {
		_min.Set(float.MaxValue, float.MaxValue);
		_max.Set(float.MinValue, float.MinValue);
	}
	
	public void Set ( float minX, float minY,
	                 float maxX, float maxY )
	{
		_min.Set(minX, minY);
		_max.Set(maxX, maxY);
	}
	
	public void Set ( Vector2 minPoint, Vector2 maxPoint )
	{
		_min.Set(minPoint.x, minPoint.y);
		_max.Set(maxPoint.x, maxPoint.y);
	}
	
	// Set by the center point, width and height.
	public void Set ( Vector2 center, float width, float height ) {
		// Example: center (10,4), width 6, height 2 gives min (7,3) and max (13,5).
		float halfWidth = width * 0.5f;
		float halfHeight = height * 0.5f;
		_min.Set(center.x - halfWidth, center.y - halfHeight);
		_max.Set(center.x + halfWidth, center.y + halfHeight);
	}
	
	// Set Left( Min.x )
	public void SetLeft ( float left ) {
		// The setters write _min and _max directly because Vector2 is a struct; calling Set
		// through the Min or Max property would only change a returned copy.
		_min.Set(left, Min.y);
	}
	
	// Set Right( Max.x )
	public void SetRight ( float right ) {
		_max.Set(right, Max.y);
	}
	
	// Set Bottom( Min.y )
	public void SetBottom ( float bottom ) {
		_min.Set(Min.x, bottom);
	}
	
	// Set Top( Max.y )
	public void SetTop ( float top ) {
		_max.Set(Max.x, top);
	}
	
	// Get Left( Min.x )
	public float Left () {
		return Min.x;
	}
	
	// Get Right( Max.x )
	public float Right () {
		return Max.x;
	}
	
	// Get Bottom( Min.y )
	public float Bottom () {
		return Min.y;
	}
	
	// Get Top( Max.y )
	public float Top () {
		return Max.y;
	}
	
	public float Width () {
		return Max.x - Min.x;
	}
	
	public float Height () {
		return Max.y - Min.y;
	}

	public float Depth () {
		return 0f;
	}
	
	/// <summary>
	/// Width 3 and height 4 give a diagonal of 5.
	/// </summary>
	public float Diagonal () {
		return Mathf.Sqrt(
			Mathf.Pow(Width(), 2) +
				Mathf.Pow(Height(), 2) );
	}
	
	public float Average () {
		return (Width() + Height()) * 0.5f;
	}
	
	// Returns a center point
	public Vector2 Center ()  {
		return new Vector2(
			(Min.x + Max.x) * 0.5f,
			(Min.y + Max.y) * 0.5f );
	}

	
	// Expands a rectangle with a Point.
    public void Expand (float x, float y) {
		if ( Max.x < x ) {
			_max.Set(x, Max.y);
		}
		if ( Max.y < y ) {
			_max.Set(Max.x, y);
		}
		if ( Min.x > x ) {
			_min.Set(x, Min.y);
		}
		if ( Min.y > y ) {
			_min.Set(Min.x, y);
		}
	}

    public void Expand(Vector2 rhs)
    {
		if ( Max.x < rhs.x ) {
			_max.Set(rhs.x, Max.y);
		}
		if ( Max.y < rhs.y ) {
			_max.Set(Max.x, rhs.y);
		}
		if ( Min.x > rhs.x ) {
			_min.Set(rhs.x, Min.y);
		}
		if ( Min.y > rhs.y ) {
			_min.Set(Min.x, rhs.y);
		}
	}

    /// <summary>
    /// This grows to the bounding box of both rectangles. A freshly Reset rhs, whose corners are
    /// inverted, leaves this rectangle unchanged.
    /// </summary>
    public void Expand(Rectanglef rhs)
    {
		if ( Max.x < rhs.Max.x ) {
			_max.Set(rhs.Max.x, Max.y);
		}
		if ( Max.y < rhs.Max.y ) {
			_max.Set(Max.x, rhs.Max.y);
		}
		if ( Min.x > rhs.Min.x ) {
			_min.Set(rhs.Min.x, Min.y);
		}
		if ( Min.y > rhs.Min.y ) {
			_min.Set(Min.x, rhs.Min.y);
		}
	}
	
	// Checks this rectangle intersects with another
	public bool IsIntersect ( Rectanglef rhs )
	{
		// The comparisons are strict, so rectangles that only touch do not intersect. For example,
		// x ranges [0,1] and [1,2] fail because 1 < 1 is false.
		return rhs.Max.x > Min.x &&
			rhs.Min.x < Max.x &&
			rhs.Max.y > Min.y &&
			rhs.Min.y < Max.y;
	}
	
	// This rectangle is superset?
	public bool IsSupersetOf ( Rectanglef rhs )
	{
		// The comparisons are inclusive, so shared edges still count and any rectangle is both
		// superset and subset of itself.
		return ( rhs.Min.x >= Min.x &&
		         rhs.Max.x <= Max.x && 
		         rhs.Min.y >= Min.y &&
		         rhs.Max.y <= Max.y );
	}
	
	// This rectangle is subset?
	public bool IsSubsetOf ( Rectanglef rhs )
	{
		return ( Min.x >= rhs.Min.x &&
		         Max.x <= rhs.Max.x &&
		         Min.y >= rhs.Min.y &&
		         Max.y <= rhs.Max.y );
	}
	
	public void Offset ( Vector2 offset )
	{
		_min.Set(Min.x + offset.x, Min.y + offset.y);
		_max.Set(Max.x + offset.x, Max.y + offset.y);
	}
	
	public void CopyOf ( Rectanglef rect ) {
		_min.Set(rect.Min.x, rect.Min.y);
		_max.Set(rect.Max.x, rect.Max.y);
	}
	
	
	//
	// Geometry in DX9: a pixel spans the range [x, x + 1) in the X axis
	// The Right, Bottom are outside.
	//
	
	// does not include Bottom/Right
	public bool IsInside ( Vector2 pt )
	{
		// For the rectangle (0,0)-(10,10), the point (0,5) is inside but (10,5) is not.
		return _min.x <= pt.x && pt.x < _max.x &&
			_min.y <= pt.y && pt.y < _max.y;
	}
	/// <summary>
	/// The Vector3 overloads of every point test ignore z.
	/// </summary>
	public bool IsInside ( Vector3 pt )
	{
		return _min.x <= pt.x && pt.x < _max.x &&
			_min.y <= pt.y && pt.y < _max.y;
	}

	// does not include Bottom/Right
	public bool IsOutside ( Vector2 pt )
	{
		// This returns exactly the negation of IsInside for the same point.
		return pt.x < _min.x || _max.x <= pt.x ||
			pt.y < _min.y || _max.y <= pt.y;
	}
	
	public bool IsOutside ( Vector3 pt )
	{
		return pt.x < _min.x || _max.x <= pt.x ||
			pt.y < _min.y || _max.y <= pt.y;
	}
	
	// include Bottom/Right
	public bool IsInsideWeak ( Vector2 pt )
	{
		return _min.x <= pt.x && pt.x <= _max.x &&
			_min.y <= pt.y && pt.y <= _max.y;
	}
	
	public bool IsInsideWeak ( Vector3 pt )
	{
		return _min.x <= pt.x && pt.x <= _max.x &&
			_min.y <= pt.y && pt.y <= _max.y;
	}
	
	public bool IsInsideStrict ( Vector2 pt )
	{
		return _min.x < pt.x && pt.x < _max.x &&
			_min.y < pt.y && pt.y < _max.y;
	}

	public bool IsInsideStrict ( Vector3 pt )
	{
		return _min.x < pt.x && pt.x < _max.x &&
			_min.y < pt.y && pt.y < _max.y;
	}
	
	
	// include Bottom/Right
	public bool IsOutsideWeak ( Vector2 pt )
	{
		return pt.x < _min.x || _max.x < pt.x ||
			pt.y < _min.y || _max.y < pt.y;
	}
	
	public bool IsOutsideWeak ( Vector3 pt )
	{
		return pt.x < _min.x || _max.x < pt.x ||
			pt.y < _min.y || _max.y < pt.y;
	}
	
	public bool IsOutsideStrict ( Vector2 pt )
	{
		return pt.x <= _min.x || _max.x <= pt.x ||
			pt.y <= _min.y || _max.y <= pt.y;
	}
	
	public bool IsOutsideStrict ( Vector3 pt )
	{
		return pt.x <= _min.x || _max.x <= pt.x ||
			pt.y <= _min.y || _max.y <= pt.y;
	}

	
	
	
	public void Translate ( Vector2 pt )
	{
		_min += pt;
		_max += pt;
	}
	
	public void Translate ( Vector3 pt )
	{
		_min.x += pt.x;  _min.y += pt.y;
		_max.x += pt.x;  _max.y += pt.y;
	}
	
	/// <summary>
	/// Only the two stored corners are mapped, using matrix rows 0 and 1 (columns 0, 1 and 3)
	/// divided by m33. The box is then rebuilt with Min and Max, so a mirroring mapping still
	/// leaves min at or below max.
	/// </summary>
	public void Transform ( HMatrixf hm )
	{
		// 0   1   2   3
		// 4   5   6   7
		// 8   9   10  11
		// 12  13  14  15
	
		float x1 = ( hm.m00 * _min.x + hm.m01 * _min.y + hm.m03) / hm.m33;	// Matrix index: Zero based
		float y1 = ( hm.m10 * _min.x + hm.m11 * _min.y + hm.m13) / hm.m33;
		float x2 = ( hm.m00 * _max.x + hm.m01 * _max.y + hm.m03) / hm.m33;
		float y2 = ( hm.m10 * _max.x + hm.m11 * _max.y + hm.m13) / hm.m33;
		_min.Set( Mathf.Min(x1, x2), Mathf.Min(y1, y2) );
		_max.Set( Mathf.Max(x1, x2), Mathf.Max(y1, y2) );
	}
}
