/*
 * A Unity UI Button that builds and keeps its own child hierarchy: a sliced background Image on
 * the root, a "Foreground" container with a horizontal layout holding an icon Image and a
 * LootyText, and a "Notice" Image added when needed, all styled from the serialized fields and
 * from InterfaceManager sprites, colors and text sizes. Most property setters store their value
 * and call Refresh. Refresh stops early while inactive or when no InterfaceManager exists;
 * otherwise it calls RebuildIfNeeded, which either recovers references from existing children or
 * destroys and recreates them, and then reapplies text, icon, colors, notice and visibility.
 * Selection-state changes reach RefreshStateUI through DoStateTransition, which shifts the
 * foreground vertically and sets the group alpha, either at once or through a CoAnimator lerp.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;

/// <summary>
/// Awake reads both required components, and RebuildIfNeeded adds them again if they are still
/// missing.
/// </summary>
[RequireComponent(typeof(LayoutElement), typeof(CanvasGroup))]
public class LootyButton : Button {

    public string UnlocalizedTitle {
        get {
            return unlocalizedTitle;
        }
        set {
            unlocalizedTitle = value;
            Refresh(false);
        }
    }

    public string LocalizationID {
        get {
            return localizationID;
        }
        set {
            localizationID = value;
            // Before Awake, or while inactive, the text is not built yet: Refresh gives it the ID then.
            if (LootyText != null) {
                LootyText.LocalizationID = value;
            }
        }
    }

    public Sprite IconSprite {
        get {
            return iconSprite;
        }
        set {
            // Refresh is skipped when the same sprite is assigned again.
            if (iconSprite != value) {
                iconSprite = value;
                Refresh(false);
            }
        }
    }

    public float IconSize {
        get {
            return iconSize;
        }
        set {
            iconSize = value;
            Refresh(false);
        }
    }

    public LootyTextSize TextSize {
        get {
            return textSize;
        }
        set {
            textSize = value;
            Refresh(false);
        }
    }

    public InterfaceScreenType TransitionToScreenType {
        get {
            return transitionToScreenType;
        }
        set {
            transitionToScreenType = value;
            Refresh(false);
        }
    }

    public bool Transparent {
        get {
            return transparent;
        }
        set {
            transparent = value;
            Refresh(false);
        }
    }

    public Sprite CustomSprite {
        get {
            return customSprite;
        }
        set {
            customSprite = value;
            Refresh(false);
        }
    }

    public bool DarkColorForTransparent {
        get {
            return darkColorForTransparent;
        }
        set {
            darkColorForTransparent = value;
            Refresh(false);
        }
    }

    /// <summary>
    /// Refresh hides the whole button through the canvas group while this is set, and
    /// RefreshStateUI hides it again after every state change.
    /// </summary>
    public bool disabledAndHidden {
        get {
            return m_DisabledAndHidden;
        }
        set {
            m_DisabledAndHidden = value;
            Refresh(false);
        }
    }

    public bool ShowNotice {
        get {
            return showNotice;
        }
        set {
            // Refresh runs only on a real change, so a notice that is already built is not touched
            // by repeated sets.
            if (showNotice != value) {
                showNotice = value;
                Refresh(false);
            }
        }
    }

    public RectTransform rectTransform { get; private set; }

    public LayoutElement layoutElement { get; private set; }

    public CanvasGroup canvasGroup { get; private set; }

    /// <summary>
    /// Only the title and icon are checked: a transparent button with neither counts as invisible,
    /// and RefreshStateUI then skips every state change for it.
    /// </summary>
    public bool invisible {
        get {
            return transparent && string.IsNullOrEmpty(unlocalizedTitle) && iconSprite == null;
        }
    }

    /// <summary>The title to display on the button. May be localized to another language.</summary>
    [SerializeField, FormerlySerializedAs("title")]
    private string
        unlocalizedTitle = "Button";
    /// <summary>ID used for localization. If string.Empty, no localization is added to this text item. Assign 
    /// this field while the game is not playing to preview localization.</summary>
    [SerializeField]
    private string
        localizationID = string.Empty;

    /// <summary>Optional image displayed on the button, alongside text.</summary>
    [SerializeField]
    private Sprite
        iconSprite;
    /// <summary>Size of the icon, if applicable.</summary>
    [SerializeField]
    private float
        iconSize = 30;
    /// <summary>Size preset for the text in the button.</summary>
    [SerializeField]
    private LootyTextSize
        textSize = LootyTextSize.Normal;

    /// <summary>Assign to prefer animating to a specified UI screen. Will persist if the button
    /// ever becomes active again.</summary>
    [SerializeField]
    private InterfaceScreenType
        transitionToScreenType;
    /// <summary>True if this button has no background behind the foreground options. When transparent,
    /// the button will use an inverse color scheme.</summary>
    [SerializeField]
    private bool
        transparent;
    /// <summary>If set, will be used instead of the background sprite that comes from 
    /// Singleton<InterfaceManager>.Instance.backgroundSprite, and is used in the foreground none option panel graphic.</summary>
    [SerializeField]
    private Sprite
        customSprite;
    [SerializeField]
    private Sprite
        customForeground;
    /// <summary>
    /// When the button is transparent and this is false, the icon and text use lightColor; in every
    /// other case they use darkColor.
    /// </summary>
    [SerializeField]
    private bool
        darkColorForTransparent = false;

    /// <summary>Button hidden from navigation with a "Notice" graphic added. The layout is kept exactly the same.</summary>
    [SerializeField]
    private bool
        m_DisabledAndHidden;
    /// <summary>Shows an unlocalized notice, typically a "!" or the likes.</summary>
    [SerializeField]
    private bool
        showNotice;

    // Runtime objects
    protected RectTransform
        foregroundContainer;
    protected LayoutElement
        textLayoutElement;
    protected Image
        icon;
    protected LayoutElement
        iconLayoutElement;
    protected Image
        background;
    protected Image
        foreground;
    /// <summary>
    /// Created lazily by Refresh the first time ShowNotice is true, then reused; a rebuild sets it
    /// back to null, since the old notice was destroyed along with the other children.
    /// </summary>
    protected Image
        notice;
    /// <summary>Used by the coanimator for animation. This animates whatever values happen to be on this button.</summary>
    protected string
        id = Guid.NewGuid().ToString();

    /// <summary>Text field to display on this button, if it has text. Returns null if this button has no
    /// text object in its hierarchy.</summary>
    public LootyText LootyText { get; private set; }

    /// <summary>
    /// Awake sets Transition.None so the base Selectable applies no color or sprite tint of its
    /// own, leaving all state visuals to RefreshStateUI. In play mode the Refresh call forces a
    /// full rebuild; in edit mode it first tries to recover the existing children.
    /// </summary>
    protected override void Awake() {
        rectTransform = GetComponent<RectTransform>();
        transition = Transition.None;
        canvasGroup = GetComponent<CanvasGroup>();
        layoutElement = GetComponent<LayoutElement>();

        // Disable highlight with touch input enabled
        if (LootyEnvironment.usesTouchInput) {
            // Navigation is a struct, so it has to be copied, changed and assigned back.
            Navigation n = navigation;
            n.mode = Navigation.Mode.None;
            navigation = n;
        }

        // Force a reset in case we accidentally save exploded button setups
        Refresh(Application.isPlaying);

        base.Awake();
    }

    /// <summary>
    /// Cancels any CoAnimator entries registered under this button's id with the " col" and " pos"
    /// suffixes.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        CoAnimator.CancelAnimation(id + " col");
        CoAnimator.CancelAnimation(id + " pos");
    }

    /// <summary>
    /// Selectable calls this whenever the selection state changes. The early return covers calls
    /// made before RebuildIfNeeded has built the foreground. The press sound plays each time the
    /// Pressed state is entered, including with instant set.
    /// </summary>
    protected override void DoStateTransition(Selectable.SelectionState state, bool instant) {
        base.DoStateTransition(state, instant);
        if (foregroundContainer == null) {
            return;
        }

        RefreshStateUI(instant);

        if (state == Selectable.SelectionState.Pressed)
            Singleton<InterfaceSoundsList>.Instance.buttonPressed.Play();
    }

    /// <summary>
    /// Only the references that Refresh and RefreshStateUI use directly are checked; notice is
    /// optional and canvasGroup is handled on its own.
    /// </summary>
    private bool IsAnythingNull() {
        return foregroundContainer == null || background == null || foreground == null || icon == null ||
            iconLayoutElement == null || LootyText == null || textLayoutElement == null;
    }

    /// <summary>
    /// Without a forced reset, missing references are first recovered from the existing children;
    /// if that leaves any of them null, or if there is no foreground container, or if a reset is
    /// forced, every child is destroyed and the hierarchy is created again.
    /// </summary>
    private void RebuildIfNeeded(bool enforceReset) {
        InterfaceManager interfaceManager = Singleton<InterfaceManager>.Instance;

        // Restore rect transform if deleted
        if (rectTransform == null) {
            rectTransform = GetComponent<RectTransform>();
        }

        // Attempt recovery from prefab / LevelRewardScreen. This should never happen out of the box.
        if (!enforceReset && IsAnythingNull() && transform.childCount > 0) {
            // Recovery expects the layout that the rebuild path creates: the Foreground at child
            // index 0, with the Icon at index 0 and the Text at index 1 under it, and the
            // background Image on the button itself.
            foregroundContainer = transform.GetChild(0).GetComponent<RectTransform>();
            background = GetComponent<Image>();
            foreground = transform.GetChild(0).GetComponent<Image>();
            icon = transform.GetChild(0).GetChild(0).GetComponent<Image>();
            iconLayoutElement = icon.GetComponent<LayoutElement>();
            LootyText = transform.GetChild(0).GetChild(1).GetComponent<LootyText>();
            // A missing LootyText is logged, and the check below rebuilds the hierarchy.
            if (LootyText == null) {
                Debug.LogError("here " + this, this);
            }
            textLayoutElement = LootyText != null ? LootyText.GetComponent<LayoutElement>() : null;

            MitabexHelper.SetLayerRecursively(this, LayerMask.NameToLayer("UI"));

            // A partial recovery turns into a full rebuild.
            if (IsAnythingNull()) {
                enforceReset = true;
            }
        }

        // Add group for animation
        if (canvasGroup == null) {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        if (canvasGroup == null) {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        if (layoutElement == null) {
            layoutElement = GetComponent<LayoutElement>();
        }
        if (layoutElement == null) {
            layoutElement = gameObject.AddComponent<LayoutElement>();
        }

        // All existing children are destroyed first, so the rebuild always starts from an empty
        // hierarchy; play mode and edit mode use separate helper calls for this.
        if (foregroundContainer == null || enforceReset) { // Enforce reset is for in editor

            // Clear
            if (Application.isPlaying) {
                MitabexHelper.DestroyChildren(this);
            } else {
                MitabexHelper.DestroyChildrenImmediately(this);
            }

            // Background
            background = GetComponent<Image>();
            if (background == null) {
                background = gameObject.AddComponent<Image>();
            }
            background.sprite = CustomSprite != null ? CustomSprite : interfaceManager.backgroundSprite;
            background.type = Image.Type.Sliced;
            // The background is the light color pulled halfway toward black, e.g. a lightColor of
            // (1, 1, 1) gives (0.5, 0.5, 0.5), which shows as a darker edge below the raised
            // foreground.
            background.color = Color.Lerp(interfaceManager.lightColor, Color.black, 0.5f);

            // Create needed children
            foregroundContainer = new GameObject("Foreground", new Type[] { typeof(RectTransform), typeof(Image), typeof(HorizontalLayoutGroup) }).GetComponent<RectTransform>();
            foregroundContainer.SetParent(transform, false);
            // Setup rects
            foregroundContainer.pivot = Vector2.one * 0.5f;
            foregroundContainer.offsetMin = Vector2.zero;
            foregroundContainer.offsetMax = Vector2.zero;
            foregroundContainer.anchorMin = Vector2.zero;
            foregroundContainer.anchorMax = Vector2.one;
            // The starting height of 6 matches the Normal offset in RefreshStateUI, so a new
            // opaque button begins in its resting position; a transparent one starts at 0.
            foregroundContainer.anchoredPosition3D = Vector2.up * 6f * (!transparent ? 1 : 0);
            var layoutGroup = foregroundContainer.GetComponent<HorizontalLayoutGroup>();
            layoutGroup.spacing = 5f;
            layoutGroup.childAlignment = TextAnchor.MiddleCenter;
            // With force-expand off, children keep their preferred sizes, so the icon stays
            // iconSize square and the row is centered by childAlignment.
            layoutGroup.childForceExpandHeight = false;
            layoutGroup.childForceExpandWidth = false;
            foreground = foregroundContainer.GetComponent<Image>();
            foreground.sprite = CustomSprite != null ? CustomSprite : interfaceManager.backgroundSprite;
            foreground.type = Image.Type.Sliced;
            foreground.color = interfaceManager.lightColor;
            icon = new GameObject("Icon", new Type[] { typeof(Image), typeof(LayoutElement) }).GetComponent<Image>();
            icon.rectTransform.SetParent(foregroundContainer, false);
            icon.GetComponent<Image>().sprite = iconSprite;
            icon.raycastTarget = false;
            // Transparent buttons have no colored foreground behind them, so the icon switches to
            // the light color unless DarkColorForTransparent asks for the dark one.
            icon.color = Transparent && !DarkColorForTransparent ? interfaceManager.lightColor : interfaceManager.darkColor;
            iconLayoutElement = icon.GetComponent<LayoutElement>();
            iconLayoutElement.preferredHeight = iconSize;
            iconLayoutElement.preferredWidth = iconSize;
            LootyText = new GameObject("Text", new Type[] { typeof(LootyText), typeof(LayoutElement) }).GetComponent<LootyText>();
            LootyText.transform.SetParent(foregroundContainer, false);
            LootyText.TextMesh.color = Transparent && !DarkColorForTransparent ? interfaceManager.lightColor : interfaceManager.darkColor;
            notice = null;

            textLayoutElement = LootyText.GetComponent<LayoutElement>();

            // The UI layer is set after every child exists, so the new objects receive it too.
            MitabexHelper.SetLayerRecursively(this, LayerMask.NameToLayer("UI"));
        }

        // RebuildIfNeeded returns nothing, so Refresh carries on after these warnings.
        if (foregroundContainer == null) {
            Debug.LogWarning("Foreground container was null for Looty Button! " + this, this);
            return;
        }

        if (rectTransform == null) {
            Debug.LogWarning("Rect transform was null for Looty Button! " + this, this);
            return;
        }
    }

    /// <summary>Refreshes the UI layout with all of the current properties.</summary>
    public void Refresh(bool enforceReset = false) {
        // Values set while the button is inactive are stored but not shown until a later Refresh.
        if (!IsActive()) {
            return; // Prevent null references on initialization
        }
        
        InterfaceManager interfaceManager = Singleton<InterfaceManager>.Instance;
        // The Unity object bool test also treats a destroyed InterfaceManager as missing.
        if (!interfaceManager) {
            Debug.LogWarning("LootyButton could not find InterfaceManager, ignoring this refresh.");
            return;
        }

        RebuildIfNeeded(enforceReset);

        // Text
        if (!string.IsNullOrEmpty(localizationID)) {
            // A localization ID takes precedence over the title. In edit mode the ID itself is
            // shown as a preview, with underscores turned into spaces, e.g. "MAIN_MENU" displays
            // as "MAIN MENU".
            LootyText.LocalizationID = localizationID;
            // Display text preview when changed in editor
            if (!Application.isPlaying)
                LootyText.TextMesh.text = localizationID.Replace("_", " ");
        } else {
            LootyText.TextMesh.text = unlocalizedTitle;
        }
        LootyText.TextMesh.alignment = TMPro.TextAlignmentOptions.Center;
        // Only the three presets set a size; any other LootyTextSize value leaves the current font
        // size unchanged.
        if (textSize == LootyTextSize.Small) {
            LootyText.TextMesh.fontSize = interfaceManager.smallTextSize;
        }
        if (textSize == LootyTextSize.Normal) {
            LootyText.TextMesh.fontSize = interfaceManager.normalTextSize;
        }
        if (textSize == LootyTextSize.Large) {
            LootyText.TextMesh.fontSize = interfaceManager.largeTextSize;
        }

        // Icon
        icon.enabled = iconSprite != null;
        // A missing icon is also excluded from layout, so it takes no space and adds no 5-unit
        // spacing gap before the text.
        iconLayoutElement.ignoreLayout = iconSprite == null;
        icon.color = Transparent && !DarkColorForTransparent ? interfaceManager.lightColor : interfaceManager.darkColor;
        if (icon.enabled) {
            icon.sprite = iconSprite;
        }

        // Text counts as present when either a title or an ID is set; the ignoreLayout line below
        // applies the same test, so empty text takes no room in the row.
        LootyText.TextMesh.enabled = !string.IsNullOrEmpty(unlocalizedTitle) || !string.IsNullOrEmpty(localizationID);
        LootyText.TextMesh.color = Transparent && !DarkColorForTransparent ? interfaceManager.lightColor : interfaceManager.darkColor;
        textLayoutElement.ignoreLayout = string.IsNullOrEmpty(unlocalizedTitle) && string.IsNullOrEmpty(localizationID);

        // Transparency clears both images here, but their opaque colors are set only in the
        // rebuild path.
        if (transparent) {
            background.color = Color.clear;
            foreground.color = Color.clear;
        }

        // Add notice
        if (showNotice && notice == null && foregroundContainer != null) {
            // The notice is pinned to the foreground's top-right corner: both anchors at (1, 1),
            // centered 10 units left of and 10 units below that corner, 14 by 14 in size. It
            // ignores layout, so the horizontal group never places it.
            notice = new GameObject("Notice", new Type[] { typeof(RectTransform), typeof(Image), typeof(LayoutElement) }).GetComponent<Image>();
            notice.sprite = interfaceManager.buttonNoticeSprite;
            notice.color = interfaceManager.buttonNoticeColor;
            notice.rectTransform.SetParent(foregroundContainer.transform, false);
            notice.rectTransform.pivot = Vector2.one * 0.5f;
            notice.rectTransform.offsetMin = new Vector2(-10, -10);
            notice.rectTransform.offsetMax = new Vector2(-10, -10);
            notice.rectTransform.anchorMin = Vector2.one;
            notice.rectTransform.anchorMax = Vector2.one;
            notice.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 14);
            notice.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 14);
            notice.GetComponent<LayoutElement>().ignoreLayout = true;
        }
        // Turning ShowNotice off only disables the image; the object is kept for reuse.
        if (notice != null) {
            notice.enabled = showNotice;
        }

        MitabexHelper.SetVisibleAndInteractable(canvasGroup, !disabledAndHidden, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        // Outside play mode the state is applied instantly, so edit-mode changes do not start
        // animations.
        RefreshStateUI(!Application.isPlaying);
    }

    /// <summary>Refresh the look of this button based on its state</summary>
    protected virtual void RefreshStateUI(bool instant) {
        // Invisible buttons have nothing to shift, so neither offsets nor alpha are changed for
        // them.
        if (invisible) {
            return;
        }
        if (!IsActive()) {
            return;
        }
        // On a transparent button every offset below is multiplied by 0, so only the alpha changes
        // between states.
        int offsetScale = transparent == true ? 0 : 1;

        // Offsets by state: disabled or not interactable 2 with alpha 0.5, highlighted 8, pressed
        // 2, otherwise 6. For example, pressing an opaque button moves the foreground from 6 down
        // to 2 over 0.125 s.
        if (currentSelectionState == Selectable.SelectionState.Disabled || !interactable) {
            var pos = Vector2.up * 2f * offsetScale;
            if (instant) {
                foregroundContainer.anchoredPosition3D = pos;
            } else {
                CoAnimatorHelper.LerpAnchoredPositionTo(foregroundContainer, pos, 0.125f, 0, Ease.EaseInOutBack);
            }
            canvasGroup.alpha = 0.5f;
        } else if (currentSelectionState == Selectable.SelectionState.Highlighted && LootyEnvironment.usesControllerInput) {
            // The highlight lift applies only with controller input; a highlight from other input
            // falls through to the Normal branch.
            var pos = Vector2.up * 8f * offsetScale;
            canvasGroup.alpha = 1f;
            if (instant) {
                foregroundContainer.anchoredPosition3D = pos;
            } else {
                CoAnimatorHelper.LerpAnchoredPositionTo(foregroundContainer, pos, 0.125f, 0, Ease.EaseInOutBack);
            }
        } else if (currentSelectionState == Selectable.SelectionState.Pressed) {
            var pos = Vector2.up * 2f * offsetScale;
            canvasGroup.alpha = 1f;
            if (instant) {
                foregroundContainer.anchoredPosition3D = pos;
            } else {
                CoAnimatorHelper.LerpAnchoredPositionTo(foregroundContainer, pos, 0.125f, 0, Ease.EaseInOutBack);
            }
        } else {
            // Normal
            var pos = Vector2.up * 6f * offsetScale;
            canvasGroup.alpha = 1f;
            if (instant) {
                foregroundContainer.anchoredPosition3D = pos;
            } else {
                CoAnimatorHelper.LerpAnchoredPositionTo(foregroundContainer, pos, 0.125f, 0, Ease.EaseInOutBack);
            }
        }

        // The branches above set alpha to 1 or 0.5, so a disabled-and-hidden button has to be
        // hidden again after them.
        if (disabledAndHidden) {
            MitabexHelper.SetVisibleAndInteractable(canvasGroup, false, MitabexHelper.LayoutElementAction.NoAction);
        }
    }
}
