using UnityEngine;

namespace TellaDor.Services.Traffic
{
    /// <summary>
    /// Places the scene's traffic dumper at the loading point and takes it away again.
    /// </summary>
    public class TrafficService : MonoBehaviour, ITrafficService
    {
        public TSTrafficAI dumper;
        public Transform loadingPoint;

        public int SpawnDumper()
        {
            if (!dumper || !loadingPoint)
            {
                return -1;
            }
            dumper.transform.position = loadingPoint.position;
            dumper.transform.rotation = loadingPoint.rotation;
            dumper.gameObject.SetActive(true);
            return 0;
        }

        public void DespawnDumper()
        {
            if (dumper)
            {
                dumper.gameObject.SetActive(false);
            }
        }
    }
}
