/*
 * Holds a user's gold, gem, max score and score, each inside an EncData wrapper, and exposes them
 * as plain properties that read and write through the wrapper's Value. The MsgUser constructor
 * copies those four fields, and the default constructor leaves them at zero.
 */
using Protocol;
using JellyBubble;

public class UserEncData
{
    EncData<ulong> _userGold = new EncData<ulong>(0);
    EncData<ulong> _userGem = new EncData<ulong>(0);
    EncData<uint> _userMaxScore = new EncData<uint>(0);
    EncData<uint> _userScore = new EncData<uint>(0);

    public UserEncData()
    {

    }

    public UserEncData(MsgUser user)
    {
        Gold = user.gold;
        Gem = user.gem;
        MaxScore = user.maxScore;
        Score = user.score;
    }

    public ulong Gold
    {
        get { return _userGold.Value; }
        set { _userGold.Value = value; }
    }

    public ulong Gem
    {
        get { return _userGem.Value; }
        set { _userGem.Value = value; }
    }

    public uint MaxScore
    {
        get { return _userMaxScore.Value; }
        set { _userMaxScore.Value = value; }
    }

    public uint Score
    {
        get { return _userScore.Value; }
        set { _userScore.Value = value; }
    }
}
