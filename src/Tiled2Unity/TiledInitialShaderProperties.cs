using UnityEngine;

namespace Tiled2Unity
{
    public class TiledInitialShaderProperties : MonoBehaviour
    {
        // Rare properties that need to be 'inited once' at the start of the scene
        [Range(0, 1)]
        public float InitialOpacity = 1.0f;

        void Awake()
        {
            // Get the renderer for this component
            // Not going to fetch the shared material as it may end up being instanced.
            var renderer = gameObject.GetComponent<MeshRenderer>();

            // Only support opacity for now
            if (this.InitialOpacity != 1.0f)
            {
                if (renderer.material.HasProperty("_Color"))
                {
                    renderer.material.SetColor("_Color", new Color(1, 1, 1, this.InitialOpacity));
                }
            }
        }
    }
}
