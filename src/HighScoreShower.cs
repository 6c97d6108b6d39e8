/*
 * Writes the ranked highscore rows from GameManager into Text components on the children of
 * displayer, one row per child.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HighScoreShower : MonoBehaviour {


    public Transform displayer;
    private GameManager gameManager;

	// Use this for initialization
	void Start () {
        InitVars();
	}

    void InitVars()
    {
        gameManager = GameObject.Find("SceneChanger").GetComponent<GameManager>();
    }

    /// <summary>
    /// Row i goes to child i with a rank prefix, for example "1. name - 500"; displayer needs at
    /// least as many children as there are rows.
    /// </summary>
    public void UpdateScores()
    {
        List<string> scores = gameManager.LoadHighscores();
        for (int i = 0; i < scores.Count; i++)
        {
            string scoreText = (i + 1).ToString() + ". ";
            scoreText += scores[i];
            Text scoreCompo = displayer.GetChild(i).GetComponent<Text>();
            scoreCompo.text = scoreText;
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
