/*
 * Moves an excavator's sideshift, swing, boom, stick and bucket through vehicle joints from five
 * -1..1 inputs, which ExcavatorControlInput normally sets. Each physics step adds every input into
 * a normalized position, maps it to a distance or angle between the limits and writes that as the
 * joint's target. On the first step after enabling, the targets are reset instead of approached.
 * LateUpdate then copies the joints' resulting poses onto separate visual transforms.
 */
using System;
using UnityEngine;

namespace VehiclePhysics.Specialized
{
public class ExcavatorControl : VehicleBehaviour
{
	[Space(5)]
	public float minSideshiftDistance = -0.5f;
	public float maxSideshiftDistance = +0.5f;
	/// <summary>
	/// These apply only when swingLimit is set; otherwise the swing turns freely.
	/// </summary>
	public float minSwingAngle = -90;
	public float maxSwingAngle = +90;
	public float maxBoomAngle = 100;
	public float maxStickAngle = 100;
	public float maxBucketAngle = 150;
	[Space(5)]
	public float sideshiftRate = 0.1f;
	public float swingRate = 0.1f;
	public float boomRate = 0.5f;
	public float stickRate = 0.5f;
	public float bucketRate = 0.5f;
    [Space(5)]
    [Range(0, 1)]
    public float startSideshiftPosition = 0.5f;
    [Range(0, 1)]
    public float startSwingPosition = 0;
    [Range(0, 1)]
    public float startBoomPosition = 0.5f;
    [Range(0, 1)]
    public float startStickPosition = 0.5f;
    [Range(0, 1)]
    public float startBucketPosition = 0.5f;
    [Space(5)]
    [Range(-1, 1)]
    public float sideshiftInput;
    [Range(-1, 1)]
    public float swingInput;
	[Range(-1, 1)]
    public float boomInput;
	[Range(-1, 1)]
    public float stickInput;
	[Range(-1, 1)]
    public float bucketInput;
    [Space(5)]
    public bool showDebugLabels;


    /// <summary>
    /// Each joint is driven in FixedUpdateVehicle, and its paired transform copies the joint's pose
    /// in LateUpdate; a null joint or transform is skipped.
    /// </summary>
    public VPVehicleJoint sideshiftJoint;
    public Transform sideshiftTransform;
    public VPVehicleJoint swingJoint;
    public Transform swingTransform;
    public VPVehicleJoint boomJoint;
    public Transform boomTransform;
    public VPVehicleJoint stickJoint;
    public Transform stickTransform;
    public VPVehicleJoint bucketJoint;
    public Transform bucketTransform;

    public bool swingLimit;
    /// <summary>
    /// Lower angle limits; with the default 0 the boom ranges from 0 to 100 degrees.
    /// </summary>
    public float minBoomAngle;
    public float minStickAngle;
    public float minBucketAngle;

	float m_sideshiftPosition;
	float m_swingPosition;
	float m_boomPosition;
	float m_stickPosition;
    float m_bucketPosition;

	/// <summary>
	/// True only for the first FixedUpdateVehicle after enabling; UpdateAttachmentJoint reads it,
	/// so it is cleared only after every joint has been updated.
	/// </summary>
	bool m_firstRun;

    public float sideshiftPosition { get { return m_sideshiftPosition; } }
    public float swingPosition { get { return m_swingPosition; } }
    public float boomPosition { get { return m_boomPosition; } }
    public float stickPosition { get { return m_stickPosition; } }
    public float bucketPosition { get { return m_bucketPosition; } }

    public override void OnEnableVehicle()
    {
		m_sideshiftPosition = startSideshiftPosition;
        m_swingPosition = startSwingPosition;
        m_boomPosition = startBoomPosition;
        m_stickPosition = startStickPosition;
        m_bucketPosition = startBucketPosition;

        m_firstRun = true;
    }

    public override void FixedUpdateVehicle()
	{
		// A sideshiftInput of 1 with rate 0.1 crosses the full range in 10 s.
		m_sideshiftPosition = Mathf.Clamp01(m_sideshiftPosition + sideshiftInput * sideshiftRate * Time.deltaTime);

        // Without a limit the swing position is unbounded, which allows continuous rotation.
        if (swingLimit)
            m_swingPosition = Mathf.Clamp01(m_swingPosition + swingInput * swingRate * Time.deltaTime);
        else
            m_swingPosition = m_swingPosition + swingInput * swingRate * Time.deltaTime;

        m_boomPosition = Mathf.Clamp01(m_boomPosition + boomInput * boomRate * Time.deltaTime);
        m_stickPosition = Mathf.Clamp01(m_stickPosition + stickInput * stickRate * Time.deltaTime);
        m_bucketPosition = Mathf.Clamp01(m_bucketPosition + bucketInput * bucketRate * Time.deltaTime);
		
		if (sideshiftJoint != null)
		{
            float distance = Mathf.Lerp(minSideshiftDistance, maxSideshiftDistance, m_sideshiftPosition);
            // Only the x component is replaced; y and z of the current target are kept.
            Vector3 referencePosition = sideshiftJoint.targetPosition;
			referencePosition.x = distance;
			sideshiftJoint.targetPosition = referencePosition;
			if (m_firstRun) sideshiftJoint.ResetTargetPosition(referencePosition);
        }

        if (swingJoint != null)
        {
            // If no limit is set then the position is infinite and just rotates 360 degrees around. If limited, the angle is interpolated

            Quaternion referenceRotation = Quaternion.AngleAxis((swingLimit? -Mathf.Lerp(minSwingAngle, maxSwingAngle, m_swingPosition) : -360 * m_swingPosition), Vector3.up) *
                                           swingJoint.referenceRotation * swingJoint.originalRotation;

            // Unlimited: position 0.25 gives -90 degrees about y and 1.0 a full turn. Limited:
            // position 0 with ±90 limits gives +90 after negation.
            swingJoint.targetRotation = referenceRotation;
            if (m_firstRun) swingJoint.ResetTargetRotation(referenceRotation);
        }

        UpdateAttachmentJoint(boomJoint, minBoomAngle, maxBoomAngle, m_boomPosition);
        UpdateAttachmentJoint(stickJoint, minStickAngle, maxStickAngle, m_stickPosition);
        UpdateAttachmentJoint(bucketJoint, minBucketAngle, maxBucketAngle, m_bucketPosition);

        m_firstRun = false;
    }

    /// <summary>
    /// Sideshift copies the world position; the other parts copy the local rotation.
    /// </summary>
    void LateUpdate()
    {
        if (sideshiftJoint != null && sideshiftTransform != null)
        {
            sideshiftTransform.position = sideshiftJoint.transform.position;
        }

        UpdateAttachmentTransform(swingTransform, swingJoint);
        UpdateAttachmentTransform(boomTransform, boomJoint);
        UpdateAttachmentTransform(stickTransform, stickJoint);
        UpdateAttachmentTransform(bucketTransform, bucketJoint);
    }

    /// <summary>
    /// Boom limits 0 and 100 at position 0.5 give 50 degrees, applied as -50 about x before the
    /// joint's reference and original rotations.
    /// </summary>
    void UpdateAttachmentJoint(VPVehicleJoint joint, float minAngle, float maxAngle, float position)
    {
        if (joint != null)
        {
            Quaternion referenceRotation = Quaternion.AngleAxis(-Mathf.Lerp(minAngle, maxAngle, position), Vector3.right) *
                                           joint.referenceRotation * joint.originalRotation;

            joint.targetRotation = referenceRotation;
            if (m_firstRun) joint.ResetTargetRotation(referenceRotation);
        }
    }

    void UpdateAttachmentTransform(Transform trans, VPVehicleJoint joint)
    {
        if (joint != null && trans != null)
        {
            trans.localRotation = joint.transform.localRotation;
        }
    }
}

} // namespace VehiclePhysics
