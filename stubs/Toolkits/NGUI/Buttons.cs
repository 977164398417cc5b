// Stands in for NGUI's UIButtonColor, UIButton and UIEventTrigger. Nothing is drawn or hit-tested:
// a click comes from outside (ToolkitInput.Click, the player's `click`). A button runs its onClick
// list when it is enabled; a trigger runs onPress, then onRelease.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	public bool isEnabled
	{
		get { return enabled; }
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
}
