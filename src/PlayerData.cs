using System.Collections.Generic;

/// <summary>
/// The saved list of player names (player.dat) and the last one played.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public List<string> playerList = new List<string>();
    public string lastPlayer;
}
