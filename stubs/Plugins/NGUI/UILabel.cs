// Stand-in for NGUI: UILabel, a text widget. Keeps what is set and lays the text out in a simple
// monospaced way (narrow glyphs half the font size wide, CJK glyphs a full font size) so printed
// size and position look-ups give consistent answers.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    public enum Crispness
    {
        Never,
        OnDesktop,
        Always,
    }

    string mText = "";
    int mFontSize = 16;
    int mSpacingX;
    int mSpacingY;
    int mMaxLineCount;
    Overflow mOverflow = Overflow.ShrinkContent;

    public Font trueTypeFont;
    /// <summary>
    /// The effect, gradient and crispness fields are only stored, since nothing draws the label
    /// here, while NGUI applies them when it builds the label's geometry.
    /// </summary>
    public Color effectColor = Color.black;
    public Effect effectStyle = Effect.None;
    public Vector2 effectDistance = Vector2.one;
    public bool applyGradient;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
    public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;
    public bool useFloatSpacing;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            FitSize();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = Mathf.Clamp(value, 0, 256); FitSize(); }
    }

    public int spacingX
    {
        get { return mSpacingX; }
        set { mSpacingX = value; FitSize(); }
    }

    public int spacingY
    {
        get { return mSpacingY; }
        set { mSpacingY = value; FitSize(); }
    }

    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set { mMaxLineCount = value; FitSize(); }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { mOverflow = value; FitSize(); }
    }

    // Size of the laid-out text.
    public Vector2 printedSize
    {
        get
        {
            Layout layout = DoLayout();
            return new Vector2(layout.width, layout.height);
        }
    }

    // Index into text of the glyph at the local position; -1 when a precise look-up hits no glyph.
    public int GetCharacterIndexAtPosition(Vector2 localPos, bool precise)
    {
        Layout layout = DoLayout();
        int best = -1;
        float bestDist = float.MaxValue;
        for (int i = 0; i < layout.glyphs.Count; i++)
        {
            Glyph g = layout.glyphs[i];
            if (localPos.x >= g.x0 && localPos.x < g.x1 && localPos.y <= g.y0 && localPos.y > g.y1) return g.index;
            if (!precise)
            {
                float dx = localPos.x - (g.x0 + g.x1) * 0.5f;
                float dy = localPos.y - (g.y0 + g.y1) * 0.5f;
                float d = dx * dx + dy * dy;
                if (d < bestDist) { bestDist = d; best = g.index; }
            }
        }
        return best;
    }

    // The word (between spaces/line breaks, without markup) under the local position, or null.
    public string GetWordAtPosition(Vector2 localPos)
    {
        int index = GetCharacterIndexAtPosition(localPos, true);
        if (index < 0 || index >= mText.Length || mText[index] == ' ' || mText[index] == '\n') return null;
        int start = index;
        while (start > 0 && mText[start - 1] != ' ' && mText[start - 1] != '\n') start--;
        int end = index;
        while (end < mText.Length && mText[end] != ' ' && mText[end] != '\n' && mText[end] != ',' && mText[end] != '.') end++;
        if (end <= start) return null;
        return NGUIText.StripSymbols(mText.Substring(start, end - start));
    }

    // Labels that resize to their text take the printed size.
    void FitSize()
    {
        if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
        Layout layout = DoLayout();
        if (mOverflow == Overflow.ResizeFreely) mWidth = Mathf.Max(2, Mathf.CeilToInt(layout.width));
        mHeight = Mathf.Max(2, Mathf.CeilToInt(layout.height));
    }

    struct Glyph
    {
        public int index;
        public float x0, x1, y0, y1;
    }

    class Layout
    {
        public List<Glyph> glyphs = new List<Glyph>();
        public float width;
        public float height;
    }

    float GlyphWidth(char c)
    {
        return c >= '\u1100' ? mFontSize : mFontSize * 0.5f;
    }

    Layout DoLayout()
    {
        Layout layout = new Layout();
        // Lines as lists of (index, x) with widths; wrapping at the widget width unless resizing freely.
        float wrap = mOverflow == Overflow.ResizeFreely ? float.MaxValue : mWidth;
        List<List<KeyValuePair<int, float>>> lines = new List<List<KeyValuePair<int, float>>>();
        List<float> widths = new List<float>();
        List<KeyValuePair<int, float>> line = new List<KeyValuePair<int, float>>();
        float x = 0f;
        int lastSpace = -1;
        int i = 0;
        while (i < mText.Length)
        {
            int sym = NGUIText.SymbolLength(mText, i);
            if (sym > 0) { i += sym; continue; }
            char c = mText[i];
            if (c == '\n')
            {
                lines.Add(line); widths.Add(x);
                line = new List<KeyValuePair<int, float>>(); x = 0f; lastSpace = -1;
                i++;
                continue;
            }
            float w = GlyphWidth(c);
            if (x + w > wrap && line.Count > 0 && c != ' ')
            {
                // Break at the last space of the line when there is one, else before this glyph.
                List<KeyValuePair<int, float>> rest = new List<KeyValuePair<int, float>>();
                if (lastSpace >= 0)
                {
                    rest = line.GetRange(lastSpace + 1, line.Count - lastSpace - 1);
                    line.RemoveRange(lastSpace, line.Count - lastSpace);
                }
                float lineWidth = line.Count == 0 ? 0f : line[line.Count - 1].Value + GlyphWidth(mText[line[line.Count - 1].Key]);
                lines.Add(line); widths.Add(lineWidth);
                line = new List<KeyValuePair<int, float>>();
                x = 0f; lastSpace = -1;
                foreach (KeyValuePair<int, float> g in rest)
                {
                    line.Add(new KeyValuePair<int, float>(g.Key, x));
                    x += GlyphWidth(mText[g.Key]) + mSpacingX;
                }
            }
            if (c == ' ') lastSpace = line.Count;
            line.Add(new KeyValuePair<int, float>(i, x));
            x += w + mSpacingX;
            i++;
        }
        if (line.Count > 0 || lines.Count == 0 && mText.Length > 0)
        {
            lines.Add(line); widths.Add(line.Count == 0 ? 0f : x - mSpacingX);
        }
        if (mMaxLineCount > 0 && lines.Count > mMaxLineCount)
        {
            lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
            widths.RemoveRange(mMaxLineCount, widths.Count - mMaxLineCount);
        }
        if (lines.Count == 0) return layout;

        for (int l = 0; l < widths.Count; l++) layout.width = Mathf.Max(layout.width, widths[l]);
        layout.height = lines.Count * mFontSize + (lines.Count - 1) * mSpacingY;

        // The text block sits on the pivot like the widget rectangle; lines align within it.
        Vector2 po = PivotOffset(mPivot);
        float left = -po.x * layout.width;
        float top = (1f - po.y) * layout.height;
        NGUIText.Alignment align = alignment;
        if (align == NGUIText.Alignment.Automatic)
        {
            align = po.x == 0f ? NGUIText.Alignment.Left : po.x == 1f ? NGUIText.Alignment.Right : NGUIText.Alignment.Center;
        }
        for (int l = 0; l < lines.Count; l++)
        {
            float shift = 0f;
            if (align == NGUIText.Alignment.Center) shift = (layout.width - widths[l]) * 0.5f;
            else if (align == NGUIText.Alignment.Right) shift = layout.width - widths[l];
            float y0 = top - l * (mFontSize + mSpacingY);
            float y1 = y0 - mFontSize - (l + 1 < lines.Count ? mSpacingY : 0);
            foreach (KeyValuePair<int, float> g in lines[l])
            {
                Glyph glyph = new Glyph();
                glyph.index = g.Key;
                glyph.x0 = left + shift + g.Value;
                glyph.x1 = glyph.x0 + GlyphWidth(mText[g.Key]) + mSpacingX;
                glyph.y0 = y0;
                glyph.y1 = y1;
                layout.glyphs.Add(glyph);
            }
        }
        return layout;
    }
}
