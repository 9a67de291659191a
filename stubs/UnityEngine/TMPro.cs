// Stand-in of the TextMesh Pro package (TMPro): text components holding their values (no text is laid out or drawn).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Center = 514
	}

	public class TMP_FontAsset : ScriptableObject
	{
	}

	public abstract class TMP_Text : Graphic
	{
		[field: SerializeField] public virtual string text { get; set; } = string.Empty;
		[field: SerializeField] public float fontSize { get; set; } = 36f;
		[field: SerializeField] public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		[field: SerializeField] public TMP_FontAsset font { get; set; }

		/// <summary>An estimate with no font metrics: half the font size for each character of the longest line.</summary>
		public float preferredWidth
		{
			get
			{
				if (string.IsNullOrEmpty(text))
					return 0f;
				int longest = 0;
				foreach (string line in text.Split('\n'))
					longest = Math.Max(longest, line.Length);
				return longest * fontSize * 0.5f;
			}
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
