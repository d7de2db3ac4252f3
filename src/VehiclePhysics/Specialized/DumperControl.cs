/*
 * Tilts a dump body by keeping a normalized position from 0 to 1, moving it by the input and
 * turning it into a target rotation about x on a vehicle joint. LateUpdate then copies the joint's
 * local rotation onto a separate visual transform.
 */
using System;
using UnityEngine;

namespace VehiclePhysics.Specialized
{
public class DumperControl : VehicleBehaviour
{
    public VPVehicleJoint dumpBodyJoint;
    public Transform dumpBodyTransform;
    [Space(5)]
    public float minAngle;
    public float maxAngle = -84;
    [Space(5)]
    public float extendRate = 0.1f;
    public float contractRate = 0.1f;
    [Range(0, 1)]
    public float startPosition = 0;
    [Space(5)]
    [Range(-1, 1)]
    public float input;

    float m_position;
    bool m_firstRun;

    public float position { get { return m_position; } }

    public override void OnEnableVehicle()
    {
        m_position = startPosition;
        m_firstRun = true;
    }

    public override void FixedUpdateVehicle()
    {
        // A negative input uses contractRate; zero or a positive input uses extendRate.
        float rate = input < 0 ? contractRate : extendRate;

        // With input 1 and extendRate 0.1, going from 0 to 1 takes 10 seconds; the clamp stops the
        // position at either end.
        m_position = Mathf.Clamp01(m_position + input * rate * Time.deltaTime);

        if (dumpBodyJoint != null)
        {
            // The angle is negated: at position 1 with maxAngle -84 the rotation is +84 degrees
            // about x, on top of the joint's original rotation.
            Quaternion referenceRotation = Quaternion.AngleAxis(-Mathf.Lerp(minAngle, maxAngle, m_position), Vector3.right) *
                                           dumpBodyJoint.originalRotation;

            dumpBodyJoint.targetRotation = referenceRotation;
            // On the first step after enabling, the joint target is reset straight to the start
            // pose.
            if (m_firstRun) dumpBodyJoint.ResetTargetRotation(referenceRotation);
        }

        m_firstRun = false;
    }

    void LateUpdate()
    {
        if (dumpBodyJoint != null && dumpBodyTransform != null)
        {
            dumpBodyTransform.localRotation = dumpBodyJoint.transform.localRotation;
        }
    }
}

} // namespace VehiclePhysics
