/// <summary>
/// Indices the in-game UI shares with the game's rules.
/// </summary>
public class MainLogic
{
	/// <summary>
	/// The bubble letters in the order of their UserStat flags (BubbleJ shifted left by the index)
	/// and of the Bubble_J..Bubble_Y object types.
	/// </summary>
	public enum BubbleIdx
	{
		J,
		E,
		L_L,
		L_R,
		Y,
		Max,
	}
	
	/// <summary>
	/// Max is the number of HP slots on the top bar (HP1..HP4); the last one shows only when the
	/// life deck goes past the basic count.
	/// </summary>
	public enum PlayerStartDeckNum
	{
		Max = 4,
	}
}

// EOF
