/*
 * Copies a level template into the running game when enabled: its Inspector values overwrite
 * EventManager's modifier and GameManager's speeds and spawn timings, and its child LaneScripts
 * become GameManager's lane list. Both managers' instances must exist before this OnEnable runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TemplateScript : MonoBehaviour {
    [SerializeField] private float eventModifier;
    [SerializeField] private float droneSpeed;
    [SerializeField] private float droneSpawn;
    [SerializeField] private float minVehicleSpeed;
    [SerializeField] private float MaxVehicleSpeed;
    [SerializeField] private float vehicleSpawn;
    private GameManager gm;
    private EventManager em;
    void OnEnable() {
        gm = GameManager.instance;
        em = EventManager.instance;
        ApplyTemplate();
    }
    void ApplyTemplate() {
        em.eventModifier = eventModifier;
        gm.currentSpeed = droneSpeed;
        // The same value goes to min and max, so the drone spawn interval is fixed under this
        // template.
        gm.minSpawnTime = droneSpawn;
        gm.maxSpawnTime = droneSpawn;
        gm.minCarSpeed = minVehicleSpeed;
        gm.maxCarSpeed = MaxVehicleSpeed;
        gm.carSpawnInterval = vehicleSpawn;
        //LANES
        gm.lanes = new List<LaneScript>();
        // Each lane starts with an empty vehicle list and is marked ready.
        LaneScript[] lanes = GetComponentsInChildren<LaneScript>();
        foreach(var lane in lanes){
            lane.vehicleList = new List<VehicleScript>();
            lane.isReady = true;
            gm.lanes.Add(lane);
        }
    }
}
