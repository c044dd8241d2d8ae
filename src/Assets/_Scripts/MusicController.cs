/*
 * Keeps a single persistent music controller that passes game, combat and boss phase states to
 * Wwise. Awake registers the first instance as Instance and keeps it across scene loads, and any
 * later copy removes itself. Each setter stores the enum value, turns it into its name string and
 * sends it to AkSoundEngine. Update switches the combat state between Combat and Nombat from the
 * aggroed enemy count unless it is held at Boss, and Start can apply the inspector's initial
 * states and post the play event.
 */
using NPC;
using UnityEngine;

public class MusicController : MonoBehaviour
{
    public static MusicController Instance { get; private set; }
    
    public AK.Wwise.Event _Ak_Event_Music_Play;
    public AK.Wwise.Event _Ak_Event_Music_Stop;


    /// <summary>
    /// These inspector-set group names, together with the value strings built below, must match
    /// names defined in the Wwise project.
    /// </summary>
    public string _Ak_SwitchGroup_GameState;

    public string _Ak_StateGroup_CombatState;
    public string _Ak_StateGroup_BossPhase;


    public GameStates _Ak_Switch_CurrGameState; 
    public CombatStates _Ak_State_CurrCombatState;
    public BossPhases _Ak_State_CurrBossPhase;

    /// <summary>
    /// When this is set, Start applies the initial combat and game states before posting the play
    /// event, so the music starts in those states.
    /// </summary>
    public bool _playOnStart;

    public int combatThreshold;


    #region GameStates
    public enum GameStates
    {
        Boss,
        Credits,
        GameOver,
        LVL1,
        LVL2,
        LVL3,
        Menu,
        Transition,
        Tutorial,
        Win
    }

    public enum CombatStates
    {
        Boss,
        Combat, 
        Nombat
    }

    public enum BossPhases
    {
        Phase1,
        Phase2,
        Phase3
    }
    #endregion

    #region Public Functions
    void Start()
    {
        if(_playOnStart)
        {
            SetCombatState(_Ak_State_CurrCombatState);
            SetGameState(_Ak_Switch_CurrGameState );
            Play();
        }
    }

    void Update()
    {
        // The two checks leave a band between them: with combatThreshold 2, three aggroed enemies
        // set Combat, dropping to one keeps Combat, and only zero returns to Nombat. Update never
        // leaves Boss, so only a direct SetCombatState call ends it. Both checks run every frame,
        // so the state is sent again on each frame its condition holds.
        if(EnemyInfo.GetAggroedEnemies() > combatThreshold && _Ak_State_CurrCombatState != CombatStates.Boss)
        {
            SetCombatState(CombatStates.Combat);
        }
        if(EnemyInfo.GetAggroedEnemies() == 0 && _Ak_State_CurrCombatState != CombatStates.Boss)
        {
            SetCombatState(CombatStates.Nombat);
        }
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Only this component is destroyed, not its GameObject.
            Destroy(this);
            return;
        }
        else
        {
            Instance = this;
        }
        DontDestroyOnLoad(this);
    }

    public void SetGameState(GameStates state)
    {
        _Ak_Switch_CurrGameState = state;
        // The game state is a Wwise switch set on this GameObject only, while combat state and
        // boss phase are global Wwise states.
        AkSoundEngine.SetSwitch(_Ak_SwitchGroup_GameState, GameStateToString(state), gameObject);
    }
    public GameStates GetGameState()
    {
        return _Ak_Switch_CurrGameState;
    }
    public void SetCombatState(CombatStates state)
    {
        _Ak_State_CurrCombatState = state;
        AkSoundEngine.SetState(_Ak_StateGroup_CombatState, CombatStateToString(state));
    }
    public CombatStates GetCombatState()
    {
        return _Ak_State_CurrCombatState;
    }
    public void SetBossPhase(BossPhases state)
    {
        _Ak_State_CurrBossPhase = state;
        AkSoundEngine.SetState(_Ak_StateGroup_BossPhase, BossPhaseToString(state));
    }
    public BossPhases GetBossPhase()
    {
        return _Ak_State_CurrBossPhase;
    }

    public void SetCombatThreshold(int threshold)
    {
        combatThreshold = threshold;
    }

    public void Play()
    {
        _Ak_Event_Music_Play.Post(gameObject);
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Each enum value maps to a string of its own name, and that string is what the Wwise calls
    /// receive.
    /// </summary>
    string GameStateToString(GameStates GameState)
    {
        switch (GameState)
        {
            case GameStates.Boss:
                return "Boss";
            case GameStates.Credits:
                return "Credits";
            case GameStates.GameOver:
                return "GameOver";
            case GameStates.LVL1:
                return "LVL1";
            case GameStates.LVL2:
                return "LVL2";
            case GameStates.LVL3:
                return "LVL3";
            case GameStates.Menu:
                return "Menu";
            case GameStates.Transition:
                return "Transition";
            case GameStates.Tutorial:
                return "Tutorial";
            case GameStates.Win:
                return "Win";
            default:
                return "";
        }
    }

    string CombatStateToString(CombatStates CombatState)
    {
        switch (CombatState)
        {
            case CombatStates.Boss:
                return "Boss";
            case CombatStates.Combat:
                return "Combat";
            case CombatStates.Nombat:
                return "Nombat";
            default:
                return "";
        }
    }

    string BossPhaseToString(BossPhases BossPhase)
    {
        switch (BossPhase)
        {
            case BossPhases.Phase1:
                return "Phase1";
            case BossPhases.Phase2:
                return "Phase2";
            case BossPhases.Phase3:
                return "Phase3";
            default:
                return "";
        }
    }
    #endregion
}
