// Stand-in for the Unity engine's Renderer, MeshRenderer, SpriteRenderer and Material (nothing is drawn; the
// renderers keep their materials and colours), written for this project's scripts; not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// Unlike Unity's Material, which needs a shader or material to copy, this stub offers a
        /// parameterless constructor.
        /// </summary>
        public Material() { name = "Default-Material"; colors["_Color"] = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string property, Color value) { colors[property] = value; }
        public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetFloat(string property, float value) { floats[property] = value; }
        public float GetFloat(string property) { float f; return floats.TryGetValue(property, out f) ? f : 0f; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        [System.NonSerialized] bool ownsMaterial;

        // The renderer's own copy, made on first use, as the engine does.
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    shared = new Material(sharedMaterial);
                    shared.name = shared.name + " (Instance)";
                    ownsMaterial = true;
                }
                return shared;
            }
            set { shared = value; ownsMaterial = false; }
        }

        public Material sharedMaterial
        {
            // With no material assigned, this stub creates a default one, unlike Unity, where
            // sharedMaterial stays null.
            get { if (shared == null) shared = new Material(); return shared; }
            set { shared = value; ownsMaterial = false; }
        }

    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }
}
