using System;
using System.IO;
using ProtoBuf.Meta;

namespace Protocol
{
	// The model that reads and writes the contracts of this library (gamedata.pb, string.<lang>.pb,
	// string_forbidden.pb and the saved MsgUser), over protobuf-net's runtime model.
	public class Serializer
	{
		public object Deserialize(Stream source, object value, Type type)
		{
			return RuntimeTypeModel.Default.Deserialize(source, value, type);
		}

		public void Serialize(Stream dest, object value)
		{
			RuntimeTypeModel.Default.Serialize(dest, value);
		}
	}
}
