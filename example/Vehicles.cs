// The vehicles part: aerial ladder truck, dump truck with its help, excavator, built as a scene holds them.
using System;
using EdyCommonTools;
using UnityEngine;
using VehiclePhysics;
using VehiclePhysics.Specialized;
using static System.Console;

public static partial class Program
{
    /// <summary>
    /// Runs three machines, each on a freshly reset engine, then checks whether two misplaced
    /// components stay enabled.
    /// </summary>
    static partial void RunVehicles()
    {
        // Adds an unnamed child joint that keeps its local pose.
        static VPVehicleJoint J(Component p) { var g = new GameObject(); g.transform.SetParent(p.transform, false); return g.AddComponent<VPVehicleJoint>(); }
        // Angle in degrees from the rest rotation, which shows how far the part has turned.
        static string A(Component c) => F(Quaternion.Angle(c.transform.localRotation, Quaternion.identity));
        // Prints up to two decimals with trailing zeros dropped: 1.50 prints "1.5" and 2 prints
        // "2".
        static string F(float v) => v.ToString("0.##");
        // The controller is added before T, so T is added to an object that already holds one.
        static T V<T>(params Type[] t) where T : Component { Engine.Reset(); var g = new GameObject("V", t); g.AddComponent<VPVehicleController>(); return g.AddComponent<T>(); }

        var ac = V<AerialControl>(typeof(AerialControlInput));
        Actuator.Rotary sw = ac.aerialSwing, el = ac.aerialElevation, bk = ac.aerialBasket;
        ac.transform.localRotation = Quaternion.Euler(4, 0, 0); // parked on a slope
        ac.forceMinimumPhysicsRate = true; ac.minimumPhysicsRate = 100; bk.rate = 60;
        sw.joint = J(ac); sw.axis = Vector3.up; el.maxAngle = 70;
        var ai = ac.GetComponent<AerialControlInput>();
        ai.aerialSwingInput = 0.3f; ai.aerialElevationInput = ai.aerialLadderInput = 1; ai.aerialBasketDeploy = true;
        ai.stabilizerRLInput = ai.stabilizerRRInput = false; ai.stabilizerExtensionInput = ai.stabilizerPistonInput = 1;
        Engine.Run(4);
        // [10..] takes every input slot from 10 to the end of the array.
        WriteLine($"aerial: step {Time.fixedDeltaTime}, slots 10..20: {string.Join(" ", ac.vehicle.data.Get(Channel.Input)[10..])}");
        Write($"4 s: swing {F(sw.angle)} pitch {F(MathUtility.ClampAngle(sw.joint.transform.eulerAngles.x))} elev {F(el.angle)} ladder {F(ac.ladder4.position)} {ac.ladder4.direction} basket {F(bk.angle)}; legs FL, RR:");
        foreach (var l in new[] { ac.stabilizerExtensionFL, ac.stabilizerPistonFL, ac.stabilizerExtensionRR, ac.stabilizerPistonRR }) Write($" {F(l.position)}/{l.maxPosition} {l.direction}");
        ai.aerialBasketDeploy = false; Engine.Run(3); WriteLine($"\nstowed: basket {F(bk.angle)}");

        var dc = V<DumperControl>(typeof(DumperControlInput), typeof(DumperExtendedControl));
        // The up-shift revs start at 1900, and the printed shift shows any change to them.
        var vc = dc.GetComponent<VPVehicleController>(); var dx = dc.GetComponent<DumperExtendedControl>(); var gb = vc.gearbox; gb.automaticGearUpRevs = 1900;
        dc.dumpBodyJoint = J(dc); dc.dumpBodyTransform = new GameObject().transform;
        dc.GetComponent<DumperControlInput>().movementRate = 1.5f;
        int[] inp = vc.data.Get(Channel.Input), veh = vc.data.Get(Channel.Vehicle);
        // Slot 12 holds the gear (2 here, 3 in a later step); rpm starts at idle 700.
        float rpm = 700, pedal = 0, slope = 0, hb = 0; veh[3] = 1; veh[12] = 2; veh[13] = 6;
        // Key 0 means no key is pressed. t*50 frames of 0.02 s make t seconds: t=0.1 runs 5
        // frames, and t=0 runs none and only prints.
        void Say(string s, float t, KeyCode key = 0)
        {   // host physics: rpm from throttle, slope, retarder
            Input.Press(key);
            for (int i = 0; i < t * 50; i++)
            {
                // Fractions are scaled by 10000 and rpm by 1000, so 700 rpm is written as 700000.
                inp[1] = (int)(pedal * 10000); inp[2] = (int)(hb * 10000); veh[1] = (int)(rpm * 1000);
                Engine.Frame(0.02f);
                // rpm closes 4% of the gap each frame toward 700 + inp[1]/5 + slope·(1 −
                // inp[8]/8). Pedal 0.6 gives 6000/5 = 1200, for a target of 1900. Slope 2000 with
                // retarder slot 8 at 0 adds 2000; at 8 it adds nothing.
                rpm += (700 + inp[1] / 5f + slope * (1 - inp[8] / 8f) - rpm) * 0.04f;
            }
            Input.Release(key);
            WriteLine($"{s}: body {F(dc.position)} {A(dc.dumpBodyJoint)} mesh {A(dc.dumpBodyTransform)} rpm {F(rpm)} ret {inp[8]} brake {F(vc.rearBrakeRatio)}/{F(vc.frontBrakeRatio)} shift {F(gb.automaticGearUpRevs)} lock {dx.throttleLockEnabled}");
        }
        // Home is held for 1, 1 and 6 s, then End for 3 s.
        foreach (var (t, k) in new[] { (1, KeyCode.Home), (1, KeyCode.Home), (6, KeyCode.Home), (3, KeyCode.End) }) Say($"{k} {t} s", t, k);
        dx.throttleLock = true; pedal = 0.6f; Say("lock, pedal 0.6", 3);
        pedal = 0; Say("pedal up 5 s", 5);
        veh[12] = 3; Say("gear 3", 0.1f);
        dx.retarderBrakeInput = 0.5f; dx.frontBrakesEnabled = true; hb = 0.3f; Say("retarder 0.5, hb 0.3", 2);
        dx.retarderBrakeInput = hb = 0; slope = 2000; Say("downhill", 8); WriteLine($"auto {dx.autoRetarderControl} {inp[7]}");
        // With no frames run, this prints the state right after the help is disabled.
        dx.enabled = false; Say($"help off ({vc.retarder.levels} levels)", 0);

        var ec = V<ExcavatorControl>(typeof(ExcavatorControlInput));
        // The boom joint is a child of the swing joint, so it turns with the swing.
        ec.swingJoint = J(ec); ec.boomJoint = J(ec.swingJoint); ec.boomTransform = new GameObject().transform; ec.swingRate = 0.5f;
        void Ex(string s, float t) { Engine.Run(t, 0.02f); WriteLine($"{s}: sideshift {F(ec.sideshiftPosition)} swing {F(ec.swingPosition)} {A(ec.swingJoint)} boom {A(ec.boomJoint)} mesh {A(ec.boomTransform)} stick {F(ec.stickPosition)} bucket {F(ec.bucketPosition)}"); }
        Ex("excavator", 0.02f);
        // These keys are never released, so they stay held through the next two runs, with
        // LeftControl added for the second.
        foreach (var k in new[] { KeyCode.Period, KeyCode.PageDown, KeyCode.Home, KeyCode.Delete }) Input.Press(k);
        Ex("keys 2.5 s", 2.5f);
        Input.Press(KeyCode.LeftControl); Ex("Ctrl 1 s", 1);
        ec.GetComponent<ExcavatorControlInput>().enabled = false; Ex($"input off ({ec.sideshiftInput} {ec.swingInput} {ec.boomInput} {ec.stickInput} {ec.bucketInput})", 1);

        var lone = V<DumperControlInput>(); // no dump body
        var plain = new GameObject("plain", typeof(VehicleBase)).AddComponent<DumperExtendedControl>(); // not a VPVehicleController
        Engine.Frame(); WriteLine($"enabled: input without body {lone.enabled}, help on a plain vehicle {plain.enabled}");
    }
}
