/*
 * In Awake, records the starting colour of every Image and TextMeshProUGUI under this object;
 * SetGraysale then paints each with MitabexHelper.Grayscale of its recorded colour or restores
 * that colour.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class GrayableInterface : MonoBehaviour
{

    private Dictionary<Image, Color> images = new Dictionary<Image, Color>();
    private Dictionary<TextMeshProUGUI, Color> texts = new Dictionary<TextMeshProUGUI, Color>();

    void Awake()
    {
        // Only objects found here are tracked, and GetComponentsInChildren skips inactive children
        // by default, so those are never recoloured.
        var allImages = GetComponentsInChildren<Image>();
        foreach (var img in allImages)
        {
            images.Add(img, img.color);
        }

        var allTexts = GetComponentsInChildren<TextMeshProUGUI>();
        foreach (var text in allTexts)
        {
            texts.Add(text, text.color);
        }
    }

    public void SetGraysale(bool grayscale)
    {
        foreach (var e in images.Keys)
        {
            e.color = grayscale ? MitabexHelper.Grayscale(images[e]) : images[e];
        }
        foreach (var e in texts.Keys)
        {
            e.color = grayscale ? MitabexHelper.Grayscale(texts[e]) : texts[e];
        }
    }
}
