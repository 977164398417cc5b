using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vertical list of any number of rows where only the rows in view hold a cell. Cells are copies
/// of TemplatePrefab, made as needed and given to another row when theirs leaves the view; the
/// cells in use are linked in row order through their UIInfiniteTableCellItem records. The view
/// is as high as the widget on this object (the screen without one).
/// </summary>
public class UIInfiniteTableView : MonoBehaviour {
    public delegate void deleRefreshCell(UIInfiniteTableCellItem cellItem, int index);
    public delegate float deleHeightForCell(int index);

    public GameObject TemplatePrefab;
    // Row height when no height delegate is given.
    public float CellHeight = 20f;
    // How fast an animated scroll closes in on its end; 0 jumps there at once.
    public float SpringPanelStrength = 8f;

    deleRefreshCell _refreshCell;
    deleHeightForCell _heightForCell;
    List<float> _heights = new List<float>();
    // Distance from the top of the list to the top of the view.
    float _scroll;
    float _scrollTarget;
    bool _springing;
    UIInfiniteTableCellItem _first;
    List<UIInfiniteTableCellItem> _freeItems = new List<UIInfiniteTableCellItem>();

    public void Init(int count, deleRefreshCell refreshCell, deleHeightForCell heightForCell) {
        // A template kept in the scene under the list is only copied, never shown itself.
        if(TemplatePrefab != null && TemplatePrefab.transform.parent == transform)
            TemplatePrefab.SetActive(false);

        _refreshCell = refreshCell;
        _heightForCell = heightForCell;
        while(_first != null)
            Release(_first);
        _heights.Clear();
        for(int i = 0; i < count; i++)
            _heights.Add(HeightAt(i));
        _scroll = 0f;
        _springing = false;
        Layout();
    }

    public void ResetPosition() {
        _scroll = 0f;
        _springing = false;
        Layout();
    }

    /// <summary>
    /// Adds one row at the end. Returns its cell, or null when the row is below the view.
    /// </summary>
    public UIInfiniteTableCellItem AddItemBack() {
        int index = _heights.Count;
        float top = TotalHeight();
        _heights.Add(HeightAt(index));
        if(top >= _scroll + ViewHeight)
            return null;
        Layout();
        for(var item = _first; item != null; item = (UIInfiniteTableCellItem)item.Next) {
            if(item.Index == index)
                return item;
        }
        return null;
    }

    public void ScrollToEnd(bool animated) {
        float end = Mathf.Max(0f, TotalHeight() - ViewHeight);
        if(animated && SpringPanelStrength > 0f) {
            _scrollTarget = end;
            _springing = true;
        }
        else {
            _scroll = end;
            _springing = false;
            Layout();
        }
    }

    /// <summary>
    /// Drops the first row; the rows after it move up one index and keep their cells.
    /// </summary>
    public void RemoveFirstDynamicItem() {
        if(_heights.Count == 0)
            return;
        float removed = _heights[0];
        _heights.RemoveAt(0);
        if(_first != null && _first.Index == 0)
            Release(_first);
        for(var item = _first; item != null; item = (UIInfiniteTableCellItem)item.Next)
            item.SetIndex(item.Index - 1);
        _scroll = Mathf.Max(0f, _scroll - removed);
        _scrollTarget = Mathf.Max(0f, _scrollTarget - removed);
        Layout();
    }

    void Update() {
        if(!_springing)
            return;
        _scroll += (_scrollTarget - _scroll) * Mathf.Clamp01(SpringPanelStrength * Time.deltaTime);
        if(Mathf.Abs(_scrollTarget - _scroll) < 0.5f) {
            _scroll = _scrollTarget;
            _springing = false;
        }
        Layout();
    }

    float ViewHeight {
        get {
            UIWidget widget = GetComponent<UIWidget>();
            return widget != null ? widget.height : Screen.height;
        }
    }

    float HeightAt(int index) {
        return _heightForCell != null ? _heightForCell(index) : CellHeight;
    }

    float TotalHeight() {
        float total = 0f;
        foreach(float h in _heights)
            total += h;
        return total;
    }

    // Gives a cell to each row in view and takes it from each row out of view, then places them.
    void Layout() {
        float bottom = _scroll + ViewHeight;
        float[] tops = new float[_heights.Count];
        float top = 0f;
        int firstRow = _heights.Count, lastRow = -1;
        for(int i = 0; i < _heights.Count; i++) {
            tops[i] = top;
            if(top + _heights[i] > _scroll && top < bottom) {
                firstRow = System.Math.Min(firstRow, i);
                lastRow = i;
            }
            top += _heights[i];
        }

        for(var item = _first; item != null; ) {
            var next = (UIInfiniteTableCellItem)item.Next;
            if(item.Index < firstRow || item.Index > lastRow)
                Release(item);
            item = next;
        }

        UIInfiniteTableCellItem prev = null;
        UIInfiniteTableCellItem cur = _first;
        for(int i = firstRow; i <= lastRow; i++) {
            if(cur != null && cur.Index == i) {
                prev = cur;
                cur = (UIInfiniteTableCellItem)cur.Next;
            }
            else {
                prev = Take(i, prev);
            }
            prev.Target.transform.localPosition = new Vector3(0f, _scroll - tops[i] - _heights[i] * 0.5f, 0f);
        }
    }

    // A free cell (or a new copy of the template) for the row, linked in after prev.
    UIInfiniteTableCellItem Take(int index, UIInfiniteTableCellItem prev) {
        UIInfiniteTableCellItem item;
        if(_freeItems.Count > 0) {
            item = _freeItems[_freeItems.Count - 1];
            _freeItems.RemoveAt(_freeItems.Count - 1);
        }
        else {
            item = new UIInfiniteTableCellItem();
            item.Target = NGUITools.AddChild(gameObject, TemplatePrefab);
            NGUITools.AddMissingComponent<UIInfiniteTableCell>(item.Target);
        }
        item.Target.SetActive(true);

        item.Prev = prev;
        item.Next = prev != null ? prev.Next : _first;
        if(item.Next != null)
            item.Next.Prev = item;
        if(prev != null)
            prev.Next = item;
        else
            _first = item;

        item.SetIndex(index);
        if(_refreshCell != null)
            _refreshCell(item, index);
        return item;
    }

    void Release(UIInfiniteTableCellItem item) {
        if(item.Prev != null)
            item.Prev.Next = item.Next;
        else
            _first = (UIInfiniteTableCellItem)item.Next;
        if(item.Next != null)
            item.Next.Prev = item.Prev;
        item.Prev = item.Next = null;
        item.Index = -1;
        item.Target.SetActive(false);
        _freeItems.Add(item);
    }
}
