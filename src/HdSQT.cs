using UnityEngine;

public class HdSQT
{
    // NOTE::
    // The "identity" HdSQT is NOT {1, 1, 1}. To create the identity SQT instead use the
    // parameterless constructor.
    public HdSQT()
        : this(Vector3.one, Quaternion.identity, Vector3.zero)
    {
    }

    public HdSQT(Vector3 scale, Quaternion rotation, Vector3 translation)
    {
        Scale = scale;
        Rotation = rotation;
        Translation = translation;
    }

    public Vector3 Scale { get; set; }
    public Quaternion Rotation { get; set; }
    public Vector3 Translation { get; set; }

    public static HdSQT FromScale(Vector3 scale)
    {
        return new HdSQT(scale, Quaternion.identity, Vector3.zero);
    }
}
