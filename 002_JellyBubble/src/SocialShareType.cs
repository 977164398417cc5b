/// <summary>
/// Which share link Util.GetLinkUrl gives.
/// </summary>
public enum SocialShareType
{
	Common,
	Common2,
}

// EOF
