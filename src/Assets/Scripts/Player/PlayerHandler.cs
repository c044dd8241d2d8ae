/*
 * Sets up each player that the input manager spawns and keeps the list of joined players. On join
 * it picks the lowest free player number and dresses the cat body from parts loaded in Awake. It
 * then colours the markers and hurt particles and points a camera at the model so it renders once
 * into a per-player texture. Finally it registers the player with the camera target group,
 * PartyInfo, the controller and the UI manager. Leaving undoes only the list, target group and UI
 * steps. Other scripts use the list to swap action maps, and removing a device pauses the game
 * through the first player.
 */
using Cinemachine;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public class PlayerHandler : MonoBehaviour
{
    /// <summary>
    /// Kept in join order; index 0 is the player passed as the pausing object when a device is
    /// removed.
    /// </summary>
    private List<PlayerInput> players = new List<PlayerInput>();
    /// <summary>
    /// The weight and radius are given to every target-group member, whether it was added on join
    /// or through AddTargetGroup.
    /// </summary>
    public float playerCamWeight = 1f;
    public float playerCamRadius = 5f;
    public int maxNumbPlayers = 4;
    /// <summary>
    /// The player number chosen at each join, used for the object name, marker text, material,
    /// render texture and render layer.
    /// </summary>
    private int playerNameIndex = 1;
    PlayerInputManager inputManager;
    PlayerUIManager uiManager;
    CinemachineTargetGroup targetGroup;
    public PauseManager pausedManager;
    public LoseManager loseManager;
    Customizer customizer;
    /// <summary>
    /// Kept so that OnDestroy can unsubscribe the same delegate instance that Start added.
    /// </summary>
    System.Action<InputDevice, InputDeviceChange> deviceChange;

    /// <summary>
    /// The material and render texture with the same digit as the player number belong to that
    /// player.
    /// </summary>
    [SerializeField]
    Material player1Material, player2Material, player3Material, player4Material;

    [SerializeField]
    RenderTexture player1RT, player2RT, player3RT, player4RT;

    [SerializeField]
    Material playerOutlineMaterial;
    [SerializeField]
    float outlineColorMultiplier = 1.25f;

    [SerializeField]
    float backgroundColorMultiplier = 2f;

    /// <summary>
    /// Filled by LoadItems in Awake. earMeshes shrinks by one entry on each join.
    /// </summary>
    [Header("Character Customization")]
    Material whiskerMat;
    List<Material> eyeMats = new List<Material>();
    List<Mesh> headMeshes = new List<Mesh>();
    List<Mesh> earMeshes = new List<Mesh>();
    List<Mesh> tailMeshes = new List<Mesh>();
    GameObject head, ears, tail, accessory1, accessory2;
    public List<Accessory> accessories1 = new List<Accessory>();
    public List<Accessory> accessories2 = new List<Accessory>();
    bool cheatMode = false;

    public AK.Wwise.Event _Ak_Event_UI_Join_Play;
    public AK.Wwise.Event _Ak_Event_UI_Leave_Play;

    /// <summary>
    /// One accessory prefab's shared mesh and its materials. It is built in LoadItems, recorded in
    /// the customizer's inUse list and stored on PlayerStats.
    /// </summary>
    [System.Serializable]
    public struct Accessory
    {
        public Mesh mesh;
        public List<Material> mats;
    }

    /// <summary>
    /// Runs before Start subscribes to join events, so the part lists are full before any player is
    /// dressed.
    /// </summary>
    private void Awake()
    {
        LoadItems();
        whiskerMat = Resources.Load<Material>("CatGenerator_v1/Materials/cat_01_whiskers");
    }

    private void Start()
    {
        inputManager = GetComponent<PlayerInputManager>();
        uiManager = GetComponent<PlayerUIManager>();
        targetGroup = GetComponent<CinemachineTargetGroup>();
        customizer = FindObjectOfType<Customizer>();

        inputManager.onPlayerJoined += OnPlayerJoined;
        inputManager.onPlayerLeft += OnPlayerLeft;

        // The lambda is stored in deviceChange and subscribed in the same expression.
        InputSystem.onDeviceChange += deviceChange =
        (device, change) =>
        {
            switch (change)
            {
                case InputDeviceChange.Removed:
                    //find if user is paused
                    PauseManager checker = FindObjectOfType<PauseManager>();
                    // Pauses only when there is a player to pass as the pausing object and the
                    // game is not already paused.
                    if (checker != null && players.Count > 0 && !PauseManager.isPaused)
                    {
                        checker.TogglePause(players[0].gameObject);
                    }

                    break;
            }
        };

        //reset PartyInfo for this overworld
        PartyInfo.instance.Reset();
    }

    void Update()
    {

    }

    void OnPlayerJoined(PlayerInput playerInput)
    {
        // Searched again in case Start found no Customizer. Without one, accessories are picked
        // without checking for duplicates.
        if (!customizer)
        {
            customizer = FindObjectOfType<Customizer>();
        }

        _Ak_Event_UI_Join_Play.Post(this.gameObject);

        GameObject playerBody = playerInput.transform.Find("PlayerBody").gameObject;
        // The lowest number that no player in the game holds, so a player who left frees theirs
        playerNameIndex = 1;
        while (players.Exists(p => p.name == "Player" + playerNameIndex)) playerNameIndex++;
        playerInput.transform.position = this.transform.position;
        playerInput.transform.gameObject.name = "Player" + playerNameIndex;

        // These are fixed child indices of PlayerBody: 1 head, 2 ears, 3 tail, 6 and 7 the
        // accessory slots. Reordering the prefab's children changes which parts get which meshes.
        head = playerBody.transform.GetChild(1).gameObject;
        ears = playerBody.transform.GetChild(2).gameObject;
        tail = playerBody.transform.GetChild(3).gameObject;
        accessory1 = playerBody.transform.GetChild(6).gameObject;
        accessory2 = playerBody.transform.GetChild(7).gameObject;

        Material characterMaterial = player1Material;
        RenderTexture currRender = player1RT;

        int earID = -1;
        int eyeMatID = -1;

        // Head, tail, eyes, material and texture are fixed per player number. The ear is random
        // and is removed from the list afterwards, so no later join on this handler can draw the
        // same ear; the six loaded ears leave two after four joins.
        switch (playerNameIndex)
        {
            case 1:
                characterMaterial = player1Material;
                currRender = player1RT;

                head.GetComponent<MeshFilter>().mesh = headMeshes[1];
                tail.GetComponent<MeshFilter>().mesh = tailMeshes[2];

                eyeMatID = 1;
                earID = UnityEngine.Random.Range(0, earMeshes.Count);

                ears.GetComponent<MeshFilter>().mesh = earMeshes[earID];
                earMeshes.Remove(earMeshes[earID]);

                break;
            case 2:
                characterMaterial = player2Material;
                currRender = player2RT;

                head.GetComponent<MeshFilter>().mesh = headMeshes[3];
                tail.GetComponent<MeshFilter>().mesh = tailMeshes[1];

                eyeMatID = 3;
                earID = UnityEngine.Random.Range(0, earMeshes.Count);

                ears.GetComponent<MeshFilter>().mesh = earMeshes[earID];
                earMeshes.Remove(earMeshes[earID]);

                break;
            case 3:
                characterMaterial = player3Material;
                currRender = player3RT;

                head.GetComponent<MeshFilter>().mesh = headMeshes[0];
                tail.GetComponent<MeshFilter>().mesh = tailMeshes[3];

                eyeMatID = 2;
                earID = UnityEngine.Random.Range(0, earMeshes.Count);

                ears.GetComponent<MeshFilter>().mesh = earMeshes[earID];
                earMeshes.Remove(earMeshes[earID]);

                break;
            case 4:
                characterMaterial = player4Material;
                currRender = player4RT;

                head.GetComponent<MeshFilter>().mesh = headMeshes[2];
                tail.GetComponent<MeshFilter>().mesh = tailMeshes[0];

                eyeMatID = 0;
                earID = UnityEngine.Random.Range(0, earMeshes.Count);

                ears.GetComponent<MeshFilter>().mesh = earMeshes[earID];
                earMeshes.Remove(earMeshes[earID]);

                break;
        }

        // MainModule is a struct, but setting startColor on it still updates the particle system.
        var hurtParticle = playerInput.GetComponent<PlayerStats>()._GetHurtParticleSystem().main;
        hurtParticle.startColor = characterMaterial.color;

        // Per-player copies: the body material, and an outline tinted 1.25 times the colour. For
        // example, (0.8,0.4,0.2,1) becomes (1,0.5,0.25,1.25), since alpha is scaled too.
        Material matToChange = new Material(characterMaterial);

        Material matToChangeOutline = new Material(playerOutlineMaterial);
        matToChangeOutline.SetColor("_OutlineColor", characterMaterial.color * outlineColorMultiplier);

        // Slot order is outline then body. Every renderer other than CatBase and the head gets its
        // own array built from this list.
        List<Material> defaultArr = new List<Material>();
        defaultArr.Add(matToChangeOutline);
        defaultArr.Add(matToChange);

        Renderer[] renderers = playerBody.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            if (rend.gameObject.name == "CatBase")
            {
                // CatBase gets the player material asset itself rather than the copy.
                rend.material = characterMaterial;
            }
            else if(rend.gameObject == head)
            {
                // Head slots are, in order, whiskers, this player's eyes, outline and body.
                List<Material> headMats = new List<Material>();
                headMats.Add(whiskerMat);
                headMats.Add(eyeMats[eyeMatID]);
                headMats.Add(matToChangeOutline);
                headMats.Add(matToChange);
                rend.materials = headMats.ToArray();
            }
            else
            {
                rend.materials = defaultArr.ToArray();
            }
        }


        //PLAYER MARKERTS AND IDENTIFIERS
        GameObject infoMarker = playerInput.transform.Find("InfoMarker").gameObject;
        if (infoMarker)
        {
            // Marker text and images take the player colour at 0.75 alpha, and the text reads like
            // "P2".
            var markerText = infoMarker.GetComponentInChildren<TextMeshProUGUI>();

            markerText.color = characterMaterial.color;
            markerText.alpha = 0.75f;
            markerText.text = "P" + playerNameIndex;

            var markerColor = characterMaterial.color;
            markerColor.a = 0.75f;

            foreach (var image in infoMarker.GetComponentsInChildren<Image>())
            {
                image.color = markerColor;
            }
        }

        playerInput.transform.Find("InfoMarker/DownIcon").gameObject.SetActive(false);

        GameObject ringMarker = playerInput.transform.Find("RingMarker").gameObject;
        if (ringMarker)
        {
            var ringColor = characterMaterial.color;
            ringColor.a = 0.75f;

            ringMarker.GetComponentInChildren<Image>().color = ringColor;
        }

        //player renderering 
        playerInput.transform.GetComponentInChildren<Camera>().enabled = true;
        // The colour is divided component-wise, alpha included, so (1,0.5,0,1) becomes
        // (0.5,0.25,0,0.5).
        playerInput.transform.GetComponentInChildren<Camera>().backgroundColor = characterMaterial.color / backgroundColorMultiplier;
        playerInput.transform.GetComponentInChildren<Camera>().targetTexture = currRender;

        // The XOR flips this player's model-layer bit in the camera's culling mask; for example,
        // layer 9 flips the bit worth 512.
        playerInput.transform.GetComponentInChildren<Camera>().cullingMask ^= 1 << LayerMask.NameToLayer("P" + playerNameIndex + "ModelRender");

        playerBody.layer = LayerMask.NameToLayer("P" + playerNameIndex + "ModelRender");

        // Only the body and its direct children move to the player's layer; deeper descendants
        // keep their own layers.
        for (int i = 0; i < playerBody.transform.childCount; i++)
        {
            playerBody.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("P" + playerNameIndex + "ModelRender");
        }

        // Draws again until the customizer reports the accessory unused, then records it so later
        // players draw different ones. With no customizer, repeats are possible.
        int accessory1Index = UnityEngine.Random.Range(0, accessories1.Count);
        if (customizer)
        {
            while (customizer.inUse.Contains(accessories1[accessory1Index]))
            {
                accessory1Index = UnityEngine.Random.Range(0, accessories1.Count);
            }
        }

        accessory1.GetComponent<MeshFilter>().mesh = accessories1[accessory1Index].mesh;
        accessory1.GetComponent<Renderer>().materials = accessories1[accessory1Index].mats.ToArray();
        if (customizer)
        {
            customizer.inUse.Add(accessories1[accessory1Index]);
        }

        playerInput.GetComponent<PlayerStats>().acc1 = accessories1[accessory1Index];

        int accessory2Index = UnityEngine.Random.Range(0, accessories2.Count);
        if (customizer)
        {
            while (customizer.inUse.Contains(accessories2[accessory2Index]))
            {
                accessory2Index = UnityEngine.Random.Range(0, accessories2.Count);
            }
        }

        accessory2.GetComponent<MeshFilter>().mesh = accessories2[accessory2Index].mesh;
        accessory2.GetComponent<Renderer>().materials = accessories2[accessory2Index].mats.ToArray();

        if (customizer)
        {
            customizer.inUse.Add(accessories2[accessory2Index]);
        }

        playerInput.GetComponent<PlayerStats>().acc2 = accessories2[accessory2Index];

        playerNameIndex++;

        // Adds the player to the shared camera framing.
        targetGroup.AddMember(playerInput.transform, playerCamWeight, playerCamRadius);

        // PartyInfo counts players with its own running number, reset in Start, which is kept
        // separately from the name number chosen above.
        PartyInfo.instance.numPlayers++;
        PartyInfo.instance.players.Add(new PlayerInfo
            (PartyInfo.instance.numPlayers, playerInput.gameObject));
        PartyInfo.instance.AddEventText("Player " + PartyInfo.instance.numPlayers.ToString() + " joined");

        PlayerController pc = playerInput.GetComponent<PlayerController>();
        if (pc != null)
        {
            pc.playerColor = characterMaterial.color;
            pc.pauseMenu = pausedManager.gameObject;
            pc.LoseScreen = loseManager.gameObject;
            pc.PlayerInfoRef = PartyInfo.instance.GetPlayerInfoByNumber(PartyInfo.instance.numPlayers);
        }
        players.Add(playerInput);
        uiManager.AssignUI(playerInput);

        // A single manual render puts the model into the texture. Disabling the camera afterwards
        // stops it rendering every frame; RenderImages repeats this step later.
        playerInput.transform.GetComponentInChildren<Camera>().Render();
        playerInput.transform.GetComponentInChildren<Camera>().enabled = false;
    }

    /// <summary>
    /// PartyInfo, the ear list and the customizer's inUse list are left as they are here.
    /// </summary>
    void OnPlayerLeft(PlayerInput playerInput)
    {
        _Ak_Event_UI_Leave_Play.Post(this.gameObject);


        players.Remove(playerInput);
        targetGroup.RemoveMember(playerInput.transform);
        uiManager.UnassignUI(playerInput);
    }

    public void OnDisable()
    {
    }

    private void OnDestroy()
    {
        InputSystem.onDeviceChange -= deviceChange;
    }

    public void AddTargetGroup(GameObject objectToAdd)
    {
        targetGroup.AddMember(objectToAdd.transform, playerCamWeight, playerCamRadius);
    }

    /// <summary>
    /// Join code picks heads, tails and eyes by index 0 to 3, so the order of these loads decides
    /// each player's look. Every prefab in the two accessory folders must have a MeshFilter and a
    /// MeshRenderer.
    /// </summary>
    void LoadItems()
    {
        eyeMats.Add(Resources.Load<Material>("CatGenerator_v1/Materials/cat_01_eyes"));
        eyeMats.Add(Resources.Load<Material>("CatGenerator_v1/Materials/cat_02_eyes"));
        eyeMats.Add(Resources.Load<Material>("CatGenerator_v1/Materials/cat_03_eyes"));
        eyeMats.Add(Resources.Load<Material>("CatGenerator_v1/Materials/cat_04_eyes"));

        headMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/02_01_01").GetComponent<MeshFilter>().sharedMesh);
        headMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/02_02_01").GetComponent<MeshFilter>().sharedMesh);
        headMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/02_03_01").GetComponent<MeshFilter>().sharedMesh);
        headMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/02_04_01").GetComponent<MeshFilter>().sharedMesh);

        earMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/01_01_01").GetComponent<MeshFilter>().sharedMesh);
        earMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/01_02_01").GetComponent<MeshFilter>().sharedMesh);
        earMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/01_03_01").GetComponent<MeshFilter>().sharedMesh);
        earMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/01_04_01").GetComponent<MeshFilter>().sharedMesh);
        earMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/01_05_01").GetComponent<MeshFilter>().sharedMesh);
        earMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/01_06_01").GetComponent<MeshFilter>().sharedMesh);

        tailMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/03_01_01").GetComponent<MeshFilter>().sharedMesh);
        tailMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/03_02_01").GetComponent<MeshFilter>().sharedMesh);
        tailMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/03_03_01").GetComponent<MeshFilter>().sharedMesh);
        tailMeshes.Add(Resources.Load<GameObject>("CatGeneratorv0.2/Output/Parts/03_04_01").GetComponent<MeshFilter>().sharedMesh);

        GameObject[] accs1 = Resources.LoadAll<GameObject>("CatGeneratorv0.2/Output/Parts/Accessories Slot 1");
        foreach (GameObject item in accs1)
        {
            Accessory tempAcc;
            tempAcc.mesh = item.GetComponent<MeshFilter>().sharedMesh;

            tempAcc.mats = new List<Material>();
            foreach (Material material in item.GetComponent<MeshRenderer>().sharedMaterials)
            {
                tempAcc.mats.Add(material);
            }

            accessories1.Add(tempAcc);
        }

        GameObject[] accs2 = Resources.LoadAll<GameObject>("CatGeneratorv0.2/Output/Parts/Accessories Slot 2");
        foreach (GameObject item in accs2)
        {
            Accessory tempAcc;
            tempAcc.mesh = item.GetComponent<MeshFilter>().sharedMesh;

            tempAcc.mats = new List<Material>();
            foreach (Material material in item.GetComponent<MeshRenderer>().sharedMaterials)
            {
                tempAcc.mats.Add(material);
            }

            accessories2.Add(tempAcc);
        }

    }

    /// <summary>
    /// Re-renders a player's model into their texture. Numbers outside 1 to 4 fall back to the
    /// player 1 material and texture.
    /// </summary>
    public void RenderImages(int playerNum)
    {
        Material characterMaterial;
        RenderTexture currRender;

        switch (playerNum)
        {
            case 1:
                characterMaterial = player1Material;
                currRender = player1RT;
                break;
            case 2:
                characterMaterial = player2Material;
                currRender = player2RT;
                break;
            case 3:
                characterMaterial = player3Material;
                currRender = player3RT;
                break;
            case 4:
                characterMaterial = player4Material;
                currRender = player4RT;
                break;
            default:
                characterMaterial = player1Material;
                currRender = player1RT;
                break;
        }

        // The player is looked up by PartyInfo number, while the colour set is picked by the same
        // value used as a slot number.
        var player = PartyInfo.instance.GetPlayerInfoByNumber(playerNum).obj;

        player.GetComponentInChildren<Camera>().enabled = true;
        player.GetComponentInChildren<Camera>().backgroundColor = characterMaterial.color / backgroundColorMultiplier;
        player.GetComponentInChildren<Camera>().targetTexture = currRender;
        player.GetComponentInChildren<Camera>().Render();
        player.GetComponentInChildren<Camera>().enabled = false;
    }

    public List<PlayerInput> GetPlayers()
    {
        return players;
    }

    public void SetPlayersNormalInput()
    {
        foreach (PlayerInput p in players)
        {
            p.SwitchCurrentActionMap("Player");
        }
    }

    public void SetPlayersMenuInput()
    {
        foreach (PlayerInput p in players)
        {
            p.SwitchCurrentActionMap("UI");
            // Each player's UI event system starts on the pause menu's resume button.
            p.GetComponentInChildren<MultiplayerEventSystem>().firstSelectedGameObject = pausedManager.pauseResume;
        }
    }

    /// <summary>
    /// Lines the players up 10 units apart along +z, starting from a fixed point.
    /// </summary>
    void TeleportToBoss()
    {
        Vector3 offset = new Vector3(150, 38.6f, 900);
        foreach (PlayerInput p in players)
        {
            p.transform.position = offset;
            offset += Vector3.forward * 10;
        }
    }

}
