#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace Protocol
{

    /// <summary>
    /// A uid carried two ways: as a fixed 32-bit number and as a string, with both fields marked
    /// required.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"MsgUid")]
    [global::System.Serializable]
    public class MsgUid : global::ProtoBuf.IExtensible
    {
        public MsgUid() {}
        
        private uint _uid;

        /// <summary>
        /// Unlike the optional strings in the other classes, this field has no initializer and
        /// starts null until str_uid is set.
        /// </summary>
        private string _str_uid;
        /// <summary>
        /// Holds protobuf-net's store of unknown fields read from the wire; it stays null until
        /// GetExtensionObject is asked to create it.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// FixedSize makes uid a fixed32, always 4 bytes after the key byte 0x0D ((1&lt;&lt;3)|5),
        /// so uid 5 costs as much as uid 4000000000; a varint would give 1 byte for 5 but 5 bytes
        /// for the largest values.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public uint uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        /// Field 2 with length-delimited wire type, so its key byte is 0x12 ((2&lt;&lt;3)|2)
        /// followed by the UTF-8 length and bytes.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"str_uid", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string str_uid
        {
            get { return _str_uid; }
            set { _str_uid = value; }
        }

        /// <summary>
        /// Delegates to protobuf-net's helper, which creates the extension store in the ref field
        /// when createIfMissing is true and otherwise returns whatever is already there; this store
        /// lets a message carrying newer field numbers survive a read-then-write round trip.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }


    /// <summary>
    /// A price value tagged with a PriceType plus an optional display string.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"MsgPrice")]
    [global::System.Serializable]
    public class MsgPrice : global::ProtoBuf.IExtensible
    {
        public MsgPrice() {}
        
        private PriceType _type;
        private ulong _price;
        /// <summary>
        /// The initializer matches DefaultValue("") below; if the two ever differed, a writer that
        /// skips the default and a reader that keeps the initializer would disagree about an absent
        /// field.
        /// </summary>
        private string _priceString = string.Empty;
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// PriceType is written as a varint of its numeric value, so changing the enum's numbers
        /// changes what existing peers read.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public PriceType type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Varint encoding of a ulong: 300 becomes two bytes 0xAC 0x02, while values up to 127 take
        /// one byte and the largest ulong takes ten.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"price", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public ulong price
        {
            get { return _price; }
            set { _price = value; }
        }

        /// <summary>
        /// Optional with default "", so an empty priceString is left off the wire entirely and a
        /// reader sees string.Empty from the initializer.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"priceString", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string priceString
        {
            get { return _priceString; }
            set { _priceString = value; }
        }

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }


    /// <summary>
    /// A single setting keyed by uid whose value lives in one of six optional v_ members, with type
    /// naming which one; the class itself does not check that type and the filled member agree.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"MsgSetting")]
    [global::System.Serializable]
    public class MsgSetting : global::ProtoBuf.IExtensible
    {
        public MsgSetting() {}
        
        private uint _uid;
        /// <summary>
        /// Set to one of the nested DataType values; Int=1 pairs with v_int, String=2 with
        /// v_string, Float=3 with v_float, Uid=4 with v_uid, Price=5 with v_price and Bool=6 with
        /// v_bool by name.
        /// </summary>
        private MsgSetting.DataType _type;
        private bool _v_bool;
        private int _v_int;
        private float _v_float;
        private uint _v_uid;
        /// <summary>
        /// Null means no price message is written; when present it is encoded as a length-prefixed
        /// nested MsgPrice under field 7.
        /// </summary>
        private MsgPrice _v_price = null;
        private string _v_string = string.Empty;
        private global::ProtoBuf.IExtension extensionObject;
        [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public uint uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public MsgSetting.DataType type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Optional with default false, so only a true value reaches the wire.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"v_bool", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(false)]
        public bool v_bool
        {
            get { return _v_bool; }
            set { _v_bool = value; }
        }

        /// <summary>
        /// TwosComplement, not ZigZag: a negative v_int such as -1 is sign-extended to 64 bits and
        /// encoded as a 10-byte varint, while 0 is omitted as the default.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"v_int", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(int))]
        public int v_int
        {
            get { return _v_int; }
            set { _v_int = value; }
        }

        /// <summary>
        /// Written as fixed32 when nonzero; 0.0f matches the default and is skipped, so a setting
        /// of exactly zero reads back from the initializer.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = false, Name=@"v_float", DataFormat = global::ProtoBuf.DataFormat.FixedSize), global::System.ComponentModel.DefaultValue(default(float))]
        public float v_float
        {
            get { return _v_float; }
            set { _v_float = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(6, IsRequired = false, Name=@"v_uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize), global::System.ComponentModel.DefaultValue(default(uint))]
        public uint v_uid
        {
            get { return _v_uid; }
            set { _v_uid = value; }
        }

        /// <summary>
        /// DefaultValue(null) keeps an unset price out of the output rather than writing an empty
        /// nested message.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(7, IsRequired = false, Name=@"v_price", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(null)]
        public MsgPrice v_price
        {
            get { return _v_price; }
            set { _v_price = value; }
        }

        /// <summary>
        /// The value 8 is the highest field number here; a new value member needs an unused number
        /// above it so older readers keep it as an unknown extension field.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(8, IsRequired = false, Name=@"v_string", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string v_string
        {
            get { return _v_string; }
            set { _v_string = value; }
        }

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        
        /// <summary>
        /// The enum's numeric values are what go on the wire as a varint, and the ProtoEnum names
        /// mirror the member names.
        /// </summary>
        [global::ProtoBuf.ProtoContract(Name=@"DataType")]
        public enum DataType
        {
                
            [global::ProtoBuf.ProtoEnum(Name=@"Int", Value=1)]
            Int = 1,
                    
            [global::ProtoBuf.ProtoEnum(Name=@"String", Value=2)]
            String = 2,
                    
            [global::ProtoBuf.ProtoEnum(Name=@"Float", Value=3)]
            Float = 3,
                    
            [global::ProtoBuf.ProtoEnum(Name=@"Uid", Value=4)]
            Uid = 4,
                    
            [global::ProtoBuf.ProtoEnum(Name=@"Price", Value=5)]
            Price = 5,
                    
            [global::ProtoBuf.ProtoEnum(Name=@"Bool", Value=6)]
            Bool = 6
        }
        
    }


    /// <summary>
    /// A stage's tuning numbers, all stored as 4-byte floats; fields 1–21 are required and always
    /// written, fields 22–24 are optional and omitted when 0.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"MsgStage")]
    [global::System.Serializable]
    public class MsgStage : global::ProtoBuf.IExtensible
    {
        public MsgStage() {}
        
        private uint _uid;

        private float _speed;

        private float _minJumpHeight;

        private float _maxJumpHeight;

        private float _rateBlock1;

        private float _rateBlock2;

        private float _rateBlock3;

        private float _rateBlock4;

        private float _rateBlock5;

        private float _rateFragile;

        private float _rateHorizontal;

        private float _rateVertical;

        private float _rateFlower;

        private float _rateOverwhelming;

        private float _rateNinja;

        private float _rateJetpack;

        private float _rateGiant;

        private float _rateMagnet;

        private float _ratePet;

        private float _rateGhost;

        private float _rateSpike;

        /// <summary>
        /// The three gold-rate fields are the only optional ones in this class, so a message
        /// without them reads as 0.0f for each.
        /// </summary>
        private float _rateGoldNormal;
        private float _rateGoldHard;
        private float _rateGoldHell;
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Only uid is a uint; every other member of this class is a float, so every field here
        /// uses a 5-wire-type fixed32 encoding.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public uint uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"speed", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"minJumpHeight", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float minJumpHeight
        {
            get { return _minJumpHeight; }
            set { _minJumpHeight = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = true, Name=@"maxJumpHeight", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float maxJumpHeight
        {
            get { return _maxJumpHeight; }
            set { _maxJumpHeight = value; }
        }

        /// <summary>
        /// The five rateBlock fields occupy numbers 5–9 in order; renumbering any of them breaks
        /// compatibility with already-serialized stages.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = true, Name=@"rateBlock1", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateBlock1
        {
            get { return _rateBlock1; }
            set { _rateBlock1 = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(6, IsRequired = true, Name=@"rateBlock2", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateBlock2
        {
            get { return _rateBlock2; }
            set { _rateBlock2 = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(7, IsRequired = true, Name=@"rateBlock3", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateBlock3
        {
            get { return _rateBlock3; }
            set { _rateBlock3 = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(8, IsRequired = true, Name=@"rateBlock4", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateBlock4
        {
            get { return _rateBlock4; }
            set { _rateBlock4 = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(9, IsRequired = true, Name=@"rateBlock5", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateBlock5
        {
            get { return _rateBlock5; }
            set { _rateBlock5 = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(10, IsRequired = true, Name=@"rateFragile", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateFragile
        {
            get { return _rateFragile; }
            set { _rateFragile = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(11, IsRequired = true, Name=@"rateHorizontal", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateHorizontal
        {
            get { return _rateHorizontal; }
            set { _rateHorizontal = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(12, IsRequired = true, Name=@"rateVertical", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateVertical
        {
            get { return _rateVertical; }
            set { _rateVertical = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(13, IsRequired = true, Name=@"rateFlower", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateFlower
        {
            get { return _rateFlower; }
            set { _rateFlower = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(14, IsRequired = true, Name=@"rateOverwhelming", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateOverwhelming
        {
            get { return _rateOverwhelming; }
            set { _rateOverwhelming = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(15, IsRequired = true, Name=@"rateNinja", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateNinja
        {
            get { return _rateNinja; }
            set { _rateNinja = value; }
        }

        /// <summary>
        /// From field 16 onward the key no longer fits one byte: (16&lt;&lt;3)|5 = 133, which is
        /// over 127 and needs a two-byte varint key, so each of fields 16–24 costs 6 bytes when
        /// written.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(16, IsRequired = true, Name=@"rateJetpack", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateJetpack
        {
            get { return _rateJetpack; }
            set { _rateJetpack = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(17, IsRequired = true, Name=@"rateGiant", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateGiant
        {
            get { return _rateGiant; }
            set { _rateGiant = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(18, IsRequired = true, Name=@"rateMagnet", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateMagnet
        {
            get { return _rateMagnet; }
            set { _rateMagnet = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(19, IsRequired = true, Name=@"ratePet", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float ratePet
        {
            get { return _ratePet; }
            set { _ratePet = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(20, IsRequired = true, Name=@"rateGhost", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateGhost
        {
            get { return _rateGhost; }
            set { _rateGhost = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(21, IsRequired = true, Name=@"rateSpike", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float rateSpike
        {
            get { return _rateSpike; }
            set { _rateSpike = value; }
        }

        /// <summary>
        /// Both ProtoMember and DefaultValue are needed here: IsRequired=false lets protobuf-net
        /// skip the member, and DefaultValue(0) tells it which value to skip.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(22, IsRequired = false, Name=@"rateGoldNormal", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValue(default(float))]
        public float rateGoldNormal
        {
          get { return _rateGoldNormal; }
          set { _rateGoldNormal = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(23, IsRequired = false, Name=@"rateGoldHard", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValue(default(float))]
        public float rateGoldHard
        {
          get { return _rateGoldHard; }
          set { _rateGoldHard = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(24, IsRequired = false, Name=@"rateGoldHell", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValue(default(float))]
        public float rateGoldHell
        {
          get { return _rateGoldHell; }
          set { _rateGoldHell = value; }
        }

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }


    /// <summary>
    /// A minimal message pairing a uid with one float, both required.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"MsgGoldPig")]
    [global::System.Serializable]
    public class MsgGoldPig : global::ProtoBuf.IExtensible
    {
        public MsgGoldPig() {}
        
        private uint _uid;

        private float _ratePop;
        private global::ProtoBuf.IExtension extensionObject;
        [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public uint uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        /// Required, so ratePop is written even when it is 0.0f, unlike the optional float members
        /// in MsgSetting and MsgStage.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"ratePop", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float ratePop
        {
            get { return _ratePop; }
            set { _ratePop = value; }
        }

        /// <summary>
        /// Same extension hookup as the other classes; the extensionObject field above must stay
        /// per-instance for unknown fields to round-trip with the message they came from.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
