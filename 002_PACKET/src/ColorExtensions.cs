/*
 * Parses a hex colour string such as "#FF8000" or "0xFF800080" into a Unity Color. The receiving
 * colour is ignored, and alpha is opaque unless the string has eight digits.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class ColorExtensions
{
	public static Color SetFromHex(this Color color, string hex)
	{
		hex = hex.Replace("0x", string.Empty);
		hex = hex.Replace("#", string.Empty);
		
		byte a = 255;
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		if (hex.Length == 8)
			a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		
		return (Color)new Color32(r, g, b, a);
	}
}
