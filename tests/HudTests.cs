using System.Collections.Generic;
using System.Linq;
using TellaDor.Configuration;
using TellaDor.HUD;
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static TellaDor.Services.Telemetry.TelemetryId;

/// <summary>
/// The instructor station's HUD: components on a screen as the scene holds them, services bound,
/// telemetry written as the trainee's station sends it.
/// </summary>
public class HudTests : EngineFixture
{
    readonly TelemetryService _telemetry = new TelemetryService();
    readonly DiContainer _di = new DiContainer();
    readonly HScreen _screen;

    public HudTests()
    {
        // Bind infers TContract, so these two are bound under their concrete types,
        // TelemetryService and CoroutineService, not under an interface.
        _di.Bind(_telemetry);
        _di.Bind(new GameObject("Services").AddComponent<CoroutineService>());
        // An EventSystem must exist so that EventSystem.current is set for the selection assert in
        // the ID-digit test.
        new GameObject("EventSystem", typeof(EventSystem));
        _screen = new GameObject("Screen").AddComponent<HScreen>();
    }

    /// <summary>The ID-digit entry with what it registers in view.</summary>
    class Digits : HCOM_DinamicCpfDigits
    {
        /// <summary>
        /// Exposes the base's hudElements and _fsmCpfReadEvent. The test adds this subclass in
        /// place of the real component so it can read them.
        /// </summary>
        public List<HWidget> Elements { get { return hudElements; } }
        public string ConfirmEvent { get { return _fsmCpfReadEvent; } }
    }

    static T Add<T>(Component parent) where T : Component
    {
        // Named after the component type. SetParent with false keeps the local coordinates rather
        // than the world position.
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    // The panel on the screen, its descriptor beside it with the UI references wired.
    D Panel<P, D>() where P : HComponent where D : Component
    {
        // P goes on a new child of the screen, and D on that same GameObject. Public fields are
        // filled by type: six Images for an Image[] (the six-character patterns of Lit), an Image,
        // a TextMeshProUGUI for TMP_Text, or a Slider. Fields of any other type keep their value.
        var d = Add<P>(_screen).gameObject.AddComponent<D>();
        foreach (var f in typeof(D).GetFields())
        {
            if (f.FieldType == typeof(Image[])) f.SetValue(d, Enumerable.Range(0, 6).Select(i => Add<Image>(d)).ToArray());
            else if (f.FieldType == typeof(Image)) f.SetValue(d, Add<Image>(d));
            else if (f.FieldType == typeof(TMP_Text)) f.SetValue(d, Add<TextMeshProUGUI>(d));
            else if (f.FieldType == typeof(Slider)) f.SetValue(d, Add<Slider>(d));
        }
        return d;
    }

    void Show()
    {
        // Injection covers the whole screen, inactive children included, and has to come before
        // Show so the panels have their services.
        _di.InjectGameObject(_screen.gameObject);
        _screen.Show(null);
    }

    void Run(float seconds, params (TelemetryId, float)[] readings)
    {
        // Readings are written before any time runs, so the first frame of this run already sees
        // them.
        foreach (var (id, v) in readings) _telemetry.SetValue(id, v);
        Engine.Run(seconds);
    }

    /// <summary>
    /// One character per image, in argument order: 1 if its GameObject is active, otherwise 0.
    /// </summary>
    static string Lit(params Image[] images) { return string.Concat(images.Select(i => i.gameObject.activeSelf ? 1 : 0)); }

    /// <summary>
    /// An unknown settings name is expected to give no digits, and "Settings" eleven. Show empties
    /// the grid, removing the Image child placed in it. By 4.9 s the digits appear, named Digit_1
    /// to Digit_n, each one the right neighbour of the one before.
    /// </summary>
    [Theory]
    [InlineData("Settings", 11)]
    [InlineData("NoSuchSettings", 0)]
    public void ShowingTheIdScreenBuildsTheConfiguredDigits(string settings, int count)
    {
        _di.Bind<IConfiguration>(new SettingsConfiguration(settings));
        var d = Add<Digits>(_screen).gameObject.AddComponent<HDES_CPFDigits>();
        d.grid = Add<HorizontalLayoutGroup>(d);
        Add<Image>(d.grid);
        d.infoHelpGroup = Add<CanvasGroup>(d).gameObject;
        d.CPFConfirmReadEventName = "CPF_READ";
        var help = d.infoHelpGroup.GetComponent<CanvasGroup>();
        var digits = d.GetComponent<Digits>();
        Show();
        Assert.Equal(0, d.grid.transform.childCount);

        Engine.Run(4.9f);
        Assert.Equal(Enumerable.Range(1, count).Select(i => "Digit_" + i), d.grid.transform.Cast<Transform>().Select(t => t.gameObject.name));
        var buttons = d.grid.GetComponentsInChildren<HUD_E_CPFDigit>();
        for (int i = 1; i < count; i++) Assert.Same(buttons[i].gameObject, buttons[i - 1].rightButton);
        Assert.Equal(buttons.Select(b => b.GetComponent<HWidget>()), digits.Elements);
        Assert.All(digits.Elements, w => Assert.Same(digits, w.ParentComponent));
        // With no digits, the first selectable, the selection and the confirm event all stay null.
        Assert.Same(buttons.FirstOrDefault()?.gameObject, _screen.firstSelectableObject);
        Assert.Same(_screen.firstSelectableObject, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(count > 0 ? "CPF_READ" : null, digits.ConfirmEvent);
        // The help group stays transparent at 4.9 s and is fully visible by 5.1 s.
        Assert.Equal(0f, help.alpha);
        Engine.Run(0.2f);
        Assert.Equal(1f, help.alpha);
    }

    [Fact]
    public void BrakeOilNeedleEasesToTheReadingWithKeyAndEngine()
    {
        var needle = Panel<HCOM_PI_DP_BrakeOilTempNeedle, HDES_PI_DP_BrakeOilTempNeedle>().brakeOilTempNeedle;
        needle.Pivot = Add<Image>(_screen).transform;
        // maxValue 1 and maxAngle -150 map a reading r to -150 r degrees: 0.2 → -30, 0.6 → -90,
        // 0.4 → -60, 0.3 → -45.
        needle.maxValue = 1;
        needle.maxAngle = -150;
        Show();
        // Maps localEulerAngles.z from 0..360 onto -180..180; for example, 330 → (510 % 360) - 180
        // = -30.
        float Angle() { return (needle.Pivot.localEulerAngles.z + 180) % 360 - 180; }

        Run(3, (Key1On, 1), (BrakeOilTempNorm, 0.2f));
        Assert.InRange(Angle(), -30.1f, -29.9f);
        // Without EngineRunning the needle holds -30 despite the new reading. Once the engine
        // runs, it eases toward -90: it lies between -89.9 and -60 after 0.5 s and reaches -90
        // after 3 s.
        Run(3, (BrakeOilTempNorm, 0.6f));
        Assert.InRange(Angle(), -30.1f, -29.9f);
        Run(0.5f, (EngineRunning, 1));
        Assert.InRange(Angle(), -89.9f, -60f);
        Run(3);
        Assert.InRange(Angle(), -90.1f, -89.9f);
        Run(3, (BrakeOilTempNorm, 0.4f));
        Assert.InRange(Angle(), -60.1f, -59.9f);
        // A one-frame spike to 0.9 leaves no mark once the needle has settled at 0.3.
        Run(1 / 60f, (BrakeOilTempNorm, 0.9f));
        Run(3, (BrakeOilTempNorm, 0.3f));
        Assert.InRange(Angle(), -45.1f, -44.9f);
        Run(3, (Key1On, 0));
        Assert.InRange(Angle(), -0.1f, 0.1f);
    }

    [Fact]
    public void DisplayShowsTheTestPatternThenTheReadings()
    {
        var d = Panel<HCOM_PI_DP_DisplayScreen, HDES_PI_DP_DisplayScreen>();
        Show();
        string Texts() { return string.Join("|", d.velocityText.text, d.hourText.text, d.fakeWorkHoursText.text, d.gearText2.text, d.gearText1.text); }

        // For the first 4.9 s the test pattern shows, with the hour blank. By 5.1 s the readings
        // show, with AutomaticMode 4 as F and ManualGear 2 in gearText1.
        Run(4.9f, (Key1On, 1), (Velocity, 0), (CurrentDaytimeHour, 0), (AutomaticMode, 4), (ManualGear, 2));
        Assert.Equal("888.8||88888.8|8|8", Texts());
        Run(0.2f);
        Assert.Equal("0.0|00:00|1210.1|F|2", Texts());
        Run(0.1f, (Velocity, 12.34f), (CurrentDaytimeHour, 7), (ManualGear, 3));
        Assert.Equal("12.3|07:00|1210.1|F|3", Texts());
        // Modes 1 and 3 show N and mode 2 shows R; with any of them, gearText1 is blank.
        foreach (var (mode, text) in new[] { (1, "N"), (2, "R"), (3, "N") })
        {
            Run(0.1f, (AutomaticMode, mode), (CurrentDaytimeHour, 14.25f));
            Assert.Equal("12.3|14:25|1210.1|" + text + "|", Texts());
        }
        // Key off blanks all five texts.
        Run(0.1f, (Key1On, 0));
        Assert.Equal("||||", Texts());
    }

    [Fact]
    public void DisplayWithoutAManualGearTextShowsTheMode()
    {
        var d = Panel<HCOM_PI_DP_DisplayScreen, HDES_PI_DP_DisplayScreen>();
        // With gearText1 missing, the panel must log nothing, which Assert.Empty(Logs) checks, and
        // the mode still shows in gearText2.
        d.gearText1 = null;
        Show();
        Run(5.1f, (Key1On, 1), (AutomaticMode, 2));
        Assert.Equal("R", d.gearText2.text);
        Assert.Empty(Logs);
    }

    [Fact]
    public void DriveTrainLightsTheImageOfTheAutomaticGear()
    {
        var d = Panel<HCOM_PI_DP_DriveTrainGear, HDES_PI_DP_DriveTrainGear>();
        Show();
        // Each gear lights exactly one of the six images, but not in gear order: gears 1 to 4 go
        // from the last image backwards, gear 5 is the first and gear 6 the second. programText
        // shows the preselected gear (gear + 1), and gearText shows the manual gear.
        foreach (var (gear, lit) in new[] { (1, "000001"), (2, "000010"), (3, "000100"), (4, "001000"), (5, "100000"), (6, "010000") })
        {
            Run(0.05f, (AutomaticGear, gear), (PreselectedGear, gear + 1), (ManualGear, gear));
            Assert.Equal(lit, Lit(d.gearImages));
            Assert.Equal((gear + 1) + "|" + gear, d.programText.text + "|" + d.gearText.text);
        }
    }

    [Fact]
    public void OtherElementsRunTheLampTestThenFollowTelemetry()
    {
        var d = Panel<HCOM_PI_DP_OtherElements, HDES_PI_DP_OtherElements>();
        Show();
        Image[] lamps = { d.wheelImage, d.tractionControlImage, d.machineLockImage, d.reverseWarningsImage, d.retarderImage, d.lockAccekeratorImage };

        // With the key off, every lamp is out and the top box lights its first image whatever
        // DumpStatus is. Key on starts a lamp test that lights all six lamps, plus the top box
        // image for DumpStatus 3. After it ends, only lamps whose readings are set stay lit.
        Run(1, (DumpStatus, 3));
        Assert.Equal("000000|100000", Lit(lamps) + "|" + Lit(d.topBoxImages));
        Run(1, (Key1On, 1));
        Assert.Equal("111111|000100", Lit(lamps) + "|" + Lit(d.topBoxImages));
        Run(4.5f, (AutoRetarderMode, 1));
        Assert.Equal("000010", Lit(lamps));
        Run(0.1f, (AutoRetarderMode, 0), (LockedThrottle, 1), (DumpStatus, 4));
        Assert.Equal("000001|000010", Lit(lamps) + "|" + Lit(d.topBoxImages));
        // Key off returns the top box to its first image, and key on restores the DumpStatus 4
        // image within 0.1 s.
        Run(0.1f, (Key1On, 0));
        Assert.Equal("000000|100000", Lit(lamps) + "|" + Lit(d.topBoxImages));
        Run(0.1f, (Key1On, 1));
        Assert.Equal("000010", Lit(d.topBoxImages));
    }

    [Fact]
    public void KeyOffDuringTheLampTestLeavesTheLampsOut()
    {
        var d = Panel<HCOM_PI_DP_OtherElements, HDES_PI_DP_OtherElements>();
        Show();
        // The key goes off 1 s into the lamp test. 6 s later the retarder and throttle lamps are
        // still out, although both readings remain 1.
        Run(1, (Key1On, 1), (AutoRetarderMode, 1), (LockedThrottle, 1));
        Run(6, (Key1On, 0));
        Assert.Equal("00", Lit(d.retarderImage, d.lockAccekeratorImage));
    }

    [Fact]
    public void PerformanceInfoShowsTheDumpLampsAndReadouts()
    {
        var d = Panel<HCOM_PI_DP_PerformanceInfo, HDES_PI_DP_PerformanceInfo>();
        Show();
        // DumpPosition 0.25 shows as 25.00º; the load and pitch readings show with two decimals.
        Run(0.1f, (DumpUp, 1), (DumpFixed, 1), (DumpPosition, 0.25f), (CurrentLoadingPercent, 75.5f), (Pitching, -3.2f));
        Assert.Equal("1010", Lit(d.upImage, d.downImage, d.lockImage, d.floatImage));
        Assert.Equal("25.00º|LOADED 75.50%|-3.20%", string.Join("|", d.tolvaDegreesText.text, d.tolvaLoadText.text, d.groundInclinationText.text));
        // DumpFixed is still 1, so the lock lamp stays lit while down and float come on.
        Run(0.1f, (DumpUp, 0), (DumpDown, 1), (FloatingMode, 1));
        Assert.Equal("0111", Lit(d.upImage, d.downImage, d.lockImage, d.floatImage));
    }

    [Fact]
    public void SteeringAndRetarderFollowTelemetry()
    {
        var d = Panel<HCOM_PI_DP_SteeringRetarder, HDES_PI_DP_SteeringRetarder>();
        Show();
        // SteerPosition 0.5 shows as 45.00 and turns the image to 315, that is -45. ManualRetarder
        // 0.4 sets the slider and reads 40.00%.
        Run(0.1f, (SteerPosition, 0.5f), (ManualRetarder, 0.4f), (AutoRetarderMode, 1));
        Assert.Equal(315f, d.steeringImage.transform.eulerAngles.z, 3);
        Assert.Equal(0.4f, d.retarderSlider.value);
        Assert.Equal("45.00|40.00%|ON", string.Join("|", d.steeringDegreesText.text, d.retarderPercentageText.text, d.autoRetarderText.text));
        // An AutoRetarderMode of 0.99 already reads OFF.
        Run(0.1f, (AutoRetarderMode, 0.99f));
        Assert.Equal("OFF", d.autoRetarderText.text);
    }
}
