using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public enum GridViewDirection
{
    GridViewDirection_Vertical,
    GridViewDirection_Horizontal,
}

public interface IGridViewDataSourceDelegate
{
    int numberOfItems(GridView gridview);
    Vector2 gridViewDidCreateItemSize(GridView gridview);
    GridViewItem gridViewDidCreateItem(GridView gridview, int idx);
}

/// <summary>
/// offset is the cell's position in the grid, from the grid's top left corner.
/// </summary>
public interface IGridViewDelegate
{
    void gridViewItemDidClick(GridView gridview, GridViewItem cell, int idx, Vector2 offset);
    void gridViewItemDidLongPress(GridView gridview, GridViewItem cell, int idx);
    void gridViewDidUpdateCell(GridView gridview, GridViewItem cell, int idx, Vector2 offset);
}

/// <summary>
/// Lays out one cell per data source item from the top left corner, Column cells to a row.
/// Vertical grids fill row by row; horizontal ones fill column by column (Column still counts
/// the columns). reloadData hides the cells it shows and offers them back through dequeGridItem.
/// </summary>
public class GridView : MonoBehaviour
{
    private const float LONG_PRESS_TIME = 0.5f;

    private IGridViewDataSourceDelegate dataSource;
    private IGridViewDelegate gridDelegate;
    private readonly List<GridViewItem> cells = new List<GridViewItem>();
    private readonly Queue<GridViewItem> reusableCells = new Queue<GridViewItem>();

    public Vector2 paddingSize { get; set; }
    public GridViewDirection Direction { get; set; }
    public int Column { get; set; }
    public bool EnableAutoScroll { get; set; }

    public void setDataSourceDelegate(IGridViewDataSourceDelegate source)
    {
        dataSource = source;
    }

    public void setGridViewDelegate(IGridViewDelegate listener)
    {
        gridDelegate = listener;
    }

    /// <summary>
    /// The fade only draws, which nothing here does.
    /// </summary>
    public void setEdgeFadeing(bool fading)
    {
    }

    public Vector2 getViewSize()
    {
        return ((RectTransform)transform).rect.size;
    }

    public void setViewSize(Vector2 size)
    {
        ((RectTransform)transform).sizeDelta = size;
    }

    /// <summary>
    /// Null when no hidden cell is left.
    /// </summary>
    public GridViewItem dequeGridItem()
    {
        return reusableCells.Count > 0 ? reusableCells.Dequeue() : null;
    }

    public void reloadData()
    {
        // Nothing to lay out before a data source is set (a HUD given its data before its Start).
        if (dataSource == null)
        {
            return;
        }
        foreach (var cell in cells)
        {
            cell.gameObject.SetActive(false);
            reusableCells.Enqueue(cell);
        }
        cells.Clear();

        int count = dataSource.numberOfItems(this);
        int rows = (count + Column - 1) / Column;
        Vector2 size = dataSource.gridViewDidCreateItemSize(this);
        for (int i = 0; i < count; ++i)
        {
            var cell = dataSource.gridViewDidCreateItem(this, i);
            cell.idx = i;
            cell.grid = this;
            cells.Add(cell);

            bool vertical = Direction == GridViewDirection.GridViewDirection_Vertical;
            int column = vertical ? i % Column : i / rows;
            int row = vertical ? i / Column : i % rows;
            var rect = (RectTransform)cell.transform;
            rect.SetParent(transform, false);
            rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0f, 1f);
            rect.sizeDelta = size;
            rect.anchoredPosition = new Vector2(column * (size.x + paddingSize.x), -row * (size.y + paddingSize.y));
            cell.gameObject.SetActive(true);
            if (gridDelegate != null)
            {
                gridDelegate.gridViewDidUpdateCell(this, cell, i, rect.anchoredPosition);
            }
        }
    }

    internal void cellDidTouch(GridViewItem cell, float heldTime)
    {
        if (gridDelegate == null)
        {
            return;
        }
        if (heldTime >= LONG_PRESS_TIME)
        {
            gridDelegate.gridViewItemDidLongPress(this, cell, cell.idx);
        }
        else
        {
            gridDelegate.gridViewItemDidClick(this, cell, cell.idx, ((RectTransform)cell.transform).anchoredPosition);
        }
    }
}

/// <summary>
/// A cell of a GridView; a click on it, or a press held long, goes to the grid's delegate.
/// </summary>
public class GridViewItem : FENSALIXBaseObject, IPointerDownHandler, IPointerClickHandler
{
    public int idx;
    internal GridView grid;
    private float pressTime;

    public virtual void Awake()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressTime = Time.time;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (grid != null)
        {
            grid.cellDidTouch(this, Time.time - pressTime);
        }
    }
}
