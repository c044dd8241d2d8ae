/*
 * On Awake, pushes the inspector-chosen game and combat states to the MusicController instance,
 * and does nothing if no instance exists.
 */
using UnityEngine;

// Wwise music
// Sets the music controller state when awake

public class SetMusicOnAwake : MonoBehaviour
{
    public MusicController.GameStates _GameState;
    public MusicController.CombatStates _CombatState;

    void Start()
    {
    }

    protected void Awake()
    {
        MusicController manager = MusicController.Instance;
        if (manager != null)
        {
            manager.SetGameState(_GameState);
            manager.SetCombatState(_CombatState);
        }
    }

    void Update()
    {
    }
}
