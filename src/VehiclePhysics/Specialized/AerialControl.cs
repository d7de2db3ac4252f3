/*
 * Drives an aerial rig made of rotary swing, elevation and basket actuators, three linear ladder
 * sections and four stabilizer legs, each leg with an extension and a piston. The commands come as
 * integers stored after the first ten entries of the vehicle's input channel. OnEnableVehicle
 * enlarges that channel, applies the inspector settings to the linear actuators and collects the
 * actuator list, which Start and every FixedUpdateVehicle then pass to the Actuator helpers. Each
 * physics step decodes the commands to -1..1 floats or flags, feeds them to the actuators, applies
 * the settings again and then steps all actuators. AerialControlInput writes those commands using
 * the same AerialInput offsets.
 */
using UnityEngine;
using UnityEngine.UI;
using EdyCommonTools;


namespace VehiclePhysics.Specialized
{
public class AerialControl : VehicleBehaviour
{
    /// <summary>
    /// Offsets of each command within the aerial part of the input channel; the channel index is 10
    /// plus the offset. Max is the number of aerial slots and sizes the channel, so a new command
    /// needs an offset below Max or a larger Max.
    /// </summary>
    public struct AerialInput
    {
        public const int Swing = 0;
        public const int Elevation = 1;
        public const int Ladder = 2;
        public const int Basket = 3;
        public const int BasketAutoLevel = 4;
        public const int StabilizerFR = 6;
        public const int StabilizerFL = 5;
        public const int StabilizerRL = 7;
        public const int StabilizerRR = 8;
        public const int StabilizerExtension = 9;
        public const int StabilizerPiston = 10;
        public const int Max = 11;
    }

    [Header("Aerial")]
    public Actuator.Rotary aerialSwing;
    public Actuator.Rotary aerialElevation;
    [Space(5)]
	public Actuator.Rotary aerialBasket;
    /// <summary>
    /// Basket target angles in degrees: when deployed the target is this angle plus the current
    /// elevation angle, when stowed it is the stowed angle alone.
    /// </summary>
    public float basketDeployedAngle = 90;
    public float basketStowedAngle = 0;
	[Space(5)]
	public Actuator.Linear ladder2;
    public Actuator.Linear ladder3;
    public Actuator.Linear ladder4;
    [Header("Ladder")]
    public float ladderExtensionTravel = 5.0f;
    public float ladderExtensionRate = 0.3f;
    public float ladderInputSensitivity = 2.0f;
    public float ladderInputGravity = 2.0f;
    [Space(5)]
    public Actuator.Linear stabilizerExtensionFL;
    public Actuator.Linear stabilizerExtensionFR;
    public Actuator.Linear stabilizerExtensionRL;
    public Actuator.Linear stabilizerExtensionRR;
    public Actuator.Linear stabilizerPistonFL;
    public Actuator.Linear stabilizerPistonFR;
    public Actuator.Linear stabilizerPistonRL;
    public Actuator.Linear stabilizerPistonRR;
    [Header("Stabilizers")]
    public float stabilizerExtensionTravel = 0.9f;
    public float stabilizerExtensionRate = 0.1f;
    public float stabilizerPistonTravel = 0.6f;
    public float stabilizerPistonRate = 0.1f;
    public float stabilizerInputSensitivity = 10f;
    public float stabilizerInputGravity = 10f;
    [Header("Advanced")]
    public bool forceMinimumPhysicsRate;
    public float minimumPhysicsRate = 50;
    public bool showDebugLabels;

    // All actuator components

    ActuatorBase[] m_allActuators;
    /// <summary>
    /// Builds the actuator list on first access; OnEnableVehicle also assigns the same field
    /// directly.
    /// </summary>
    public ActuatorBase[] allActuators { get { if (m_allActuators == null) m_allActuators = Actuator.FindActuators(this); return m_allActuators; } }


    // VPApp events

    public override void OnEnableVehicle()
    {
        // Create custom bus. Aerial inputs are stored after the first 10 entries of the input channel.
		vehicle.data.bus[Channel.Input] = new int[10 + AerialInput.Max];
		
		// Force minimum physics rate
        if (forceMinimumPhysicsRate)
        {
            // A minimumPhysicsRate of 50 gives a 0.02 s step: a 0.0333 s step is shortened to 0.02
            // s, while a 0.01 s step is left as it is, so the step is never lengthened.
            float newRate = 1.0f / minimumPhysicsRate;
            if (Time.fixedDeltaTime > newRate) Time.fixedDeltaTime = newRate;
        }

        // Settings are applied before the actuators are collected and enabled, so
        // Actuator.OnEnable already sees the configured travel, rate and direction.
        UpdateActuatorsSettings();
        m_allActuators = Actuator.FindActuators(this);
        Actuator.OnEnable(m_allActuators);
    }

    /// <summary>
    /// Relies on m_allActuators having been filled by OnEnableVehicle.
    /// </summary>
    void Start()
    {
		
        Actuator.Start(m_allActuators);
    }
    public override void FixedUpdateVehicle()
	{
		// Vehicle:Read Inputs
		int[] aerialInput = vehicle.data.Get(Channel.Input);

		// Commands are integers scaled by 10000: 5000 decodes to 0.5, and anything beyond ±10000
		// is clamped to ±1.
		float swingInput = Mathf.Clamp(aerialInput[10 + AerialInput.Swing] / 10000f, -1, 1);
        float elevationInput = Mathf.Clamp(aerialInput[10 + AerialInput.Elevation] / 10000f, -1, 1);
        float ladderInput = Mathf.Clamp(aerialInput[10 + AerialInput.Ladder] / 10000f, -1, 1);
		// Flag commands count as on for any nonzero value.
		bool basketDeploy = aerialInput[10 + AerialInput.Basket] != 0;
		bool basketAutoLevel = aerialInput[10 + AerialInput.BasketAutoLevel] != 0;
        bool stabilizerFLInput = aerialInput[10 + AerialInput.StabilizerFL] != 0;
        bool stabilizerFRInput = aerialInput[10 + AerialInput.StabilizerFR] != 0;
        bool stabilizerRLInput = aerialInput[10 + AerialInput.StabilizerRL] != 0;
        bool stabilizerRRInput = aerialInput[10 + AerialInput.StabilizerRR] != 0;
        float stabilizerExtensionInput = Mathf.Clamp(aerialInput[10 + AerialInput.StabilizerExtension] / 10000f, -1, 1);
        float stabilizerPistonInput = Mathf.Clamp(aerialInput[10 + AerialInput.StabilizerPiston] / 10000f, -1, 1);

        // VehiclePhysics.Actuator:Calculate inputs

        aerialSwing.input = swingInput;
        aerialElevation.input = elevationInput;
        
        // All three ladder sections get the same command, so they extend and retract together.
        ladder2.input = ladderInput;
        ladder3.input = ladderInput;
        ladder4.input = ladderInput;

        // A leg whose flag is off gets zero input, so the shared extension and piston commands
        // move only the selected legs.
        UpdateStabilizerInput(stabilizerFLInput, stabilizerExtensionInput, stabilizerPistonInput, stabilizerExtensionFL, stabilizerPistonFL);
        UpdateStabilizerInput(stabilizerFRInput, stabilizerExtensionInput, stabilizerPistonInput, stabilizerExtensionFR, stabilizerPistonFR);
        UpdateStabilizerInput(stabilizerRLInput, stabilizerExtensionInput, stabilizerPistonInput, stabilizerExtensionRL, stabilizerPistonRL);
        UpdateStabilizerInput(stabilizerRRInput, stabilizerExtensionInput, stabilizerPistonInput, stabilizerExtensionRR, stabilizerPistonRR);

		// The deployed target follows elevation: with basketDeployedAngle 90 and the elevation at
		// 30 degrees, the target is 120.
		float targetAngle = basketDeploy ? basketDeployedAngle + aerialElevation.angle : basketStowedAngle;
        if (basketDeploy && basketAutoLevel && aerialSwing.joint != null)
        {
            // Auto-level also subtracts the swing joint's x Euler angle, passed through
            // MathUtility.ClampAngle, so a tilt of the swing joint is taken out of the basket
            // target.
            targetAngle -= MathUtility.ClampAngle(aerialSwing.joint.transform.eulerAngles.x);
        }
        // Proportional command saturated at ±1: a 20 degree error gives full input 1 and a 0.4
        // degree error gives 0.4, so the basket slows as it nears the target.
        aerialBasket.input = Mathf.Clamp(targetAngle - aerialBasket.angle, -1, 1);

        // Done every step so inspector edits to travel, rate or sensitivity take effect while
        // running; it must come before Actuator.FixedUpdate for the new values to be used in this
        // step.
        UpdateActuatorsSettings();
        Actuator.FixedUpdate(m_allActuators);
    }

    void UpdateActuatorsSettings()
	{
        UpdateLadderExtension(ladder2);
        UpdateLadderExtension(ladder3);
        UpdateLadderExtension(ladder4);

        UpdateStabilizerExtension(stabilizerExtensionFL, Side.Left);
        UpdateStabilizerExtension(stabilizerExtensionFR, Side.Right);
        UpdateStabilizerExtension(stabilizerExtensionRL, Side.Left);
        UpdateStabilizerExtension(stabilizerExtensionRR, Side.Right);

        UpdateStabilizerPiston(stabilizerPistonFL);
        UpdateStabilizerPiston(stabilizerPistonFR);
        UpdateStabilizerPiston(stabilizerPistonRL);
        UpdateStabilizerPiston(stabilizerPistonRR);
	}
	
	void UpdateStabilizerInput(bool motionEnabled, float extensionInput, float pistonInput, Actuator.Linear extension, Actuator.Linear piston)
	{
        if (motionEnabled)
		{
			extension.input = extensionInput;
			piston.input = pistonInput;
		}
		else
		{
            extension.input = 0;
			piston.input = 0;
		}
	}

    #region Private Methods, General

    enum Side
    {
        Left,
        Right
    }

    /// <summary>
    /// Extensions push sideways: both left legs along Axis.Left and both right legs along
    /// Axis.Right.
    /// </summary>
    void UpdateStabilizerExtension(Actuator.Linear actuator, Side side)
	{
        actuator.maxPosition = stabilizerExtensionTravel;
        actuator.rate = stabilizerExtensionRate;
        actuator.inputSensitivity = stabilizerInputSensitivity;
        actuator.inputGravity = stabilizerInputGravity;
        actuator.direction = side == Side.Left ? MathUtility.Axis.Left : MathUtility.Axis.Right;
	}

	/// <summary>
	/// Pistons always travel along Axis.Down, with their own travel and rate.
	/// </summary>
	void UpdateStabilizerPiston(Actuator.Linear actuator)
	{
        actuator.maxPosition = stabilizerPistonTravel;
        actuator.rate = stabilizerPistonRate;
        actuator.inputSensitivity = stabilizerInputSensitivity;
        actuator.inputGravity = stabilizerInputGravity;
        actuator.direction = MathUtility.Axis.Down;
	}

    /// <summary>
    /// Every ladder section uses the same settings and moves along Axis.Forward.
    /// </summary>
    void UpdateLadderExtension(Actuator.Linear actuator)
	{
        actuator.maxPosition = ladderExtensionTravel;
        actuator.rate = ladderExtensionRate;
        actuator.inputSensitivity = ladderInputSensitivity;
        actuator.inputGravity = ladderInputGravity;
		actuator.direction = MathUtility.Axis.Forward;
    }

    #endregion //Private Methods, General
	
	#region Gizmos
	
    void OnDrawGizmos()
    {
    }
	
    #endregion // Gizmos
}

} // namespace VehiclePhysics
