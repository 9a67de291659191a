/*
 * Keeps a button's look in step with its Button.interactable flag. Awake records the shadow,
 * background and one content colour, Update compares the flag with a cached copy each frame, and
 * SetInteractable repaints the button and its child images and texts in the recorded colours or
 * their grayscale versions. Refresh separately pushes an InterfaceStyle onto the button, but only
 * when enforceStyle is on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Image), typeof(Shadow), typeof(LayoutElement))]
public class InterfaceButton : MonoBehaviour
{
    public bool enforceStyle = false;
    /// <summary>
    /// Cached copy of Button.interactable; it starts true in Awake, so a button that begins
    /// disabled is grayed on the first Update.
    /// </summary>
    private bool interactable;
    private Button button;
    private Shadow shadow;
    private Image image;
    private Color shadowColor;
    private Color backgroundColor;
    private Vector2 shadowLength;
    private Color contentColor;

    // Use this for initialization
    void Awake()
    {
        shadow = GetComponent<Shadow>();
        image = GetComponent<Image>();
        button = GetComponent<Button>();

        shadowColor = shadow.effectColor;
        shadowLength = shadow.effectDistance;
        backgroundColor = image.color;
        interactable = true;

        // The content colour comes from the first child Image other than the button's own, then is
        // overwritten by the first such text if there is one, so a text colour wins over an image
        // colour.
        var images = GetComponentsInChildren<Image>();

        foreach (var img in images)
        {
            // GetComponentsInChildren also returns components on this object itself, hence the
            // skip.
            if (img.gameObject == gameObject)
            {
                continue;
            }

            contentColor = img.color;
            break;
        }
        var texts = GetComponentsInChildren<TextMeshProUGUI>();

        foreach (var text in texts)
        {
            if (text.gameObject == gameObject)
            {
                continue;
            }

            contentColor = text.color;
            break;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (button.interactable != interactable)
        {
            SetInteractable();
        }
    }

    private void SetInteractable()
    {
        interactable = button.interactable;

        if (button.interactable)
        {
            shadow.effectColor = shadowColor;
            shadow.effectDistance = shadowLength;
            image.color = backgroundColor;

            // Every child image and text gets the single recorded content colour, so children that
            // started in different colours end up alike after the first toggle.
            var images = GetComponentsInChildren<Image>();

            foreach (var img in images)
            {
                if (img.gameObject == gameObject)
                {
                    continue;
                }

                img.color = contentColor;
            }
            var texts = GetComponentsInChildren<TextMeshProUGUI>();

            foreach (var text in texts)
            {
                if (text.gameObject == gameObject)
                {
                    continue;
                }

                text.color = contentColor;
            }
        }
        else
        {
            shadow.effectColor = MitabexHelper.Grayscale(shadowColor);
            // The distance is restored unchanged in both states; only colours differ.
            shadow.effectDistance = shadowLength;
            image.color = MitabexHelper.Grayscale(backgroundColor);

            var images = GetComponentsInChildren<Image>();

            foreach (var img in images)
            {
                if (img.gameObject == gameObject)
                {
                    continue;
                }

                img.color = MitabexHelper.Grayscale(contentColor);
            }
            var texts = GetComponentsInChildren<TextMeshProUGUI>();

            foreach (var text in texts)
            {
                if (text.gameObject == gameObject)
                {
                    continue;
                }
                text.color = MitabexHelper.Grayscale(contentColor);
            }
        }
    }

    /// <summary>
    /// Called by InterfaceStyle.ApplyStyle. It does not update the colours recorded in Awake, and
    /// the next interactable change repaints with those recorded colours.
    /// </summary>
    public void Refresh(InterfaceStyle style)
    {
        if (enforceStyle)
        {
            var shadow = GetComponent<Shadow>() == null ? gameObject.AddComponent<Shadow>() : GetComponent<Shadow>();

            shadow.effectColor = style.shadowColor;
            // The shadow is offset straight down, so a shadowLength of 5 gives (0, -5).
            shadow.effectDistance = new Vector2(0, -style.shadowLength);

            var image = GetComponent<Image>();

            image.color = style.backgroundColor;
            var images = GetComponentsInChildren<Image>();

            foreach (var img in images)
            {
                if (img.gameObject == gameObject)
                {
                    continue;
                }

                img.color = style.contentColor;
            }
            var texts = GetComponentsInChildren<TextMeshProUGUI>();

            foreach (var text in texts)
            {
                if (text.gameObject == gameObject)
                {
                    continue;
                }

                text.color = style.contentColor;
                text.fontSize = style.buttonFontSize;
            }

            // Sets the height the layout prefers, 60 with the style's default.
            GetComponent<LayoutElement>().preferredHeight = style.height;
        }
    }
}
