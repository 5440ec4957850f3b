/*
 * Converts between colours and hex strings. ColorToHex writes RGBA as eight uppercase hex digits.
 * HexToColor reads two-digit pairs from the start of the string.
 */
using UnityEngine;
using System.Globalization;

public static class HexConverter {

    public static string ColorToHex(Color32 color) {
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
    }

    public static Color HexToColor(string hex) {
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        byte a = 255;
        // Alpha is read only when the string has at least eight characters, so "FF8000" gives r
        // 255, g 128, b 0 and alpha 255.
        if(hex.Length > 7) {
            a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        }
        Color32 c = new Color32(r, g, b, a);
        return c;
    }
}
