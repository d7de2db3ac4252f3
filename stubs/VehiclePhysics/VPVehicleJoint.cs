// Stand-in for the vehicle-physics SDK's joint: it drives its transform toward the target rotation and position
// each physics step (as a stiff motorized joint would), and snaps to them on Reset.
using UnityEngine;

namespace VehiclePhysics
{
    public class VPVehicleJoint : MonoBehaviour
    {
        public float stiffness = 10;
        public Quaternion originalRotation = Quaternion.identity;
        public Quaternion referenceRotation = Quaternion.identity;
        public Quaternion targetRotation = Quaternion.identity;
        public Vector3 targetPosition;

        void Awake()
        {
            originalRotation = targetRotation = transform.localRotation;
            targetPosition = transform.localPosition;
        }

        public void ResetTargetRotation(Quaternion rotation) { targetRotation = transform.localRotation = rotation; }
        public void ResetTargetPosition(Vector3 position) { targetPosition = transform.localPosition = position; }

        void FixedUpdate()
        {
            float t = Mathf.Clamp01(stiffness * Time.deltaTime);
            Quaternion a = transform.localRotation, b = targetRotation;
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
            var q = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
            float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            transform.localRotation = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
            transform.localPosition = transform.localPosition + (targetPosition - transform.localPosition) * t;
        }
    }
}
