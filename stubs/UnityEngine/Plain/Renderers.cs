// Stand-in for UnityEngine.Renderer, MeshRenderer and Material: stored values only (no drawing).
namespace UnityEngine
{
    public class Material : Object
    {
        public Material()
        {
        }

        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        private Material m_Material;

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
    }

    public class MeshRenderer : Renderer
    {
    }
}
