/// <summary>
/// Holds one ranking entry: the user name, score and sync flag, plus a callback that takes a
/// comment flag, the name and the score. The default constructor leaves the name empty, the score
/// zero, the entry unsynced and no callback; the other constructor and Set assign all four
/// together.
/// </summary>
public class IRankData 
{
    public delegate void deleSetRankComplete(bool bNeedComment, string userName, uint score);

    public string userName;
    public uint gainScore;
    public bool isSync;

    public deleSetRankComplete OnCompleteRank;

    public IRankData()
    {
        this.userName = string.Empty;
        this.gainScore = 0;
        this.isSync = false;
        this.OnCompleteRank = null;
    }

    public IRankData(string _userName, uint _score, bool _isSync, deleSetRankComplete _OnComplete)
    {
        this.userName = _userName;
        this.gainScore = _score;
        this.isSync = _isSync;
        this.OnCompleteRank = _OnComplete;
    }

    public void Set(string _userName, uint _score, bool _isSync, deleSetRankComplete _OnComplete)
    {
        this.userName = _userName;
        this.gainScore = _score;
        this.isSync = _isSync;
        this.OnCompleteRank = _OnComplete;
    }
}
