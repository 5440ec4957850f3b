using System.Collections.Generic;
using UnityEngine;

public class WaveSpawner : GameBehaviour {

    [SerializeField]
    List<SpawnPoint> spawns = new List<SpawnPoint>();

    [GameSave]
    [SerializeField]
    List<Wave> waves = new List<Wave>();

    [SerializeField]
    TurnManager.TurnType turn;


    [GameSave]
    int currentWaveIndex = 0;

    public List<SpawnPoint> SpawnPoints {
        get {
            return spawns;
        }
    }

    public List<Wave> Waves {
        get {
            return waves;
        }
    }

    public TurnManager.TurnType Turn {
        get {
            return turn;
        }
        set {
            turn = value;
        }
    }


    // Perform waves
    protected override void Awake() {
        base.Awake();

        // On new Turn update, try spawn new enemies
        GlobalEventsManager.Instance.onStartTurn += OnTurnStart;

        // Add waves triggers
        for (int i = 0; i < waves.Count; i++) {
            Wave w = waves[i];
            // If the wave trigger is game start, begin asap
            if (waves[i].Trigger == Wave.WaveTrigger.GameStart) {
                // Lambdas capture w, a copy made per iteration, so each handler begins its own
                // wave.
                InitialisationManager.Instance.onGameStartEvery += () => {
                    AttemptSpawn(w);
                };
            }

            // If it's not the first wave, resister for events
            if (i >= 1) {
                // Begin if previous wave has finished
                if (waves[i].Trigger == Wave.WaveTrigger.ContinuePreviousWave) {
                    waves[i - 1].onWaveFinish.AddListener(() => {
                        AttemptSpawn(w);
                    });
                }

                // Begin if previous wave has no alive units
                if (waves[i].Trigger == Wave.WaveTrigger.PreviousWaveIsDead) {
                    waves[i - 1].onUnitsDead.AddListener(() => {
                        AttemptSpawn(w);
                    });
                }
            }
        }
    }


    /// <summary>
    /// event: On turn start/update
    /// </summary>
    /// <param name="_turn"></param>
    private void OnTurnStart(TurnManager.TurnType _turn) {
        if (turn != _turn) {
            return;
        }

        // Try and update any waves that are currently in progress
        var waveList = waves.FindAll(x => x.State == Wave.WaveState.InProgress);
        // FindAll takes a snapshot, so a wave started during one Spawn call does not also spawn
        // this turn.
        for (int i = 0; i < waveList.Count; i++) {
            waveList[i].Spawn(this);
        }
    }


    /// <summary>
    /// Begin a particular wave, only if it is set up as a game trigger
    /// </summary>
    /// <param name="_waveIndex"></param>
    public void Begin(int _waveIndex = 0) {
        // Check if index is valid
        if (_waveIndex < 0 || _waveIndex >= waves.Count) {
            Debug.LogError("Invalid wave index: " + _waveIndex);
            return;
        }

        // Ignore waves that aren't game triggered
        if (waves[_waveIndex].Trigger != Wave.WaveTrigger.GameTrigger) {
            return;
        }

        // Set current index
        currentWaveIndex = _waveIndex;
        
        // Attempt the spawn
        AttemptSpawn(waves[_waveIndex]);
    }

    /// <summary>
    /// Attempts to begin the wave spawning
    /// </summary>
    /// <param name="_wave"></param>
    void AttemptSpawn(Wave _wave) {
        _wave.Begin(this);
    }

    public Wave CurrentWave {
        get {
            return waves[currentWaveIndex];
        }
    }
}
