// Stand-in for UnityEngine.Renderer (not Unity's code): written from the project's calls.
// Nothing is drawn. The materials are a public field (so that Instantiate copies them); material/materials give
// this renderer its own copies on first use, as the callers expect.

namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        private bool ownCopies;

        /// <summary>Nothing is drawn in the stand-in, so no renderer is visible.</summary>
        public bool isVisible
        {
            get { return false; }
        }

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set
            {
                Material[] list = sharedMaterials.Length > 0 ? (Material[])sharedMaterials.Clone() : new Material[1];
                list[0] = value;
                sharedMaterials = list;
            }
        }

        public Material material
        {
            get
            {
                MakeOwnCopies();
                return sharedMaterial;
            }
        }

        public Material[] materials
        {
            get
            {
                MakeOwnCopies();
                return (Material[])sharedMaterials.Clone();
            }
        }

        /// <summary>The world box of the MeshFilter's mesh bounds; an empty box at the position without a mesh.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = filter.sharedMesh.bounds;
                return Physics.WorldBox(transform, local.center, local.extents * 2f);
            }
        }

        private void MakeOwnCopies()
        {
            if (ownCopies)
            {
                return;
            }
            ownCopies = true;
            Material[] copies = new Material[sharedMaterials.Length];
            for (int i = 0; i < copies.Length; i++)
            {
                copies[i] = sharedMaterials[i] != null ? new Material(sharedMaterials[i]) : null;
            }
            sharedMaterials = copies;
        }
    }
}
