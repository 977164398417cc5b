/*
 * Lists the result codes exchanged as a protobuf-net enum, where zero means success and every
 * other member names a failure. Codes are grouped by numeric range: low numbers for general, limit
 * and server faults, the 100s for user, friend, mail and payment problems, the 500s for items and
 * the 700s for quests.
 */
namespace Protocol
{
    using global::System;
    using global::ProtoBuf;
    using global::System.Collections.Generic;
    [global::ProtoBuf.ProtoContract(Name = @"Result")]
    public enum Result
    {
        
        /// <summary>
        /// In C#, default(Result) is zero, which is ResultOk, so a Result field that is never set
        /// reads as success.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"ResultOk", Value = 0)]
        ResultOk = 0,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUnknown", Value = 1)]
        ErrorUnknown = 1,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorInvalidProtocolVersion", Value = 2)]
        ErrorInvalidProtocolVersion = 2,
        /// <summary>
        /// Numbers in the gaps, such as 3 to 9, have no member. The numbers form the wire contract,
        /// so renumbering an existing member changes what the other side decodes.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorCountLimit", Value = 10)]
        ErrorCountLimit = 10,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorTimeLimit", Value = 11)]
        ErrorTimeLimit = 11,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorInternalServerError", Value = 50)]
        ErrorInternalServerError = 50,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorDataInvalid", Value = 60)]
        ErrorDataInvalid = 60,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUserInvalid", Value = 100)]
        ErrorUserInvalid = 100,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUserPasswordInvalid", Value = 101)]
        ErrorUserPasswordInvalid = 101,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUserTokenInvalid", Value = 102)]
        ErrorUserTokenInvalid = 102,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUserNickExists", Value = 110)]
        ErrorUserNickExists = 110,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUserNickDenied", Value = 111)]
        ErrorUserNickDenied = 111,
        /// <summary>
        /// The 150s range groups failures from too few resources: gems, gold or level.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUserGemInsufficient", Value = 150)]
        ErrorUserGemInsufficient = 150,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUserGoldInsufficient", Value = 151)]
        ErrorUserGoldInsufficient = 151,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUserLevelInsufficient", Value = 152)]
        ErrorUserLevelInsufficient = 152,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorFriendNotExists", Value = 171)]
        ErrorFriendNotExists = 171,
        /// <summary>
        /// The 180s range covers mail states. 186 has no member, and 187 follows for an unknown pay
        /// method.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorMailAlreadyAccepted", Value = 180)]
        ErrorMailAlreadyAccepted = 180,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorMailInventoryFull", Value = 181)]
        ErrorMailInventoryFull = 181,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorMailBodyTooLong", Value = 182)]
        ErrorMailBodyTooLong = 182,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorMailInvalid", Value = 183)]
        ErrorMailInvalid = 183,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorMailNotAccepted", Value = 184)]
        ErrorMailNotAccepted = 184,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorMailAlreadyDeleted", Value = 185)]
        ErrorMailAlreadyDeleted = 185,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorUserUnknownPayMethod", Value = 187)]
        ErrorUserUnknownPayMethod = 187,
        /// <summary>
        /// Item failures start at 501 and quest failures at 700, which leaves unused numbers
        /// between the groups.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorItemCountInsufficient", Value = 501)]
        ErrorItemCountInsufficient = 501,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorItemInvalid", Value = 502)]
        ErrorItemInvalid = 502,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorQuestNotFound", Value = 700)]
        ErrorQuestNotFound = 700,
        [global::ProtoBuf.ProtoEnum(Name = @"ErrorQuestIncomplete", Value = 701)]
        ErrorQuestIncomplete = 701
    }
}
