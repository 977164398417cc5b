/// <summary>
/// What TypeUtility does for one type. The pools copy through DuplicateFrom (the pet trajectory
/// queue also refills a slot through SetFrom); EncData and RoamValue keep a value as bytes through
/// SizeOf, FromValue and ToValue. A type implements only the members its users call; the others
/// refuse.
/// </summary>
public interface ITypeUtility<T>
{
	T DuplicateFrom(T from)				{ throw new System.NotSupportedException(); }
	void SetFrom(T dst, T src)			{ throw new System.NotSupportedException(); }

	// The byte count of a T; the buffer is only where one is kept, and may be null.
	int SizeOf(byte[] buffer)			{ throw new System.NotSupportedException(); }
	byte[] FromValue(T value)			{ throw new System.NotSupportedException(); }
	T ToValue(byte[] buffer)			{ throw new System.NotSupportedException(); }
}

// EOF
