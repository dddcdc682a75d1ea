using System;
using System.Drawing;

namespace EvbeDex.Common.Graphics
{
	/// <summary>
	/// Colour changes in hue, saturation and lightness.
	/// </summary>
	public class ColorHSL
	{
		/// <summary>
		/// The colour with its hue turned by hue degrees and its saturation and lightness moved by the given
		/// percentage points (each kept within 0-100).
		/// </summary>
		public static Color AdjustHSL(Color color, int hue, int saturation, int lightness)
		{
			double r = color.R / 255.0, g = color.G / 255.0, b = color.B / 255.0;
			double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
			double h = 0, s = 0, l = (max + min) / 2;
			if (max != min)
			{
				double d = max - min;
				s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
				if (max == r) h = (g - b) / d + (g < b ? 6 : 0);
				else if (max == g) h = (b - r) / d + 2;
				else h = (r - g) / d + 4;
				h *= 60;
			}
			h = ((h + hue) % 360 + 360) % 360;
			s = Math.Max(0, Math.Min(1, s + saturation / 100.0));
			l = Math.Max(0, Math.Min(1, l + lightness / 100.0));
			double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
			return Color.FromArgb(color.A, Channel(p, q, h / 360 + 1.0 / 3), Channel(p, q, h / 360), Channel(p, q, h / 360 - 1.0 / 3));
		}

		private static int Channel(double p, double q, double t)
		{
			if (t < 0) t += 1;
			if (t > 1) t -= 1;
			double v = t < 1.0 / 6 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2.0 / 3 ? p + (q - p) * (2.0 / 3 - t) * 6 : p;
			return (int)Math.Round(v * 255);
		}
	}
}
