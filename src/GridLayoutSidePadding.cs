using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Automatically adds padding to the grid layout to align it with its parent.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class GridLayoutSidePadding : MonoBehaviour
{
    [SerializeField] private bool padLeft = true; // should pad the left side
    [SerializeField] private bool padRight = true; // should pad the right side
    [SerializeField] private bool padTop = false; // should pad the top
    [SerializeField] private bool padBottom = false; // should pad the bottom

    private GridLayoutGroup _groupCache; // Grid Layout cache
    private Vector2 screenSize = -Vector2.one; // current screen size cache
    private Vector2 cellSize = -Vector2.one; // current cell size cache

    /// <summary>
    /// Assumes the parent is a RectTransform; otherwise the cast gives null and this throws.
    /// </summary>
    private Vector2 parentRectSize { get { return (transform.parent as RectTransform).rect.size; } }
    private GridLayoutGroup group
    {
        get
        {
            if (_groupCache == null)
            {
                _groupCache = GetComponent<GridLayoutGroup>();
            }

            return _groupCache;
        }
    }

    void Update()
    {
        // Recomputed only when screen or cell size changes; parent resizes for other reasons are
        // not picked up.
        if (Screen.width != screenSize.x || Screen.height != screenSize.y || cellSize != group.cellSize)
        {
            screenSize = new Vector2(Screen.width, Screen.height);
            cellSize = group.cellSize;

            // Padding that centers one cell in the parent: parent 800 wide, cell 200 gives 800*0.5
            // - 100 = 300 per side.
            int leftRight = Mathf.RoundToInt(parentRectSize.x * 0.5f - cellSize.x * 0.5f);
            int topBottom = Mathf.RoundToInt(parentRectSize.y * 0.5f - cellSize.y * 0.5f);

            if (padLeft)
                group.padding.left = leftRight;
            if (padRight)
                group.padding.right = leftRight;
            if (padTop)
                group.padding.top = topBottom;
            if (padBottom)
                group.padding.bottom = topBottom;
        }
    }
}
