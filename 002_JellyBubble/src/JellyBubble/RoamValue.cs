namespace JellyBubble
{
	using System;
	using UnityEngine;

	
	/// <summary>
	/// Keeps a value's bytes at a random offset inside a larger buffer, and picks a new offset on
	/// every write.
	/// </summary>
	public class RoamValue<_DataType> where _DataType: IComparable, IConvertible
	{
		//size of data we need to save
		private const int _multiply     = 100;	// we want to hide it in the middle of super long array
		private const int _maxDataSize  = 512;
		private const int _maxBuffSize  = 1024;	// we want to hide data in the super long array

		private int 	_indicator;				//where the data begin
		private int 	_dataSize;				//size of value in block
		private byte[] 	_buffers; 				//super long array used to hide data in

		private System.Random  _rand   = new System.Random();
		private ITypeUtility<_DataType> _typeUtility= new TypeUtility() as ITypeUtility<_DataType>;

		public RoamValue()
		{
		}


		public void SetValue(byte[] value)
		{
			if(_typeUtility == null)
			{
				throw (new InvalidOperationException("Unsupport type!"));
			}

			// Sizes are recomputed only when the incoming length changes, so repeated writes of
			// the same size reuse the buffer.
			if(_dataSize != value.Length)
			{
				//if datasize changed -> recalculate datasize, buffers length
				_dataSize = Math.Min(_maxDataSize, _typeUtility.SizeOf(value));

				// The buffer is 100 times the data size, capped at 1024. A 4-byte value gets 400
				// bytes; values of 11 bytes or more get 1024.
				int buffSize = Math.Min(_maxBuffSize, _dataSize * _multiply);

				if(_buffers == null || buffSize != _buffers.Length)
				{
					_buffers = new byte[buffSize];
				}
			}

			//Random a point in super long array
			_indicator = _rand.Next(0, _buffers.Length - 1);

			//out of data length
			if(_dataSize < value.Length)
			{
				throw (new InvalidOperationException("string which is gonna be set is too long!"));
			}

			//Overwrite from the point "_indicator", and check if the write out of length. if so, start from index[0]
			for(int i=0; i< _dataSize; ++i)
			{
				// Indexes wrap modulo the buffer length, so a value that starts near the end
				// continues at index 0.
				int index 	= (_indicator + i) % _buffers.Length;
				_buffers[index] = value[i];				
			}
		}

		public void GetValue(byte[] value)
		{
			if(_typeUtility == null)
			{
				throw (new InvalidOperationException("Unsupport type!"));
			}

			// The caller's buffer must be exactly the size of the last write.
			int  dataSize = _typeUtility.SizeOf(value);
			if(dataSize != _dataSize || value == null)
			{
				throw (new AccessViolationException("Buffer is not valid"));
			}

			//Read from the point "_indicator"
			for(int i=0; i< dataSize; ++i)
			{
				int index = (_indicator + i) % _buffers.Length; // same with SetValue
				value[i]  = _buffers[index]; 
			}
		}

		//create hash value from super long array
		public override int GetHashCode()
		{
			if(_buffers == null || _buffers.Length == 0)
			{
				throw (new AccessViolationException("Buffer is not valid"));
			}

			int hashValue = 17;
			// Only the stored bytes are hashed, in the same wrapped order. Int overflow wraps by
			// default, so long values still hash.
			for(int i=0; i< _dataSize; ++i)
			{
				int index = (_indicator + i) % _buffers.Length; // same with SetValue
				hashValue = hashValue * 23 + _buffers[index].GetHashCode();
			}

			return hashValue;
		}
	}
}
