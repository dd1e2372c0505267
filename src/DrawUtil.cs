using UnityEngine;

/// <summary>
///  All drawline related helper function to reduce copy and paste
/// </summary>
public class DrawUtil
{
    /// <summary>
    /// Reads the frame buffer.
    /// </summary>
    /// <returns>
    /// The frame buffer.
    /// </returns>
    /// <param name='src'>
    /// Source.
    /// </param>
    public static Texture2D ReadFrameBuffer(Rect src)
    {
        // The size is truncated to whole pixels. RGB24 has no alpha channel, and no mipmaps are
        // made.
        Texture2D tex = new Texture2D((int)src.width, (int)src.height, TextureFormat.RGB24, false);
        // Call this only after rendering, e.g. after WaitForEndOfFrame. Apply then uploads the
        // read pixels.
        tex.ReadPixels(src, 0, 0);
        tex.Apply();

        return tex;
    }

    /// <summary>
    /// Screens the unit quad immediate.
    /// </summary>
    /// <param name='size'>
    /// Size.
    /// </param>
    public static void ScreenUnitQuadImm(Rect size)
    {
        GL.PushMatrix();

        // LoadOrtho maps 0..1 onto the whole screen, so the rect is in normalized units.
        GL.LoadOrtho();

        GL.Begin(GL.QUADS);
        GL.Vertex3(size.xMin, size.yMin, 0.1f);
        GL.Vertex3(size.xMax, size.yMin, 0.1f);
        GL.Vertex3(size.xMax, size.yMax, 0.1f);
        GL.Vertex3(size.xMin, size.yMax, 0.1f);
        GL.End();

        GL.PopMatrix();
    }

    /// <summary>
    /// Screens the aligned quad immediate.
    /// </summary>
    /// <param name='size'>
    /// Size.
    /// </param>
    public static void ScreenAlignedQuadImm(Rect size)
    {
        // Converts pixels to 0..1. E.g. x 480 on a 960-pixel-wide screen becomes 0.5.
        ScreenUnitQuadImm(new Rect(size.x/Screen.width, size.y/Screen.height, size.width/Screen.width, size.height/Screen.height));
    }

    /// <summary>
    /// Fullscreens the quad immediate.
    /// </summary>
    public static void FullscreenQuadImm()
    {
        ScreenUnitQuadImm(new Rect(0.0f, 0.0f, 1.0f,1.0f));
    }
}
