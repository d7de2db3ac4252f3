// Stand-in for the AGX Dynamics plug-in's height-field shape (AGXUnity.Collide).
namespace AGXUnity.Collide
{
    public class HeightField : UnityEngine.MonoBehaviour { }
}
