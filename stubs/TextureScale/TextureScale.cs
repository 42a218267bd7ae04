// Small working replacement for the TextureScale helper, written for this project's scripts; not that
// helper's code. Bilinear resamples a texture's pixels to a new size, in place.
using UnityEngine;

public class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] source = tex.GetPixels();
        int width = tex.width;
        int height = tex.height;
        var result = new Color[newWidth * newHeight];
        float ratioX = (float)width / newWidth;
        float ratioY = (float)height / newHeight;
        for (int y = 0; y < newHeight; y++)
        {
            // The centre of the new pixel, in the old pixels' coordinates.
            float sy = Mathf.Clamp((y + 0.5f) * ratioY - 0.5f, 0f, height - 1);
            int y0 = (int)sy;
            int y1 = Mathf.Min(y0 + 1, height - 1);
            float fy = sy - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float sx = Mathf.Clamp((x + 0.5f) * ratioX - 0.5f, 0f, width - 1);
                int x0 = (int)sx;
                int x1 = Mathf.Min(x0 + 1, width - 1);
                float fx = sx - x0;
                Color bottom = Mix(source[y0 * width + x0], source[y0 * width + x1], fx);
                Color top = Mix(source[y1 * width + x0], source[y1 * width + x1], fx);
                result[y * newWidth + x] = Mix(bottom, top, fy);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(result);
        tex.Apply();
    }

    private static Color Mix(Color a, Color b, float t)
    {
        return new Color(
            a.r + (b.r - a.r) * t,
            a.g + (b.g - a.g) * t,
            a.b + (b.b - a.b) * t,
            a.a + (b.a - a.a) * t);
    }
}
