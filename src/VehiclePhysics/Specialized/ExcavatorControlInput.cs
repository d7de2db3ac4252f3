/*
 * Reads held keys each physics step and writes -1, 0 or +1, scaled by movementRate, into the
 * inputs of the ExcavatorControl found under the vehicle. ExcavatorControl multiplies these by its
 * own rate for each part, so a movementRate of 0.5 halves every speed.
 */
using UnityEngine;
using EdyCommonTools;

namespace VehiclePhysics.Specialized
{
public class ExcavatorControlInput : VehicleBehaviour
{
    [Range(0.01f, 2.0f)]
    public float movementRate = 1.0f;

    [Space(5)]
    public KeyCode swingLeft = KeyCode.Comma;
    public KeyCode swingRight = KeyCode.Period;
    [HelpBox("Use Ctrl + Swing for Sideshift", HelpBoxMessageType.None)]
    public KeyCode boomUp = KeyCode.PageDown;
    public KeyCode boomDown = KeyCode.PageUp;
    public KeyCode stickUp = KeyCode.End;
    public KeyCode stickDown = KeyCode.Home;
    public KeyCode bucketUp = KeyCode.Delete;
    public KeyCode bucketDown = KeyCode.Insert;

    ExcavatorControl m_excavator;

    public override int GetUpdateOrder()
    {
        return -1;
    }

    public override void OnEnableVehicle()
    {
        // Looked up once on enable; the other methods assume it was found.
        m_excavator = vehicle.GetComponentInChildren<ExcavatorControl>();
    }

    public override void OnDisableVehicle()
    {
        // Zeroed on disable so the machine does not keep moving with the last keys held.
        m_excavator.sideshiftInput = 0.0f;
        m_excavator.swingInput = 0.0f;
        m_excavator.boomInput = 0.0f;
        m_excavator.stickInput = 0.0f;
        m_excavator.bucketInput = 0.0f;
    }

    public override void FixedUpdateVehicle()
    {
        float sideshift = 0;
        float swing = 0;

		// Holding either Ctrl key sends the swing keys to sideshift instead, so swing and
		// sideshift never move at the same time.
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			if (Input.GetKey(swingLeft)) sideshift -= 1;
			if (Input.GetKey(swingRight)) sideshift += 1;
		}
		else
		{
			// Holding both keys of a pair cancels to 0.
			if (Input.GetKey(swingLeft)) swing -= 1;
			if (Input.GetKey(swingRight)) swing += 1;
		}

        float boom = 0;
        float stick = 0;
        float bucket = 0;

        if (Input.GetKey(boomUp)) boom += 1;
        if (Input.GetKey(boomDown)) boom -= 1;
        if (Input.GetKey(stickUp)) stick += 1;
        if (Input.GetKey(stickDown)) stick -= 1;
        if (Input.GetKey(bucketUp)) bucket += 1;
        if (Input.GetKey(bucketDown)) bucket -= 1;

        m_excavator.sideshiftInput = sideshift * movementRate;
        m_excavator.swingInput = swing * movementRate;
        
        m_excavator.boomInput = boom * movementRate;
        m_excavator.stickInput = stick * movementRate;
        m_excavator.bucketInput = bucket * movementRate;
    }
}

} // namespace VehiclePhysics
