using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Automatically switches between Horizontal Layout Group and Vertical Layout Group depending on the aspect ratio.
/// </summary>
[ExecuteInEditMode]
public class AutoLayoutSelecter : UIBehaviour
{
    [SerializeField] private RectOffset padding; // the padding of the new layout group
    [SerializeField] private Vector2 spacing; // the spacing of the new layout group
    [SerializeField] private bool childForceExpandWidth = false; // should the elements of the new layout group expand in width
    [SerializeField] private bool childForceExpandHeight = false; // should the elements of the new layout group expand in height
    [SerializeField] private TextAnchor childAlignment; // the alignment of the elements of the new layout group
    /// <summary>
    /// With false, landscape gives horizontal and portrait gives vertical; true swaps the two.
    /// </summary>
    [SerializeField] private bool reverseLayout = false; // should show inverted layout, example: Horizontal when portrait, Vertical when landscape

    private HorizontalOrVerticalLayoutGroup currentLayoutGroup; // Cache of the current Layout Group
    private bool isVertical; // flag for current layout group

    /// <summary>
    /// Called when the script is loaded, checks the current orientation of screen
    /// </summary>
    protected override void Awake()
    {
        // Reads the existing group first so isVertical matches the scene and the startup check
        // does not swap it needlessly.
        GetLayoutGroup();
        CheckOrientation();
    }

    /// <summary>
    /// Called when the rect transform changes updates layout
    /// </summary>
    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        CheckOrientation();
    }

    /// <summary>
    /// Called to check orientation
    /// </summary>
    void CheckOrientation()
    {
        // Coroutines need an active object in play mode; an inactive object skips the check until
        // its next rect change.
        IEnumerator checkRoutine = CheckOrientationCoroutine();
        if (Application.isPlaying)
        {
            if(gameObject.activeInHierarchy)
                StartCoroutine(checkRoutine);
        }
        else
        {
            // Don't run coroutines in Edit mode
            while (checkRoutine.MoveNext()) { }
        }
    }

    /// <summary>
    /// Checks orientation state and swaps layout groups if needed
    /// </summary>
    IEnumerator CheckOrientationCoroutine()
    {
        // A square screen counts as landscape, so it keeps its layout like any other.
        if (currentLayoutGroup == null)
            yield break;

        // if in landscape, and an horizontal layout group - or the opposite, stop here
        if (Screen.width >= Screen.height && (reverseLayout ? isVertical : !isVertical))
            yield break;

        // if in portrait, and a vertical layout group - or the opposite, stop here
        if (Screen.height > Screen.width && (reverseLayout ? !isVertical : isVertical))
            yield break;

        // if we are here, we need to swap layout groups
        isVertical = !isVertical;

        // destroy old layout group
        if (Application.isPlaying)
        {
            Destroy(currentLayoutGroup);
            // Destroy takes effect at the end of the frame, and Unity refuses a second layout
            // group while the old one remains, so creation waits a frame.
            yield return null; // We need to wait until the end of the frame to create the new layout group
        }
        else
        {
            // Edit mode has no deferred Destroy, so the group goes immediately and the new one can
            // be added right away.
            DestroyImmediate(currentLayoutGroup);
        }

        // Clearing the cache makes GetLayoutGroup create a group of the flipped type instead of
        // finding the old one.
        currentLayoutGroup = null;
        GetLayoutGroup();
    }

    /// <summary>
    /// Gets the layout group on the gameobject.
    /// </summary>
    void GetLayoutGroup()
    {
        // try and find an existing layout group
        if (currentLayoutGroup == null)
        {
            currentLayoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
            if (currentLayoutGroup == null)
            {
                CreateLayoutGroup();
            }
        }

        if (currentLayoutGroup == null)
        {
            Debug.LogError("Can not find LayoutGroup!");
            return;
        }

        // Here we need to figure out which type of layout we are currently using. We don't want to scramble the layouts on startup... do we?
        isVertical = currentLayoutGroup is VerticalLayoutGroup;
    }

    /// <summary>
    /// Creates a layout group on the gameobject.
    /// </summary>
    void CreateLayoutGroup()
    {
        // isVertical has already been flipped by the caller, so this builds the new orientation.
        if (isVertical)
            currentLayoutGroup = gameObject.AddComponent<VerticalLayoutGroup>();
        else
            currentLayoutGroup = gameObject.AddComponent<HorizontalLayoutGroup>();

        if (currentLayoutGroup == null)
        {
            Debug.LogError("Can not create LayoutGroup!");
            return;
        }

        // Assigns the same RectOffset instance, so the serialized padding and the group share one
        // object.
        currentLayoutGroup.padding = padding;
        currentLayoutGroup.childForceExpandWidth = childForceExpandWidth;
        currentLayoutGroup.childForceExpandHeight = childForceExpandHeight;
        currentLayoutGroup.childAlignment = childAlignment;
        // A single spacing value is used along the active axis: y for vertical, x for horizontal.
        currentLayoutGroup.spacing = isVertical ? spacing.y : spacing.x;
    }
}
