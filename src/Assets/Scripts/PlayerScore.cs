/*
 * Holds a player's score and reports it through a static event. Start sends the starting total.
 * updateScore adds an amount and sends the new total along with that amount. For a positive gain
 * it also spawns a floating "+amount" label tinted with the player's colour.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScore : MonoBehaviour
{
    public class PlayerUpdateScoreArgs : EventArgs
    {
        public string PlayerName { get; set; }
        public int additionScore { get; set; }
        public int Score { get; set; }
    }

    /// <summary>
    /// Static, so one subscription hears every PlayerScore instance, and the sender tells which
    /// player changed.
    /// </summary>
    public static event EventHandler<PlayerUpdateScoreArgs> OnScoreUpdate;

    [SerializeField]
    private int playerscore = 100;
    [SerializeField]
    private GameObject scorePrefab;
    // Start is called before the first frame update


    public int playerScore {
        get { return playerscore; }
        set { playerscore = value; }
    }

    void Start()
    {
        PlayerUpdateScoreArgs args = new PlayerUpdateScoreArgs();
        args.PlayerName = name;
        args.Score = playerScore;
        // On this first report the addition equals the whole starting score, for example 100 with
        // the default value.
        args.additionScore = playerscore;
        OnScoreUpdate?.Invoke(this, args);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void updateScore(int amount)
    {
        playerScore += amount;

        PlayerUpdateScoreArgs args = new PlayerUpdateScoreArgs();
        args.PlayerName = name;
        args.Score = playerScore;
        args.additionScore = amount;
        OnScoreUpdate?.Invoke(this, args);

        // Visually show gains with a little + for fun
        if (scorePrefab != null && amount > 0)
        {
            GameObject scoreObj = Instantiate(scorePrefab);
            scoreObj.transform.position = transform.position;
            scoreObj.transform.position += Vector3.right * 2 + Vector3.up * 0.5f;
            scoreObj.GetComponentInChildren<TMP_Text>().SetText("+" + amount);
            // Finds a child named CatBase under the first child Renderer, and uses its material
            // colour for the label.
            Transform catBase = GetComponentInChildren<Renderer>().gameObject.transform.Find("CatBase");
            scoreObj.GetComponentInChildren<TMP_Text>().color = catBase.GetComponent<Renderer>().material.color;
            
        }
    }
}
