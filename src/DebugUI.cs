/*
 * Hosts the in-game debug panel: one instance holds a DebugUIBuilder whose elements become row
 * behaviours under the methods container each time the panel opens, and are destroyed when it
 * closes. Pressing G, or a frame with three or more touches where one of the first three has just
 * begun, toggles the panel; while it is open the time scale is set to pauseTime. Other scripts
 * reach the builder through the static Builder, which Awake sets. In production builds the object
 * destroys itself and instance returns null.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DebugUI : MonoBehaviour
{
    private const int NumButtonPresses = 3;
    private const float TimeBetweenPresses = 0.5f;
    
    private static DebugUI _instance = null;

    public CanvasGroup methodsPanel;
    public GraphicRaycaster raycaster;
    public CanvasGroup logsPanel;
    public RectTransform methodsPanelContainer;
    public RectTransform logsPanelContainer;
    public Button methodsTabButton;
    public Button logsTabButton;
    public GameObject DetectUIInput;

    [HideInInspector]
    public CanvasGroup canvasGroup;

    public DebugUIBuilder _builder = new DebugUIBuilder();
    public static DebugUIBuilder Builder;

    private List<DebugUIBehavior> _behaviors = new List<DebugUIBehavior>();

    private int _presses = 0;
    /// <summary>
    /// Time scale applied while the panel is open; the default 0 freezes scaled time.
    /// </summary>
    public static float pauseTime = 0;

    public static DebugUI instance
    {
        get
        {
            // Production builds always get null, so callers must check for it; otherwise the first
            // DebugUI found in the scene is cached.
            if (LootyEnvironment.isProductionBuild)
            {
                return null;
            }
            
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<DebugUI>();
            }
            
            return _instance;
        }

        set { _instance = value; }
    }

	public bool panelActive;
    
    void Awake ()
    {
        if (LootyEnvironment.isProductionBuild)
        {
            Destroy(gameObject);
            return;
        }
        
        //ensure 1 per scene
        if (instance == null)
        {
        	instance = this;
        }
        
        // mitabex instance should be hidden
        if (instance != this)
        {
            // Destroy(this) removes only this component, not the duplicate's GameObject.
            Destroy(this);
        }
        else if (transform.root == transform)
        {
            // DontDestroyOnLoad only works on root objects, hence the root check.
            DontDestroyOnLoad(this);
        }

        canvasGroup = GetComponent<CanvasGroup>();
        SetPanelActive(false);
        // Other components read the static Builder, so it must be set before any of them call Add.
        // A duplicate leaves it on the live panel's builder.
        Builder = instance._builder;
    }

    void Start()
    {
        // The panel starts on the methods tab.
        OnTabButtonPressed(methodsTabButton);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.G) || ((Input.touchCount >= NumButtonPresses) && 
        	(Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began || Input.touches[2].phase == TouchPhase.Began)) )
        {
            SetPanelActive(!panelActive);
        }
    }

    public void OnCloseButtonPressd()
    {
        SetPanelActive(false);
    }

    public void OnTabButtonPressed(Button button)
    {
        // Both tabs are greyed and hidden first, then the pressed one is whitened and shown, so a
        // known button leaves exactly one tab visible and an unknown one leaves none.
        methodsTabButton.image.color = Color.gray;
        logsTabButton.image.color = Color.gray;
        MitabexHelper.SetVisibleAndInteractable(methodsPanel, false, MitabexHelper.LayoutElementAction.NoAction);
        MitabexHelper.SetVisibleAndInteractable(logsPanel, false, MitabexHelper.LayoutElementAction.NoAction);

        if (button == methodsTabButton)
        {
            methodsTabButton.image.color = Color.white;
            MitabexHelper.SetVisibleAndInteractable(methodsPanel, true, MitabexHelper.LayoutElementAction.NoAction);
        }
        else if (button == logsTabButton)
        {
            logsTabButton.image.color = Color.white;
            MitabexHelper.SetVisibleAndInteractable(logsPanel, true, MitabexHelper.LayoutElementAction.NoAction);
        }
        else
        {
            Debug.LogWarning("Unknown tab button pressed!", this);
        }
    }

    private void SetPanelActive(bool active)
    {
        panelActive = active;
        canvasGroup.interactable = active;
        canvasGroup.blocksRaycasts = active;
        canvasGroup.alpha = active ? 1 : 0;
        raycaster.enabled = active;
        DetectUIInput.SetActive(active);
        // Closing always sets the time scale back to 1, whatever it was before opening.
        Time.timeScale = active ? pauseTime : 1.0f;
        if (active)
        {
            InstantiateBehaviors();
        }
        else
        {
            DestroyBehaviors();
        }
    }

    private void InstantiateBehaviors()
    {
        // Clearing first keeps repeated opens from stacking duplicate rows.
        DestroyBehaviors();
        int count = 0;        
        foreach (DebugUIElement uiElement in _builder.Elements)
        {
            DebugUIBehavior behavior = uiElement.InstantiateBehavior();
            if (behavior == null)
            {
                Debug.LogError("DebugUIBehavior could not be Instantiated");
                // The first element whose prefab fails stops the loop, so later elements get no
                // row.
                return;
            }
            behavior.transform.SetParent(methodsPanelContainer, false);
            _behaviors.Add(behavior);
            count += 1;
        }
    }

    private void DestroyBehaviors()
    {
        while (_behaviors.Count > 0)
        {
            Destroy(_behaviors[0].gameObject);
            _behaviors.RemoveAt(0);
        }

        _behaviors = new List<DebugUIBehavior>();
    }

    public void Destruct()
    {
        DestroyBehaviors();
        // Clearing _instance makes the instance getter search the scene again.
        _instance = null;
        Destroy(gameObject);
    }
}
