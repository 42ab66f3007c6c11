// Small working replacement of the community HSBColor struct (hue, saturation, brightness, alpha), written from the calls in src.
using UnityEngine;

public struct HSBColor
{
    public float h;   // hue 0..1, wraps at 1
    public float s;   // saturation 0..1
    public float b;   // brightness 0..1
    public float a;   // alpha 0..1 (0 in a default struct)

    public HSBColor(float h, float s, float b, float a)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public HSBColor(float h, float s, float b) : this(h, s, b, 1f)
    {
    }

    // HSB (HSV) to RGB: the hue picks one of six sectors of the colour wheel.
    public Color ToColor()
    {
        float hue = h - (float)System.Math.Floor(h);
        float sat = Clamp01(s), bri = Clamp01(b);
        if (sat <= 0f) return new Color(bri, bri, bri, a);
        float sector = hue * 6f;
        int k = (int)sector % 6;
        float f = sector - (int)sector;
        float p = bri * (1f - sat), q = bri * (1f - sat * f), t = bri * (1f - sat * (1f - f));
        switch (k)
        {
            case 0: return new Color(bri, t, p, a);
            case 1: return new Color(q, bri, p, a);
            case 2: return new Color(p, bri, t, a);
            case 3: return new Color(p, q, bri, a);
            case 4: return new Color(t, p, bri, a);
            default: return new Color(bri, p, q, a);
        }
    }

    private static float Clamp01(float v)
    {
        return v < 0f ? 0f : (v > 1f ? 1f : v);
    }

    public override string ToString()
    {
        return System.FormattableString.Invariant($"HSBA({h}, {s}, {b}, {a})");
    }
}
