/*
 * A doubly linked list node whose Prev and Next both start as null.
 */
using UnityEngine;

public class UIInfiniteTableCellItemBase {
    public UIInfiniteTableCellItemBase Prev;
    public UIInfiniteTableCellItemBase Next;

    public UIInfiniteTableCellItemBase() {
        this.Prev = this.Next = null;
    }
}
