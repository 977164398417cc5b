/*
 * A list entry for a table whose Index stays -1 until assigned. When the index changes and a
 * Target is set, SetIndex points that Target's cell back at this entry.
 */
using UnityEngine;

public class UIInfiniteTableCellItem : UIInfiniteTableCellItemBase {
    public int Index;
    public GameObject Target;

    public UIInfiniteTableCellItem() {
        this.Index = -1;
        this.Target = null;
    }

    public void SetIndex(int index) {
        if(this.Index != index) {
            this.Index = index;
            if(this.Target != null) {
                var cell = this.Target.GetComponent<UIInfiniteTableCell>();
                cell.ListItem = this;
            }
        }
    }
}
