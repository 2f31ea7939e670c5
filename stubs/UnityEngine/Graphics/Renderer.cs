// Stand-in for Unity's UnityEngine.Renderer and MeshRenderer (engine not available here; nothing is drawn).
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Which renderer a material copy was made for: `material(s)` copies what this renderer does not own, as Unity does.
        static readonly ConditionalWeakTable<Material, Renderer> owners = new ConditionalWeakTable<Material, Renderer>();
        static Material defaultMaterial;

        Material[] m_Materials;
        public bool enabled = true;
        public int sortingOrder;

        // A renderer set up in a scene or prefab carries the default material until it is given one.
        Material[] Shared
        {
            get
            {
                if (m_Materials == null)
                {
                    if (defaultMaterial == null) { defaultMaterial = new Material(Shader.Find("Standard")); defaultMaterial.name = "Default-Material"; }
                    m_Materials = new Material[] { defaultMaterial };
                }
                return m_Materials;
            }
        }

        Material Own(int i)
        {
            Material m = Shared[i];
            Renderer owner;
            if (m == null || (owners.TryGetValue(m, out owner) && owner == (object)this)) return m;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            owners.AddOrUpdate(copy, this);
            m_Materials = (Material[])m_Materials.Clone();
            m_Materials[i] = copy;
            return copy;
        }

        public Material sharedMaterial
        {
            get { return Shared.Length > 0 ? m_Materials[0] : null; }
            set
            {
                m_Materials = Shared.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone();
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Shared.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get { return Shared.Length > 0 ? Own(0) : null; }
            set
            {
                sharedMaterial = value;
                if (value != null) owners.AddOrUpdate(value, this);
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < Shared.Length; i++) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                foreach (Material m in m_Materials) if (m != null) owners.AddOrUpdate(m, this);
            }
        }

        // World-space box around the mesh of this object.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh m = f != null ? f.sharedMesh : null;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                return Physics.WorldBounds(transform, m.bounds);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
