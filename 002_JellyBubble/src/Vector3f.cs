/*
 * Wraps a Unity Vector3 in a mutable class with vector math on it. NaN components mark a vector as
 * invalid. Unit, Normalize, Transform and all the operators change the vector in place. Cross and
 * UnitCross return a new instance.
 */
using UnityEngine;
using System;

/// <summary>
/// Vector statement
/// </summary>
public class Vector3f
{
	private Vector3					_vec;
	
	public Vector3f() {
		Reset();
	}
	
	public Vector3 Vec { get { return _vec; } set { _vec = value; } }
	public float x { get { return _vec.x; } set { _vec.x = value; } }
	public float y { get { return _vec.y; } set { _vec.y = value; } }
	public float z { get { return _vec.z; } set { _vec.z = value; } }
	
	public void Set(float x, float y, float z)
    {
		_vec.Set(x, y, z);
	}
	
	public void Set(Vector3 rhs)
    {
		_vec.Set(rhs.x, rhs.y, rhs.z);
	}
	
	public void Reset()
    {
		_vec.Set(0, 0, 0);
	}
	
	/// <summary>
	/// NaN never equals itself, so IsInvalid tests each component with Single.IsNaN.
	/// </summary>
	public void Invalid()
    {
		_vec.Set(Single.NaN, Single.NaN, Single.NaN);
	}

	public bool IsInvalid()
    {
		return ( Single.IsNaN(_vec.x) || Single.IsNaN(_vec.y) || Single.IsNaN(_vec.z) ) ? true : false;
	}
	
	public float Dot(Vector3f rhs)
    {
		return (_vec.x * rhs.x) + (_vec.y * rhs.y) + (_vec.z * rhs.z);
	}
	
	public Vector3f Cross(Vector3f rhs)
    {
		Vector3f rel = new Vector3f();
		// For example, (1,0,0) crossed with (0,1,0) gives (0*0-0*1, 0*0-1*0, 1*1-0*0) = (0,0,1).
		rel.Set((y * rhs.z) - (z * rhs.y),
				(z * rhs.x) - (x * rhs.z),
				(x * rhs.y) - (y * rhs.x));
		return rel;
	}
	
	public Vector3f UnitCross(Vector3f rhs)
    {
		Vector3f rel = new Vector3f();
		rel.Set((y * rhs.z) - (z * rhs.y),
				(z * rhs.x) - (x * rhs.z),
				(x * rhs.y) - (y * rhs.x));
		rel.Unit();
		return rel;
	}
	
	/// <summary>
	/// Divides each component by the square root of SqNorm. For example, (3,0,4) has SqNorm 25 and
	/// root 5, so it becomes (0.6,0,0.8). A zero length resets the vector to (0,0,0). The method
	/// returns this so calls can be chained.
	/// </summary>
	public Vector3f Unit()
    {
		float inverse = SqNorm();
		if ( inverse > 0.0f ) {
			inverse = Mathf.Sqrt(inverse);
			x /= inverse;
			y /= inverse;
			z /= inverse;
			return this;
		}
		else {
			Reset();
			return this;
		}
	}
	
	public void Normalize()
    {
		float n = SqNorm();
		if ( n > 0.0f ) {
			float inverse = Mathf.Sqrt(n);
			x /= inverse;
			y /= inverse;
			z /= inverse;
		}
	}
	
	public float Norm()
    {
		return Mathf.Sqrt((x * x) + (y * y) + (z * z));
	}

	public float SqNorm()
    {
		return ((x * x) + (y * y) + (z * z));
	}
	
	public float Distance(Vector3f rhs)
    {
		return Mathf.Sqrt(SqDistance(rhs));
	}
	
	public float SqDistance(Vector3f rhs)
    {
		float dx = x - rhs.x;
		float dy = y - rhs.y;
		float dz = z - rhs.z;
		return (dx * dx) + (dy * dy) + (dz * dz);
	}
	
	public float SqDistance(Vector3 rhs)
    {
		float dx = x - rhs.x;
		float dy = y - rhs.y;
		float dz = z - rhs.z;
		return (dx * dx) + (dy * dy) + (dz * dz);
	}
	
	public void Transform(HMatrixf hm)
    {
		// The old components are saved first, because x is overwritten before the y and z formulas
		// read it.
		float px = x;
		float py = y;
		float pz = z;
		
		// Each row result is divided by m33 alone, so m30, m31 and m32 never change the output.
		x = (hm.m00 * px + hm.m01 * py + hm.m02 * pz + hm.m03) / hm.m33;
		y = (hm.m10 * px + hm.m11 * py + hm.m12 * pz + hm.m13) / hm.m33;
		z = (hm.m20 * px + hm.m21 * py + hm.m22 * pz + hm.m23) / hm.m33;
	}

	/// <summary>
	/// The operators change lhs and return it, so a + b also changes a. Copy a first if its old
	/// value is still needed.
	/// </summary>
	public static Vector3f operator *(Vector3f lhs, float rhs)
    {
		lhs.x *= rhs;
		lhs.y *= rhs;
		lhs.z *= rhs;
		return lhs;
	}
	
	public static Vector3f operator -(Vector3f lhs, Vector3f rhs)
    {
		lhs.x -= rhs.x;
		lhs.y -= rhs.y;
		lhs.z -= rhs.z;
		return lhs;
	}
	
	public static Vector3f operator -(Vector3f lhs, Vector3 rhs)
    {
		lhs.x -= rhs.x;
		lhs.y -= rhs.y;
		lhs.z -= rhs.z;
		return lhs;
	}
	
	/// <summary>
	/// Only x and y are subtracted, and z stays as it was.
	/// </summary>
	public static Vector3f operator -(Vector3f lhs, Vector2 rhs)
    {
		lhs.x -= rhs.x;
		lhs.y -= rhs.y;
		return lhs;
	}

	public static Vector3f operator +(Vector3f lhs, Vector3f rhs)
    {
		lhs.x += rhs.x;
		lhs.y += rhs.y;
		lhs.z += rhs.z;
		return lhs;
	}
	
	public static Vector3f operator +(Vector3f lhs, Vector3 rhs)
    {
		lhs.x += rhs.x;
		lhs.y += rhs.y;
		lhs.z += rhs.z;
		return lhs;
	}
}
