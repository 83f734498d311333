// Stand-in for UnityEngine.Renderer, MeshRenderer and Material: stored values only (no drawing).
namespace UnityEngine
{
    public class Material : Object
    {
        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        private Material m_Material;

        public bool enabled { get; set; } = true;

        // Unity gives every renderer a material; a blank one is made when none was set
        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material();
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        public Material sharedMaterial
        {
            get { return material; }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
