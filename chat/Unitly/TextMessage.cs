/*
 * Parses a chat message string into font settings and an ordered list of content pieces. The
 * string starts with a bracketed header: a style part with underscore-separated family, size and
 * four 0/1 flags, then a comma, then a color part. After the header, the body is split into lines,
 * and each line into plain text, three-digit face-icon codes and 32-character image codes. Empty
 * input or any parse exception falls back to family 微软雅黑, size 12 and color #000000. Items and
 * fields set before an exception are kept.
 */
using System;
using System.Collections.Generic;

namespace Galrarix.Unitly
{
    public class TextMessage
    {
        public TextMessage()
        {
            this.ContentCollection = new List<TextContent>();
        }

        public TextMessage(string text)
            : this()
        {
            try
            {
                if (!String.IsNullOrEmpty(text))
                {
                    // The header ends at the first ']', and Substring(1, end - 1) drops the
                    // opening character. For "[Arial_12_1_0_0_0,0_255_128_0]Hi", font becomes
                    // "Arial_12_1_0_0_0,0_255_128_0".
                    int end = text.IndexOf(']');
                    string font = text.Substring(1, end - 1);
                    string[] strFont = font.Split(',');
                    string strStyle = strFont[0];
                    string strColor = strFont[1];
                    //微软雅黑_12_0_0_0_0
                    string[] strStyles = strStyle.Split('_');
                    //决定 Style
                    this.FontFamily = strStyles[0];
                    // Invariant culture makes "12.5" parse the same way under every locale.
                    this.FontSize = float.Parse(strStyles[1], System.Globalization.CultureInfo.InvariantCulture);
                    // A flag is true only for exactly "1".
                    this.FontWeight = strStyles[2] == "1";
                    this.FontItalic = strStyles[3] == "1";
                    this.FontStrikeout = strStyles[4] == "1";
                    this.FontUnderline = strStyles[5] == "1";
                    //决定Color [保证两位的Hex]
                    string[] strColors = strColor.Split('_');
                    string colorHex = "#";
                    // The first color field is skipped, and fields 1 to 3 are written as two-digit
                    // hex. The numbers 0_255_128_0 give "#ff8000", and a value of 5 would give
                    // "05".
                    colorHex += int.Parse(strColors[1]).ToString("x2");
                    colorHex += int.Parse(strColors[2]).ToString("x2");
                    colorHex += int.Parse(strColors[3]).ToString("x2");
                    this.Color = colorHex;

                    // The body after the header is split on '\n'. A BR item is added after every
                    // line except the last, so "a\nb" gives Text "a", BR, Text "b".
                    string[] pars = text.Substring(end + 1).Split('\n');
                    int linenum = 1;

                    foreach (string e in pars)
                    {
                        int j = 0;
                        // j marks where the last matched token ended, so the text between tokens
                        // is emitted before each token.
                        System.Text.RegularExpressions.MatchCollection mat = System.Text.RegularExpressions.Regex.Matches(e, @"((\[[0-9]{3}\])|(\[[0-9a-z]{32}\]))");
                        foreach (System.Text.RegularExpressions.Match ma in mat)
                        {
                            int cur = ma.Index;
                            if (cur > j)
                            {
                                this.ContentCollection.Add(new TextContent(TextContentType.Text, e.Substring(j, cur - j)));
                            }
                            string val = ma.Value;
                            // A length of 34 means 32 characters plus the two brackets, so this is
                            // an image code. Any other match is the five-character form, like
                            // [012]. The brackets are stripped in both cases.
                            if (val.Length == 34)
                            {
                                this.ContentCollection.Add(new TextContent(TextContentType.Image, val.Substring(1, val.Length - 2)));
                            }
                            else
                            {
                                this.ContentCollection.Add(new TextContent(TextContentType.FaceIcon, val.Substring(1, val.Length - 2)));
                            }
                            j = cur + val.Length;
                        }
                        // This emits the text after the last token. A line that ends with a token,
                        // or an empty line, adds no Text item.
                        if (j != e.Length)
                        {
                            this.ContentCollection.Add(new TextContent(TextContentType.Text, e.Substring(j, e.Length - j)));
                        }
                        if (linenum < pars.Length)
                        {
                            this.ContentCollection.Add(new TextContent(TextContentType.BR, ""));
                        }
                        linenum += 1;
                    }
                    // Returning here keeps the parsed font values instead of the defaults set
                    // below.
                    return;
                }
            }
            catch (Exception)
            {
            }
            // Reached for null or empty text, or after any exception while parsing.
            this.FontFamily = "微软雅黑";
            this.FontSize = 12;
            this.Color = "#000000";
        }
        public string FontFamily { get; set; }
        public float FontSize { get; set; }
        public bool FontWeight { get; set; }
        public bool FontItalic { get; set; }
        public bool FontStrikeout { get; set; }
        public bool FontUnderline { get; set; }
        public string Color { get; set; }
        public List<TextContent> ContentCollection { get; set; }
    }

    /// <summary>
    /// One piece of a message. For BR items, Value is the empty string.
    /// </summary>
    public class TextContent
    {
        public TextContent(TextContentType type, string value)
        {
            this.Type = type;
            this.Value = value;
        }
        public TextContentType Type { get; set; }
        public string Value { get; set; }
    }
}
