/*
 * Declares four protobuf-net message contracts: a shop costume entry, a costume set, a local push
 * entry and a reward item. Each one is a plain set of private fields behind get/set properties and
 * has no logic of its own. The attributes drive serialization: each ProtoMember number is the wire
 * field number, DataFormat picks fixed-width or varint encoding, and IsRequired together with
 * DefaultValue decides whether a value equal to its default is written. Every class keeps an
 * IExtension slot where protobuf-net can keep fields it cannot match to a member, so such data can
 * survive a read and rewrite.
 */
using System;
using ProtoBuf;
using System.ComponentModel;

namespace Protocol
{
    /// <summary>
    /// The contract Name is the message name protobuf-net uses when it emits a .proto schema. On
    /// the wire only member numbers appear, so renaming the class or a property leaves stored data
    /// readable, while renumbering a member makes old payloads decode into the wrong member or be
    /// set aside as unknown.
    /// </summary>
    [Serializable, ProtoContract(Name = @"MsgShopCostume")]
    public class MsgShopCostume : IExtensible
    {
        /// <summary>
        /// The required members from tag 1 to 14 have no initializers, so they start at zero or
        /// null. protobuf-net runs the constructor by default when reading, so any value the
        /// payload omits keeps this starting value.
        /// </summary>
        private uint _uid;
        private string _name;
        private string _nameKo;
        /// <summary>
        /// PriceType and AchievementType are enums. They are written as a varint of their
        /// underlying integer value, so adding or reordering enum members changes what stored
        /// numbers mean.
        /// </summary>
        private PriceType _priceType;
        private uint _price;
        private AchievementType _achieveType;
        private string _achieveMsg;
        private string _achieveMsgKo;
        private uint _achieveValue;
        /// <summary>
        /// The eye and mouth offsets are signed ints. The comment on their properties explains what
        /// a negative value costs on the wire.
        /// </summary>
        private int _offsetx_eye;
        private int _offsety_eye;
        private int _offsetx_mouth;
        private int _offsety_mouth;
        private string _imageName;
        private uint _addPrice;
        /// <summary>
        /// Each optional string starts as "" so that its starting value equals the DefaultValue("")
        /// on its property. protobuf-net skips writing a value equal to DefaultValue. If the
        /// initializer and the attribute disagreed, a value equal to the attribute default would be
        /// dropped on write and read back as the initializer instead.
        /// </summary>
        private string _appStoreStat = "";
        private string _playStoreStat = "";
        private string _amazonStoreStat = "";
        private string _appStoreOpen = "";
        private string _appStoreClose = "";
        private string _playStoreOpen = "";
        private string _playStoreClose = "";
        private string _amazonStoreOpen = "";
        private string _amazonStoreClose = "";
        private string _diaImage = "";
        private string _bgImage = "";
        private string _bgEffectImage = "";
        /// <summary>
        /// default(bool) and default(float) here match DefaultValue(false) and
        /// DefaultValue(default(float)) below, so false and 0 are not written and a reader that
        /// finds nothing gets them back unchanged.
        /// </summary>
        private bool _noad = default(bool);
        private string _nameColor = "";
        private float _weightDia = default(float);
        private float _weightHit = default(float);

        private string _appStoreId = "";
        private string _appStorePrice = "";
        private string _appStorePriceKo = "";
        private string _playStoreId = "";
        private string _playStorePrice = "";
        private string _playStorePriceKo = "";
        private string _amazonStoreId = "";
        private string _amazonStorePrice = "";
        private string _amazonStorePriceKo = "";
        private string _appStoreDiscount = "";
        private string _playStoreDiscount = "";
        private string _amazonStoreDiscount = "";
        private string _appStoreTag = "";
        private string _playStoreTag = "";
        private string _amazonStoreTag = "";
        private string _appName = "";
        private string _appNameKo = "";

        private string _playStoreUrlSheme = "";
        private string _appStoreUrlSccheme = "";
        private string _appStorePkgName = "";
        private string _playStorePkgName = "";

        /// <summary>
        /// The open and close dates are kept as raw strings. Nothing in these classes parses or
        /// checks them, so their format is whatever the writing and reading code agree on.
        /// </summary>
        private string _dateOpen = "";
        private string _dateClose = "";

        /// <summary>
        /// These two start at 0, matching their DefaultValue attributes, so a 0 is left out of the
        /// payload and an absent value reads back as 0.
        /// </summary>
        private uint _appVer = default(uint);
        private int _ordering = default(int);

        /// <summary>
        /// Holds unknown fields captured while deserializing. It stays null until
        /// GetExtensionObject is asked to create it.
        /// </summary>
        private IExtension extensionObject;

        /// <summary>
        /// FixedSize on a uint writes a 4-byte fixed32 whatever the value. A uid of 7 takes 4 bytes
        /// here where a varint would take 1, and a uid of 300000000 takes 4 where a varint would
        /// take 5. IsRequired makes protobuf-net write it even when it is 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public uint uid { get { return _uid; } set { _uid = value; } }

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string name { get { return _name; } set { _name = value; } }

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"nameKo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string nameKo { get { return _nameKo; } set { _nameKo = value; } }

        /// <summary>
        /// TwosComplement on an enum is an ordinary varint of its integer value. A priceType whose
        /// value is 0 is still written, because the member is required.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"priceType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public PriceType priceType { get { return _priceType; } set { _priceType = value; } }

        [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"price", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint price { get { return _price; } set { _price = value; } }

        [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"achieveType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public AchievementType achieveType { get { return _achieveType; } set { _achieveType = value; } }

        [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"achieveMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string achieveMsg { get { return _achieveMsg; } set { _achieveMsg = value; } }

        [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"achieveMsgKo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string achieveMsgKo { get { return _achieveMsgKo; } set { _achieveMsgKo = value; } }

        [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name = @"achieveValue", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint achieveValue { get { return _achieveValue; } set { _achieveValue = value; } }

        /// <summary>
        /// TwosComplement on a signed int is a plain varint, not ZigZag, so a negative value is
        /// sign-extended to 64 bits. offsetx_eye = -1 encodes as 10 bytes, while +1 takes 1 byte.
        /// Switching these members to ZigZag would change the bytes and break reading of data
        /// already written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name = @"offsetx_eye", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int offsetx_eye { get { return _offsetx_eye; } set { _offsetx_eye = value; } }

        [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name = @"offsety_eye", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int offsety_eye { get { return _offsety_eye; } set { _offsety_eye = value; } }

        [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name = @"offsetx_mouth", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int offsetx_mouth { get { return _offsetx_mouth; } set { _offsetx_mouth = value; } }

        [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name = @"offsety_mouth", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int offsety_mouth { get { return _offsety_mouth; } set { _offsety_mouth = value; } }

        [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name = @"imageName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string imageName { get { return _imageName; } set { _imageName = value; } }

        /// <summary>
        /// From tag 15 on, members are optional with a DefaultValue, so a value equal to the
        /// default is not written at all. An addPrice of 0 leaves no bytes on the wire and reads
        /// back as the field's starting value of 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"addPrice", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [DefaultValue(default(uint))]
        public uint addPrice { get { return _addPrice; } set { _addPrice = value; } }

        /// <summary>
        /// Tag 16 is the first member that needs a two-byte field key. For a length-delimited
        /// string the key is (16 &lt;&lt; 3) | 2 = 130, which is above the one-byte varint limit of
        /// 127. By contrast, tag 15 as a varint gives (15 &lt;&lt; 3) | 0 = 120 and fits in one
        /// byte.
        /// </summary>
        [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"appStoreStat", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStoreStat { get { return _appStoreStat; } set { _appStoreStat = value; } }

        [global::ProtoBuf.ProtoMember(17, IsRequired = false, Name = @"playStoreStat", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStoreStat { get { return _playStoreStat; } set { _playStoreStat = value; } }

        [global::ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"amazonStoreStat", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string amazonStoreStat { get { return _amazonStoreStat; } set { _amazonStoreStat = value; } }

        [global::ProtoBuf.ProtoMember(19, IsRequired = false, Name = @"appStoreOpen", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStoreOpen { get { return _appStoreOpen; } set { _appStoreOpen = value; } }

        [global::ProtoBuf.ProtoMember(20, IsRequired = false, Name = @"appStoreClose", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStoreClose { get { return _appStoreClose; } set { _appStoreClose = value; } }

        [global::ProtoBuf.ProtoMember(21, IsRequired = false, Name = @"playStoreOpen", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStoreOpen { get { return _playStoreOpen; } set { _playStoreOpen = value; } }

        [global::ProtoBuf.ProtoMember(22, IsRequired = false, Name = @"playStoreClose", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStoreClose { get { return _playStoreClose; } set { _playStoreClose = value; } }

        [global::ProtoBuf.ProtoMember(23, IsRequired = false, Name = @"amazonStoreOpen", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string amazonStoreOpen { get { return _amazonStoreOpen; } set { _amazonStoreOpen = value; } }

        [global::ProtoBuf.ProtoMember(24, IsRequired = false, Name = @"amazonStoreClose", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string amazonStoreClose { get { return _amazonStoreClose; } set { _amazonStoreClose = value; } }

        [global::ProtoBuf.ProtoMember(25, IsRequired = false, Name = @"diaImage", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string diaImage { get { return _diaImage; } set { _diaImage = value; } }

        [global::ProtoBuf.ProtoMember(26, IsRequired = false, Name = @"bgImage", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string bgImage { get { return _bgImage; } set { _bgImage = value; } }

        [global::ProtoBuf.ProtoMember(27, IsRequired = false, Name = @"bgEffectImage", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string bgEffectImage { get { return _bgEffectImage; } set { _bgEffectImage = value; } }

        /// <summary>
        /// A bool with DataFormat.Default is written as a 0 or 1 varint. With DefaultValue(false),
        /// only true ever appears in the payload, costing a two-byte key plus one byte.
        /// </summary>
        [global::ProtoBuf.ProtoMember(28, IsRequired = false, Name = @"noad", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue(false)]
        public bool noad { get { return _noad; } set { _noad = value; } }

        [global::ProtoBuf.ProtoMember(29, IsRequired = false, Name = @"nameColor", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string nameColor { get { return _nameColor; } set { _nameColor = value; } }

        /// <summary>
        /// FixedSize on a float is the standard 4-byte single-precision encoding. A weight of 0
        /// matches the default and is skipped, while any other value takes 4 bytes plus the
        /// two-byte key for tag 30.
        /// </summary>
        [global::ProtoBuf.ProtoMember(30, IsRequired = false, Name = @"weightDia", DataFormat = global::ProtoBuf.DataFormat.FixedSize), DefaultValue(default(float))]
        public float weightDia { get { return _weightDia; } set { _weightDia = value; } }

        [global::ProtoBuf.ProtoMember(31, IsRequired = false, Name = @"weightHit", DataFormat = global::ProtoBuf.DataFormat.FixedSize), DefaultValue(default(float))]
        public float weightHit { get { return _weightHit; } set { _weightHit = value; } }

        /// <summary>
        /// The per-store id, price, discount and tag members are all strings with an empty default.
        /// An empty string and a string that was never set look the same to a reader, because
        /// neither is written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(32, IsRequired = false, Name = @"appStoreId", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStoreId { get { return _appStoreId; } set { _appStoreId = value; } }

        [global::ProtoBuf.ProtoMember(33, IsRequired = false, Name = @"appStorePrice", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStorePrice { get { return _appStorePrice; } set { _appStorePrice = value; } }

        [global::ProtoBuf.ProtoMember(34, IsRequired = false, Name = @"appStorePriceKo", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStorePriceKo { get { return _appStorePriceKo; } set { _appStorePriceKo = value; } }

        [global::ProtoBuf.ProtoMember(35, IsRequired = false, Name = @"playStoreId", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStoreId { get { return _playStoreId; } set { _playStoreId = value; } }

        [global::ProtoBuf.ProtoMember(36, IsRequired = false, Name = @"playStorePrice", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStorePrice { get { return _playStorePrice; } set { _playStorePrice = value; } }

        [global::ProtoBuf.ProtoMember(37, IsRequired = false, Name = @"playStorePriceKo", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStorePriceKo { get { return _playStorePriceKo; } set { _playStorePriceKo = value; } }

        [global::ProtoBuf.ProtoMember(38, IsRequired = false, Name = @"amazonStoreId", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string amazonStoreId { get { return _amazonStoreId; } set { _amazonStoreId = value; } }

        [global::ProtoBuf.ProtoMember(39, IsRequired = false, Name = @"amazonStorePrice", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string amazonStorePrice { get { return _amazonStorePrice; } set { _amazonStorePrice = value; } }

        [global::ProtoBuf.ProtoMember(40, IsRequired = false, Name = @"amazonStorePriceKo", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string amazonStorePriceKo { get { return _amazonStorePriceKo; } set { _amazonStorePriceKo = value; } }

        [global::ProtoBuf.ProtoMember(41, IsRequired = false, Name = @"appStoreDiscount", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStoreDiscount { get { return _appStoreDiscount; } set { _appStoreDiscount = value; } }

        [global::ProtoBuf.ProtoMember(42, IsRequired = false, Name = @"playStoreDiscount", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStoreDiscount { get { return _playStoreDiscount; } set { _playStoreDiscount = value; } }

        [global::ProtoBuf.ProtoMember(43, IsRequired = false, Name = @"amazonStoreDiscount", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string amazonStoreDiscount { get { return _amazonStoreDiscount; } set { _amazonStoreDiscount = value; } }

        [global::ProtoBuf.ProtoMember(44, IsRequired = false, Name = @"appStoreTag", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStoreTag { get { return _appStoreTag; } set { _appStoreTag = value; } }

        [global::ProtoBuf.ProtoMember(45, IsRequired = false, Name = @"playStoreTag", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStoreTag { get { return _playStoreTag; } set { _playStoreTag = value; } }

        [global::ProtoBuf.ProtoMember(46, IsRequired = false, Name = @"amazonStoreTag", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string amazonStoreTag { get { return _amazonStoreTag; } set { _amazonStoreTag = value; } }

        [global::ProtoBuf.ProtoMember(47, IsRequired = false, Name = @"appName", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appName { get { return _appName; } set { _appName = value; } }

        [global::ProtoBuf.ProtoMember(48, IsRequired = false, Name = @"appNameKo", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appNameKo { get { return _appNameKo; } set { _appNameKo = value; } }

        [global::ProtoBuf.ProtoMember(49, IsRequired = false, Name = @"playStoreUrlSheme", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStoreUrlSheme { get { return _playStoreUrlSheme; } set { _playStoreUrlSheme = value; } }

        [global::ProtoBuf.ProtoMember(50, IsRequired = false, Name = @"appStoreUrlSccheme", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStoreUrlSccheme { get { return _appStoreUrlSccheme; } set { _appStoreUrlSccheme = value; } }

        [global::ProtoBuf.ProtoMember(51, IsRequired = false, Name = @"appStorePkgName", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string appStorePkgName { get { return _appStorePkgName; } set { _appStorePkgName = value; } }

        [global::ProtoBuf.ProtoMember(52, IsRequired = false, Name = @"playStorePkgName", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string playStorePkgName { get { return _playStorePkgName; } set { _playStorePkgName = value; } }

        /// <summary>
        /// dateOpen and dateClose follow the same rule as the other optional strings: "" is not
        /// written and reads back as "".
        /// </summary>
        [global::ProtoBuf.ProtoMember(53, IsRequired = false, Name = @"dateOpen", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string dateOpen { get { return _dateOpen; } set { _dateOpen = value; } }

        [global::ProtoBuf.ProtoMember(54, IsRequired = false, Name = @"dateClose", DataFormat = global::ProtoBuf.DataFormat.Default), DefaultValue("")]
        public string dateClose { get { return _dateClose; } set { _dateClose = value; } }

        /// <summary>
        /// appVer is a uint varint rather than fixed-width like uid, so a version number up to 127
        /// costs one byte after its two-byte key, and 0 costs nothing.
        /// </summary>
        [global::ProtoBuf.ProtoMember(55, IsRequired = false, Name = @"appVer", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(uint))]
        public uint appVer
        {
            get { return _appVer; }
            set { _appVer = value; }
        }
        /// <summary>
        /// ordering is a signed int with the same non-ZigZag varint encoding as the offsets. A
        /// negative ordering therefore costs 10 bytes of value, while 0 costs nothing because it
        /// matches the default.
        /// </summary>
        [global::ProtoBuf.ProtoMember(56, IsRequired = false, Name = @"ordering", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), DefaultValue(default(int))]
        public int ordering
        {
            get { return _ordering; }
            set { _ordering = value; }
        }

        /// <summary>
        /// This is the explicit IExtensible member that protobuf-net calls. createIfMissing true
        /// asks for storage to be created so unknown fields can be kept; false only returns
        /// whatever already exists, which may be null.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            // Extensible.GetExtensionObject stores any extension it creates into the ref field, so
            // later calls on the same object get the same instance back.
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Every member of the costume set is required, so all eight values are written on every
    /// serialization, zeros included. There is no optional tail like the one in MsgShopCostume, so
    /// a new member added here changes every payload unless it is made optional.
    /// </summary>
    [Serializable, ProtoContract(Name = @"MsgCostumeSet")]
    public class MsgCostumeSet : IExtensible
    {
        private uint _uid;
        private string _name;
        private string _nameKo;
        private uint _dialogPrefix;
        private uint _bounce;
        private uint _v_bounce;
        private uint _h_bounce;
        private string _icon;
        private IExtension extensionObject;

        /// <summary>
        /// Like the shop costume uid, this is a 4-byte fixed32 whatever the value.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public uint uid { get { return _uid; } set { _uid = value; } }

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string name { get { return _name; } set { _name = value; } }

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"nameKo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string nameKo { get { return _nameKo; } set { _nameKo = value; } }

        /// <summary>
        /// dialogPrefix and the three bounce values are uint varints. Values up to 127 take one
        /// byte, and values from 128 to 16383 take two.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"dialogPrefix", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint dialogPrefix { get { return _dialogPrefix; } set { _dialogPrefix = value; } }

        [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"bounce", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint bounce { get { return _bounce; } set { _bounce = value; } }

        [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"v_bounce", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint v_bounce { get { return _v_bounce; } set { _v_bounce = value; } }

        [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"h_bounce", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint h_bounce { get { return _h_bounce; } set { _h_bounce = value; } }

        /// <summary>
        /// icon is a required string. A null icon cannot be written as a value, so code that fills
        /// this message should set it.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"icon", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string icon { get { return _icon; } set { _icon = value; } }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// A local push entry follows the same pattern: five required members plus the extension slot,
    /// with no optional members.
    /// </summary>
    [Serializable, ProtoContract(Name = @"MsgLocalpush")]
    public class MsgLocalpush : IExtensible
    {
        private uint _uid;
        private uint _fireDay;
        private uint _fireTime;
        private string _message;
        private string _messageKo;
        private IExtension extensionObject;

        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public uint uid { get { return _uid; } set { _uid = value; } }

        /// <summary>
        /// fireDay and fireTime are unsigned varints. Nothing here limits their range, so any uint
        /// round-trips unchanged, and any meaning or bounds check belongs to the code that uses
        /// them.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"fireDay", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint fireDay { get { return _fireDay; } set { _fireDay = value; } }

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"fireTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint fireTime { get { return _fireTime; } set { _fireTime = value; } }

        /// <summary>
        /// message and messageKo are both required strings and carry no default, so each push entry
        /// is expected to supply both.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"message", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string message { get { return _message; } set { _message = value; } }

        [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"messageKo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string messageKo { get { return _messageKo; } set { _messageKo = value; } }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// A reward item uses the same structure: a fixed-width uid, three required strings, a signed
    /// amount and a float rate.
    /// </summary>
    [Serializable, ProtoContract(Name = @"MsgRewardItem")]
    public class MsgRewardItem : IExtensible
    {
        private uint _uid;
        private string _itemId;
        private string _name;
        private string _nameKo;
        private int _value;
        private float _ratePop;
        private IExtension extensionObject;

        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public uint uid { get { return _uid; } set { _uid = value; } }

        /// <summary>
        /// itemId is a string, separate from the numeric uid at tag 1. The two are independent
        /// members, and nothing here ties one to the other.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"itemId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string itemId { get { return _itemId; } set { _itemId = value; } }

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string name { get { return _name; } set { _name = value; } }

        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"nameKo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string nameKo { get { return _nameKo; } set { _nameKo = value; } }

        /// <summary>
        /// value is a signed int with non-ZigZag encoding. A reward value of -5 takes 10 bytes,
        /// while 5 takes 1.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"value", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int value { get { return _value; } set { _value = value; } }

        /// <summary>
        /// ratePop is required, so even 0 is written. It takes 4 bytes of float plus a one-byte key
        /// for tag 6, which is 5 bytes in all.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"ratePop", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public float ratePop { get { return _ratePop; } set { _ratePop = value; } }

        /// <summary>
        /// Same extension hook as the other three classes, backed by this object's own
        /// extensionObject field.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
