/*
 * Copies its inspector fields into the aerial slots of the vehicle's input channel every frame, in
 * the encoding AerialControl decodes: floats are multiplied by 10000 and truncated to int, and
 * flags are written as 1 or 0. Indices are 10 plus the AerialControl.AerialInput offsets, up to
 * 20, so the channel must already have been enlarged by AerialControl.
 */
using System;
using UnityEngine;

namespace VehiclePhysics.Specialized
{
public class AerialControlInput : MonoBehaviour
{
	[Range(-1, 1)]
    public float aerialSwingInput;
	[Range(-1, 1)]
    public float aerialElevationInput;
	[Range(-1, 1)]
    public float aerialLadderInput;
    public bool aerialBasketDeploy;
    public bool aerialBasketAutoLevel = true;
    [Space(5)]
    public bool stabilizerFLInput = true;
    public bool stabilizerFRInput = true;
    public bool stabilizerRLInput = true;
    public bool stabilizerRRInput = true;
	[Range(-1, 1)]
    public float stabilizerExtensionInput;
	[Range(-1, 1)]
    public float stabilizerPistonInput;

	VehicleBase m_vehicle;
	
    void OnEnable()
    {
        // The vehicle is looked up on this same GameObject; Update assumes it was found.
        m_vehicle = GetComponent<VehicleBase>();
    }
	
    void Update()
    {
        int[] aerialInput = m_vehicle.data.Get(Channel.Input);
			
		// Truncation goes toward zero: 0.75 becomes 7500 and -0.33333 becomes -3333.
		aerialInput[10 + AerialControl.AerialInput.Swing] = (int)(aerialSwingInput * 10000);
		aerialInput[10 + AerialControl.AerialInput.Elevation] = (int)(aerialElevationInput * 10000);
		aerialInput[10 + AerialControl.AerialInput.Ladder] = (int)(aerialLadderInput * 10000);
		aerialInput[10 + AerialControl.AerialInput.Basket] = aerialBasketDeploy ? 1 : 0;
		aerialInput[10 + AerialControl.AerialInput.BasketAutoLevel] = aerialBasketAutoLevel ? 1 : 0;
		aerialInput[10 + AerialControl.AerialInput.StabilizerFL] = stabilizerFLInput ? 1 : 0;
		aerialInput[10 + AerialControl.AerialInput.StabilizerFR] = stabilizerFRInput ? 1 : 0;
		aerialInput[10 + AerialControl.AerialInput.StabilizerRL] = stabilizerRLInput ? 1 : 0;
		aerialInput[10 + AerialControl.AerialInput.StabilizerRR] = stabilizerRRInput ? 1 : 0;
		aerialInput[10 + AerialControl.AerialInput.StabilizerExtension] = (int)(stabilizerExtensionInput * 10000);
            aerialInput[10 + AerialControl.AerialInput.StabilizerPiston] = (int)(stabilizerPistonInput * 10000);
    }
}

} // namespace VehiclePhysics
