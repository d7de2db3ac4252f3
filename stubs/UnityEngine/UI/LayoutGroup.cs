// Stand-in for UnityEngine.UI's LayoutGroup and HorizontalLayoutGroup: places the active children of the group.
namespace UnityEngine.UI
{
    public abstract class LayoutGroup : Behaviour
    {
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
        public float spacing;

        // Left to right, one spacing apart.
        public override void SetLayoutHorizontal()
        {
            float x = 0;
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf) { child.localPosition = new Vector3(x, child.localPosition.y, 0); x += spacing; }
        }

        // One row.
        public override void SetLayoutVertical()
        {
            foreach (Transform child in transform) child.localPosition = new Vector3(child.localPosition.x, 0, 0);
        }
    }
}
