/*
 * Records a dumper's haul cycles during simulation mode. Each cycle is split into a load subcycle
 * (Type 0) and an unload subcycle (Type 1). Zone checkers found in the scene at Init drive the
 * transitions. Entering a zone flagged LoadZone after the unload subcycle closes the cycle and
 * opens the next one, while entering a zone flagged None during the load subcycle switches to the
 * unload subcycle. Each OnUpdate samples load, time, distance, slope, speed, front brakes and gear
 * into whichever subcycle is current, and a horn press inside a zone fills the load over about ten
 * seconds. OnUpdate stays idle until InjectDependencies has run.
 */
using TellaDor.Models.DeformableTerrain;
using TellaDor.Services.Gui;
using TellaDor.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace VehicleDynamics.ComponentBasedModel
{
    public class DumperCycleComponent : CycleComponent, IDumperCycle
    {
        /// <summary>
        /// One entry per cycle, appended when the cycle is created, so the last entry is always
        /// currentCycle; in simulation mode Init replaces any serialized contents.
        /// </summary>
        [SerializeField]
        protected List<DumperLoadCycle> dumperCycles;
        protected DumperLoadCycle currentCycle;
        /// <summary>
        /// Points at either currentCycle.LoadCycle or currentCycle.UnloadCycle, and updates write
        /// into that object directly, so the list entry changes live.
        /// </summary>
        protected DumperLoadCycle.DumperSubcycle currentSubcycle;
        
        /// <summary>
        /// Child collider tagged Player on layer P_UserVehicle, looked up when the simulation
        /// starts; a horn load only proceeds when it lies completely inside the current zone.
        /// </summary>
        [SerializeField]
        private Collider iaCollider;
        private List<UnloadZoneChecker> _unloadZoneCheckers;

        private ILoad dumperLoad;
        private IDumperBrakes dumperBrakes;
        private IGearbox gearbox;

        /// <summary>
        /// Horn loading is refused while this is null.
        /// </summary>
        [SerializeField]
        private UnloadZoneChecker currentLoadUnloadZone;
        private bool _initialized = false;

        /// <summary>
        /// These running means take one sample per closed subcycle, load and unload alike, not one
        /// per whole cycle.
        /// </summary>
        private TinyMean meanTruckSpeed;
        private TinyMean meanCycleTime;
        private TinyMean meanTruckDistance;

        private bool _recordingCycle;
        private int _cycleNum;

        /// <summary>
        /// True only between InitializeSubcycleVars and ResetCountersCurrentSubcycle, which is the
        /// same window in which the per-subcycle means below are non-null.
        /// </summary>
        private bool _recordingSubcycle;
        private TinyMean _avgSlopePercentSubcycle;
        private TinyMean _avgRetarderPercentSubcycle;
        private TinyMean _avgGearSubcycle;
        private TinyMean _avgRPMSubcycle;
        private TinyMean _avgBrakeTempSubcycle;
        private TinyMean _avgSpeedSubcycle;
        /// <summary>
        /// Once set, AcculTime stops following Time for the rest of the subcycle. It is set by a
        /// started horn load or by the load changing during the unload subcycle, and it also blocks
        /// a second horn load.
        /// </summary>
        private bool _stoppedAcculTime;
        /// <summary>
        /// Unscaled seconds and odometer metres at subcycle start; Time and Distance are measured
        /// as differences from these.
        /// </summary>
        private float _initialSubcycleTime;
        private float _initialSubcycleDistance;
        /// <summary>
        /// True while ProgressLoad runs; horn presses are silently ignored meanwhile.
        /// </summary>
        private bool _loadingBucket;

        public List<DumperLoadCycle> DumperLoadCycles
        {
            get { return dumperCycles; }
        }

        /// <summary>
        /// Outside simulation mode nothing is created or subscribed, so dumperCycles keeps its
        /// serialized value and zone events never reach this component.
        /// </summary>
        public override void Init()
        {
            if (!_simulatorModes.IsSimulationMode())
            {
                return;
            }
           
            dumperCycles = new List<DumperLoadCycle>();
            _recordingCycle = false;
            _recordingSubcycle = false;
            _cycleNum = 0;
            meanTruckSpeed = new TinyMean();
            meanCycleTime = new TinyMean();
            meanTruckDistance = new TinyMean();
            // Only checkers present when Init runs are subscribed.
            _unloadZoneCheckers = new List<UnloadZoneChecker>(FindObjectsOfType<UnloadZoneChecker>());
            SubscribeToUnloadZoneCheckers();
        }

        /// <summary>
        /// Sets _initialized last, which is what lets OnUpdate start sampling; the collider lookup
        /// waits for the simulation event.
        /// </summary>
        public override void InjectDependencies(IContainer container)
        {
            base.InjectDependencies(container);
            dumperLoad = container.GetVehicleComponent<ILoad>();
            dumperBrakes = container.GetVehicleComponent<IDumperBrakes>();
            gearbox = container.GetVehicleComponent<IGearbox>();
            _workFlow.OnSimulation += OnSimulation;
            _initialized = true;
        }

        private void OnSimulation()
        {
            // Unsubscribes first, so the lookup runs on the first simulation event only.
            _workFlow.OnSimulation -= OnSimulation;
            
            // FirstOrDefault leaves the field null when no child matches both the tag and the
            // layer.
            iaCollider = GetComponentsInChildren<Collider>()
                .FirstOrDefault(c => c.CompareTag("Player") &&
                                     c.gameObject.layer == LayerMask.NameToLayer("P_UserVehicle"));
        }

        private void SubscribeToUnloadZoneCheckers()
        {
            foreach (var checker in _unloadZoneCheckers)
            {
                checker.OnUnloadZoneEnter += OnUnloadZoneEnter;
                checker.OnUnloadZoneExit += OnUnloadZoneExit;
            }
        }

        // cuando el dumper entra en la zona de carga/descarga
        private void OnUnloadZoneEnter(UnloadZoneChecker checker)
        {
            // The zone the dumper is in; leaving it clears the field back to null.
            currentLoadUnloadZone = checker;

            //si estamos fuera del ciclo y el dumper al menos entra en alguna zona de carga/descarga
            //empieza un ciclo de la carga inical hasta la descarga
            if (!_recordingCycle || !_recordingSubcycle)
            {
                // A cycle can only start in a zone whose flag is not None; entering a None zone
                // while nothing is recorded is ignored.
                if ((!currentLoadUnloadZone) || (currentLoadUnloadZone.loadZone == UnloadZoneChecker.LoadZone.None))
                {
                    return;
                }
                
                // inicializar los parámetros del ciclo y el subciclo
                ResetCountersCurrentCycle();
                ResetCountersCurrentSubcycle();
                // CreateNewCycle makes the load subcycle current, so the Type checks below see
                // Type 0 and do not open a second cycle in the same call.
                CreateNewCycle();
                InitializeSubcycleVars();
            }

            // Example: after load (Type 0) and then unload (Type 1), entering a LoadZone averages
            // the unload subcycle and opens cycle N+1; entering a LoadZone while still in Type 0
            // changes nothing.
            if (checker.loadZone == UnloadZoneChecker.LoadZone.LoadZone)
            {
                if (currentSubcycle.Type == 1)
                {
                    CalculateAverageCycleValues();
                    ResetCountersCurrentCycle();
                    ResetCountersCurrentSubcycle();
                    CreateNewCycle();
                    InitializeSubcycleVars();
                }
            }
            else if (checker.loadZone == UnloadZoneChecker.LoadZone.None)
            {
                // Closing the load subcycle averages it and moves to the unload subcycle created
                // with the cycle; the cycle itself stays open, so _recordingCycle remains true.
                if (currentSubcycle.Type == 0)
                {
                    CalculateAverageCycleValues();
                    ResetCountersCurrentSubcycle();
                    currentSubcycle = currentCycle.UnloadCycle;
                    InitializeSubcycleVars();
                }
            }
        }

        /// <summary>
        /// Clears the field only when leaving the zone entered last, so exiting an overlapping
        /// older zone keeps the newer one.
        /// </summary>
        private void OnUnloadZoneExit(UnloadZoneChecker checker)
        {
            if (currentLoadUnloadZone == checker)
            {
                currentLoadUnloadZone = null;
            }
        }

        private void OnUnloaded(float addedCargo)
        {
        }

        /// <summary>
        /// The remaining checks run in order: inside a zone, not already loaded in this subcycle,
        /// and finally the collider completely inside the zone's trigger.
        /// </summary>
        protected override void OnClaxonPressed(InputEventData obj)
        {
            if (_loadingBucket) { return; }
            
            if (!currentLoadUnloadZone)
            {
                _guiService.ShowMessageInPopupForSeconds("Imposible cargar dumper",
                    "Fuera de area de carga/descarga", 3f);
                return;
            }

            if (_loadingBucket)
            {
                _guiService.ShowMessageInPopupForSeconds("Imposible cargar dumper",
                    "El dumper ya se esta cargando", 3f);
                return;
            }

            if (_stoppedAcculTime)
            {
                _guiService.ShowMessageInPopupForSeconds("Imposible cargar dumper",
                    "El dumper ya se ha cargado", 3f);
                return;
            }
            
            if (currentLoadUnloadZone.IsColliderCompletelyInsideTrigger(iaCollider))
            {
                // Setting _stoppedAcculTime freezes AcculTime at the moment loading begins, and
                // makes a later horn press in this subcycle show the already-loaded message.
                _stoppedAcculTime = true;
                _loadingBucket = true;
                StartCoroutine(ProgressLoad());
            }
            else
            {
                _guiService.ShowMessageInPopupForSeconds("Imposible cargar dumper",
                    "Posición incorrecta del dumper.", 3f);
            }
        }

        /// <summary>
        /// Raises the load in 100 steps of one percent, one step every 0.1 s, so a full load takes
        /// about ten seconds; step 50 sets 0.5 roughly five seconds in.
        /// </summary>
        private IEnumerator ProgressLoad()
        {
            for (var i = 1; i <= 100; i++)
            {
                dumperLoad.SetLoadPercentage(i/100f);
                yield return new WaitForSeconds(0.1f);
            }
            _loadingBucket = false;
        }

        protected override void OnEndOfTruckPressed(InputEventData obj)
        {
        }

        /// <summary>
        /// Adds one sample per closed subcycle, using the rounded values last written by
        /// UpdatedCurrentSubcycle.
        /// </summary>
        private void CalculateAverageCycleValues()
        {
            meanTruckSpeed.Add(currentSubcycle.AVGSpeed);
            meanCycleTime.Add(currentSubcycle.Time);
            meanTruckDistance.Add(currentSubcycle.Distance);
        }

        #region Create/Update/Reset cycles and subcycles

        /// <summary>
        /// Numbers cycles from 1; both subcycles are created up front and the load subcycle becomes
        /// current.
        /// </summary>
        private void CreateNewCycle()
        {
            currentCycle = new DumperLoadCycle
            {
                CycleNum = ++_cycleNum,
                LoadCycle = CreateNewSubcycle(0),
                UnloadCycle = CreateNewSubcycle(1),
            };

            currentSubcycle = currentCycle.LoadCycle;
            dumperCycles.Add(currentCycle);
        }

        /// <summary>
        /// Starts fresh means and captures the start time and odometer; it also sets both recording
        /// flags, which is what enables per-frame sampling.
        /// </summary>
        private void InitializeSubcycleVars()
        {
            _avgSlopePercentSubcycle = new TinyMean();
            _avgRetarderPercentSubcycle = new TinyMean();
            _avgGearSubcycle = new TinyMean();
            _avgRPMSubcycle = new TinyMean();
            _avgBrakeTempSubcycle = new TinyMean();
            _avgSpeedSubcycle = new TinyMean();
            _stoppedAcculTime = false;
            _initialSubcycleTime = Time.unscaledTime;
            _initialSubcycleDistance = _sensorController.DistanceTraveledInMeters;
            _recordingCycle = true;
            _recordingSubcycle = true;
        }

        private DumperLoadCycle.DumperSubcycle CreateNewSubcycle(int type)
        {
            return new DumperLoadCycle.DumperSubcycle
            {
                Type = type,
                Load = 0,
                LoadPercent = 0,
                Time = 0,
                AcculTime = 0,
                Distance = 0,
                AVGSlopePercent = 0,
                AVGRetarderPercent = 0,
                ARC = false,
                AVGGear = 0,
                AVGRpm = 0,
                AVGBrakeTemp = 0,
                MaxBrakeTemp = 0,
                AVGSpeed = 0,
                MaxSpeed = 0,
                SecurityErrors = 0,
                EfficiencyErrors = 0
            };
        }

        /// <summary>
        /// Only clears the flag; currentCycle keeps pointing at the finished cycle until a new one
        /// is created.
        /// </summary>
        private void ResetCountersCurrentCycle()
        {
            _recordingCycle = false;
        }

        /// <summary>
        /// Nulls the means together with clearing _recordingSubcycle, so sampling cannot run
        /// against them until InitializeSubcycleVars recreates them.
        /// </summary>
        private void ResetCountersCurrentSubcycle()
        {
            _recordingSubcycle = false;
            _avgSlopePercentSubcycle = null;
            _avgRetarderPercentSubcycle = null;
            _avgGearSubcycle = null;
            _avgRPMSubcycle = null;
            _avgBrakeTempSubcycle = null;
            _avgSpeedSubcycle = null;
            _stoppedAcculTime = false;
            _initialSubcycleTime = 0;
            _initialSubcycleDistance = 0;
            _loadingBucket = false;
        }

        #endregion
        
        public override void OnUpdate()
        {
            if (!_initialized)
                return;
            UpdatedCurrentCycle();
        }

        protected virtual void UpdatedCurrentCycle()
        {
            if (_recordingCycle && currentCycle != null)
            {
                UpdatedCurrentSubcycle();
            }
        }

        protected virtual void UpdatedCurrentSubcycle()
        {
            if (_recordingSubcycle && currentSubcycle != null)
            {
                // Load and LoadPercent are rounded to whole units; for example,
                // LoadValueNormalized 0.456 gives LoadPercent 46.
                currentSubcycle.Load = Mathf.RoundToInt(dumperLoad.GetCurrentLoad());
                currentSubcycle.LoadPercent = Mathf.RoundToInt(dumperLoad.LoadValueNormalized*100);
                // Unscaled time keeps Time in real seconds regardless of time scale, and rounding
                // makes 12.6 s read as 13.
                currentSubcycle.Time = Mathf.RoundToInt(Time.unscaledTime - _initialSubcycleTime);
                
                // In the unload subcycle, AcculTime freezes as soon as the load percent differs
                // from the load subcycle's final value, for example dropping from 100 to 99 once
                // dumping starts.
                if (currentSubcycle.Type == 1 && currentSubcycle.LoadPercent != currentCycle.LoadCycle.LoadPercent)
                {
                    _stoppedAcculTime = true;
                }
                if (!_stoppedAcculTime)
                {
                    currentSubcycle.AcculTime = currentSubcycle.Time;
                }       
                
                currentSubcycle.Distance = Mathf.RoundToInt(_sensorController.DistanceTraveledInMeters - _initialSubcycleDistance);
                
                // Each frame adds one sample, so these averages weigh every frame equally rather
                // than every second.
                _avgSlopePercentSubcycle.Add(_sensorController.SlopePercentage);
                currentSubcycle.AVGSlopePercent = Mathf.RoundToInt(_avgSlopePercentSubcycle.Mean);

                _avgSpeedSubcycle.Add(_sensorController.SpeedInKilometersPerHour);
                currentSubcycle.AVGSpeed = Mathf.RoundToInt(_avgSpeedSubcycle.Mean);
                // MaxSpeed compares rounded speeds and starts from the 0 set at creation.
                currentSubcycle.MaxSpeed = Mathf.Max(currentSubcycle.MaxSpeed, Mathf.RoundToInt(_sensorController.SpeedInKilometersPerHour));

                // ARC latches: once the front brakes are seen on, it stays true for the rest of
                // the subcycle.
                if (!currentSubcycle.ARC)
                {
                    if (dumperBrakes.FrontBrakesOn)
                    {
                        currentSubcycle.ARC = true;
                    }
                }

                // Only positive gears enter the average; frames in gear 0 or below leave AVGGear
                // unchanged.
                if (gearbox.Gear() > 0)
                {
                    _avgGearSubcycle.Add(gearbox.Gear());
                    currentSubcycle.AVGGear = Mathf.RoundToInt(_avgGearSubcycle.Mean);
                }
            }
        }
        
        /// <summary>
        /// Counts infractions against the current subcycle only; other categories, and infractions
        /// outside a subcycle, are ignored.
        /// </summary>
        public override void OnInfraction(TellaDor.Services.Infraction.InfractionEventData data)
        {
            if (!_recordingSubcycle || currentSubcycle == null)
            {
                return;
            }
                
            if (data.Category == TellaDor.Services.Infraction.Category.Efficiency)
            {
                currentSubcycle.EfficiencyErrors++;
            }
            else if(data.Category == TellaDor.Services.Infraction.Category.Security){
                currentSubcycle.SecurityErrors++;
            }
        
        }
        
        /// <summary>
        /// Removes the zone subscriptions made in Init and stops a running ProgressLoad.
        /// </summary>
        public override void Shutdown()
        {
            base.Shutdown();
            
            if (_sceneryCargoManager != null)
            {
                _sceneryCargoManager.OnUnloaded -= OnUnloaded;
            }

            if (_unloadZoneCheckers != null)
            {
                foreach (var checker in _unloadZoneCheckers)
                {
                    checker.OnUnloadZoneEnter -= OnUnloadZoneEnter;
                    checker.OnUnloadZoneExit -= OnUnloadZoneExit;
                }
            }

            StopAllCoroutines();
        }

        /// <summary>
        /// These truncate the running means, so 41.9 reads as 41.
        /// </summary>
        public int AVGCycleTime => (int)meanCycleTime.Mean;
        public int AVGTruckDistance => (int)meanTruckDistance.Mean;
        public int AVGCycleSpeed => (int) meanTruckSpeed.Mean;
    }
}
