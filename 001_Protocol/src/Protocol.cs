/*
 * Declares protobuf-net message contracts that the program serializes. They cover shop cash items,
 * achievements, sections, quiz data, localized strings, user items and a Ticket timing record,
 * plus the containers MsgGameData, MsgGameString and MsgGameForbiddenString, which hold those
 * records as repeated fields. Each class is a plain property bag, and protobuf-net reads the
 * ProtoMember attributes to map each property to a field number and wire encoding, so the numbers,
 * not the property names or their order, decide compatibility. MsgSectionLine nests inside
 * MsgSection and MsgSectionDifficulty; those, with MsgCashItem, MsgAchievement, MsgQuizCategory,
 * MsgTodayQuizSet and MsgQuizData, nest inside MsgGameData lists, and MsgLocalizedString nests
 * inside both string containers. Every class implements IExtensible through a lazily created
 * extension object, so fields with undeclared numbers are kept rather than dropped, and no class
 * shares state with another.
 */
namespace Protocol {
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgCashItem")]
  public partial class MsgCashItem : global::ProtoBuf.IExtensible {
    /// <summary>
    /// protobuf-net builds each instance through this parameterless constructor before it reads any
    /// field, so field initializers run first and decide what a field holds when the stream omits
    /// it.
    /// </summary>
    public MsgCashItem() {}
    
    /// <summary>
    /// Like each field named uid in this file, this one uses FixedSize and goes out as a 4-byte
    /// fixed32. So uid 5 costs 4 bytes where a varint would cost 1, while any uid of 2^28 or more
    /// costs 4 bytes instead of a varint's 5.
    /// </summary>
    private uint _uid;
    /// <summary>
    /// IsRequired makes protobuf-net write field 1 on every serialization, even when uid is 0; with
    /// wire type 5 its tag byte is (1 &lt;&lt; 3) | 5 = 0x0D.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public uint uid {
      get { return _uid; }
      set { _uid = value; }
    }
    /// <summary>
    /// Required strings have no initializer, so a fresh instance holds null here until a caller or
    /// the deserializer sets it; on the wire each string is a length prefix followed by UTF-8
    /// bytes.
    /// </summary>
    private string _name;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string name {
      get { return _name; }
      set { _name = value; }
    }
    private string _nameKo;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"nameKo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string nameKo {
      get { return _nameKo; }
      set { _nameKo = value; }
    }
    private string _appStoreId;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"appStoreId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string appStoreId {
      get { return _appStoreId; }
      set { _appStoreId = value; }
    }
    /// <summary>
    /// The prices for all three stores travel as text rather than numbers, so this class does no
    /// parsing, rounding or currency handling, and the reader gets exactly the string the writer
    /// set.
    /// </summary>
    private string _appStorePrice;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"appStorePrice", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string appStorePrice {
      get { return _appStorePrice; }
      set { _appStorePrice = value; }
    }
    private string _playStoreId;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"playStoreId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playStoreId {
      get { return _playStoreId; }
      set { _playStoreId = value; }
    }
    private string _playStorePrice;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"playStorePrice", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playStorePrice {
      get { return _playStorePrice; }
      set { _playStorePrice = value; }
    }
    private string _playStorePriceKo;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"playStorePriceKo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playStorePriceKo {
      get { return _playStorePriceKo; }
      set { _playStorePriceKo = value; }
    }
    private string _amazonStoreId;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"amazonStoreId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string amazonStoreId {
      get { return _amazonStoreId; }
      set { _amazonStoreId = value; }
    }
    private string _amazonStorePrice;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"amazonStorePrice", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string amazonStorePrice {
      get { return _amazonStorePrice; }
      set { _amazonStorePrice = value; }
    }
    /// <summary>
    /// quantity and sortOrder are plain varints: any value below 128 takes one byte, and 300
    /// encodes as the two bytes 0xAC 0x02.
    /// </summary>
    private uint _quantity;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"quantity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint quantity {
      get { return _quantity; }
      set { _quantity = value; }
    }
    /// <summary>
    /// A float marked FixedSize goes out as 4 IEEE-754 bytes, so a rate such as 0.1 comes back as
    /// its nearest single-precision value; compare it with a tolerance rather than with ==.
    /// </summary>
    private float _rateDiscount;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name=@"rateDiscount", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float rateDiscount {
      get { return _rateDiscount; }
      set { _rateDiscount = value; }
    }
    private uint _sortOrder;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name=@"sortOrder", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint sortOrder {
      get { return _sortOrder; }
      set { _sortOrder = value; }
    }
    /// <summary>
    /// File name strings are stored exactly as given; nothing in this class checks that they exist
    /// or resolve to anything.
    /// </summary>
    private string _iconFile;
    [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name=@"iconFile", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string iconFile {
      get { return _iconFile; }
      set { _iconFile = value; }
    }
    private string _btnFile;
    [global::ProtoBuf.ProtoMember(15, IsRequired = true, Name=@"btnFile", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string btnFile {
      get { return _btnFile; }
      set { _btnFile = value; }
    }
    /// <summary>
    /// This field is optional with a declared default of 0. protobuf-net omits it while ver is 0,
    /// and when field 16 is absent the initializer's 0 stays in place, so an unset ver and an
    /// explicit 0 look the same to the reader.
    /// </summary>
    private uint _ver = default(uint);
    /// <summary>
    /// Field numbers from 16 up need a two-byte tag: (16 &lt;&lt; 3) | 0 = 128, which encodes as
    /// 0x80 0x01.
    /// </summary>
    [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name=@"ver", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint ver {
      get { return _ver; }
      set { _ver = value; }
    }
    /// <summary>
    /// Holds the fields whose numbers this class does not declare. protobuf-net stores them here
    /// while reading and writes them back on the next serialization, so a sender's extra fields
    /// survive a round trip through this type.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Delegates to Extensible.GetExtensionObject, which creates the backing store only when
    /// createIfMissing is true, so an instance that never meets an undeclared field keeps
    /// extensionObject null.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgAchievement")]
  public partial class MsgAchievement : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Achievement records mix required and optional fields: targetAmount and targetUid may be
    /// absent, while type and both store ids are always written.
    /// </summary>
    public MsgAchievement() {}
    
    private uint _uid;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public uint uid {
      get { return _uid; }
      set { _uid = value; }
    }
    /// <summary>
    /// The enum travels as its underlying integer in a varint, so stored or sent data depends on
    /// the numeric values of the AchievementType members, not on their names.
    /// </summary>
    private AchievementType _type;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public AchievementType type {
      get { return _type; }
      set { _type = value; }
    }
    /// <summary>
    /// An absent field 3 reads as 0, the same as an explicit 0, so code using targetAmount cannot
    /// tell the two apart through this field alone.
    /// </summary>
    private uint _targetAmount = default(uint);
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"targetAmount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint targetAmount {
      get { return _targetAmount; }
      set { _targetAmount = value; }
    }
    /// <summary>
    /// This optional fixed32 is omitted while it is 0. Otherwise it costs 4 value bytes after the
    /// one-byte tag (4 &lt;&lt; 3) | 5 = 0x25.
    /// </summary>
    private uint _targetUid = default(uint);
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"targetUid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint targetUid {
      get { return _targetUid; }
      set { _targetUid = value; }
    }
    /// <summary>
    /// Required fields may follow optional ones, because protobuf-net keys on field numbers 5 and
    /// 6, not on declaration order.
    /// </summary>
    private string _appstoreId;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"appstoreId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string appstoreId {
      get { return _appstoreId; }
      set { _appstoreId = value; }
    }
    private string _playstoreId;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"playstoreId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playstoreId {
      get { return _playstoreId; }
      set { _playstoreId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgSectionLine")]
  public partial class MsgSectionLine : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Carries a single required string as field 1; any conversion of typeInteger to a number
    /// happens outside this class.
    /// </summary>
    public MsgSectionLine() {}
    
    private string _typeInteger;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"typeInteger", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string typeInteger {
      get { return _typeInteger; }
      set { _typeInteger = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgSection")]
  public partial class MsgSection : global::ProtoBuf.IExtensible {
    /// <summary>
    /// A section pairs a fixed32 uid and a SectionType with an ordered list of MsgSectionLine
    /// entries.
    /// </summary>
    public MsgSection() {}
    
    private uint _uid;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public uint uid {
      get { return _uid; }
      set { _uid = value; }
    }
    private SectionType _type;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public SectionType type {
      get { return _type; }
      set { _type = value; }
    }
    /// <summary>
    /// The list exists from construction and has no setter, so protobuf-net fills it by adding each
    /// decoded line in stream order. An empty list writes nothing, and deserializing into an
    /// instance that already has lines appends to them.
    /// </summary>
    private readonly global::System.Collections.Generic.List<MsgSectionLine> _section = new global::System.Collections.Generic.List<MsgSectionLine>();
    /// <summary>
    /// Repeated message fields carry no IsRequired. Each element is written as its own field-3
    /// entry: a tag, then a length prefix, then the nested MsgSectionLine bytes.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, Name=@"section", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgSectionLine> section {
      get { return _section; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgSectionDifficulty")]
  public partial class MsgSectionDifficulty : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Uses the same field numbers and wire formats as MsgSection, differing only in the enum type
    /// of field 2. Bytes written for one therefore decode as the other, and which meaning applies
    /// depends on the type chosen when deserializing.
    /// </summary>
    public MsgSectionDifficulty() {}
    
    private uint _uid;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public uint uid {
      get { return _uid; }
      set { _uid = value; }
    }
    private SectionDifficultyType _type;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public SectionDifficultyType type {
      get { return _type; }
      set { _type = value; }
    }
    private readonly global::System.Collections.Generic.List<MsgSectionLine> _section = new global::System.Collections.Generic.List<MsgSectionLine>();
    [global::ProtoBuf.ProtoMember(3, Name=@"section", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgSectionLine> section {
      get { return _section; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgQuizData")]
  public partial class MsgQuizData : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Quiz entries must carry category, question and answer; owner and hint are optional.
    /// </summary>
    public MsgQuizData() {}
    
    /// <summary>
    /// category uses FixedSize, like MsgQuizCategory.uid, so both are fixed32 on the wire.
    /// </summary>
    private uint _category;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"category", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public uint category {
      get { return _category; }
      set { _category = value; }
    }
    private string _question;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"question", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string question {
      get { return _question; }
      set { _question = value; }
    }
    private string _answer;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"answer", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string answer {
      get { return _answer; }
      set { _answer = value; }
    }
    /// <summary>
    /// Optional strings start at the same value their DefaultValue declares, so an absent field 4
    /// reads back as an empty string rather than null, and protobuf-net skips writing owner while
    /// it equals that default.
    /// </summary>
    private string _owner = "";
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"owner", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string owner {
      get { return _owner; }
      set { _owner = value; }
    }
    private string _hint = "";
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"hint", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string hint {
      get { return _hint; }
      set { _hint = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgQuizCategory")]
  public partial class MsgQuizCategory : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Pairs a fixed32 uid with the display string name_category; both are required.
    /// </summary>
    public MsgQuizCategory() {}
    
    private uint _uid;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public uint uid {
      get { return _uid; }
      set { _uid = value; }
    }
    private string _name_category;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"name_category", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string name_category {
      get { return _name_category; }
      set { _name_category = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgTodayQuizSet")]
  public partial class MsgTodayQuizSet : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Rounds 1 to 3 and their time strings are required, while rounds 4 and 5, their times, and
    /// open and close are optional, so a message need only carry the first three round and time
    /// pairs.
    /// </summary>
    public MsgTodayQuizSet() {}
    
    private uint _uid;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public uint uid {
      get { return _uid; }
      set { _uid = value; }
    }
    /// <summary>
    /// weekday is a plain varint uint, and nothing here limits its range, so any value from 0 to
    /// 4294967295 is accepted and passed on.
    /// </summary>
    private uint _weekday;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"weekday", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint weekday {
      get { return _weekday; }
      set { _weekday = value; }
    }
    /// <summary>
    /// round_1 through round_5 are varint uints. For the optional ones, a 0 on read may mean either
    /// absent or sent as 0.
    /// </summary>
    private uint _round_1;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"round_1", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint round_1 {
      get { return _round_1; }
      set { _round_1 = value; }
    }
    private uint _round_2;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"round_2", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint round_2 {
      get { return _round_2; }
      set { _round_2 = value; }
    }
    private uint _round_3;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"round_3", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint round_3 {
      get { return _round_3; }
      set { _round_3 = value; }
    }
    /// <summary>
    /// Times are text kept exactly as sent; this class does no parsing or validation of them.
    /// </summary>
    private string _time_1;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"time_1", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string time_1 {
      get { return _time_1; }
      set { _time_1 = value; }
    }
    private string _time_2;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"time_2", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string time_2 {
      get { return _time_2; }
      set { _time_2 = value; }
    }
    private string _time_3;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"time_3", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string time_3 {
      get { return _time_3; }
      set { _time_3 = value; }
    }
    /// <summary>
    /// round_4 takes field 9, after time_3's field 8, so the two groups interleave by number; keep
    /// every number fixed when editing, because the wire identifies fields only by number.
    /// </summary>
    private uint _round_4 = default(uint);
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"round_4", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint round_4 {
      get { return _round_4; }
      set { _round_4 = value; }
    }
    private uint _round_5 = default(uint);
    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name=@"round_5", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint round_5 {
      get { return _round_5; }
      set { _round_5 = value; }
    }
    private string _time_4 = "";
    [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name=@"time_4", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string time_4 {
      get { return _time_4; }
      set { _time_4 = value; }
    }
    private string _time_5 = "";
    [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name=@"time_5", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string time_5 {
      get { return _time_5; }
      set { _time_5 = value; }
    }
    /// <summary>
    /// open and close default to empty text and stay off the wire while they hold it.
    /// </summary>
    private string _open = "";
    [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name=@"open", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string open {
      get { return _open; }
      set { _open = value; }
    }
    private string _close = "";
    [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name=@"close", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string close {
      get { return _close; }
      set { _close = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgGameData")]
  public partial class MsgGameData : global::ProtoBuf.IExtensible {
    /// <summary>
    /// The top-level container holds a required version and sixteen repeated lists, fields 2 to 17,
    /// each of a nested message type. Reading one MsgGameData fills every list in a single pass,
    /// and the order within each list follows the stream.
    /// </summary>
    public MsgGameData() {}
    
    /// <summary>
    /// version is required and varint-encoded, so it is always on the wire; this class never
    /// compares it with anything.
    /// </summary>
    private uint _version;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"version", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint version {
      get { return _version; }
      set { _version = value; }
    }
    /// <summary>
    /// Like every list in this class, it is readonly with only a getter. Callers can add or clear
    /// items but cannot swap the list, and protobuf-net fills this same instance when reading.
    /// </summary>
    private readonly global::System.Collections.Generic.List<MsgUid> _uids = new global::System.Collections.Generic.List<MsgUid>();
    [global::ProtoBuf.ProtoMember(2, Name=@"uids", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgUid> uids {
      get { return _uids; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgSetting> _settings = new global::System.Collections.Generic.List<MsgSetting>();
    [global::ProtoBuf.ProtoMember(3, Name=@"settings", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgSetting> settings {
      get { return _settings; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgStage> _stages = new global::System.Collections.Generic.List<MsgStage>();
    [global::ProtoBuf.ProtoMember(4, Name=@"stages", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgStage> stages {
      get { return _stages; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgGoldPig> _goldPig = new global::System.Collections.Generic.List<MsgGoldPig>();
    [global::ProtoBuf.ProtoMember(5, Name=@"goldPig", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgGoldPig> goldPig {
      get { return _goldPig; }
    }
  
    /// <summary>
    /// shopCostume (field 6) and shopCostumeExt (field 14) share the element type MsgShopCostume
    /// but are separate fields, so an item in one is not seen in the other.
    /// </summary>
    private readonly global::System.Collections.Generic.List<MsgShopCostume> _shopCostume = new global::System.Collections.Generic.List<MsgShopCostume>();
    [global::ProtoBuf.ProtoMember(6, Name=@"shopCostume", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgShopCostume> shopCostume {
      get { return _shopCostume; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgCostumeSet> _costumeSet = new global::System.Collections.Generic.List<MsgCostumeSet>();
    [global::ProtoBuf.ProtoMember(7, Name=@"costumeSet", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgCostumeSet> costumeSet {
      get { return _costumeSet; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgLocalpush> _localPush = new global::System.Collections.Generic.List<MsgLocalpush>();
    [global::ProtoBuf.ProtoMember(8, Name=@"localPush", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgLocalpush> localPush {
      get { return _localPush; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgCashItem> _cashItem = new global::System.Collections.Generic.List<MsgCashItem>();
    [global::ProtoBuf.ProtoMember(9, Name=@"cashItem", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgCashItem> cashItem {
      get { return _cashItem; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgAchievement> _achievement = new global::System.Collections.Generic.List<MsgAchievement>();
    [global::ProtoBuf.ProtoMember(10, Name=@"achievement", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgAchievement> achievement {
      get { return _achievement; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgSection> _sections = new global::System.Collections.Generic.List<MsgSection>();
    [global::ProtoBuf.ProtoMember(11, Name=@"sections", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgSection> sections {
      get { return _sections; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgSectionDifficulty> _sectionDifficulty = new global::System.Collections.Generic.List<MsgSectionDifficulty>();
    [global::ProtoBuf.ProtoMember(12, Name=@"sectionDifficulty", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgSectionDifficulty> sectionDifficulty {
      get { return _sectionDifficulty; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgRewardItem> _rewardItems = new global::System.Collections.Generic.List<MsgRewardItem>();
    [global::ProtoBuf.ProtoMember(13, Name=@"rewardItems", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgRewardItem> rewardItems {
      get { return _rewardItems; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgShopCostume> _shopCostumeExt = new global::System.Collections.Generic.List<MsgShopCostume>();
    [global::ProtoBuf.ProtoMember(14, Name=@"shopCostumeExt", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgShopCostume> shopCostumeExt {
      get { return _shopCostumeExt; }
    }
  
    private readonly global::System.Collections.Generic.List<MsgQuizCategory> _quizCategories = new global::System.Collections.Generic.List<MsgQuizCategory>();
    [global::ProtoBuf.ProtoMember(15, Name=@"quizCategories", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgQuizCategory> quizCategories {
      get { return _quizCategories; }
    }
  
    /// <summary>
    /// Fields 16 and 17 have two-byte tags. Field 17 is length-delimited, so its tag is (17
    /// &lt;&lt; 3) | 2 = 138, encoded as 0x8A 0x01 and repeated before every element.
    /// </summary>
    private readonly global::System.Collections.Generic.List<MsgTodayQuizSet> _todayQuizSet = new global::System.Collections.Generic.List<MsgTodayQuizSet>();
    [global::ProtoBuf.ProtoMember(16, Name=@"todayQuizSet", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgTodayQuizSet> todayQuizSet {
      get { return _todayQuizSet; }
    }
  
    /// <summary>
    /// todayQuiz holds MsgQuizData entries and todayQuizSet holds MsgTodayQuizSet entries; they are
    /// independent fields, and this class enforces no link between them.
    /// </summary>
    private readonly global::System.Collections.Generic.List<MsgQuizData> _todayQuiz = new global::System.Collections.Generic.List<MsgQuizData>();
    [global::ProtoBuf.ProtoMember(17, Name=@"todayQuiz", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgQuizData> todayQuiz {
      get { return _todayQuiz; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgLocalizedString")]
  public partial class MsgLocalizedString : global::ProtoBuf.IExtensible {
    /// <summary>
    /// One uid-to-text pair; the same type fills both MsgGameString and MsgGameForbiddenString.
    /// </summary>
    public MsgLocalizedString() {}
    
    private uint _uid;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public uint uid {
      get { return _uid; }
      set { _uid = value; }
    }
    private string _text;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"text", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string text {
      get { return _text; }
      set { _text = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgGameString")]
  public partial class MsgGameString : global::ProtoBuf.IExtensible {
    /// <summary>
    /// A bare list of MsgLocalizedString entries under field 1, filled in stream order.
    /// </summary>
    public MsgGameString() {}
    
    private readonly global::System.Collections.Generic.List<MsgLocalizedString> _strings = new global::System.Collections.Generic.List<MsgLocalizedString>();
    [global::ProtoBuf.ProtoMember(1, Name=@"strings", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgLocalizedString> strings {
      get { return _strings; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgGameForbiddenString")]
  public partial class MsgGameForbiddenString : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Identical in shape to MsgGameString, with field 1 holding MsgLocalizedString entries. The
    /// same bytes decode as either type, so the type chosen at read time is the only thing that
    /// tells the two apart.
    /// </summary>
    public MsgGameForbiddenString() {}
    
    private readonly global::System.Collections.Generic.List<MsgLocalizedString> _strings = new global::System.Collections.Generic.List<MsgLocalizedString>();
    [global::ProtoBuf.ProtoMember(1, Name=@"strings", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MsgLocalizedString> strings {
      get { return _strings; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Ticket")]
  public partial class Ticket : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Holds three required signed numbers with no defaults, so all three are written on every
    /// serialization.
    /// </summary>
    public Ticket() {}
    
    /// <summary>
    /// TwosComplement on a signed int is the plain varint, not zig-zag. A negative value is
    /// sign-extended to 64 bits and costs 10 bytes, so -1 takes 10 bytes where ZigZag would take 1.
    /// </summary>
    private int _ticket;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ticket", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int ticket {
      get { return _ticket; }
      set { _ticket = value; }
    }
    /// <summary>
    /// timeDelta is signed, so the type allows negative values, and as with ticket each one costs
    /// 10 bytes on the wire.
    /// </summary>
    private int _timeDelta;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"timeDelta", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int timeDelta {
      get { return _timeDelta; }
      set { _timeDelta = value; }
    }
    /// <summary>
    /// currentTime is a 64-bit varint whose size grows with the value: one of 2^40 or a little more
    /// needs 41 bits and so takes 6 bytes.
    /// </summary>
    private long _currentTime;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"currentTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long currentTime {
      get { return _currentTime; }
      set { _currentTime = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgUserItem")]
  public partial class MsgUserItem : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Pairs a fixed32 uid with lev as a varint; both are required and always written.
    /// </summary>
    public MsgUserItem() {}
    
    private uint _uid;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"uid", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public uint uid {
      get { return _uid; }
      set { _uid = value; }
    }
    /// <summary>
    /// lev is unsigned, so negative values cannot be represented; 127 fits in one byte and 128
    /// needs two.
    /// </summary>
    private uint _lev;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"lev", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint lev {
      get { return _lev; }
      set { _lev = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

}
