/*
 * A serializable highscore table in which playerName[i] and playerScore[i] form one row.
 */
using System.Collections.Generic;

[System.Serializable]
public class HighscoreData
{
    public List<string> playerName = new List<string>();
    public List<float> playerScore = new List<float>();
}
