/*
 * Runs an encounter that a trigger starts. Once every party player is inside a trigger, or any one
 * player when triggerFromOnePlayer is set, encounterBegin fires once. Enemies spawned through
 * SpawnEnemy get a death listener. When the last tracked enemy dies, the encounter advances
 * through each encounterPhases event in order and then fires encounterEnd. Players who leave
 * before the start are removed from the count, so all of them must be inside together.
 */
using NPC;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class EncounterEvent : UnityEvent { }
public class EncounterSpawner : MonoBehaviour
{
    [Header("Don't forget to attach trigger colliders to the this object\nWhen player enters, encounter will start.")]
    public bool autoAdvanceOnAllEnemiesDead = true;
    public bool autoAggroEnemies = true;
    [SerializeField] private bool autoRespawnOnEnter = false;
    bool encounterStarted = false;
    int currentPhase = 0;
    private List<GameObject> _playersInTrigger = new List<GameObject>();   // if player walks between the same two triggers

    private List<GameObject> enemies = new List<GameObject>();  // all enemies in scene
    private delegate void KillEvent();
    private event KillEvent _killAllEnemiesEvents;
    public bool triggerFromOnePlayer = false;     // For single player - might be a much longer trigger


    [Header("On Encounter Begin")]
    public EncounterEvent encounterBegin;

    // Insert events here that should fire after any EncounterEnd event
    // It is possible that an encounter event may need multiple phases, such as a boss fight
    [Header("On Additional Phases (optional)")]
    public List<EncounterEvent> encounterPhases;

    [Header("On Encounter End")]
    public EncounterEvent encounterEnd;


   

    public void SpawnEnemy(EnemySpawner spawner)
    {
        if (spawner == null) return;

        GameObject enemy = spawner.SpawnRandomObject();
        if (enemy == null) return;

        EnemyStats  stats = enemy.GetComponent<EnemyStats>();
        if (stats == null) return;

        // Only enemies with EnemyStats are tracked, so an enemy without it never counts toward
        // advancing.
        stats.AddDeathListener(this.RemoveEnemyFromEncounter);
        enemies.Add(enemy);

        SenseBase senses = enemy.GetComponentInChildren<SenseBase>();
        if (senses != null && autoAggroEnemies)
        {
            foreach (PlayerInfo player in PartyInfo.instance.players)
            {
                // With autoAggroEnemies set, the new enemy's senses remember every party player,
                // passing 100.0f for each.
                senses.RememberPlayer(player.obj, 100.0f);
            }
        }
    }

    public void AdvanceEncounterPhase()
    {
        // Example with two phases: the first and second calls fire phases 0 and 1, and the third
        // and any later call fire encounterEnd.
        if (currentPhase < encounterPhases.Count)
        {
            encounterPhases[currentPhase].Invoke();
            currentPhase++;
        }
        else
        {
            encounterEnd.Invoke();
            // Boss combat music switches to the transition state when the encounter ends; nothing
            // happens if there is no MusicController instance.
            if (MusicController.Instance?.GetCombatState() == MusicController.CombatStates.Boss)
            {
                MusicController.Instance?.SetGameState(MusicController.GameStates.Transition);
            }
        }
    }

    public void KillAllEnemies()
    {
        // Cleared first so repeated calls don't stack earlier Kill handlers. The Kill calls are
        // collected during the loop and invoked after it, so enemies stays unchanged while it is
        // enumerated, even though RemoveEnemyFromEncounter removes from that list.
        _killAllEnemiesEvents = null;
        foreach (GameObject enemy in enemies)
        {
            EnemyStats stats = enemy.GetComponent<EnemyStats>();
            if (stats != null)
            {
                _killAllEnemiesEvents += stats.Kill;
            }
        }
        _killAllEnemiesEvents?.Invoke();
    }

    //remove enemy from end encounter calculation
    public void RemoveEnemyFromEncounter(GameObject enemy)
    {
        enemies.Remove(enemy);
        // Advances one phase each time a removal leaves no tracked enemies.
        if (enemies.Count == 0 && autoAdvanceOnAllEnemiesDead)
        {
            AdvanceEncounterPhase();
        }
    }

    // spawn sparkles at end of encounter
    public void EncounterSpawnSparkles(SparkleSpawner spawner)
    {
        spawner.EncounterSparkleSpawn();
    }


    public void OnTriggerEnter(Collider other)
    {
        if (!encounterStarted && other.gameObject.CompareTag("Player"))
        {
            if (!_playersInTrigger.Contains(other.gameObject))
            {
                _playersInTrigger.Add(other.gameObject);

                // numPlayers is compared with the count of distinct players seen, because Contains
                // stops a repeat entry by the same player from counting twice.
                if (_playersInTrigger.Count == PartyInfo.instance.numPlayers || triggerFromOnePlayer)
                {
                    encounterStarted = true;
                    // Only the player whose entry starts the encounter is checked for bubbled and
                    // has its ground collision stored.
                    if (other.gameObject.GetComponent<PlayerStats>().bubbled && autoRespawnOnEnter)
                    {
                        other.gameObject.GetComponent<PlayerStats>().Respawn();
                    }
                    other.gameObject.GetComponent<PlayerController>().StoreGroundCollision();

                    this.encounterBegin.Invoke();
                }
            }
        }
    }

    // remove trigger so that player can't cheese
    public void OnTriggerExit(Collider other)
    {
        if (!encounterStarted && other.gameObject.CompareTag("Player"))
        {
            if (_playersInTrigger.Contains(other.gameObject))
            {
                _playersInTrigger.Remove(other.gameObject);
            }
        }
    }
}
