/*
 * Holds a shared button style and pushes it to every InterfaceButton below this object through
 * ApplyStyle, either from the context menu or, while running in the editor, automatically whenever
 * Update sees a field differ from its last applied copy.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class InterfaceStyle : MonoBehaviour
{

    [Header("Don't forget to hit apply!")]
    public Color backgroundColor = new Color(255f / 255, 219f / 255, 19f / 255);
    public Color shadowColor = new Color(168f / 255, 138f / 255, 0);
    public Color outlineColor;
    public Color contentColor = new Color(128f / 255, 66f / 255, 0);
    public int height = 60;
    public int shadowLength = 5;
    public Vector2 outlineDistance;
    public int buttonFontSize = 20;

    /// <summary>
    /// Last-applied copies of the style fields; outlineColor and outlineDistance have none, so
    /// changing only those does not trigger an apply.
    /// </summary>
    private Color prevBackgroundColor;
    private Color prevShadowColor;
    private Color prevContentColor;
    private int prevHeight;
    private int prevShadowLenght;
    private int prevButtonFontSize = 20;

    void Start()
    {
        // Seeded at Start so Update applies nothing until a value changes.
        prevBackgroundColor = backgroundColor;
        prevShadowColor = shadowColor;
        prevContentColor = contentColor;
        prevHeight = height;
        prevShadowLenght = shadowLength;
        prevButtonFontSize = buttonFontSize;

        // Outside the editor Update is turned off, so the style only follows field edits live in
        // the editor; ApplyStyle can still be called directly.
        if (!Application.isEditor)
        {
            enabled = false;
        }
    }

    void Update()
    {
        bool shouldApply = false;
        if (prevBackgroundColor != backgroundColor)
        {
            prevBackgroundColor = backgroundColor;
            shouldApply = true;
        }

        if (prevShadowColor != shadowColor)
        {
            prevShadowColor = shadowColor;
            shouldApply = true;
        }

        if (prevContentColor != contentColor)
        {
            prevContentColor = contentColor;
            shouldApply = true;
        }

        if (prevHeight != height)
        {
            prevHeight = height;
            shouldApply = true;
        }

        if (prevShadowLenght != shadowLength)
        {
            prevShadowLenght = shadowLength;
            shouldApply = true;
        }

        if (prevButtonFontSize != buttonFontSize)
        {
            prevButtonFontSize = buttonFontSize;
            shouldApply = true;
        }

        // Several fields changed in one frame lead to a single apply.
        if (shouldApply)
        {
            ApplyStyle();
        }
    }

    [ContextMenu("Apply Style")]
    public void ApplyStyle()
    {
        var buttons = GetComponentsInChildren<InterfaceButton>();

        foreach (var button in buttons)
        {
            button.Refresh(this);
        }
    }
}
