// Stand-in for Unity's UnityEngine.Graphics, GL, RenderSettings and Skybox (engine not available here; nothing is drawn).
namespace UnityEngine
{
    public static class Graphics
    {
        // Copies the source's pixels (scaled) into dest; a null dest is the screen, which is not kept.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest == null || source == null) return;
            dest.m_Pixels = source.m_Pixels == null ? null : Texture.Scale(source.m_Pixels, source.width, source.height, dest.width, dest.height);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest); }
    }

    // Immediate-mode drawing: there is no screen to draw on, so these only keep the call order legal.
    public static class GL
    {
        public const int LINES = 1;
        public static bool wireframe;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public static class RenderSettings
    {
        static Material m_Skybox;

        public static Material skybox
        {
            get
            {
                if (m_Skybox == null) { m_Skybox = new Material(Shader.Find("Skybox/Procedural")); m_Skybox.name = "Default-Skybox"; }
                return m_Skybox;
            }
            set { m_Skybox = value; }
        }
    }

    // A camera's own sky; its material is the one set up with it in the scene.
    public class Skybox : Behaviour
    {
        Material m_Material;

        public Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material(Shader.Find("Skybox/6 Sided"));
                return m_Material;
            }
            set { m_Material = value; }
        }
    }
}
