/*
 * Once at start, replaces this object's TextMeshProUGUI text with TextContent when
 * LootyEnvironment.usesControllerInput is set; otherwise the label keeps its text.
 */
using TMPro;
using UnityEngine;

public class ChangeTextForGamepad : MonoBehaviour
{
    public string TextContent;
    // Use this for initialization
    void Start()
    {
        if (LootyEnvironment.usesControllerInput)
        {
            var labelText = GetComponent<TextMeshProUGUI>();
            if (labelText)
            {
                labelText.text = TextContent;
            }
        }
    }

    void Update()
    {
    }
}
