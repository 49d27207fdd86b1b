using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>The setup's colours and fonts: gold on navy, like the header SetupForm paints.</summary>
static class Theme
{
    public static readonly Color Bg = Color.FromArgb(16, 22, 50);
    public static readonly Color Panel = Color.FromArgb(28, 37, 78);
    public static readonly Color Line = Color.FromArgb(58, 68, 112);
    public static readonly Color Ink = Color.FromArgb(242, 238, 226);
    public static readonly Color Ink2 = Color.FromArgb(190, 195, 214);
    public static readonly Color Ink3 = Color.FromArgb(128, 137, 168);
    public static readonly Color Gold = Color.FromArgb(226, 185, 92);
    public static readonly Color GoldLight = Color.FromArgb(248, 220, 146);
    public static readonly Color GoldDeep = Color.FromArgb(166, 124, 44);
    public static readonly Color Bad = Color.FromArgb(236, 98, 90);

    public static Font Font(float size) { return Font(size, FontStyle.Regular); }
    public static Font Font(float size, FontStyle style) { return new Font("Segoe UI", size, style); }

    // Light at the top, deep at the bottom, like polished gold; the caller disposes it.
    public static Brush GoldBrush(RectangleF r)
    {
        return new LinearGradientBrush(r, GoldLight, GoldDeep, LinearGradientMode.Vertical);
    }
}
