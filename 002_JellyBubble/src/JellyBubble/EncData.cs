namespace JellyBubble
{
	using System;
	using System.Security.Cryptography;
	using UnityEngine; 	

	/// <summary>
	/// Keeps a value XOR-masked with a random 32-byte key and stored in a RoamValue. Reading it
	/// back throws if the stored bytes no longer match the hash taken at write time.
	/// </summary>
	public class EncData<_DataType> where _DataType: IComparable, IConvertible
	{
		private int 		_hashValue = 0;		//help to get back share _data of value
		private byte[] 		_tmpBuffer;			//help to encoding data

		private RoamValue<_DataType>	_cryptoValue	= new RoamValue<_DataType>();

		private RandomNumberGenerator _rand   = RandomNumberGenerator.Create();
		private ITypeUtility<_DataType> _typeUtility = new TypeUtility() as ITypeUtility<_DataType>;

		//key to encode data
		// -> simple random
		private const int _keyLength = 32;
		private byte[] _secretKey  = new byte[_keyLength];

		public EncData(_DataType value)
		{
			SetValue(value);
		}

		public _DataType Value
		{
			get { return GetValue(); }
			set { SetValue(value); }
		}

		private void SetValue(_DataType value)
		{
			// Every write draws a new key, so the same value leaves different bytes each time.
			byte[] curKey = GetKey();
			if(curKey.Length == 0)
			{
				throw (new InvalidOperationException("Private key is empty"));
			}

			Encrypt(curKey, value);
		}

		private _DataType GetValue()
		{
			int hashValue = _cryptoValue.GetHashCode();   // is same with the value created in SetValue
			if(hashValue != _hashValue)                    // means .. someone had touch the value by other way
			{
				throw (new AccessViolationException("Hash key is not valid"));  //detect cheat
			}

			_DataType value;
			// This uses the stored key, not GetKey. GetKey would replace the key and leave the
			// stored bytes undecodable.
			byte[] curKey = _secretKey; 
			if(curKey.Length == 0)     // check again, means just to insure
			{
				throw (new InvalidOperationException("Private key is empty"));
			}
			
			Decrypt(out value, curKey);
			return value;
		}
		
		//get key by random again
		private byte[] GetKey()
		{
			_rand.GetBytes(_secretKey);

			return _secretKey;
		}
		
		//compare data
		private bool EqualArray(byte[] lhs, byte[] rhs)
		{
			if(lhs == null || rhs == null || lhs.Length != rhs.Length)
			{
				return false;
			}

			//it they are the same .
			if(object.ReferenceEquals(lhs, rhs))
			{
				return true;
			}

			//compare each element
			for(int i = 0; i < lhs.Length; ++i)
			{
				if(lhs[i] != rhs[i])
				{
					return false;
				}
			}

			return true;
		}

		//encode data
		private void Encrypt(byte[] key, _DataType value)
		{
			if(_typeUtility == null)
			{
				throw (new InvalidOperationException("Unsupport type!"));
			}

			byte[] temBuffer = _typeUtility.FromValue(value);
			if(_tmpBuffer == null || _tmpBuffer.Length != temBuffer.Length)
			{
				_tmpBuffer = new byte[temBuffer.Length];
			}

			//encode data
			if(key.Length < _tmpBuffer.Length)
			{
				for(int i=0; i<_tmpBuffer.Length; ++i)
				{
					int index = i%key.Length;
					_tmpBuffer[i] = (byte)(temBuffer[i] ^ key[index]);  // this is xor process
				}
			}
			else
			{
				for(int i=0; i<_tmpBuffer.Length; ++i)
				{
					_tmpBuffer[i] = (byte)(temBuffer[i] ^ key[i]);
				}
			}

			_cryptoValue.SetValue(_tmpBuffer);
			// The masked copy is wiped once RoamValue holds it.
			Array.Clear(_tmpBuffer, 0, _tmpBuffer.Length);
			// The hash must be taken after SetValue, because it reads from the new offset.
			_hashValue = _cryptoValue.GetHashCode();
		}

		//decode data
		private void Decrypt(out _DataType value, byte[] key)
		{
			if(_typeUtility == null)
			{
				throw (new InvalidOperationException("Unsupport type!"));
			}

			if(_tmpBuffer == null)
			{
				int dataSize = _typeUtility.SizeOf(_tmpBuffer);
				_tmpBuffer = new byte[dataSize];
			}
			// This reuses the buffer sized by the last Encrypt, so its length matches what
			// RoamValue expects.
			_cryptoValue.GetValue(_tmpBuffer);  // get data with encode form

			//decode data
			//_cryptoValue (_tmpBuffer) = origin value (_DataType) ^ key[]

			if(key.Length < _tmpBuffer.Length)
			{
				for(int i=0; i<_tmpBuffer.Length; ++i)
				{
					int index = i%key.Length;
					_tmpBuffer[i] = (byte)(_tmpBuffer[i] ^ key[index]);
				}
			}
			else
			{
				for(int i=0; i<_tmpBuffer.Length; ++i)
				{
					_tmpBuffer[i] = (byte)(_tmpBuffer[i] ^ key[i]); // xor
				}
			}

			value = _typeUtility.ToValue(_tmpBuffer);  // change to value
			Array.Clear(_tmpBuffer, 0, _tmpBuffer.Length);
		}
	}
}
