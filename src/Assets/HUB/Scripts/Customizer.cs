/*
 * Rerolls a player's two accessories at random when they interact, skipping any accessory listed
 * in the shared inUse list. Each pick comes from PlayerHandler's accessories1 or accessories2
 * list. It is applied as mesh and materials to a body slot and swapped into the player's
 * PlayerStats. The player's preview images are then re-rendered for their party number.
 */
using System.Collections.Generic;
using UnityEngine;
using static PlayerHandler;

public class Customizer : InteractableObjectBase
{
    PlayerHandler playerHandler;
    public List<PlayerHandler.Accessory> inUse = new List<PlayerHandler.Accessory>();
    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        playerHandler = FindObjectOfType<PlayerHandler>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public override void OnObjectInteracted(GameObject player)
    {
        base.OnObjectInteracted(player);
        GameObject body = player.transform.Find("PlayerBody").gameObject;
        // Children 6 and 7 of PlayerBody are taken as the two accessory slots, so the body
        // hierarchy must keep them at those indices.
        GameObject acc1 = body.transform.GetChild(6).gameObject;
        GameObject acc2 = body.transform.GetChild(7).gameObject;

        int accessory1Index = Random.Range(0, playerHandler.accessories1.Count);
        // Redraws until the pick is not in inUse. The player's own current acc1, if listed, is
        // still in the list at this point, so it is excluded too.
        while(inUse.Contains(playerHandler.accessories1[accessory1Index]))
        {
            accessory1Index = Random.Range(0, playerHandler.accessories1.Count);
        }
        acc1.GetComponent<MeshFilter>().mesh = playerHandler.accessories1[accessory1Index].mesh;
        acc1.GetComponent<Renderer>().materials = playerHandler.accessories1[accessory1Index].mats.ToArray();
        // The old accessory is released only after the new one is chosen, and then the new one is
        // claimed in its place.
        inUse.Remove(player.GetComponent<PlayerStats>().acc1);
        player.GetComponent<PlayerStats>().acc1 = playerHandler.accessories1[accessory1Index];
        inUse.Add(playerHandler.accessories1[accessory1Index]);

        int accessory2Index = Random.Range(0, playerHandler.accessories2.Count);
        while (inUse.Contains(playerHandler.accessories2[accessory2Index]))
        {
            accessory2Index = Random.Range(0, playerHandler.accessories2.Count);
        }
        acc2.GetComponent<MeshFilter>().mesh = playerHandler.accessories2[accessory2Index].mesh;
        acc2.GetComponent<Renderer>().materials = playerHandler.accessories2[accessory2Index].mats.ToArray();
        inUse.Remove(player.GetComponent<PlayerStats>().acc2);
        player.GetComponent<PlayerStats>().acc2 = playerHandler.accessories2[accessory2Index];
        inUse.Add(playerHandler.accessories2[accessory2Index]);

        playerHandler.RenderImages(PartyInfo.instance.GetPlayerInfoByObject(player).playerNum);
    }
}
