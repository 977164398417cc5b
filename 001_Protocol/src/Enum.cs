/*
 * Declares three protobuf-net enums used as wire types: a difficulty level and a section kind,
 * each numbered from zero, and a pair of fixed identifiers with large values. Each member's
 * ProtoEnum Value equals its C# value, so the number that is serialized is the same as a cast in
 * code.
 */
namespace Protocol
{
    using global::System;
    using global::ProtoBuf;
    using global::System.Collections.Generic;
    [global::ProtoBuf.ProtoContract(Name = @"SectionDifficultyType")]
    public enum SectionDifficultyType
    {
        [global::ProtoBuf.ProtoEnum(Name = @"S_Gold_Normal", Value = 0)]
        S_Gold_Normal = 0,
        [global::ProtoBuf.ProtoEnum(Name = @"S_Gold_Hard", Value = 1)]
        S_Gold_Hard = 1,
        [global::ProtoBuf.ProtoEnum(Name = @"S_Gold_Hell", Value = 2)]
        S_Gold_Hell = 2
    }

    [global::ProtoBuf.ProtoContract(Name = @"SectionType")]
    public enum SectionType
    {
        [global::ProtoBuf.ProtoEnum(Name = @"S_Gold", Value = 0)]
        S_Gold = 0,
        [global::ProtoBuf.ProtoEnum(Name = @"S_Rainbow", Value = 1)]
        S_Rainbow = 1
    }

    /// <summary>
    /// These values are not consecutive, so casting 100002 or 100003 to this type gives a value
    /// with no named member.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"SpecialUid")]
    public enum SpecialUid
    {
        [global::ProtoBuf.ProtoEnum(Name = @"SU_Gold", Value = 100001)]
        SU_Gold = 100001,
        [global::ProtoBuf.ProtoEnum(Name = @"SU_Gem", Value = 100004)]
        SU_Gem = 100004
    }
}
