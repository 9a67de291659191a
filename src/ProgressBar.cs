/*
 * Shows a value from 0 to 1 by setting the width of the first child to Mathf.Lerp(minWidth,
 * maxWidth, value), where maxWidth follows this object's own rect width. For example, minWidth 10,
 * maxWidth 200 and value 0.5 give a width of 105. Awake finds the bar and resets the value, and
 * later changes to the rect size update maxWidth and redraw the bar.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasRenderer))]
public class ProgressBar : UIBehaviour {
    private RectTransform rectTransform {
        get {
            // Strange c# things happening here
            if (this == null) {
                return null;
            }
            if (_rt == null) {
                _rt = GetComponent<RectTransform>();
            }
            return _rt;
        }
    }
    private RectTransform _rt;
    public float value {
        get {
            return _value;
        }
        set {
            // Out-of-range input is clamped, e.g. 1.5 becomes 1 and -0.2 becomes 0.
            _value = Mathf.Clamp01(value);
            Refresh();
        }
    }
    private float _value;
    [SerializeField]
    private float minWidth = 10;

    private RectTransform bar;
    private float maxWidth;

    protected override void Awake() {
        base.Awake();
        // The child's transform is cast to RectTransform, so the first child has to be a UI
        // object.
        bar = transform.childCount > 0 ? (RectTransform)transform.GetChild(0) : null;
        if (bar == null) {
            Debug.LogError("HEY! " + this + " is missing child!");
            return;
        }
        // The value is reset before maxWidth is read; with a value of 0 the bar width is minWidth,
        // whatever maxWidth is.
        value = 0;
        maxWidth = rectTransform.rect.width;
    }

    private void Refresh() {
        if (rectTransform == null || bar == null) {
            return;
        }
        bar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(minWidth, maxWidth, value));
    }

    protected override void OnRectTransformDimensionsChange() {
        base.OnRectTransformDimensionsChange();
        if (maxWidth != rectTransform.rect.width) {
            maxWidth = rectTransform.rect.width;
            Refresh();
        }
    }
}
