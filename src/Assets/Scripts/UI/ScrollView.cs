using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A horizontal list of cells laid out CellsOffset apart inside content (cell i at x = i * CellsOffset).
/// Dragging moves the content; when the drag ends it snaps to the nearest cell and raises
/// OnIndexChange if that cell is a new one.
/// </summary>
public class ScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    #region Fields

    public RectTransform content;

    [SerializeField] private float snapDuration = 0.2f;

    private int activeIndex;

    public event Action<int> OnIndexChange;

    #endregion

    #region Properties

    public int Cells { get; set; }

    public float CellsOffset { get; set; }

    #endregion

    #region Methods

    public void SetActiveIndex(int index, bool animated = false)
    {
        activeIndex = Mathf.Clamp(index, 0, Mathf.Max(0, Cells - 1));
        float x = -activeIndex * CellsOffset;
        content.DOKill();
        if (animated)
        {
            content.DOLocalMoveX(x, snapDuration).SetEase(Ease.OutCubic);
        }
        else
        {
            Vector3 position = content.localPosition;
            position.x = x;
            content.localPosition = position;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        content.DOKill();
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 position = content.localPosition;
        position.x = Mathf.Clamp(position.x + eventData.delta.x, -Mathf.Max(0, Cells - 1) * CellsOffset, 0f);
        content.localPosition = position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        int previousIndex = activeIndex;
        int nearestIndex = CellsOffset > 0f ? Mathf.RoundToInt(-content.localPosition.x / CellsOffset) : 0;
        SetActiveIndex(nearestIndex, true);
        if (activeIndex != previousIndex && OnIndexChange != null)
        {
            OnIndexChange(activeIndex);
        }
    }

    #endregion
}
