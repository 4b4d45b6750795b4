/*
 * Drawing and measuring interface used by the debug menu, in which every method does nothing. Text
 * width and height are fixed at 1, so the menu layout depends only on its fixed padding. Callers
 * can issue 2D and 3D draw calls freely, and nothing is produced.
 */
using UnityEngine;

public class DebugRenderer : Singleton<DebugRenderer>
{
    /// <summary>
    /// Horizontal text alignment taken by the aligned Text2d overloads.
    /// </summary>
    public enum HorzAlignment
    {
        Centre,
        Left,
        Right,
    };

    public DebugRenderer()
    {
    }

    public void Init()
    {
    }

    public void Render2d()
    {
    }

    public void Render3d()
    {
    }

    public void SetScale(float scale)
    {
    }

    public void SetPosition(float x, float y)
    {
    }

    /// <summary>
    /// Returns 1 for any text, including null or empty text, so every label measures the same
    /// width.
    /// </summary>
    public float CalculateTextWidth(string text)
    {
        return 1.0f;
    }

    /// <summary>
    /// Fixed at 1 whatever text or font is involved.
    /// </summary>
    public float TextHeight
    {
        get { return (1.0f); }
    }

    /// <summary>
    /// Leaves vec unchanged.
    /// </summary>
    public void ConvertInputToScreenCoords(ref Vector2 vec)
    {
    }

    /// <summary>
    /// Stores nothing, so the camera passed in has no effect.
    /// </summary>
    public void ConnectToCamera(Camera camera)
    {
    }

    public void FrameStart()
    {
    }

    public void FrameEnd()
    {
    }

    public void Text2d(float x, float y, string text)
    {
    }

    public void Text2d(float x, float y, string text, Color color)
    {
    }

    public void Text2d(float x, float y, string text, Color color, HorzAlignment horzAlignment)
    {
    }

    public void Text2d(Rect rect, string text)
    {
    }

    public void Text2d(Rect rect, string text, Color color)
    {
    }

    public void Text2d(Rect rect, string text, Color color, HorzAlignment horzAlignment)
    {
    }

    public void Line2d(float x0, float y0, float x1, float y1, Color color)
    {
    }

    public void Line2d(Vector2 p0, Vector2 p1, Color color)
    {
    }

    public void LineRect2d(Vector2 start, Vector2 end, Color color)
    {
    }

    public void LineRect2d(Rect rect, Color color)
    {
    }

    public void LineCircle2d(Vector2 pos, float radius, int segmentCount, Color color)
    {
    }

    public void Circle2d(Vector2 pos, float radius, int segmentCount, Color color)
    {
    }

    public void Tri2d(Vector2 p0, Vector2 p1, Vector2 p2, Color color)
    {
    }

    public void Quad2d(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, Color color)
    {
    }

    public void Texture2d(Rect rect, Texture2D texture)
    {
    }

    public void Texture2d(Rect rect, Texture2D texture, Color color)
    {
    }

    public void Rect2d(Vector2 start, Vector2 end, Color color)
    {
    }

    public void Rect2d(Rect rect, Color color)
    {
    }

    public void Line3d(Vector3 start, Vector3 end, Color color)
    {
    }

    public void Circle3d(float radius, int circleSegmentCount, Matrix4x4 worldMat, Color color)
    {
    }

    public void Sphere3d(float radius, Matrix4x4 worldMat, Color color)
    {
    }

    public void Cone3d(float spreadAngle, float length, Matrix4x4 worldMatrix, Color color)
    {
    }

    public void Aabox3d(Vector3 minPoint, Vector3 maxPoint, Color color)
    {
    }

    public void ClearLine3DBuffer()
    {
    }
}
