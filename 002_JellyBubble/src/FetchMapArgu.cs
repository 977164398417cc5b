/// <summary>
/// What MapManager's FetchMap coroutine is started with: the scroll direction and whether fever is on.
/// </summary>
public class FetchMapArgu
{
	public bool isGoingUp;
	public bool isFeverOn;
	
	public FetchMapArgu(bool goingUp, bool feverOn)
	{
		isGoingUp = goingUp;
		isFeverOn = feverOn;
	}
}

// EOF
