/*
 * Singleton that shows TouchData values in a Text on the same GameObject. It starts hidden and
 * adds a debug panel button that toggles the display. TouchData calls ReportTouch on each position
 * update only while ShowReport is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchDataReporter : Singleton<TouchDataReporter>
{
    public bool ShowReport { get; private set; }
    
    //popul on awake
    private Text text;

    protected override void Awake()
    {
        base.Awake();
    
        // Cached here so that Start's SetShowReport call finds it.
        this.text = GetComponent<Text>();
    }
    
    // Use this for initialization
    void Start ()
    {
        SetShowReport(false);
    
        // The added DebugUIComponent ties the button to this object: disabling the object removes
        // the button from the panel.
        DebugUIComponent debugUIComponent = gameObject.AddComponent<DebugUIComponent>();
        debugUIComponent.AddMethodCall(() => ToggleShowReport(), "Toggle Touch Data Report");
    }

    public void ToggleShowReport()
    {
    	SetShowReport(!ShowReport);
    }
    
    public void SetShowReport(bool show)
    {
        ShowReport = show;
        text.enabled = show;
    }
    
    public void ReportTouch(TouchData touchData)
    {
        text.text = string.Format(
    	"Pos:{0}\nVel:{1}  \nW. Vel:{2}\ndeltaPos:{3}\naction direction:{4}",
                                            touchData.Position.ToString("0.0"),
                                            touchData.Velocity.ToString("0.0"),
                                            touchData.WeightedVelocity.ToString("0.0"),
                                            touchData.DeltaPosition.ToString("0.0"),
                                            touchData.ActionDirection.ToString());
    }
}
