/*
 * Tracks a shovel loading trucks during simulation mode: each truck is a cycle, and each pass of
 * the loaded bucket is a subcycle within it. Cargo events from the child containers open a truck
 * and a pass as soon as cargo is held. The scenery cargo manager reports cargo dropped into the
 * scene, and a pass closes two seconds after the bucket empties below one percent. The horn places
 * a dumper through the traffic service. Ending the truck averages it, resets all per-truck state
 * and removes the dumper, while OnUpdate refreshes the open truck's and pass's time, distance and
 * load.
 */
using TellaDor.Models.DeformableTerrain;
using TellaDor.Services.Gui;
using TellaDor.Services.Traffic;
using TellaDor.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VehicleDynamics.AGX;
using VehicleDynamics.Sensor;
using Zenject;
namespace VehicleDynamics.ComponentBasedModel
{
    public class ShovelCycleComponent : CycleComponent, IShovelCycle
    {
        /// <summary>
        /// One entry per truck, appended when its first cargo arrives; each pass of the current
        /// truck is appended to that entry's shovelCycle list.
        /// </summary>
        [SerializeField]
        protected List<ShovelLoadCycle> loadCycles;
        protected ShovelLoadCycle currentLoadCycle;
        protected ShovelLoadCycle.LoadSubcycle currentLoadSubcycle;
        /// <summary>
        /// Child containers whose cargo events drive the cycle; each of their events overwrites
        /// CargoInVehicle.
        /// </summary>
        protected VehicleCargoContainer[] vehicleContainers;
        protected IBucket bucket;
        protected bool _initialized = false;
        /// <summary>
        /// Set once a dumper is placed and cleared by the end-of-truck press; while it is set, the
        /// horn refuses to place another.
        /// </summary>
        protected bool _loadingDumper;
        /// <summary>
        /// _cargosMoved and _totalSubcyclesCounter accumulate over all ended trucks, and the _avg
        /// fields hold truncated means refreshed only when a truck ends.
        /// </summary>
        protected int _cargosMoved;
        protected int _avgTruckTime;
        protected int _avgCycleTime;
        protected int _avgTruckLoad;
        protected int _avgTruckDistance;
        protected int _totalSubcyclesCounter;

        /// <summary>
        /// Truck number of the last created cycle; it starts at 1 and is not reset when a truck
        /// ends.
        /// </summary>
        protected int _cycleTruckNum;
        protected bool _recordingCycle;
        protected bool _closingCycle;
        protected float _initialCycleTime;
        protected float _initialCycleDistance;
        /// <summary>
        /// Cargo reported as dropped into the scene during the open truck; TruckLoad is its
        /// truncated value.
        /// </summary>
        protected float _cycleCargoUnloaded;

        /// <summary>
        /// Pass number within the current truck; it is reset to 0 when the truck ends, so numbering
        /// restarts at 1.
        /// </summary>
        protected int _subcycleNum;
        protected bool _recordingSubcycle;
        /// <summary>
        /// True during the two-second wait before a pass closes; it blocks a second close
        /// coroutine.
        /// </summary>
        protected bool _closingSubcycle;
        protected float _initialSubcycleTime;
        protected float _initialSubcycleDistance;
        /// <summary>
        /// Highest cargo held during the pass; the unloaded total is capped to it when the pass
        /// closes.
        /// </summary>
        protected float _maxCargoSubcycle;
        protected float _maxCargoSubcycleRatio;
        protected float _currentCargoSubcycleRatio;
        /// <summary>
        /// Cargo reported unloaded during the pass; it must be positive before an emptied bucket
        /// can close the pass.
        /// </summary>
        protected float _currentCargoUnloadedSubcycle;
        protected float _currentCargoUnloadedSubcycleRatio;
        /// <summary>
        /// Sum of held minus unloaded cargo over the closed passes.
        /// </summary>
        protected float _wastedCargoSubcycle;

        // Means kept across trucks, for the whole component.
        private TinyMean meanTruckTime = new TinyMean();
        /// <summary>
        /// epj gathers each closed pass's CycleTime, and epk each ended truck's TruckDistance.
        /// </summary>
        private TinyMean epj = new TinyMean();
        private TinyMean meanTruckLoad = new TinyMean();
        private TinyMean epk = new TinyMean();
        
        public List<ShovelLoadCycle> LoadCycles { get { return loadCycles; } }
        public float CargoInVehicle { get; private set; }
        
        public override void Init()
        {
            if (!_simulatorModes.IsSimulationMode())
            {
                return;
            }

            loadCycles = new List<ShovelLoadCycle>();
        }

        /// <summary>
        /// Outside simulation mode nothing is subscribed and _initialized stays false, so OnUpdate
        /// does nothing; unload subscription waits for the terrain service if it is not ready yet.
        /// </summary>
        public override void InjectDependencies(IContainer container)
        {
            if (!_simulatorModes.IsSimulationMode())
            {
                return;
            }
           
            base.InjectDependencies(container);

            vehicleContainers = GetComponentsInChildren<VehicleCargoContainer>();
            bucket = container.GetVehicleComponent<IBucket>();

            foreach (var vehicleContainer in vehicleContainers)
            {
                vehicleContainer.OnCargoVariation += OnShovelCargoVariation;
                vehicleContainer.OnRatioVariation += OnShovelCargoRatioVariation;
            }

            if (_deformableTerrainsService.IsServiceReady)
            {
                SubscribeToUnloadOperations();
            }
            else
            {
                _deformableTerrainsService.OnServiceReady += OnDeformableTerrainsServiceReady;
            }

            _initialized = true;
        }

        public override void OnInfraction(TellaDor.Services.Infraction.InfractionEventData data)
        {
            if (!_recordingSubcycle || currentLoadSubcycle == null)
            {
                return;
            }
                
            if (data.Category == TellaDor.Services.Infraction.Category.Efficiency)
            {
                currentLoadSubcycle.EfficiencyErrors++;
            }
            else if(data.Category == TellaDor.Services.Infraction.Category.Security){
                currentLoadSubcycle.SecurityErrors++;
            }
        }
        
        private void OnDeformableTerrainsServiceReady(TellaDor.Services.IService service)
        {
            // Unsubscribes itself so the subscription to unloads is made once.
            _deformableTerrainsService.OnServiceReady -= OnDeformableTerrainsServiceReady;
            SubscribeToUnloadOperations();
        }

        private void SubscribeToUnloadOperations()
        {
            _sceneryCargoManager = _deformableTerrainsService.GetSceneryCargoManager();
            _sceneryCargoManager.OnUnloaded += OnUnloaded;
        }

        /// <summary>
        /// Adds to both the pass total and the truck total whether or not a pass is open.
        /// </summary>
        private void OnUnloaded(float addedCargo)
        {
            _currentCargoUnloadedSubcycle += addedCargo;
            _cycleCargoUnloaded += addedCargo;
        }

        #region Event responses
        protected override void OnEndOfTruckPressed(InputEventData obj)
        {
            // Only an open truck is averaged: none is open before the first cargo or once closed.
            if (_recordingCycle)
            {
                CalculateAverageCycleValues();
            }
            
            // A pending close is cancelled by stopping all coroutines, so that pass skips the
            // unload count, the wasted-cargo sum and its epj sample.
            if (_closingSubcycle)
            {
                this.StopAllCoroutines();
                _recordingSubcycle = false;
                this.ResetCountersCurrentSubcycle();
                _closingSubcycle = false;
            }

            if (_recordingSubcycle)
            {
                _recordingSubcycle = false;
                this.ResetCountersCurrentSubcycle();
            }

            // currentLoadCycle keeps pointing at the ended truck; the next positive cargo creates
            // a new one.
            _recordingCycle = false;
            this.ResetCountersCurrentCycle();
            _trafficService.DespawnDumper();
            _loadingDumper = false;
        }

        /// <summary>
        /// Example: trucks taking 120 s and 90 s give _avgTruckTime 105, while _avgCycleTime only
        /// reads epj, whose samples are added as passes close.
        /// </summary>
        private void CalculateAverageCycleValues()
        {
            meanTruckTime.Add(currentLoadCycle.TruckTime);
            _avgTruckTime = (int)meanTruckTime.Mean;
            _avgCycleTime = (int)epj.Mean;
            meanTruckLoad.Add(currentLoadCycle.TruckLoad);
            _avgTruckLoad = (int)meanTruckLoad.Mean;
            epk.Add(currentLoadCycle.TruckDistance);
            _avgTruckDistance = (int)epk.Mean;
            _cargosMoved += (int) _cycleCargoUnloaded;
            _totalSubcyclesCounter += _subcycleNum;
        }

        protected override void OnClaxonPressed(InputEventData obj)
        {
            if (_loadingDumper)
            {
                _guiService.ShowMessageInPopupForSeconds("Imposible posicionar camión",
                    "Actualmente se está cargando un dumper, ciérrelo antes de continuar.", 3f);
                return;
            }
            if (CargoInVehicle <= 0)
            {
                _guiService.ShowMessageInPopupForSeconds("Imposible posicionar camión", "No hay suficiente carga",
                    3f);
                return;
            }
            
            // Any return value other than -2 and -1 counts as a placed dumper.
            var positionTruckStatus = _trafficService.SpawnDumper();
            if (positionTruckStatus == -2)
            {
                _guiService.ShowMessageInPopupForSeconds("Imposible posicionar camión",
                    "Posición incorrecta del brazo/cazo", 3f);
                return;
            }
            else if (positionTruckStatus == -1)
            {
                _guiService.ShowMessageInPopupForSeconds("Imposible posicionar camión",
                    "No es posible colocar el dumper en esa posición", 3f);
                return;
            }

            _loadingDumper = true;
        }
        #endregion
        
        #region Shovel models cargo variator

        /// <summary>
        /// The truck is opened before the pass because CreateNewSubcycle appends to
        /// currentLoadCycle.
        /// </summary>
        protected virtual void OnShovelCargoVariation(float prevCargo, float newCargo, float maxCargo)
        {
            CargoInVehicle = newCargo;

            if (newCargo > 0)
            {
                if (!_recordingCycle)
                {
                    CreateNewCycle();
                    _initialCycleTime = Time.unscaledTime;
                    _initialCycleDistance = _sensorController.DistanceTraveledInMeters;
                    _recordingCycle = true;
                }

                if (!_recordingSubcycle)
                {
                    CreateNewSubcycle();
                    _initialSubcycleTime = Time.unscaledTime;
                    _initialSubcycleDistance = _sensorController.DistanceTraveledInMeters;
                    _recordingSubcycle = true;
                }

                if (CargoInVehicle > _maxCargoSubcycle)
                {
                    _maxCargoSubcycle = CargoInVehicle;
                }
            }

            // Close trigger: cargo fell, some cargo already reached the scene this pass, and less
            // than 1% of capacity remains; for example, capacity 10 and cargo 0.05 give 0.005,
            // which closes.
            if (newCargo < prevCargo && _currentCargoUnloadedSubcycle > 0 && newCargo/maxCargo < 0.01f)
            {
                // The coroutine sets _closingSubcycle before its first yield, so later events
                // during the same wait do not start another.
                if (!_closingSubcycle)
                {
                    StartCoroutine(SendOnShovelUnloadedEvent(maxCargo));
                }
            }
        }

        /// <summary>
        /// Keeps the current ratio and the pass's peak; CyclePercentLoad comes from the peak, so
        /// 0.874 gives 87.
        /// </summary>
        private void OnShovelCargoRatioVariation(float prevRatio, float newRatio)
        {
            _currentCargoSubcycleRatio = newRatio;
            if (newRatio > _maxCargoSubcycleRatio)
            {
                _maxCargoSubcycleRatio = newRatio;
            }
        }

        /// <summary>
        /// The two-second wait gives unload reports time to arrive; during it _recordingSubcycle
        /// stays true, so OnUpdate keeps refreshing the pass and new cargo joins this pass rather
        /// than opening another.
        /// </summary>
        private IEnumerator SendOnShovelUnloadedEvent(float maxCargo)
        {
            _closingSubcycle = true;
            yield return new WaitForSeconds(2f);
            
            // Example: a peak of 8 with 8.5 reported caps to 8 and adds no waste, while 6 reported
            // adds 2 to the wasted total.
            if (_currentCargoUnloadedSubcycle > _maxCargoSubcycle)
            {
                _currentCargoUnloadedSubcycle = _maxCargoSubcycle;
            }
            
            _wastedCargoSubcycle += _maxCargoSubcycle - _currentCargoUnloadedSubcycle;
            currentLoadCycle.TruckUnloads++;
            epj.Add(currentLoadSubcycle.CycleTime);
            _recordingSubcycle = false;
            this.ResetCountersCurrentSubcycle();
            _closingSubcycle = false;
        }

        #endregion
        
        #region Create/Update/Reset cycles and subcycles

        /// <summary>
        /// Numbers trucks from 1 and starts each with an empty pass list.
        /// </summary>
        private void CreateNewCycle()
        {
            currentLoadCycle = new ShovelLoadCycle
            {
                TruckNum = ++_cycleTruckNum,
                TruckLoad = 0,
                TruckUnloads = 0,
                TruckTime = 0,
                TruckDistance = 0,
                shovelCycle = new List<ShovelLoadCycle.LoadSubcycle>()
            };

            loadCycles.Add(currentLoadCycle);
        }

        private void CreateNewSubcycle()
        {
            currentLoadSubcycle = new ShovelLoadCycle.LoadSubcycle
            {
                CycleNum = ++_subcycleNum,
                CycleLoad = 0,
                CyclePercentLoad = 0,
                CycleTime = 0,
                CycleDistance = 0,
                SecurityErrors = 0,
                EfficiencyErrors = 0,
            };

            currentLoadCycle.shovelCycle.Add(currentLoadSubcycle);
        }

        /// <summary>
        /// Leaves currentLoadSubcycle pointing at the closed pass; the next positive cargo replaces
        /// it.
        /// </summary>
        private void ResetCountersCurrentSubcycle()
        {
            _initialSubcycleTime = 0;
            _initialSubcycleDistance = 0;
            _recordingSubcycle = false;
            _maxCargoSubcycle = 0;
            _maxCargoSubcycleRatio = 0;
            _currentCargoUnloadedSubcycle = 0;
        }

        /// <summary>
        /// Zeroing _subcycleNum makes pass numbers restart at 1 for the next truck.
        /// </summary>
        private void ResetCountersCurrentCycle()
        {
            _initialCycleTime = 0;
            _initialCycleDistance = 0;
            _recordingCycle = false;
            _subcycleNum = 0;
            _cycleCargoUnloaded = 0;
        }

        #endregion

        public override void OnUpdate()
        {
            if (!_initialized)
                return;
            UpdatedCurrentCycle();
        }

        /// <summary>
        /// Time and distance are measured from the values captured when the truck opened, and the
        /// casts truncate, so 59.9 s reads as 59.
        /// </summary>
        protected virtual void UpdatedCurrentCycle()
        {
            if (_recordingCycle && currentLoadCycle != null)
            {   
                currentLoadCycle.TruckTime = (int)(Time.unscaledTime - _initialCycleTime);
                currentLoadCycle.TruckDistance = (int)(_sensorController.DistanceTraveledInMeters - _initialCycleDistance);
                currentLoadCycle.TruckLoad = (int)_cycleCargoUnloaded;
                UpdatedCurrentSubcycle();
            }
        }

        protected virtual void UpdatedCurrentSubcycle()
        {
            if (_recordingSubcycle && currentLoadSubcycle != null)
            {
                currentLoadSubcycle.CycleTime = (int)(Time.unscaledTime - _initialSubcycleTime);
                currentLoadSubcycle.CycleDistance = (int)(_sensorController.DistanceTraveledInMeters - _initialSubcycleDistance);
                currentLoadSubcycle.CycleLoad = (int) _currentCargoUnloadedSubcycle;
                currentLoadSubcycle.CyclePercentLoad = Mathf.RoundToInt(_maxCargoSubcycleRatio * 100);               
            }
        }
        
        /// <summary>
        /// Mirrors InjectDependencies: skipped outside simulation mode, where nothing was
        /// subscribed.
        /// </summary>
        public override void Shutdown()
        {
            if (!_simulatorModes.IsSimulationMode())
            {
                return;
            }
            
            base.Shutdown();
            
            foreach (var container in vehicleContainers)
            {
                container.OnCargoVariation -= OnShovelCargoVariation;
                container.OnRatioVariation -= OnShovelCargoRatioVariation;
            }

            if (_sceneryCargoManager != null)
            {
                _sceneryCargoManager.OnUnloaded -= OnUnloaded;
            }
            _deformableTerrainsService.OnServiceReady -= OnDeformableTerrainsServiceReady;
            
            StopAllCoroutines();
        }
        
        /// <summary>
        /// Example: 2.5 t gives 2500 kg, and ToTons reverses it.
        /// </summary>
        private float ToKilogram(float tons)
        {
            return tons * 1000;
        }
        
        private float ToTons(float kg)
        {
            return kg / 1000;
        }

        /// <summary>
        /// These read values stored when a truck ends, so they do not change while a truck is open.
        /// </summary>
        public int TotalSubcyclesCounter => _totalSubcyclesCounter;
        public int CargosMoved => _cargosMoved;
        public int AVGTruckTime => _avgTruckTime;
        public int AVGCycleTime => _avgCycleTime;
        public int AVGTruckLoad => _avgTruckLoad;
        public int AVGTruckDistance => _avgTruckDistance;
    }
}
