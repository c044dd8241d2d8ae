/*
 * Debug cheats: holding 0 and pressing P, or holding P and pressing 0, flips cheat mode and shows
 * or hides cheatsButton. While the mode is on, 9, O and L teleport the whole party to the boss
 * room, the second miniboss or the first miniboss. Each teleport lines the players up 10 units
 * apart along +z at height 38.6. It then tells the Cinemachine camera to drop its previous state
 * and, after a 0.1 s coroutine delay, calls PopBubble on every player's PlayerStats.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

public class CheatsScript : MonoBehaviour
{
    private bool cheatMode = false;

    public PlayerHandler playerHandler;

    /// <summary>
    /// Cached IslandNameMusicTrigger objects sorted by z, so a list index picks a trigger by its
    /// position along the level.
    /// </summary>
    private List<GameObject> islandNameAttributers = new List<GameObject>();

    public GameObject cheatsButton;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Input.GetKeyDown is true only on the frame a key goes down, so the toggle fires once per
        // press and not while both keys are held.
        if ((Input.GetKey(KeyCode.Alpha0) && Input.GetKeyDown(KeyCode.P)) || (Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.Alpha0)))
        {
            ToggleCheats();
        }

        if (cheatMode)
        {
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                TeleportToBoss();
            }
            if(Input.GetKeyDown(KeyCode.O))
            {
                TeleportToSecondMiniboss();
            }
            if(Input.GetKeyDown(KeyCode.L))
            {
                TeleportToFirstMiniboss();
            }
        }
    }

    /// <summary>
    /// Public so UI can flip the mode too; it returns the new state.
    /// </summary>
    public bool ToggleCheats()
    {
        cheatMode = !cheatMode;

        if (cheatsButton != null)
        {
            cheatsButton.SetActive(cheatMode);
        }

        return cheatMode;
    }

    void TeleportToBoss()
    {
        // The generated level's boss room; the party lines up on its floor from the south.
        RoomData bossRoom = FindObjectsOfType<RoomData>().FirstOrDefault(room => room.isBossRoom);
        if (bossRoom == null)
        {
            return;
        }
        // Example: a boss room at z = 200 puts the first player at z = 185, the second at 195 and
        // the third at 205, all at y = 38.6.
        Vector3 pos = bossRoom.transform.position - Vector3.forward * 15;
        pos.y = 38.6f;

        List<PlayerInput> players = playerHandler.GetPlayers();

        MoveCameraToCheatSpot(pos);

        foreach (PlayerInput player in players)
        {
            player.transform.position = pos;
            pos += Vector3.forward * 10;
        }
    }

    void TeleportToFirstMiniboss()
    {
        // The lookup runs lazily on first use; if it found nothing, it runs again on the next
        // press.
        if (islandNameAttributers.Count == 0)
        {
            GetIslandNameAttributers();
        }
        // Index 1 is the second trigger from the lowest z.
        int firstMiniBossIndex = 1;

        if (islandNameAttributers.Count <= firstMiniBossIndex)
        {
            return;
        }

        GameObject firstRoomAttributer = islandNameAttributers[firstMiniBossIndex];
        // The null check also catches a cached trigger destroyed since the lookup, because
        // destroyed Unity objects compare equal to null.
        if(firstRoomAttributer == null)
        {
            return;
        }
        Vector3 pos = firstRoomAttributer.transform.position;
        pos.y = 38.6f;

        MoveCameraToCheatSpot(pos);

        List<PlayerInput> players = playerHandler.GetPlayers();
        foreach (PlayerInput player in players)
        {
            player.transform.position = pos;
            pos += Vector3.forward * 10;
        }
    }

    void TeleportToSecondMiniboss()
    {
        if(islandNameAttributers.Count == 0)
        {
            GetIslandNameAttributers();
        }
        int secondMiniBossIndex = 2;

        if (islandNameAttributers.Count <= secondMiniBossIndex)
        {
            return;
        }

        GameObject secondRoomAttributer = islandNameAttributers[secondMiniBossIndex];
        if (secondRoomAttributer == null)
        {
            return;
        }
        Vector3 pos = secondRoomAttributer.transform.position;
        pos.y = 38.6f;

        MoveCameraToCheatSpot(pos);

        List<PlayerInput> players = playerHandler.GetPlayers();
        foreach (PlayerInput player in players)
        {
            player.transform.position = pos;
            pos += Vector3.forward * 10;
        }
    }

    void GetIslandNameAttributers()
    {
        if (islandNameAttributers.Count == 0)
        {
            string triggerName = "IslandNameMusicTrigger";
            // FindObjectsOfType returns only active objects, so inactive triggers are not cached.
            GameObject[] allObjects = FindObjectsOfType<GameObject>();
            foreach (GameObject go in allObjects)
            {
                if (go.name == triggerName)
                {
                    islandNameAttributers.Add(go);
                }
            }

            islandNameAttributers = islandNameAttributers.OrderBy(go => go.transform.position.z).ToList();
        }
    }

    void MoveCameraToCheatSpot(Vector3 pos)
    {
        // Clearing PreviousStateIsValid makes the virtual camera cut to its target instead of
        // damping across the jump. A scene object named CMVCam must exist.
        GameObject.Find("CMVCam").GetComponent<CinemachineVirtualCamera>().PreviousStateIsValid = false;
        StartCoroutine(UnpopAfterTeleport());
    }

    public IEnumerator UnpopAfterTeleport()
    {
        // The delay lets the teleport finish before bubbles are popped; the players are moved
        // after this coroutine starts but before it resumes.
        yield return new WaitForSeconds(.1f);
        foreach (PlayerInput input in playerHandler.GetPlayers())
        {
            input.GetComponent<PlayerStats>().PopBubble();
        }
    }

    void GetSpecialRoomName()
    {

    }
}
