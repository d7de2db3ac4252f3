/*
 * Adds retarder, combined braking and throttle-lock handling to a VPVehicleController. On each
 * input update it reads inputs 1 to 3 and the vehicle states, moves inputs 2 and 3 onto the
 * controller's rear and front brake ratios, sets the retarder level from a manual input plus a PID
 * on engine rpm, and raises the automatic shift thresholds while retarding. The same update
 * decides whether the throttle lock is engaged; its PID output is written into input 1 by
 * ApplyThrottleLock, which is registered on onBeforeUpdateBlocks. Retarder and shift settings are
 * saved on enable and restored on disable.
 */
using System;
using UnityEngine;
using EdyCommonTools;

namespace VehiclePhysics.Specialized
{
public class DumperExtendedControl : VehicleBehaviour
{
	/// <summary>
	/// These report whether each PID is currently engaged, not whether it was requested.
	/// </summary>
	public bool autoRetarderControlEnabled { get { return m_autoRetarder.enabled; } }
	public bool throttleLockEnabled { get { return m_autoThrottle.enabled; } }
	
	/// <summary>
	/// The last rear brake ratio sent to the controller, from 0 to 1.
	/// </summary>
	public float effectiveRearBrakes { get { return m_rearBrakeRatio; } }
	
	
	[Header("Settings")]
	[Range(0,1)]
	public float retarderBrakeRatio = 0.6f;
	[Range(0.1f,5)]
	public float retarderBrakeRate = 0.5f;
	
	/// <summary>
	/// Rpm added to both automatic shift thresholds at full retarder input, scaled down with the
	/// retarder input.
	/// </summary>
	public float gearShiftOffsetOnRetarder = 250;
	/// <summary>
	/// Above this rpm the auto-retarder is forced on, at most once every EngineProtectionTimeout
	/// seconds.
	/// </summary>
	public float engineProtectionRpm = 2600;
	[Space(5)]
	public float arcRpm = 2050.0f;
	public float arcP = 0.002f;
	public float arcI = 0.002f;
	[Space(5)]
	public float autoThrottleP = 0.002f;
	public float autoThrottleI = 0.002f;
	
	[Header("Inputs")]
	public bool throttleLock;
	public bool autoRetarderControl;
	public bool frontBrakesEnabled;
	[Space(5)]
	[Range(0,1)]
	public float retarderBrakeInput;
	
	public float arcD;
	public float autoThrottleD;
	
	// System
	
	VPVehicleController m_vehicleController;
	Gearbox m_gearbox;

	float m_retarderInput;
	float m_throttlePos;
	int m_lockedGearMode;
	float m_rearBrakeRatio;
	float m_engineProtectionTime;
	
	Retarder.Settings m_prevRetarder = new Retarder.Settings();

	PIDController m_autoRetarder = new PIDController();
	PIDController m_autoThrottle = new PIDController();
	
	const float EngineProtectionTimeout = 2;
	
	float m_gearUpRpm;
	float m_gearDownRpm;
	
	
	// VehicleComponent
	
	public override int GetUpdateOrder() { return 100; }
	
	public override void OnEnableVehicle()
	{
		m_vehicleController = vehicle as VPVehicleController;
		if (m_vehicleController == null)
		{
			Debug.LogError("DumperExtendedBrakesControl requires VPVehicleController. Component disabled.");
			enabled = false;
			return;
		}
		
		m_gearbox = vehicle.GetInternalObject(typeof(Gearbox)) as Gearbox;
		
		// Keeps a copy of the controller's retarder settings for OnDisableVehicle to restore, then
		// sets 10 levels to match the level computed from m_retarderInput.
		ObjectUtility.CopyObjectOverwrite(m_vehicleController.retarder, ref m_prevRetarder);
		m_vehicleController.retarder.levels = 10;
		m_vehicleController.retarder.curve = Retarder.Curve.Simple;
		m_vehicleController.retarder.maxTorque = 0;
		
		// The saved shift rpms are restored on disable and are also the base that the retarder
		// offset is added to.
		m_gearUpRpm = m_vehicleController.gearbox.automaticGearUpRevs;
		m_gearDownRpm = m_vehicleController.gearbox.automaticGearDownRevs;
		
		m_retarderInput = 0;
		m_throttlePos = 0;

		m_autoRetarder.limitedOutput = true;
		m_autoRetarder.minOutput = 0;
		m_autoRetarder.maxOutput = 1;
		m_autoRetarder.proportionalMode = PIDController.ProportionalMode.OnMeasurement;
		// Both PIDs start from the current rpm, read from vehicle state 1 in thousandths.
		m_autoRetarder.input = vehicle.data.Get(Channel.Vehicle, 1) / 1000.0f;
		m_autoRetarder.setpoint = arcRpm;
		m_autoRetarder.output = 0;
		m_autoRetarder.Initialize();
		
		m_autoThrottle.limitedOutput = true;
		m_autoThrottle.minOutput = 0;
		m_autoThrottle.maxOutput = 1;
		m_autoThrottle.proportionalMode = PIDController.ProportionalMode.OnError;
		m_autoThrottle.input = vehicle.data.Get(Channel.Vehicle, 1) / 1000.0f;
		m_autoThrottle.setpoint = 0;
		m_autoThrottle.output = 0;
		m_autoThrottle.Initialize();
		// The throttle lock starts disengaged; UpdateVehicleInput engages it.
		m_autoThrottle.enabled = false;
		
		vehicle.onBeforeUpdateBlocks += ApplyThrottleLock;
	}
	
	public override void OnDisableVehicle()
	{
		vehicle.onBeforeUpdateBlocks -= ApplyThrottleLock;
		
		if (m_vehicleController != null)
		{
			ObjectUtility.CopyObjectOverwrite(m_prevRetarder, ref m_vehicleController.retarder);
			
			m_vehicleController.gearbox.automaticGearUpRevs = m_gearUpRpm;
			m_vehicleController.gearbox.automaticGearDownRevs = m_gearDownRpm;
		}
		
		m_autoRetarder.enabled = false;
		m_autoThrottle.enabled = false;
		m_rearBrakeRatio = 0;
	}
	
	public override void UpdateVehicleInput()
	{
		int[] controls = vehicle.data.Get(Channel.Input);
		int[] states = vehicle.data.Get(Channel.Vehicle);
		
		// Inputs are scaled by 10000, so 2000 reads as 0.2.
		float hbInput = controls[2] / 10000.0f;
		float fbInput = controls[1] / 10000.0f;
		float bbInput = controls[3] / 10000.0f;
		
		// Clears inputs 2 and 3 once read; their braking is applied below through the brake ratio
		// calls instead.
		controls[2] = 0;
		controls[3] = 0;
		
		bool engineEnabled = states[3] > 0;
		float rpm = states[1] / 1000.0f;
		int gear = states[12];
		int shiftPoint = states[13];
		
		// Engine protection override
		
		if (rpm > engineProtectionRpm && (Time.time - m_engineProtectionTime) > EngineProtectionTimeout)
		{
			// The timestamp keeps this from firing again within 2 seconds.
			autoRetarderControl = true;
			controls[7] = 1;
			m_engineProtectionTime = Time.time;
		}
		
		// Auto-retarder
		
		float autoRetarderOutput = 0;

		m_autoRetarder.SetParameters(arcP, arcI, arcD);
		m_autoRetarder.input = rpm;
		m_autoRetarder.setpoint = arcRpm;
		// The PID is computed on every update, engaged or not.
		m_autoRetarder.Compute();
		
		// Engages only if requested, with shiftPoint above 3 and fbInput under 0.05; the PID
		// output is inverted, so an output of 0.3 gives 0.7 of retarder.
		if (autoRetarderControl && shiftPoint > 3 && fbInput < 0.05f) 
		{
			m_autoRetarder.enabled = true;
			autoRetarderOutput = 1-m_autoRetarder.output;
		}
		else
		{
			m_autoRetarder.enabled = false;
			m_autoRetarder.output = 0;
		}
		
		// Final retarder
		
		m_retarderInput = Mathf.MoveTowards(m_retarderInput, Mathf.Clamp01(retarderBrakeInput + autoRetarderOutput), retarderBrakeRate * Time.deltaTime);
		
		// m_retarderInput moves toward the clamped sum at retarderBrakeRate per second (0.5 takes
		// 2 s from 0 to 1), then truncates to one of 10 levels: 0.57 gives level 5.
		controls[8] = (int)(m_retarderInput * 10);
		
		// With the default 250, a retarder input of 0.57 raises both shift thresholds by 142.5
		// rpm.
		float gearshiftOffset = gearShiftOffsetOnRetarder * m_retarderInput;
		m_vehicleController.gearbox.automaticGearUpRevs = m_gearUpRpm + gearshiftOffset;
		m_vehicleController.gearbox.automaticGearDownRevs = m_gearDownRpm + gearshiftOffset;
		
		// Inputs 2 and 3 at 0 and 0.2 with retarder 0.5 and ratio 0.6 give 0.2 + 0.3 = 0.5 at the
		// rear; input 3 also goes to the front at its own value.
		m_rearBrakeRatio = Mathf.Clamp01(hbInput + bbInput + m_retarderInput * retarderBrakeRatio);
		m_vehicleController.AddRearBrakeRatio(m_rearBrakeRatio);
		m_vehicleController.AddFrontBrakeRatio(bbInput);
		if (frontBrakesEnabled) m_vehicleController.AddFrontBrakeRatio(hbInput); // hbInput goes to rear brakes by default
			
		// Auto-throttle

		m_autoThrottle.SetParameters(autoThrottleP, autoThrottleI, autoThrottleD);
		m_autoThrottle.input = rpm;

		// Get active throttle position.

		bool apply = throttleLock && engineEnabled && shiftPoint > 3;
		// Automatic shifting is bypassed while the lock is wanted but not yet engaged.
		m_gearbox.bypassAutoShift = apply && !m_autoThrottle.enabled;
		// Any brake or retarder input of 0.05 or more releases the lock through the else branch.
		if (apply && hbInput < 0.05f && bbInput < 0.05f && m_retarderInput < 0.05f)
		{
			if (!m_autoThrottle.enabled)
			{
				// Before engaging, m_throttlePos follows the highest fbInput above 0.2; once
				// fbInput drops below that peak, the lock engages at the current rpm and stores
				// shiftPoint.
				if (fbInput >= m_throttlePos)
				{
					if (fbInput > 0.2f) m_throttlePos = fbInput;
				}
				else
				{
					m_autoThrottle.setpoint = rpm;
					m_autoThrottle.enabled = true;
					m_lockedGearMode = shiftPoint;
				}
			}
			
			if (m_autoThrottle.enabled)
			{
				// While engaged, pressing fbInput to 0.2 or more can raise the held rpm, but only
				// up to arcRpm.
				if (fbInput >= 0.2f && rpm > m_autoThrottle.setpoint && rpm < arcRpm) 
					m_autoThrottle.setpoint = rpm;
					
				// With shiftPoint 5, minGear is 1, so a gear above 1 or a change of shiftPoint
				// clears throttleLock; the next update then takes the else branch and disengages
				// the PID.
				int minGear = shiftPoint - 4;
			
				if (gear > minGear || shiftPoint != m_lockedGearMode)
				{
					throttleLock = false;
				}
			}
		}
		else
		{
			throttleLock = false;
			m_autoThrottle.enabled = false;
			m_throttlePos = 0;
		}
	}
	
	/// <summary>
	/// While the lock is engaged, input 1 becomes the larger of the PID output scaled by 10000 and
	/// the driver's own value, so pressing harder still overrides it.
	/// </summary>
	void ApplyThrottleLock()
	{
		if (m_autoThrottle.enabled)
		{
			m_autoThrottle.Compute();
			
			// Note that overriding fbInput, when its value is higher than the PID output, will make the output a lot
			// more responsive and alike the actual throttle. But this also can cause RPM overshootings caused by the
			// PID not being fast enough to compensate the effect of the sudden throttle release.
			
			var fbInput = vehicle.data.Get(Channel.Input, 1);
			vehicle.data.Set(Channel.Input, 1, Mathf.Max((int)(m_autoThrottle.output * 10000), fbInput));
		}
	}
}

} // namespace VehiclePhysics
