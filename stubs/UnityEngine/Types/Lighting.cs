// Stand-in for UnityEngine: LightmapSettings, LightmapData, RenderSettings and FogMode. Nothing
// is lit; the settings keep the values the game sets and reads back.
namespace UnityEngine
{
    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    /// <summary>
    /// Unity's LightmapData holds lightmap textures; this one has no members, so lightmaps keeps
    /// only the count and order of the entries set.
    /// </summary>
    public sealed class LightmapData
    {
    }

    public sealed class LightmapSettings
    {
        private static LightmapData[] msLightmaps = new LightmapData[0];

        public static LightmapData[] lightmaps
        {
            get { return msLightmaps; }
            set { msLightmaps = value ?? new LightmapData[0]; }
        }
    }

    public sealed class RenderSettings
    {
        static RenderSettings()
        {
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogMode = FogMode.ExponentialSquared;
            fogDensity = 0.01f;
            fogEndDistance = 300f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        }

        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; }
    }
}
