/*
 * Converts a Unity Color to a lowercase #rrggbb string, dropping alpha.
 */
using UnityEngine;

public class Helpful {

	public Helpful()
	{ }

	public static string HexConverter(Color c)
	{
		return "#" + ToByte(c.r).ToString("x2") +
			ToByte(c.g).ToString("x2") +
			ToByte(c.b).ToString("x2");
	}

	static byte ToByte(float f)
	{
		f = Mathf.Clamp01(f);
		// The cast truncates: 0.5 gives 127.5, stored as 127 (7f).
		return (byte)(f * 255);
	}
}
