// Stand-in for the Unity engine (UnityEngine): a dynamic Font whose glyphs each get their own uv cell,
// so a glyph quad read back from a mesh tells which character it is (Font.CharFromUv).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public struct CharacterInfo
    {
        public int index;
        public Rect uv;
        public Rect vert;
        public float width;
        public int size;
        public FontStyle style;
        public bool flipped;
    }

    public sealed class Font : Object
    {
        // The atlas is a grid of Cells x Cells cells, one per UTF-16 code unit: the cell of
        // character c is column c % Cells, row c / Cells.
        public const int Cells = 256;
        const int CellPixels = 32;
        readonly HashSet<int> inTexture = new HashSet<int>();

        public Font() : this("") { }
        public Font(string name)
        {
            this.name = name;
            Texture2D atlas = new Texture2D(Cells * CellPixels, Cells * CellPixels, TextureFormat.Alpha8, false);
            atlas.name = "Font Texture";
            material = new Material(Shader.Find("GUI/Text Shader"));
            material.name = "Font Material";
            material.mainTexture = atlas;
        }

        public Material material { get; set; }
        // Size used when a call gives size 0 (the import size; the game's glyph cell is 22).
        public int fontSize { get; set; } = 22;
        public bool dynamic { get { return true; } }
        public bool HasCharacter(char c) { return true; }

        public void RequestCharactersInTexture(string characters) { RequestCharactersInTexture(characters, 0, FontStyle.Normal); }
        public void RequestCharactersInTexture(string characters, int size) { RequestCharactersInTexture(characters, size, FontStyle.Normal); }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            int s = size <= 0 ? fontSize : size;
            foreach (char c in characters) inTexture.Add(s * 65536 + c);
        }

        // True only for characters requested before at this size, as with a Unity dynamic font.
        public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            int s = size <= 0 ? fontSize : size;
            info = new CharacterInfo();
            if (!inTexture.Contains(s * 65536 + ch)) return false;
            // Half-width for ASCII and half-width kana, full width for the rest.
            bool half = ch < 0x80 || (ch >= 0xFF61 && ch <= 0xFF9F);
            float w = half ? (float)Math.Round(s / 2f) : s;
            info.index = ch;
            info.size = size;
            info.style = style;
            info.width = w;
            info.flipped = false;
            info.uv = CellUv(ch);
            // Old-style vert: x bearing, y top above the baseline, height negative (downward).
            info.vert = new Rect(0f, s * 0.9f, w, -s);
            return true;
        }

        // The uv cell of a character.
        public static Rect CellUv(char c)
        {
            return new Rect((c % Cells) / (float)Cells, (c / Cells) / (float)Cells, 1f / Cells, 1f / Cells);
        }
        // The character whose cell holds the centre of the given uv points (pass a glyph quad's four uvs).
        public static char CharFromUv(params Vector2[] uv)
        {
            float u = 0f, v = 0f;
            foreach (Vector2 p in uv) { u += p.x; v += p.y; }
            u /= uv.Length;
            v /= uv.Length;
            int col = Mathf.Clamp((int)Math.Floor(u * Cells), 0, Cells - 1);
            int row = Mathf.Clamp((int)Math.Floor(v * Cells), 0, Cells - 1);
            return (char)(row * Cells + col);
        }
        public static char CharFromUv(Rect uv) { return CharFromUv(uv.center); }
    }
}
