/*
 * Binds a Slider to a DebugIntElement, with a caption label and a text showing the slider value;
 * slider moves are rounded to int and passed on only after SetElement has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugIntBehavior : DebugUIBehavior 
{
    public Slider Slider;
    public Text Label;
    public Text Value;

    private DebugIntElement _element;

    private bool _initialized;

    // Use this for initialization
    void Awake()
    {
    }

    void Start()
    {
    }

    public void OnSetValue(float value)
    {
        if (!_initialized) return;

        if (_element == null)
        {
            return;
        }

        // Mathf.RoundToInt rounds halves to the even number, so a slider value of 2.5 sets 2 and
        // 3.5 sets 4.
        _element.OnSetInt(Mathf.RoundToInt(value));

        Value.text = value.ToString("N2");
    }

    public void SetElement(DebugIntElement element)
    {
        _element = element;
        Label.text = element.Caption;
        Slider.minValue = element.MinValue;
        Slider.maxValue = element.MaxValue;

        // Set after assigning the value, so the slider's clamping does not reach the setter.
        Slider.value = element.Getter();
        _initialized = true;
        Value.text = ((float)element.Getter()).ToString("N2");
    }

}
