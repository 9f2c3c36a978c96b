// Stands in for Catlike Coding's TextBox text renderer: a plain stand-in that keeps the text, scale and styles it is given, draws nothing, and answers the measures its callers read (one TextRenderer child a style, sized by the laid-out text).
using System.Collections.Generic;
using UnityEngine;

namespace CatlikeCoding.TextBox
{
    public class TextBox : MonoBehaviour
    {
        // Width and height of one character at text scale 1, in local units.
        const float CharWidth = 0.5f, LineHeight = 1f;
        const string MainStyle = "main";

        // Right-to-left texts (Arabic) are laid out as they come.
        public static bool AssumeArabic;

        public TextStyleCollection styleCollection;
        public float textScale = 1f;
        public float width;
        public float maxHeight;
        public bool shrinkToFit;
        // The text the box was given in its prefab.
        public string DefaultText = string.Empty;

        string text;
        bool alignmentReversed, anchorReversed;
        float effectiveTextScale = 1f;

        public float EffectiveTextScale { get { return effectiveTextScale; } }

        public int TextRendererCount { get { return Renderers().Count; } }

        public TextRenderer GetTextRenderer(int index)
        {
            return Renderers()[index];
        }

        public Bounds TextRendererBounds
        {
            get
            {
                List<TextRenderer> renderers = Renderers();
                if (renderers.Count == 0)
                    return new Bounds(transform.position, Vector3.zero);
                Bounds bounds = renderers[0].bounds;
                for (int i = 1; i < renderers.Count; i++)
                    bounds.Encapsulate(renderers[i].bounds);
                return bounds;
            }
        }

        public string GetCurrentText()
        {
            return text;
        }

        public void SetText(string newText)
        {
            text = newText;
        }

        public void SetTextWithRender(string newText)
        {
            SetText(newText);
            RenderText();
        }

        public void ReverseAlignment()
        {
            alignmentReversed = !alignmentReversed;
        }

        public void ReverseAnchor()
        {
            anchorReversed = !anchorReversed;
        }

        // Lays the text out: "<style>" opens a style, "</>" closes it; each style gets its renderer, sized by its characters.
        public void RenderText()
        {
            Dictionary<string, List<string>> lines = new Dictionary<string, List<string>>();
            if (styleCollection != null && styleCollection.styles != null)
                foreach (TextStyle style in styleCollection.styles)
                    lines[style.name] = new List<string> { string.Empty };
            if (lines.Count == 0)
                lines[MainStyle] = new List<string> { string.Empty };

            string defaultStyle = styleCollection != null && styleCollection.styles != null && styleCollection.styles.Length > 0 ? styleCollection.styles[0].name : MainStyle;
            Stack<string> open = new Stack<string>();
            string current = defaultStyle;
            string source = text ?? string.Empty;
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                int close = c == '<' ? source.IndexOf('>', i) : -1;
                if (close > i)
                {
                    string tag = source.Substring(i + 1, close - i - 1);
                    if (tag == "/")
                        current = open.Count > 0 ? open.Pop() : defaultStyle;
                    else
                    {
                        open.Push(current);
                        current = tag;
                    }
                    i = close;
                    continue;
                }
                if (!lines.ContainsKey(current))
                    lines[current] = new List<string> { string.Empty };
                if (c == '\n')
                {
                    foreach (List<string> styleLines in lines.Values)
                        styleLines.Add(string.Empty);
                    continue;
                }
                List<string> target = lines[current];
                target[target.Count - 1] += c;
            }

            float longest = 0f, lineCount = 0f;
            foreach (List<string> styleLines in lines.Values)
            {
                lineCount = Mathf.Max(lineCount, styleLines.Count);
                foreach (string line in styleLines)
                    longest = Mathf.Max(longest, line.Length * CharWidth);
            }
            effectiveTextScale = textScale;
            if (shrinkToFit)
            {
                if (width > 0f && longest * effectiveTextScale > width)
                    effectiveTextScale = width / longest;
                if (maxHeight > 0f && lineCount * LineHeight * effectiveTextScale > maxHeight)
                    effectiveTextScale = maxHeight / (lineCount * LineHeight);
            }

            foreach (KeyValuePair<string, List<string>> style in lines)
            {
                TextRenderer renderer = FindOrCreateRenderer(style.Key);
                float styleWidth = 0f;
                int usedLines = 0;
                for (int i = 0; i < style.Value.Count; i++)
                {
                    styleWidth = Mathf.Max(styleWidth, style.Value[i].Length * CharWidth);
                    if (style.Value[i].Length > 0)
                        usedLines = i + 1;
                }
                renderer.size = new Vector3(styleWidth, usedLines * LineHeight, 0f) * effectiveTextScale;
            }
        }

        TextRenderer FindOrCreateRenderer(string styleName)
        {
            foreach (TextRenderer renderer in Renderers())
                if (renderer.gameObject.name == styleName)
                    return renderer;

            GameObject child = new GameObject(styleName);
            child.transform.SetParent(transform, false);
            TextRenderer created = child.AddComponent<TextRenderer>();
            if (styleCollection != null && styleCollection.styles != null)
                foreach (TextStyle style in styleCollection.styles)
                    if (style.name == styleName)
                        style.renderer = created;
            return created;
        }

        List<TextRenderer> Renderers()
        {
            List<TextRenderer> renderers = new List<TextRenderer>();
            for (int i = 0; i < transform.childCount; i++)
            {
                TextRenderer renderer = transform.GetChild(i).GetComponent<TextRenderer>();
                if (renderer != null)
                    renderers.Add(renderer);
            }
            return renderers;
        }
    }

    // The renderer of one style of a TextBox: its bounds are the size of the text laid out in that style.
    public class TextRenderer : MeshRenderer
    {
        internal Vector3 size;

        /// <summary>
        /// This is the laid-out text size scaled by lossyScale, centred on the transform, with
        /// rotation ignored. Unity's Renderer.bounds is the world-space box around the rendered
        /// mesh and grows when the object is rotated.
        /// </summary>
        public override Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public class TextStyleCollection : ScriptableObject
    {
        public TextStyle[] styles = new TextStyle[0];
    }

    [System.Serializable]
    public class TextStyle
    {
        public string name;
        public TextRenderer renderer;
    }
}
