/*
 * Turns two keys into toggled movement for the DumperControl on this object or a parent. A key
 * press starts movement in its direction or stops any movement in progress, and movement stops by
 * itself at either end of travel.
 */
using UnityEngine;

namespace VehiclePhysics.Specialized
{
public class DumperControlInput : VehicleBehaviour
{
    [Range(0.01f, 2.0f)]
    public float movementRate = 1.0f;

    [Space(5)]
    public KeyCode dumperUp = KeyCode.Home;
    public KeyCode dumperDown = KeyCode.End;

    DumperControl m_dumper;
    int           m_direction;


    public override int GetUpdateOrder()
    {
        return -1;
    }

    public override void OnEnableVehicle()
    {
        m_dumper = GetComponentInParent<DumperControl>();

        // Without a DumperControl the component logs a warning and disables itself.
        if (m_dumper == null)
        {
            Debug.LogWarning("DumperControl component not found. DumperControlInput disabled.");
            enabled = false;
            return;
        }

        m_direction = 0;
    }

    public override void OnDisableVehicle()
    {
        // Zeroes the dumper input so it does not keep moving with the last command.
        if (m_dumper != null) m_dumper.input = 0.0f;
    }

    public override void UpdateVehicle()
	{
		// Lowering stops below position 0.001 and raising stops above 0.999.
		if (m_direction < 0 && m_dumper.position < 0.001f ||
			m_direction > 0 && m_dumper.position > 0.999f) m_direction = 0;

		// Either key stops movement in progress, even movement in the other direction, so
		// reversing takes two presses.
		if (Input.GetKeyDown(dumperUp)) { if (m_direction == 0) m_direction = +1; else m_direction = 0; }
		if (Input.GetKeyDown(dumperDown)) { if (m_direction == 0) m_direction = -1; else m_direction = 0; }

		m_dumper.input = m_direction * movementRate;
	}
}

} // namespace VehiclePhysics
