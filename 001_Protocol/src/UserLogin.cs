/*
 * Defines the protobuf-net message contracts for a login exchange and the player record it
 * returns. A Request carries a protocol version, an int id, a sequence number, an optional token
 * and Ticket, and an optional ReqUserLogin at field 50. A Response mirrors it with a Result, an
 * optional Ticket and reqSeqNo, and an optional RspUserLogin at field 50, which wraps a MsgUser
 * snapshot and a token; MultipleResponse batches several Response objects. The classes hold no
 * logic: encoding is driven entirely by the ProtoMember attributes, so field numbers and data
 * formats must not change. Every message class implements IExtensible and keeps unknown fields in
 * its own extension object.
 */
namespace Protocol
{
  /// <summary>
  /// Flat snapshot of one player's record. Fields 1 to 48 are marked required except the four lists
  /// (43, 44, 47, 48), while 49 to 51 are optional with defaults. A payload lacking those last
  /// three still reads and leaves their defaults.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="MsgUser")]
  public class MsgUser : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// A ulong with TwosComplement is written as a plain varint, so an id of 300 costs two bytes
    /// and the largest ulong costs ten.
    /// </summary>
    private ulong _user_id;
    /// <summary>
    /// IsRequired makes protobuf-net write the field even when it is zero, so every serialized
    /// MsgUser carries tag 1; the same holds for each required member below.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="user_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong user_id
    {
      get { return _user_id; }
      set { _user_id = value; }
    }
    /// <summary>
    /// Plain setters: nothing in this class ties score to maxScore, or any field to another, so
    /// such rules have to be kept by the code that fills the message.
    /// </summary>
    private uint _score;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name="score", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint score
    {
      get { return _score; }
      set { _score = value; }
    }
    private uint _maxScore;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name="maxScore", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint maxScore
    {
      get { return _maxScore; }
      set { _maxScore = value; }
    }
    /// <summary>
    /// stage_index is a uint while maxStage (field 10) is a ulong, so copying maxStage into
    /// stage_index needs an explicit cast that drops any bits above 4,294,967,295.
    /// </summary>
    private uint _stage_index;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name="stage_index", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint stage_index
    {
      get { return _stage_index; }
      set { _stage_index = value; }
    }
    /// <summary>
    /// Currency counters are unsigned, so in an unchecked context subtracting a price larger than
    /// the balance wraps to a huge value instead of going negative; compare before subtracting.
    /// </summary>
    private ulong _gem;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name="gem", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gem
    {
      get { return _gem; }
      set { _gem = value; }
    }
    private ulong _gold;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name="gold", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gold
    {
      get { return _gold; }
      set { _gold = value; }
    }
    private ulong _gainedGold;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name="gainedGold", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gainedGold
    {
      get { return _gainedGold; }
      set { _gainedGold = value; }
    }
    private ulong _accumulatedGold;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name="accumulatedGold", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong accumulatedGold
    {
      get { return _accumulatedGold; }
      set { _accumulatedGold = value; }
    }
    private ulong _deadCount;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name="deadCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong deadCount
    {
      get { return _deadCount; }
      set { _deadCount = value; }
    }
    private ulong _maxStage;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name="maxStage", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong maxStage
    {
      get { return _maxStage; }
      set { _maxStage = value; }
    }
    /// <summary>
    /// Fields 11 to 16 line up by name with AchievementType members 6 to 11, but no code here links
    /// them and the numbers differ: the berry count is tag 11 here but value 6 in the enum.
    /// </summary>
    private ulong _gainBerryCount;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name="gainBerryCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gainBerryCount
    {
      get { return _gainBerryCount; }
      set { _gainBerryCount = value; }
    }
    private ulong _gainJetpackCount;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name="gainJetpackCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gainJetpackCount
    {
      get { return _gainJetpackCount; }
      set { _gainJetpackCount = value; }
    }
    private ulong _gainBoostCount;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name="gainBoostCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gainBoostCount
    {
      get { return _gainBoostCount; }
      set { _gainBoostCount = value; }
    }
    private ulong _gainNinjaCount;
    [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name="gainNinjaCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gainNinjaCount
    {
      get { return _gainNinjaCount; }
      set { _gainNinjaCount = value; }
    }
    private ulong _gainOverwhelmingCount;
    [global::ProtoBuf.ProtoMember(15, IsRequired = true, Name="gainOverwhelmingCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gainOverwhelmingCount
    {
      get { return _gainOverwhelmingCount; }
      set { _gainOverwhelmingCount = value; }
    }
    private ulong _gainPetCount;
    [global::ProtoBuf.ProtoMember(16, IsRequired = true, Name="gainPetCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gainPetCount
    {
      get { return _gainPetCount; }
      set { _gainPetCount = value; }
    }
    /// <summary>
    /// FixedSize writes a float as a 4-byte fixed32 whatever its value. Field numbers from 16 up
    /// need a two-byte tag, so each of the sixteen required floats 17 to 32 costs six bytes, 96
    /// bytes on every message.
    /// </summary>
    private float _hp;
    [global::ProtoBuf.ProtoMember(17, IsRequired = true, Name="hp", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float hp
    {
      get { return _hp; }
      set { _hp = value; }
    }
    private float _maxHp;
    [global::ProtoBuf.ProtoMember(18, IsRequired = true, Name="maxHp", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float maxHp
    {
      get { return _maxHp; }
      set { _maxHp = value; }
    }
    private float _bestRecordSec;
    [global::ProtoBuf.ProtoMember(19, IsRequired = true, Name="bestRecordSec", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float bestRecordSec
    {
      get { return _bestRecordSec; }
      set { _bestRecordSec = value; }
    }
    /// <summary>
    /// A float keeps about seven significant digits. Past 16,777,216 seconds, adding 1 no longer
    /// changes the value, so a growing playtime total stops counting single seconds.
    /// </summary>
    private float _playtime;
    [global::ProtoBuf.ProtoMember(20, IsRequired = true, Name="playtime", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float playtime
    {
      get { return _playtime; }
      set { _playtime = value; }
    }
    private float _jumpBasicLength;
    [global::ProtoBuf.ProtoMember(21, IsRequired = true, Name="jumpBasicLength", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float jumpBasicLength
    {
      get { return _jumpBasicLength; }
      set { _jumpBasicLength = value; }
    }
    private float _jumpItemLength;
    [global::ProtoBuf.ProtoMember(22, IsRequired = true, Name="jumpItemLength", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float jumpItemLength
    {
      get { return _jumpItemLength; }
      set { _jumpItemLength = value; }
    }
    private float _jumpDurationBoost;
    [global::ProtoBuf.ProtoMember(23, IsRequired = true, Name="jumpDurationBoost", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float jumpDurationBoost
    {
      get { return _jumpDurationBoost; }
      set { _jumpDurationBoost = value; }
    }
    private float _jumpDistance;
    [global::ProtoBuf.ProtoMember(24, IsRequired = true, Name="jumpDistance", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float jumpDistance
    {
      get { return _jumpDistance; }
      set { _jumpDistance = value; }
    }
    private float _timeImmuneDamage;
    [global::ProtoBuf.ProtoMember(25, IsRequired = true, Name="timeImmuneDamage", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float timeImmuneDamage
    {
      get { return _timeImmuneDamage; }
      set { _timeImmuneDamage = value; }
    }
    private float _ninjaDuration;
    [global::ProtoBuf.ProtoMember(26, IsRequired = true, Name="ninjaDuration", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float ninjaDuration
    {
      get { return _ninjaDuration; }
      set { _ninjaDuration = value; }
    }
    private float _overwhelmingDuration;
    [global::ProtoBuf.ProtoMember(27, IsRequired = true, Name="overwhelmingDuration", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float overwhelmingDuration
    {
      get { return _overwhelmingDuration; }
      set { _overwhelmingDuration = value; }
    }
    private float _jetpackDuration;
    [global::ProtoBuf.ProtoMember(28, IsRequired = true, Name="jetpackDuration", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float jetpackDuration
    {
      get { return _jetpackDuration; }
      set { _jetpackDuration = value; }
    }
    private float _boostJumpDelay;
    [global::ProtoBuf.ProtoMember(29, IsRequired = true, Name="boostJumpDelay", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float boostJumpDelay
    {
      get { return _boostJumpDelay; }
      set { _boostJumpDelay = value; }
    }
    private float _normalJumpDelay;
    [global::ProtoBuf.ProtoMember(30, IsRequired = true, Name="normalJumpDelay", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float normalJumpDelay
    {
      get { return _normalJumpDelay; }
      set { _normalJumpDelay = value; }
    }
    private float _feverDuration;
    [global::ProtoBuf.ProtoMember(31, IsRequired = true, Name="feverDuration", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float feverDuration
    {
      get { return _feverDuration; }
      set { _feverDuration = value; }
    }
    private float _reactionDuration;
    [global::ProtoBuf.ProtoMember(32, IsRequired = true, Name="reactionDuration", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float reactionDuration
    {
      get { return _reactionDuration; }
      set { _reactionDuration = value; }
    }
    /// <summary>
    /// Bools use Default format, a varint 0 or 1. Being required, a false value is still written:
    /// three bytes with its two-byte tag.
    /// </summary>
    private bool _facebook_login;
    [global::ProtoBuf.ProtoMember(33, IsRequired = true, Name="facebook_login", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool facebook_login
    {
      get { return _facebook_login; }
      set { _facebook_login = value; }
    }
    private bool _twitter_shared;
    [global::ProtoBuf.ProtoMember(34, IsRequired = true, Name="twitter_shared", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool twitter_shared
    {
      get { return _twitter_shared; }
      set { _twitter_shared = value; }
    }
    private bool _is_muteBgm;
    [global::ProtoBuf.ProtoMember(35, IsRequired = true, Name="is_muteBgm", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool is_muteBgm
    {
      get { return _is_muteBgm; }
      set { _is_muteBgm = value; }
    }
    private bool _is_muteSound;
    [global::ProtoBuf.ProtoMember(36, IsRequired = true, Name="is_muteSound", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool is_muteSound
    {
      get { return _is_muteSound; }
      set { _is_muteSound = value; }
    }
    /// <summary>
    /// Required strings start null, unlike the optional quizLastDate, which starts as an empty
    /// string. Default format writes a string as length-prefixed UTF-8.
    /// </summary>
    private string _name;
    [global::ProtoBuf.ProtoMember(37, IsRequired = true, Name="name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string name
    {
      get { return _name; }
      set { _name = value; }
    }
    /// <summary>
    /// Both key strings are required like the other scalars, so they travel in every serialized
    /// MsgUser, including the one nested in RspUserLogin.
    /// </summary>
    private string _private_key;
    [global::ProtoBuf.ProtoMember(38, IsRequired = true, Name="private_key", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string private_key
    {
      get { return _private_key; }
      set { _private_key = value; }
    }
    private string _public_key;
    [global::ProtoBuf.ProtoMember(39, IsRequired = true, Name="public_key", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string public_key
    {
      get { return _public_key; }
      set { _public_key = value; }
    }
    /// <summary>
    /// Dates in this message are plain strings (this one, update_rank_date, quizLastDate and the
    /// two localpush lists). No format is parsed or checked here, so ordering or comparing them
    /// depends on the format the writer chose.
    /// </summary>
    private string _playing_date;
    [global::ProtoBuf.ProtoMember(40, IsRequired = true, Name="playing_date", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playing_date
    {
      get { return _playing_date; }
      set { _playing_date = value; }
    }
    private uint _selected_avatar;
    [global::ProtoBuf.ProtoMember(41, IsRequired = true, Name="selected_avatar", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint selected_avatar
    {
      get { return _selected_avatar; }
      set { _selected_avatar = value; }
    }
    private uint _shown_tutorial;
    [global::ProtoBuf.ProtoMember(42, IsRequired = true, Name="shown_tutorial", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint shown_tutorial
    {
      get { return _shown_tutorial; }
      set { _shown_tutorial = value; }
    }
    /// <summary>
    /// Repeated fields have no setter, and their list is created with the instance. The
    /// deserializer appends into it, so merging a payload into an already filled MsgUser adds to
    /// the list rather than replacing it. Elements are not packed: three ids cost three tags, and
    /// an empty list writes nothing.
    /// </summary>
    private readonly global::System.Collections.Generic.List<uint> _collected_costume = new global::System.Collections.Generic.List<uint>();
    [global::ProtoBuf.ProtoMember(43, Name="collected_costume", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public global::System.Collections.Generic.List<uint> collected_costume
    {
      get { return _collected_costume; }
    }
  
    /// <summary>
    /// Nothing keeps this list and collected_costume disjoint or free of duplicates; the same id
    /// may appear in both, or twice in one.
    /// </summary>
    private readonly global::System.Collections.Generic.List<uint> _unlocked_costume = new global::System.Collections.Generic.List<uint>();
    [global::ProtoBuf.ProtoMember(44, Name="unlocked_costume", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public global::System.Collections.Generic.List<uint> unlocked_costume
    {
      get { return _unlocked_costume; }
    }
  
    /// <summary>
    /// An unsigned counter, so decrementing it at 0 in an unchecked context wraps to 4,294,967,295.
    /// </summary>
    private uint _daily_adv_count;
    [global::ProtoBuf.ProtoMember(45, IsRequired = true, Name="daily_adv_count", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint daily_adv_count
    {
      get { return _daily_adv_count; }
      set { _daily_adv_count = value; }
    }
    private string _update_rank_date;
    [global::ProtoBuf.ProtoMember(46, IsRequired = true, Name="update_rank_date", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string update_rank_date
    {
      get { return _update_rank_date; }
      set { _update_rank_date = value; }
    }
    /// <summary>
    /// Each string is its own repeated entry, read back in wire order; List keeps insertion order,
    /// so the written order survives a round trip.
    /// </summary>
    private readonly global::System.Collections.Generic.List<string> _localpush_fire_dates = new global::System.Collections.Generic.List<string>();
    [global::ProtoBuf.ProtoMember(47, Name="localpush_fire_dates", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<string> localpush_fire_dates
    {
      get { return _localpush_fire_dates; }
    }
  
    private readonly global::System.Collections.Generic.List<string> _localpush_rewarded_dates = new global::System.Collections.Generic.List<string>();
    [global::ProtoBuf.ProtoMember(48, Name="localpush_rewarded_dates", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<string> localpush_rewarded_dates
    {
      get { return _localpush_rewarded_dates; }
    }
  
    /// <summary>
    /// Optional with DefaultValue 0: protobuf-net skips writing it while it is 0, and a payload
    /// without field 49 leaves it at 0. So a message from a peer that never sets it still reads.
    /// </summary>
    private uint _quizComplete = default(uint);
    [global::System.ComponentModel.DefaultValue(default(uint))]
    [global::ProtoBuf.ProtoMember(49, IsRequired = false, Name="quizComplete", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint quizComplete
    {
      get { return _quizComplete; }
      set { _quizComplete = value; }
    }
    private uint _quizParticipated = default(uint);
    [global::System.ComponentModel.DefaultValue(default(uint))]
    [global::ProtoBuf.ProtoMember(50, IsRequired = false, Name="quizParticipated", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint quizParticipated
    {
      get { return _quizParticipated; }
      set { _quizParticipated = value; }
    }
    /// <summary>
    /// Same optional rule for a string: while it equals the empty default it is not written, and an
    /// absent field 51 leaves it empty rather than null.
    /// </summary>
    private string _quizLastDate = "";
    [global::System.ComponentModel.DefaultValue("")]
    [global::ProtoBuf.ProtoMember(51, IsRequired = false, Name="quizLastDate", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string quizLastDate
    {
      get { return _quizLastDate; }
      set { _quizLastDate = value; }
    }
    /// <summary>
    /// Holds fields this contract does not know. Extensible.GetExtensionObject creates it only when
    /// createIfMissing is true, so an instance that never met an unknown field keeps it null.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// Wire values 0 to 11 are dense and each ProtoEnum name matches its C# name. A new member needs
  /// an unused value, since values, not names, go on the wire as varints.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"AchievementType")]
  public enum AchievementType
  {
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_Distance", Value=0)]
    A_Distance = 0,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_Time", Value=1)]
    A_Time = 1,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_AccGold", Value=2)]
    A_AccGold = 2,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_GainGold", Value=3)]
    A_GainGold = 3,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_Stage", Value=4)]
    A_Stage = 4,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_DeadCount", Value=5)]
    A_DeadCount = 5,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_ItemBerryCount", Value=6)]
    A_ItemBerryCount = 6,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_ItemJetpackCount", Value=7)]
    A_ItemJetpackCount = 7,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_ItemBoostCount", Value=8)]
    A_ItemBoostCount = 8,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_ItemNinjaCount", Value=9)]
    A_ItemNinjaCount = 9,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_ItemOverwhelmingCount", Value=10)]
    A_ItemOverwhelmingCount = 10,
          
    [global::ProtoBuf.ProtoEnum(Name=@"A_ItemPetCount", Value=11)]
    A_ItemPetCount = 11
  }

  /// <summary>
  /// P_Default is 0, the value any PriceType field holds when nothing is assigned, because C#
  /// zero-initialises enum fields.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"PriceType")]
  public enum PriceType
  {
          
    [global::ProtoBuf.ProtoEnum(Name=@"P_Default", Value=0)]
    P_Default = 0,
          
    [global::ProtoBuf.ProtoEnum(Name=@"P_Gold", Value=1)]
    P_Gold = 1,
          
    [global::ProtoBuf.ProtoEnum(Name=@"P_Gem", Value=2)]
    P_Gem = 2,
          
    [global::ProtoBuf.ProtoEnum(Name=@"P_Cash", Value=3)]
    P_Cash = 3,
          
    [global::ProtoBuf.ProtoEnum(Name=@"P_Reward", Value=4)]
    P_Reward = 4
  }

  /// <summary>
  /// Only the listed values have names, and they jump from 1 to 15 to 26. V_LATEST shares 26 with
  /// the member above it, so the two compare equal, and pointing V_LATEST at a new version means
  /// changing its number here.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"ProtocolVersion")]
  public enum ProtocolVersion
  {
          
    [global::ProtoBuf.ProtoEnum(Name=@"V_Unknown", Value=0)]
    V_Unknown = 0,
          
    [global::ProtoBuf.ProtoEnum(Name=@"V_2014032501", Value=1)]
    V_2014032501 = 1,
          
    [global::ProtoBuf.ProtoEnum(Name=@"V_2016012922", Value=15)]
    V_2016012922 = 15,
          
    [global::ProtoBuf.ProtoEnum(Name=@"V_2016032513", Value=26)]
    V_2016032513 = 26,
          
    /// <summary>
    /// Since two members equal 26, Enum.ToString on that value may return either name, so code
    /// should compare values, not names.
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name=@"V_LATEST", Value=26)]
    V_LATEST = 26
  }
  
  /// <summary>
  /// Login payload with a single optional uuid; Request carries it at field 50.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ReqUserLogin")]
  public class ReqUserLogin : global::ProtoBuf.IExtensible
  {		
    /// <summary>
    /// While uuid equals its empty default, protobuf-net writes nothing for it, so a ReqUserLogin
    /// left unset serializes to an empty body.
    /// </summary>
    private string _uuid = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"uuid", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string uuid
    {
      get { return _uuid; }
      set { _uuid = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// Envelope for one call: three required header fields, then optional token, ticket and payload.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Request")]
  public class Request : global::ProtoBuf.IExtensible
  {		
    /// <summary>
    /// The enum goes as a varint of its value, so V_LATEST (26) takes one byte after the tag.
    /// </summary>
    private ProtocolVersion _protocolVersion;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"protocolVersion", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ProtocolVersion protocolVersion
    {
      get { return _protocolVersion; }
      set { _protocolVersion = value; }
    }
    /// <summary>
    /// TwosComplement, not ZigZag: ids 0 to 127 take one byte, but a negative id is sign-extended
    /// to ten bytes.
    /// </summary>
    private int _protocolId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"protocolId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int protocolId
    {
      get { return _protocolId; }
      set { _protocolId = value; }
    }
    /// <summary>
    /// Required, so seqNo 0 is still written, unlike the optional reqSeqNo in Response.
    /// </summary>
    private uint _seqNo;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"seqNo", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint seqNo
    {
      get { return _seqNo; }
      set { _seqNo = value; }
    }
    /// <summary>
    /// Optional with an empty default: an unset token adds nothing to the payload.
    /// </summary>
    private string _token = "";
    [global::System.ComponentModel.DefaultValue("")]
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"token", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string token
    {
      get { return _token; }
      set { _token = value; }
    }
    /// <summary>
    /// A null default means the field is left out when unset; when set, the nested message is
    /// written length-prefixed under tag 5.
    /// </summary>
    private Ticket _ticket = null;
    [global::System.ComponentModel.DefaultValue(null)]
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"ticket", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public Ticket ticket
    {
      get { return _ticket; }
      set { _ticket = value; }
    }
    /// <summary>
    /// Numbered 50, leaving 6 to 49 unused. A payload carrying a field in that range is kept in
    /// extensionObject rather than read into a member.
    /// </summary>
    private ReqUserLogin _userLoginReq = null;
    [global::System.ComponentModel.DefaultValue(null)]
    [global::ProtoBuf.ProtoMember(50, IsRequired = false, Name=@"userLoginReq", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public ReqUserLogin userLoginReq
    {
      get { return _userLoginReq; }
      set { _userLoginReq = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// Login reply: both members are required, and the user record is nested whole.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RspUserLogin")]
  public class RspUserLogin : global::ProtoBuf.IExtensible
  {		
    /// <summary>
    /// Starts null; being required, it must be assigned before serializing a reply that is meant to
    /// carry a user.
    /// </summary>
    private MsgUser _user;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"user", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public MsgUser user
    {
      get { return _user; }
      set { _user = value; }
    }
    private string _token;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"token", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string token
    {
      get { return _token; }
      set { _token = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// Reply envelope mirroring Request: version and id at the same numbers, then a result and the
  /// optional fields.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Response")]
  public class Response : global::ProtoBuf.IExtensible
  {		
    private ProtocolVersion _protocolVersion;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"protocolVersion", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ProtocolVersion protocolVersion
    {
      get { return _protocolVersion; }
      set { _protocolVersion = value; }
    }
    private int _protocolId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"protocolId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int protocolId
    {
      get { return _protocolId; }
      set { _protocolId = value; }
    }
    /// <summary>
    /// Required, so its zero value is written like any other.
    /// </summary>
    private Result _result;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public Result result
    {
      get { return _result; }
      set { _result = value; }
    }
    private Ticket _ticket = null;
    [global::System.ComponentModel.DefaultValue(null)]
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"ticket", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public Ticket ticket
    {
      get { return _ticket; }
      set { _ticket = value; }
    }
    /// <summary>
    /// Optional with default 0, while Request.seqNo is required. A Response with reqSeqNo 0 cannot
    /// be told apart from one that omitted the field.
    /// </summary>
    private uint _reqSeqNo = default(uint);
    [global::System.ComponentModel.DefaultValue(default(uint))]
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"reqSeqNo", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint reqSeqNo
    {
      get { return _reqSeqNo; }
      set { _reqSeqNo = value; }
    }
    /// <summary>
    /// Uses field 50 like userLoginReq in Request, leaving 6 to 49 unused here too.
    /// </summary>
    private RspUserLogin _userLoginRsp = null;
    [global::System.ComponentModel.DefaultValue(null)]
    [global::ProtoBuf.ProtoMember(50, IsRequired = false, Name=@"userLoginRsp", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public RspUserLogin userLoginRsp
    {
      get { return _userLoginRsp; }
      set { _userLoginRsp = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// Batches several Response objects with one optional reqSeqNo.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MultipleResponse")]
  public class MultipleResponse : global::ProtoBuf.IExtensible
  {		
    /// <summary>
    /// Each Response is written as its own length-prefixed entry under tag 1, in list order. An
    /// empty batch with reqSeqNo 0 serializes to nothing at all.
    /// </summary>
    private readonly global::System.Collections.Generic.List<Response> _responses = new global::System.Collections.Generic.List<Response>();
    [global::ProtoBuf.ProtoMember(1, Name=@"responses", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<Response> responses
    {
      get { return _responses; }
    }
  
    /// <summary>
    /// Same default-0 rule as Response.reqSeqNo: a zero value is never written.
    /// </summary>
    private uint _reqSeqNo = default(uint);
    [global::System.ComponentModel.DefaultValue(default(uint))]
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"reqSeqNo", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint reqSeqNo
    {
      get { return _reqSeqNo; }
      set { _reqSeqNo = value; }
    }
    /// <summary>
    /// Like the other messages, unknown fields of the batch itself land here, while unknown fields
    /// inside each Response stay with that Response.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

}
