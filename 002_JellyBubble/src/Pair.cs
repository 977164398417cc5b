/// <summary>
/// Two values kept together; either can be set after the pair is made.
/// </summary>
public class Pair<T1, T2>
{
	public T1 First;
	public T2 Second;
}

// EOF
