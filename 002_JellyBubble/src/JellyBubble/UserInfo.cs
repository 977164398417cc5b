namespace JellyBubble
{
    /// <summary>
    /// The chat's own user: the name and id sent on join, the grade sent with each message, and the
    /// channel joined (0: none yet, the server picks one on the next join).
    /// </summary>
    public class UserInfo
    {
        public string userName;
        public int userId;
        public int userGrade;
        public int currChannel;

        public UserInfo(string name)
        {
            userName = name;
        }

        public void Set(string name, int id, int grade)
        {
            userName = name;
            userId = id;
            userGrade = grade;
        }
    }
}
