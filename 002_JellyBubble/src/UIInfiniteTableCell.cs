using UnityEngine;

/// <summary>
/// Lets a cell GameObject find its list item.
/// </summary>
public class UIInfiniteTableCell : MonoBehaviour {
    public UIInfiniteTableCellItem ListItem;
    // Use this for initialization
    void Start () {
	
    }
	
    // Update is called once per frame
    void Update () {
	
    }
}
