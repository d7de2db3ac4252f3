// The instructor station's HUD, fed the telemetry the trainee's station sends.
using System;
using System.Linq;
using TellaDor.Configuration;
using TellaDor.HUD;
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using static TellaDor.Services.Telemetry.TelemetryId;

public static partial class Program
{
    /// <summary>
    /// Builds the ID entry and six dumper panels on one screen, then feeds telemetry in stages and
    /// prints each panel's wired fields after every stage.
    /// </summary>
    static partial void RunHud()
    {
        var tm = new TelemetryService();
        var di = new DiContainer();
        di.Bind(tm);
        di.Bind(new GameObject("Services").AddComponent<CoroutineService>());
        di.Bind<IConfiguration>(new SettingsConfiguration("Settings"));
        di.Bind<IInputService>(new GameObject("Input").AddComponent<VehicleDynamics.InputManagement.InputManager>());
        new GameObject("EventSystem", typeof(EventSystem));
        // The child is named after the type and keeps its local pose (worldPositionStays false);
        // the added component is returned.
        Component Add(Type t, Component p) { var g = new GameObject(t.Name); g.transform.SetParent(p.transform, false); return g.AddComponent(t); }

        var screen = new GameObject("Screen").AddComponent<HScreen>();
        var cpf = Add(typeof(HCOM_DinamicCpfDigits), screen).gameObject.AddComponent<HDES_CPFDigits>();
        cpf.grid = Add(typeof(HorizontalLayoutGroup), cpf);
        Add(typeof(Image), cpf.grid);
        // This CanvasGroup's alpha is printed at every step.
        var help = (cpf.infoHelpGroup = Add(typeof(CanvasGroup), cpf).gameObject).GetComponent<CanvasGroup>();
        cpf.CPFConfirmReadEventName = "CPF_READ";

        // Panel HCOM_X with descriptor HDES_X, UI references wired as a scene does.
        Component Panel(Type p)
        {
            // The descriptor type comes from replacing HCOM with HDES in the full name, looked up
            // in the same assembly; for example, HCOM_PI_DP_DriveTrainGear gives
            // HDES_PI_DP_DriveTrainGear.
            var d = Add(p, screen).gameObject.AddComponent(p.Assembly.GetType(p.FullName.Replace("HCOM", "HDES")));
            // Image[] fields get six child images, and other component-typed fields get one child.
            // TMP_Text is abstract, so TextMeshProUGUI is added for it. Fields of any other type,
            // such as needles, are left unset.
            foreach (var f in d.GetType().GetFields())
                if (f.FieldType == typeof(Image[])) f.SetValue(d, Enumerable.Range(0, 6).Select(i => (Image)Add(typeof(Image), d)).ToArray());
                else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(d, Add(f.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : f.FieldType, d));
            return d;
        }
        var panels = new[] { typeof(HCOM_PI_DP_BrakeOilTempNeedle), typeof(HCOM_PI_DP_DisplayScreen), typeof(HCOM_PI_DP_DriveTrainGear),
            typeof(HCOM_PI_DP_OtherElements), typeof(HCOM_PI_DP_PerformanceInfo), typeof(HCOM_PI_DP_SteeringRetarder) }.Select(Panel).ToArray();
        // The needle is not a component, so Panel skipped it. minValue and minAngle stay 0.
        var needle = ((HDES_PI_DP_BrakeOilTempNeedle)panels[0]).brakeOilTempNeedle;
        needle.Pivot = Add(typeof(Image), panels[0]).transform;
        needle.maxValue = 1;
        needle.maxAngle = -150;

        di.InjectGameObject(screen.gameObject);
        screen.Show(null);

        string On(Image i) { return i.gameObject.activeSelf ? "1" : "0"; }
        // Maps 0..360 onto -180..180; for example, 210 gives (390 % 360) - 180 = -150.
        string Deg(Transform t) { return ((t.localEulerAngles.z + 180) % 360 - 180).ToString("F1"); }
        string Show(Component d)
        {
            // Substring(11) drops the "HDES_PI_DP_" prefix. Values the switch does not handle
            // return null and are filtered out.
            return d.GetType().Name.Substring(11) + " " + string.Join(" ", d.GetType().GetFields().Select(f => f.GetValue(d) switch
            {
                TMP_Text t => $"'{t.text}'", Image i => f.Name == "steeringImage" ? Deg(i.transform) : On(i), Image[] a => string.Concat(a.Select(On)),
                Slider s => $"{s.value}", AbstractHComponentDescriptor.Needle n => Deg(n.Pivot), _ => null
            }).Where(s => s != null));
        }
        void Step(string stage, float sec, params (TelemetryId, float)[] r)
        {
            // The values are set before the frames run, so the printout shows their effect after
            // sec seconds.
            foreach (var (id, v) in r) tm.SetValue(id, v);
            Engine.Run(sec);
            Console.WriteLine($"t={Time.time:F0}s {stage}; ID help alpha {help.alpha}\n  " + string.Join(" | ", panels.Take(3).Select(Show)) + "\n  " + string.Join(" | ", panels.Skip(3).Select(Show)));
        }

        Step("key off", 1, (BrakeOilTempNorm, 0.4f), (Velocity, 0), (CurrentDaytimeHour, 0), (AutomaticMode, 1), (AutomaticGear, 1), (DumpStatus, 0));
        var d = cpf.grid.GetComponentsInChildren<HUD_E_CPFDigit>();
        Transform s = EventSystem.current.currentSelectedGameObject.transform;
        // Skip(1) with index i pairs d[i] with d[i+1], so the check is true only if every digit's
        // rightButton is the next digit.
        Console.WriteLine($"  ID entry: {string.Join(",", d.Select(x => x.transform.parent.gameObject.name))}; chained {d.Skip(1).Select((x, i) => d[i].rightButton == x.gameObject).All(b => b)}"
            + $"; selected {s.parent.gameObject.name} (first: {screen.firstSelectableObject == s.gameObject})");
        // The lamp test lasts five seconds, so it is still running at the end of this stage and
        // has ended by the end of the next.
        Step("key on", 1, (Key1On, 1));
        Step("5 s on", 5);
        Step("engine on", 2, (EngineRunning, 1), (Velocity, 12.34f), (CurrentDaytimeHour, 7), (AutomaticMode, 4), (ManualGear, 3), (AutomaticGear, 3),
            (PreselectedGear, 4), (BrakeOilTempNorm, 0.6f), (AutoRetarderMode, 1), (LockedThrottle, 1), (DumpStatus, 2), (DumpUp, 1),
            (DumpPosition, 0.25f), (CurrentLoadingPercent, 75.5f), (Pitching, -3.2f), (SteerPosition, 0.5f), (ManualRetarder, 0.4f));
        Step("changes", 2, (Velocity, 35), (CurrentDaytimeHour, 14), (AutomaticMode, 2), (AutomaticGear, 6), (BrakeOilTempNorm, 0.9f),
            (AutoRetarderMode, 0.5f), (DumpStatus, 4), (SteerPosition, -0.25f));
        // Key off puts every lamp out, whatever its telemetry reads.
        Step("key off", 2, (Key1On, 0), (EngineRunning, 0));
    }
}
