/*
 * Builds the aerial ladder truck, dump truck and excavator on bare game objects and checks how
 * each control turns input into joint targets, data bus values, physics rate and log messages.
 * Helpers attach the control, its input component and child joints, then advance fixed steps
 * through Engine.Frame. Input values, the gearbox, retarder and brake settings, and
 * Time.fixedDeltaTime are read back after stepping. Fields are set before stepping, and a value
 * the input component writes in one step is read by the control only in the next.
 */
using System;
using UnityEngine;
using VehiclePhysics;
using VehiclePhysics.Specialized;
using Xunit;
using static EdyCommonTools.MathUtility;

// The aerial ladder truck, the dump truck and the excavator, with the rules and error paths they rest on.
public class VehicleTests : EngineFixture
{
    /// <summary>
    /// The object holds VPVehicleController and the other component before T is added, so T finds
    /// both already present.
    /// </summary>
    static T Vehicle<T>(Type other) where T : Component => new GameObject("V", typeof(VPVehicleController), other).AddComponent<T>();
    /// <summary>
    /// Rounds to three decimals so float results can be compared exactly inside tuples, e.g.
    /// 0.7000001 becomes 0.7.
    /// </summary>
    static float R(float v) => MathF.Round(v, 3);

    static VPVehicleJoint Joint(Component parent)
    {
        var go = new GameObject("Joint");
        // Passing false keeps the default local transform, so the joint starts at the parent's
        // origin with no rotation.
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<VPVehicleJoint>();
    }

    // Frames of one physics step; Drive writes the throttle first.
    static void Steps(int n) { for (int i = 0; i < n; i++) Engine.Frame(Time.fixedDeltaTime); }
    /// <summary>
    /// The throttle is written again before every step, so a value the control wrote into input[1]
    /// during the step is replaced by the chosen one.
    /// </summary>
    static void Drive(int[] input, int throttle, int n) { for (int i = 0; i < n; i++) { input[1] = throttle; Steps(1); } }
    /// <summary>
    /// Rotation about the x axis, the form in which the dump body and boom joint rotations are
    /// compared.
    /// </summary>
    static Quaternion Tilt(float degrees) => Quaternion.AngleAxis(degrees, Vector3.right);

    static AerialControl Aerial(bool deploy, bool autoLevel)
    {
        var ac = Vehicle<AerialControl>(typeof(AerialControlInput));
        // The 5° slope is what makes the swing joint's pitch exceed 3° and gives auto-leveling
        // something to cancel.
        ac.transform.localRotation = Quaternion.Euler(5, 0, 0); // sloped
        ac.aerialSwing.joint = Joint(ac); ac.aerialSwing.axis = Vector3.up;
        ac.aerialSwing.maxAngle = ac.aerialElevation.maxAngle = 30;
        ac.aerialBasket.rate = 50; ac.basketStowedAngle = 10; // 1°/step
        var ai = ac.GetComponent<AerialControlInput>();
        ai.aerialSwingInput = 0.5f; ai.aerialElevationInput = ai.aerialLadderInput = 1;
        ai.aerialBasketDeploy = deploy; ai.aerialBasketAutoLevel = autoLevel;
        // The FR and RR stabilizer selections are false, so only the left legs should move.
        ai.stabilizerFRInput = ai.stabilizerRRInput = false; ai.stabilizerExtensionInput = ai.stabilizerPistonInput = 1;
        return ac;
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void AerialInputsDriveBoomLaddersLegsAndBasket(bool deploy, bool autoLevel)
    {
        var ac = Aerial(deploy, autoLevel);
        Steps(21); // the control reads what the input wrote a frame before
        // Inputs appear on the bus scaled by 10000 and flags as 1 or 0, so the 0.5 swing input
        // reads 5000.
        Assert.Equal(new[] { 5000, 10000, 10000, deploy ? 1 : 0, autoLevel ? 1 : 0, 1, 0, 1, 0, 10000, 10000 }, ac.vehicle.data.Get(Channel.Input)[10..]);
        Assert.Equal((6f, 12f), (R(ac.aerialSwing.angle), R(ac.aerialElevation.angle)));
        Assert.True(ac.ladder2.position > 0 && ac.ladder2.position == ac.ladder3.position && ac.ladder3.position == ac.ladder4.position);
        // A zero sum shows that neither right leg moved.
        Assert.True(ac.stabilizerExtensionFL.position > 0 && ac.stabilizerPistonRL.position > 0 && ac.stabilizerExtensionFR.position + ac.stabilizerPistonRR.position == 0);

        ac.stabilizerExtensionTravel = 0.5f;
        ac.ladder2.direction = ac.stabilizerExtensionFL.direction = ac.stabilizerPistonRR.direction = Axis.Up;
        // After one step the assigned travel and directions are replaced, so maxPosition reads 0.5
        // and the Up directions return to Forward, Left, Right and Down.
        Steps(1); // settings are set again on every step
        Assert.Equal(0.5f, ac.stabilizerExtensionRR.maxPosition);
        Assert.Equal(new[] { Axis.Forward, Axis.Left, Axis.Right, Axis.Down },
            new[] { ac.ladder2.direction, ac.stabilizerExtensionFL.direction, ac.stabilizerExtensionFR.direction, ac.stabilizerPistonRR.direction });

        Steps(200); // the basket settles
        float pitch = ClampAngle(ac.aerialSwing.joint.transform.eulerAngles.x);
        Assert.True(pitch > 3);
        // A deployed basket aims at 90° plus the elevation, minus the slope's pitch when
        // auto-leveling. A stowed basket holds the 10° stowed angle.
        Assert.Equal(deploy ? 90 + ac.aerialElevation.angle - (autoLevel ? pitch : 0) : 10, ac.aerialBasket.angle, 2);
    }

    [Theory]
    [InlineData(true, 100, 0.01f)]
    [InlineData(true, 25, 0.02f)]
    [InlineData(false, 100, 0.02f)]
    public void MinimumPhysicsRateOnlyShortensTheFixedStep(bool force, float rate, float step)
    {
        var ac = Aerial(false, false);
        ac.forceMinimumPhysicsRate = force; ac.minimumPhysicsRate = rate;
        Steps(1);
        Assert.Equal(step, Time.fixedDeltaTime);
    }

    [Fact]
    public void DumpBodyTiltsOnHomeAndStopsOnSecondPressOrAtTheEnd()
    {
        var dc = Vehicle<DumperControl>(typeof(DumperControlInput));
        dc.dumpBodyJoint = Joint(dc); dc.dumpBodyTransform = new GameObject().transform;
        dc.startPosition = 0.5f; dc.extendRate = 0.5f; dc.contractRate = 0.25f;
        dc.GetComponent<DumperControlInput>().movementRate = 2;
        Steps(1);
        // 42° is 84° times the 0.5 start position.
        Assert.True(dc.dumpBodyJoint.transform.localRotation == Tilt(42)); // snapped to the start position
        Input.Press(KeyCode.Home); Steps(11); Input.Release(KeyCode.Home);
        Assert.Equal(0.7f, R(dc.position));
        Assert.True(dc.dumpBodyJoint.targetRotation == Tilt(84 * dc.position));
        Assert.True(dc.dumpBodyTransform.localRotation == dc.dumpBodyJoint.transform.localRotation);
        // After the first Home press is released, End stops the motion instead of reversing it, so
        // the position only moves from 0.7 to 0.72.
        Input.Press(KeyCode.End); Steps(11); Input.Release(KeyCode.End); // a second press stops it
        Assert.Equal(0.72f, R(dc.position));
        Input.Press(KeyCode.Home); Steps(30);
        // Reaching the end of travel sets the control's input back to 0.
        Assert.Equal((1, 0), (R(dc.position), dc.input));
        Input.Press(KeyCode.End); Steps(11); // stopped by itself, so End lowers it
        // Lowering at contractRate, half the extendRate, covers 0.1 in the 11 steps in which
        // raising covered 0.2.
        Assert.Equal(0.9f, R(dc.position));
    }

    [Theory]
    [InlineData(typeof(DumperControlInput), "Warning: DumperControl component not found")]
    [InlineData(typeof(DumperExtendedControl), "Error: DumperExtendedBrakesControl requires VPVehicleController")]
    public void BehaviourWithoutItsCounterpartLogsAndDisablesItself(Type type, string log)
    {
        // With only VehicleBase on the object, the counterpart each behaviour looks for is absent.
        var b = (Behaviour)new GameObject("V", typeof(VehicleBase)).AddComponent(type);
        Steps(2);
        Assert.True(Logs.Exists(l => l.StartsWith(log)) && !b.enabled);
    }

    // The host writes rpm ×1000, engine on, gear and shift mode.
    static DumperExtendedControl Help(out int[] input, out int[] state)
    {
        var dx = Vehicle<DumperExtendedControl>(typeof(DumperControl));
        var vc = dx.GetComponent<VPVehicleController>();
        // These values are set before the control runs so the later check can show they are
        // restored after it has changed them.
        vc.gearbox.automaticGearUpRevs = 1900; vc.gearbox.automaticGearDownRevs = 1300;
        vc.retarder.levels = 3; vc.retarder.maxTorque = 500;
        input = vc.data.Get(Channel.Input); state = vc.data.Get(Channel.Vehicle);
        // 1800000 is 1800 rpm, gear 2 and shift mode 6.
        state[1] = 1800000; state[3] = 1; state[12] = 2; state[13] = 6;
        return dx;
    }

    [Fact]
    public void DumperHelpBlendsRetarderAndBrakesAndRestoresOnDisable()
    {
        var dx = Help(out int[] input, out int[] state);
        var vc = dx.GetComponent<VPVehicleController>();
        dx.retarderBrakeInput = 0.5f; dx.frontBrakesEnabled = true;
        Steps(110);
        input[2] = 1000; input[3] = 2000;
        Steps(1);
        // The retarder level lands in input[8]. The 0.5 blend gives rear and front brake ratios of
        // 0.6 and 0.3.
        Assert.Equal((5, 0.6f, 0.3f), (input[8], R(vc.rearBrakeRatio), R(vc.frontBrakeRatio)));
        // The control raises both automatic shift points by 125 rpm.
        Assert.Equal((2025f, 1425f), (vc.gearbox.automaticGearUpRevs, vc.gearbox.automaticGearDownRevs));

        state[1] = 2700000; // above engineProtectionRpm
        Steps(1);
        // At 2700 rpm the control turns on autoRetarderControl by itself and writes 1 to input[7].
        Assert.Equal((true, 1), (dx.autoRetarderControl, input[7]));

        dx.enabled = false;
        // Disabling restores all four values at once, without another step.
        Assert.Equal((3, 500f, 1900f, 1300f), (vc.retarder.levels, vc.retarder.maxTorque, vc.gearbox.automaticGearUpRevs, vc.gearbox.automaticGearDownRevs));
    }

    [Theory]
    [InlineData(6, 0, 10)]
    [InlineData(3, 0, 0)]
    [InlineData(6, 5000, 0)]
    public void AutoRetarderActsAboveArcRpmInHighShiftModeWithoutThrottle(int shiftMode, int throttle, int level)
    {
        var dx = Help(out int[] input, out int[] state);
        dx.autoRetarderControl = true;
        // Only shift mode 6 with no throttle reaches level 10. Mode 3 or a 5000 throttle leaves
        // the level at 0.
        state[1] = 2300000; state[13] = shiftMode;
        Drive(input, throttle, 150);
        Assert.Equal(level, input[8]);
    }

    [Fact]
    public void AutoRetarderEnabledAboveArcRpmStartsFromTheRpmNotItsBusScale()
    {
        var dx = Help(out int[] input, out int[] state);
        dx.autoRetarderControl = true;
        // At 2100 rpm, after 110 steps with no throttle, the level is still the full 10.
        state[1] = 2100000;
        Drive(input, 0, 110);
        Assert.Equal(10, input[8]);
    }

    [Theory]
    [InlineData(2, 6, true)]
    [InlineData(3, 6, false)]
    [InlineData(2, 7, false)]
    public void ThrottleLockHoldsReleaseRpmUntilUpshiftOrShiftModeChange(int gear, int shiftMode, bool held)
    {
        var dx = Help(out int[] input, out int[] state);
        dx.throttleLock = true;
        Drive(input, 6000, 10);
        Drive(input, 0, 1); // released at 1800 rpm
        // Falling below the 1800 rpm held at release makes the lock's PID open the throttle.
        state[1] = 1700000;
        Drive(input, 0, 10);
        Assert.True(dx.throttleLockEnabled && input[1] > 0); // the PID opens the throttle
        state[12] = gear; state[13] = shiftMode;
        // Gear 3 or shift mode 7 clears both the lock and its enabled flag.
        Drive(input, 0, 2);
        Assert.Equal((held, held), (dx.throttleLock, dx.throttleLockEnabled));
    }

    [Theory]
    [InlineData(true, 1, -90)]
    [InlineData(false, 1.2f, -432)]
    public void ExcavatorKeysMoveJointsAndDisablingInputZeroesIt(bool swingLimit, float swing, float swingAngle)
    {
        var ec = Vehicle<ExcavatorControl>(typeof(ExcavatorControlInput));
        // The boom joint is a child of the swing joint, so its rotation is local to the swing.
        ec.sideshiftJoint = Joint(ec); ec.swingJoint = Joint(ec); ec.boomJoint = Joint(ec.swingJoint);
        ec.sideshiftTransform = new GameObject().transform; ec.boomTransform = new GameObject().transform;
        ec.swingLimit = swingLimit; ec.swingRate = 10;
        ec.GetComponent<ExcavatorControlInput>().movementRate = 0.5f;
        Steps(1);
        // -50° is -100° times the start position of 0.5.
        Assert.True(ec.boomJoint.transform.localRotation == Tilt(-50)); // snapped to the start position
        foreach (KeyCode k in new[] { KeyCode.Period, KeyCode.PageDown, KeyCode.Home, KeyCode.Delete }) Input.Press(k);
        Steps(12);
        Assert.Equal((swing, 0.56f, 0.44f, 0.56f), (R(ec.swingPosition), R(ec.boomPosition), R(ec.stickPosition), R(ec.bucketPosition)));
        // With the swing limit on, the position stops at 1 and the target is -90°. Without it, the
        // position reaches 1.2 and the target is -432°.
        Assert.True(ec.swingJoint.targetRotation == Quaternion.AngleAxis(swingAngle, Vector3.up));
        Assert.True(ec.boomJoint.targetRotation == Tilt(-100 * ec.boomPosition));
        Assert.True(ec.boomTransform.localRotation == ec.boomJoint.transform.localRotation);

        Input.Press(KeyCode.LeftControl); // swing keys now sideshift
        Steps(10);
        // With LeftControl held, the swing position stays put while the sideshift moves to 0.51.
        Assert.Equal((swing, 0.51f), (R(ec.swingPosition), R(ec.sideshiftPosition)));
        Assert.Equal(ec.sideshiftJoint.transform.position.x, ec.sideshiftTransform.position.x);

        ec.GetComponent<ExcavatorControlInput>().enabled = false;
        // Disabling the input component zeroes all five inputs at once.
        Assert.Equal(new float[5], new[] { ec.sideshiftInput, ec.swingInput, ec.boomInput, ec.stickInput, ec.bucketInput });
    }
}
