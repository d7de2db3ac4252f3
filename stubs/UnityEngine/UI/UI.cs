// Stand-in for UnityEngine.UI's Image, Button and Slider: components a panel shows; an Image is seen while its GameObject is active.
namespace UnityEngine.UI
{
    public class Image : Behaviour { }

    public class Button : Behaviour { }

    public class Slider : Behaviour
    {
        public float value;
    }
}
