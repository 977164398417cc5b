using System;

/// <summary>
/// The byte form of the numbers EncData and RoamValue keep (UserEncData's gold, gems and scores),
/// reached through a cast to ITypeUtility of the number's type like the pools' copies.
/// </summary>
public partial class TypeUtility : ITypeUtility<uint>, ITypeUtility<ulong>
{
	// A number's size is fixed, so the buffer asked about does not matter and may be null.
	int ITypeUtility<uint>.SizeOf(byte[] buffer)
	{
		return sizeof(uint);
	}
	
	byte[] ITypeUtility<uint>.FromValue(uint value)
	{
		return BitConverter.GetBytes(value);
	}
	
	uint ITypeUtility<uint>.ToValue(byte[] buffer)
	{
		return BitConverter.ToUInt32(buffer, 0);
	}
	
	int ITypeUtility<ulong>.SizeOf(byte[] buffer)
	{
		return sizeof(ulong);
	}
	
	byte[] ITypeUtility<ulong>.FromValue(ulong value)
	{
		return BitConverter.GetBytes(value);
	}
	
	ulong ITypeUtility<ulong>.ToValue(byte[] buffer)
	{
		return BitConverter.ToUInt64(buffer, 0);
	}
}

// EOF
