using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// Adding and removing HUD objects.
    /// </summary>
    public static class HUDTools
    {
        /// <summary>
        /// An instance of the prefab, as a child of parent on parent's layer.
        /// </summary>
        public static GameObject AddChild(GameObject parent, GameObject prefab)
        {
            GameObject child = Object.Instantiate(prefab, parent.transform);
            child.layer = parent.layer;
            return child;
        }

        public static void Destroy(GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }
    }
}
