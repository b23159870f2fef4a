// Stand-in for Unity's camera, renderers and animator: they hold the state that the scripts set,
// and nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        /// <summary>Orthographic: the screen spans 2 × orthographicSize in height around the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
            Vector3 at = transform.position;
            return new Vector3(at.x + (point.x / Screen.width * 2 - 1) * halfWidth,
                at.y + (point.y / Screen.height * 2 - 1) * halfHeight, at.z + point.z);
        }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Material material;
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    /// <summary>Holds named bool parameters; the start reads "open" as a panel shown.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
        public void SetBool(string name, bool value) { bools[name] = value; }
    }
}
