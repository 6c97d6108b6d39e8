/*
 * Holds the active player's settings and progress in memory, saves them as binary-serialized files
 * under the user's application data folder, and drives stage selection, upgrade checks, background
 * music and screen mode. Start runs InitVars, which must find the audio components and compute the
 * windowed size before loading the profile, because loading a player immediately pushes its
 * settings to the music control and the fullscreen logic. A profile index, player.dat, lists
 * player names and the last player; each player has a separate .sav file whose fields mirror the
 * public properties one for one in LoadPlayerData and SavePlayerData. A separate highscore file
 * keeps a ranked top-five table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Assigned in InitVars, so it stays null until this component's Start has run.
    /// </summary>
    public static GameManager Instance;

    /// <summary>
    /// The same List object is handed to PlayerData by UpdatePlayerData, so any change here is
    /// exactly what gets written to player.dat.
    /// </summary>
    public List<string> playerList { get; set; }
    /// <summary>
    /// Set by LoadPlayerData; SaveCurrentPlayerData uses it to choose which .sav file to write.
    /// </summary>
    public string lastPlayer { get; set; }

    public bool sfx { get; set; }
    public bool music { get; set; }
    public bool fullscreen { get; set; }
    public bool tutorial { get; set; }
    public int sfxVolume { get; set; }
    public int musicVolume { get; set; }
    /// <summary>
    /// 1-based; the code indexes levelAvailable, minRandomLevel and the upgrade cost rows with
    /// chapterIndex - 1.
    /// </summary>
    public int chapterIndex { get; set; }
    public int stageIndex { get; set; }
    public bool relaxed { get; set; }
    /// <summary>
    /// Compared index by index against each upgrade cost row in hasEligibleUpgrade; ReplayGame
    /// resets it to five zeros.
    /// </summary>
    public float[] elements { get; set; }
    public bool openingMovie { get; set; }
    public bool endingMovie { get; set; }
    public bool gameFinished { get; set; }
    public bool chapterVoice { get; set; }
    public bool relaxedSaved { get; set; }
    public float score { get; set; }
    /// <summary>
    /// Completion flags for the current chapter's upgrades; ProgressChapter and ReplayGame reset it
    /// to four false entries.
    /// </summary>
    public bool[] upgrade { get; set; }
    public List<int> unlockedChip { get; set; }
    /// <summary>
    /// IDs of hints already shown to this player, saved with the profile and kept sorted by
    /// AddDisplayedHint.
    /// </summary>
    public List<int> displayedHint { get; set; }
    public string lastUpgrade { get; set; }
    public int lastBG { get; set; }
   
    /// <summary>
    /// Index of the last clip returned by GetRandomGameplayBGM, so the next pick differs when more
    /// than one clip exists.
    /// </summary>
    private int lastgameplayBGMIndex;
    /// <summary>
    /// Level number served last, so a random pick never repeats it twice in a row.
    /// </summary>
    private int lastLevelIndex;

    /// <summary>
    /// Per chapter (index chapterIndex - 1), the highest level number with an authored level;
    /// stages beyond it get a random level.
    /// </summary>
    public int[] levelAvailable;
    /// <summary>
    /// Per chapter, the lowest level number eligible for random picks once stageIndex passes
    /// levelAvailable.
    /// </summary>
    public int[] minRandomLevel;
    public List<AudioClip> availableGameplayAudio;
    public string stageText;
    public int chapterCount;
    /// <summary>
    /// Number of upgrades per chapter, which is also how many consecutive upgradeCosts rows belong
    /// to one chapter.
    /// </summary>
    public int upgradeCount;

    public TextAsset upgradeCostText;
    /// <summary>
    /// One row per line of upgradeCostText; each row lists element costs in the same order as
    /// elements.
    /// </summary>
    private List<List<float>> upgradeCosts;

    /// <summary>
    /// Folder for player.dat, the .sav files and highscore.dat; set in LoadPlayerProfile, so every
    /// file method depends on that having run.
    /// </summary>
    private string dataPath;

    /// <summary>
    /// Windowed resolution used when leaving fullscreen: 75% of the monitor's current resolution.
    /// </summary>
    private Vector2 optimalScreenSize;

    private AudioSource globalBGMPlayer;
    private BGMControl globalBGMControl;

    // Use this for initialization
    void Start () {
        InitVars();
    }

    /// <summary>
    /// Order matters: the music components must be found before LoadPlayerProfile, since loading a
    /// player calls ChangeBGMMute and ChangeBGMVolume; SetOptimalScreenSize must run before
    /// ChangeFullscreen reads optimalScreenSize; InitHighscore needs the dataPath set by
    /// LoadPlayerProfile.
    /// </summary>
    void InitVars()
    {
        print("Initializing");
        GameManager.Instance = this;
        // Defaults kept when no saved player exists; LoadPlayerData overwrites all of them from
        // the .sav file.
        chapterIndex = 1;
        music = true; sfx = true;
        musicVolume = 5; sfxVolume = 5;
        lastgameplayBGMIndex = 0;
        lastLevelIndex = stageIndex;
        availableGameplayAudio = new List<AudioClip>();
        LoadStageMusics();
        globalBGMPlayer = GetComponentInChildren<AudioSource>();
        globalBGMControl = globalBGMPlayer.GetComponent<BGMControl>();
        SetOptimalScreenSize();
        LoadPlayerProfile();
        InitUpgradeCosts();
        InitHighscore();
        
    }

    /// <summary>
    /// Only the text after the first '|' of each line is parsed, split on commas; for example, a
    /// line whose part after '|' is "10,0,5" yields the row [10, 0, 5]. TrimEnd drops trailing
    /// newlines so no empty last row is created, and a line without '|' or with a non-numeric cost
    /// throws.
    /// </summary>
    void InitUpgradeCosts()
    {
        upgradeCosts = new List<List<float>>();
        string[] costs = upgradeCostText.text.TrimEnd().Split("\n"[0]);
        for(int i = 0; i < costs.Length; i++)
        {
            List<float> tempCosts = new List<float>();
            string[] elementCosts = costs[i].Split("|"[0])[1].Split(","[0]);
            for(int j = 0; j < elementCosts.Length; j++)
            {
                tempCosts.Add(float.Parse(elementCosts[j]));
            }
            upgradeCosts.Add(tempCosts);
        }
        printCosts();
    }

    /// <summary>
    /// Logs each row as "index = c1,c2,...," so the parsed table can be checked in the console.
    /// </summary>
    void printCosts()
    {
        string debug = string.Empty;
        debug += "Upgrade Costs:\n";
        for(int i = 0; i < upgradeCosts.Count; i++)
        {
            List<float> tempcosts = upgradeCosts[i];
            debug += i + " = ";
            for(int j = 0; j < tempcosts.Count; j++)
            {
                debug += tempcosts[j] + ",";
            }
            debug += "\n";
        }
        print(debug);
    }

    

    public void SetOptimalScreenSize()
    {
        print("Screen Size = " + Screen.width + "," + Screen.height);
        // Uses the monitor resolution (Screen.currentResolution) rather than the window size; for
        // a 1920x1080 display the result is 1440x810.
        Vector2 optimalScreen = new Vector2(0.75f * Screen.currentResolution.width,
                                            0.75f * Screen.currentResolution.height);
        print(Screen.currentResolution);
        print("Optimal Screen (float) : " + optimalScreen);
        print("Optimal Screen (int) : " + (int)optimalScreen.x + "," + (int)optimalScreen.y);
        optimalScreenSize = optimalScreen;
    }

    /// <summary>
    /// True only when both dimensions are at least those of 'than'; equal sizes count as greater.
    /// </summary>
    bool IsScreenGreater(Vector2 checking, Vector2 than)
    {
        if(checking.x < than.x)
        {
            return false;
        }
        if(checking.y < than.y)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads BGM/MainGame0, MainGame1, and so on from Resources until the first index that fails to
    /// load, so clips must be numbered without gaps from 0.
    /// </summary>
    public void LoadStageMusics()
    {
        int i = 0;
        AudioClip ac = Resources.Load("BGM/MainGame" + i.ToString()) as AudioClip;
        while (ac != null)
        {
            availableGameplayAudio.Add(ac);
            i++;
            ac = Resources.Load("BGM/MainGame" + i.ToString()) as AudioClip;
        }
    }

    /// <summary>
    /// Once every upgrade of the chapter is done, it either advances to the next chapter or, in the
    /// final chapter with endingMovie set, resets for a replay; it then picks the level for the
    /// current stage and stores that level's text in stageText.
    /// </summary>
    public void LoadStageDesign()
    {
        if (IsAllUpgradeFinished())
        {
            // In the last chapter without endingMovie set, nothing changes and a level of the
            // current chapter is loaded again.
            if (chapterIndex >= chapterCount)
            {
                if (endingMovie)
                {
                    ReplayGame();
                }
            }
            else
            {
                ProgressChapter();
            }
            
        }

        int levelIndex = stageIndex;

        int chapterI = chapterIndex - 1;
        // Stages up to levelAvailable load the level with the same number; beyond it a random
        // level in [minRandomLevel, levelAvailable] is chosen. Example: levelAvailable 10,
        // minRandomLevel 4 and stage 12 give a level from 4 to 10; the +1 is there because
        // Random.Range's integer upper bound is exclusive.
        if(stageIndex > levelAvailable[chapterI])
        {
            levelIndex = Random.Range(minRandomLevel[chapterI], levelAvailable[chapterI] + 1);
            // Rerolls until the pick differs from the previous level.
            while (levelIndex == lastLevelIndex)
            {
                levelIndex = Random.Range(minRandomLevel[chapterI], levelAvailable[chapterI] + 1);
            }
        }
        lastLevelIndex = levelIndex;

        string levelPathName = chapterIndex + "-" + levelIndex;
        // Chapter 2, level 5 gives the resource path "Levels/2/2-5".
        string levelPath = "Levels/" + chapterIndex + "/" + levelPathName;
        TextAsset loader = (TextAsset)Resources.Load(levelPath);
        stageText = loader.text;
    }

    /// <summary>
    /// Moves to stage 1 of the next chapter, clears the four upgrade flags and the voice flag, and
    /// saves to the active profile at once.
    /// </summary>
    void ProgressChapter()
    {
        print("To the next chapter");
        chapterIndex++;
        stageIndex = 1;
        chapterVoice = false;
        upgrade = new bool[4];
        SaveCurrentPlayerData();
    }

    /// <summary>
    /// Resets progress to chapter 1 and sets gameFinished; unlike ProgressChapter it does not save,
    /// so the reset is written only when the profile is saved later.
    /// </summary>
    void ReplayGame()
    {
        print("Game Finished, replay the game");
        chapterIndex = 1;
        stageIndex = 1;
        elements = new float[5];
        endingMovie = false;
        gameFinished = true;
        chapterVoice = false;
        score = 0;
        upgrade = new bool[4];
        unlockedChip = new List<int>();
        displayedHint = new List<int>();
    }

    /// <summary>
    /// Builds dataPath under ApplicationData, with one folder level fewer on macOS, and creates it
    /// if needed. It then reads player.dat, or creates an empty one, and loads the last player when
    /// any profiles exist.
    /// </summary>
    public void LoadPlayerProfile()
    {
        dataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        
        string gameName = Application.productName;
        // The product name becomes a folder name, so each ':' is replaced with " -".
        if(gameName.Contains(":")){
            gameName = gameName.Replace(":", " -");
        }
        
        // This path is only logged; the folder actually used is the one built into dataPath below.
        string pathLib = "~/Library/Application Support/Dalvetra/Duskless";
        print("Path is = " + pathLib);
        print("Path to Library = " + pathLib.Split("Library"[0])[0]);
        
        if(Application.platform == RuntimePlatform.OSXPlayer)
        {
            dataPath = Path.Combine(dataPath, "DalvetraEntertainment");
            dataPath = Path.Combine(dataPath, gameName);
        }else{
            dataPath = Path.Combine(dataPath, "DalvetraEntertainment");
            dataPath = Path.Combine(dataPath, "e-CalbeVo");
            dataPath = Path.Combine(dataPath, gameName);
        }
        
        if (!Directory.Exists(dataPath)){
            Directory.CreateDirectory(dataPath);
        }
        string filePathPlayer = Path.Combine(dataPath, "player.dat");

        FileStream fs;
        PlayerData dataPlayer;
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        // Load the player data
        if (File.Exists(filePathPlayer))
        {
            fs = File.OpenRead(filePathPlayer);
            dataPlayer = (PlayerData)formatter.Deserialize(fs);
            fs.Close();
        }else{
            // On first run an empty PlayerData is written so later reads find a file.
            fs = File.Create(filePathPlayer);
            dataPlayer = new PlayerData();
            formatter.Serialize(fs, dataPlayer);
            fs.Close();
        }

        playerList = dataPlayer.playerList;
        lastPlayer = dataPlayer.lastPlayer;
        // With no profiles nothing is loaded and the InitVars defaults stay in effect.
        if(playerList.Count > 0){
            LoadPlayerData(lastPlayer);
        }
        print(Application.productName);
    }

    /// <summary>
    /// An empty name is replaced by the second line of Texts/GameTexts. An existing name is
    /// returned as is, without touching its save. Otherwise a default GameData is written to
    /// "&lt;name&gt;.sav" and player.dat is rewritten; the new player is not made active.
    /// </summary>
    public string AddPlayer(string pname)
    {
        if(pname == string.Empty){
            TextAsset loader = Resources.Load("Texts/GameTexts") as TextAsset;
            string blankName = loader.text.Split("\n"[0])[1].Trim();
            print("Blank name is " + blankName);
            pname = blankName;
        }
        if(playerList.Contains(pname)){
            return pname;
        }
        string filePathPlayer = Path.Combine(dataPath, pname + ".sav");
        playerList.Add(pname);
        FileStream fs;
        GameData data = new GameData();
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        print("Player data Path is " + filePathPlayer);
        if(File.Exists(filePathPlayer)){
            fs = File.OpenWrite(filePathPlayer);
        }else{
            fs = File.Create(filePathPlayer);
        }
        formatter.Serialize(fs, data);
        fs.Close();
        UpdatePlayerData();
        
        print("NEw Player Name is " + pname);

        return pname;
    }

    /// <summary>
    /// Stores the options and applies each one to screen and audio; nothing is saved here, so
    /// SavePlayerData must be called separately.
    /// </summary>
    public void ChangePlayerOption(bool sfxV, bool musicV, bool fullV, bool tutV, int sfxVol, int mscVol)
    {

        sfx = sfxV; music = musicV; fullscreen = fullV; tutorial = tutV; sfxVolume = sfxVol; musicVolume = mscVol;
        ChangeFullscreen();
        ChangeBGMVolume();
        ChangeBGMMute();
        ChangeSFXVolume();
        ChangeSFXMute();
    }

    /// <summary>
    /// Replaces the pool used by GetRandomGameplayBGM, including the clips found by
    /// LoadStageMusics.
    /// </summary>
    public void SetGameplayAudios(List<AudioClip> gameplayAudioList)
    {
        availableGameplayAudio = gameplayAudioList;
    }

    public void ChangeSFXMute()
    {
        // Updates every SFXControl that FindObjectsOfType returns, which by default means active
        // objects only.
        SFXControl[] sfxArray = FindObjectsOfType(typeof(SFXControl)) as SFXControl[];
        foreach (SFXControl sfx in sfxArray)
        {
            sfx.UpdateSFXMute();
        }
    }

    public void ChangeSFXVolume()
    {
        SFXControl[] sfxArray = FindObjectsOfType(typeof(SFXControl)) as SFXControl[];
        foreach (SFXControl sfx in sfxArray)
        {
            sfx.UpdateSFXVolume();
        }
    }

    public void ChangeBGMMute()
    {
        globalBGMControl.UpdateBGMMute();
    }

    public void ChangeBGMVolume()
    {
        globalBGMControl.UpdateBGMVolume();
    }

    /// <summary>
    /// Acts only when the stored preference differs from the current mode: going fullscreen uses
    /// the monitor resolution, going windowed uses optimalScreenSize.
    /// </summary>
    public void ChangeFullscreen()
    {
        print("Change FS");
        bool prefs = fullscreen;
        bool current = Screen.fullScreen;
        if(prefs != current)
        {
            Vector2 newRes = new Vector2();
            if (prefs)
            {
                newRes.x = Screen.currentResolution.width;
                newRes.y = Screen.currentResolution.height;
            }
            else
            {
                newRes.x = optimalScreenSize.x;
                newRes.y = optimalScreenSize.y;
            }
            
            Screen.SetResolution((int)newRes.x, (int)newRes.y, fullscreen);
        }
        
    }

    /// <summary>
    /// Only when no file exists, creates highscore.dat with five rows, each holding the line at
    /// index 40 of Texts/GameTexts as its name and a score of 0; an existing table is left as it
    /// is.
    /// </summary>
    public void InitHighscore()
    {
        string scorePath = Path.Combine(dataPath, "highscore.dat");
        TextAsset loader = Resources.Load("Texts/GameTexts") as TextAsset;
        string blankName = loader.text.Split("\n"[0])[40];
        if (!File.Exists(scorePath)){
            HighscoreData dataScore = new HighscoreData();
            for(int i = 0; i < 5; i++){
                dataScore.playerName.Add(blankName);
                dataScore.playerScore.Add(0);
            }
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var fs = File.Create(scorePath);
            formatter.Serialize(fs, dataScore);
            fs.Close();
        }
    }

    /// <summary>
    /// Returns rows formatted as "name - score", with the score cast to int, so 1234.9 shows as
    /// "1234"; the file is recreated first if it does not exist.
    /// </summary>
    public List<string> LoadHighscores()
    {
        List<string> scoreMoment = new List<string>();
        string scorePath = Path.Combine(dataPath, "highscore.dat");
        HighscoreData dataScore = new HighscoreData();
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        if (!File.Exists(scorePath))
        {
            InitHighscore();
        }
        FileStream fs = File.OpenRead(scorePath);
        dataScore = (HighscoreData)formatter.Deserialize(fs);
        for(int i = 0; i < dataScore.playerName.Count; i++){
            string score = string.Empty;
            score += dataScore.playerName[i];
            score += " - ";
            score += ((int)dataScore.playerScore[i]).ToString();
            scoreMoment.Add(score);
        }
        
        fs.Close();

        return scoreMoment;
    }

    /// <summary>
    /// Keeps only each player's best score, since an existing name is raised and never lowered. A
    /// new name gets a new row. The scores are then sorted in descending order and the table is cut
    /// to five rows.
    /// </summary>
    public void AddHighscore(string pName, float pScore)
    {
        string scorePath = Path.Combine(dataPath, "highscore.dat");
        HighscoreData dataScore = new HighscoreData();
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        if (!File.Exists(scorePath))
        {
            InitHighscore();
        }
        FileStream fs = File.OpenRead(scorePath);
        dataScore = (HighscoreData)formatter.Deserialize(fs);
        if (dataScore.playerName.Contains(pName))
        {
            int playerIndex = dataScore.playerName.IndexOf(pName);
            float previousPlayerScore = dataScore.playerScore[playerIndex];
            if (pScore > previousPlayerScore)
            {
                dataScore.playerScore[playerIndex] = pScore;
            }
        }
        else
        {
            dataScore.playerName.Add(pName);
            dataScore.playerScore.Add(pScore);
        }
        // Copies the name/score pairs before sorting so names can be matched back to scores once
        // playerScore is reordered.
        List<string> names = new List<string>();
        List<float> scores = new List<float>();
        for (int i = 0; i < dataScore.playerName.Count; i++)
        {
            names.Add(dataScore.playerName[i]);
            scores.Add(dataScore.playerScore[i]);
        }
        dataScore.playerScore.Sort();
        dataScore.playerScore.Reverse();
        for (int i = 0; i < dataScore.playerScore.Count; i++)
        {
            float tempScore = dataScore.playerScore[i];
            // Each sorted score takes the first remaining name with that score, and the pair is
            // removed so equal scores map to different names. Example: scores [50, 80] with names
            // [A, B] sort to [80, 50] and the names become [B, A].
            int scoreIndex = scores.IndexOf(tempScore);
            string tempName = names[scoreIndex];
            dataScore.playerName[i] = tempName;
            names.RemoveAt(scoreIndex);
            scores.RemoveAt(scoreIndex);
        }
        // Each call adds at most one row, so removing index 5 keeps a table of five at five.
        if (dataScore.playerScore.Count > 5)
        {
            dataScore.playerName.RemoveAt(5);
            dataScore.playerScore.RemoveAt(5);
        }
        // The read stream is closed before the same file is opened for writing.
        fs.Close();
        fs = File.OpenWrite(scorePath);
        formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        formatter.Serialize(fs, dataScore);
        fs.Close();
    }

    /// <summary>
    /// Removes the name and its .sav file, then rewrites player.dat; lastPlayer is left unchanged
    /// even if it named the deleted player.
    /// </summary>
    public void DeletePlayer(string name){
        string filePathPlayer = Path.Combine(dataPath, name + ".sav");
        playerList.Remove(name);
        if (File.Exists(filePathPlayer))
        {
            File.Delete(filePathPlayer);
        }
        UpdatePlayerData();
    }

    /// <summary>
    /// Writes the in-memory playerList and lastPlayer to player.dat; called after every change to
    /// the profile list and after each LoadPlayerData.
    /// </summary>
    void UpdatePlayerData()
    {
        string filePathPlayer = Path.Combine(dataPath, "player.dat");
        FileStream fs;
        PlayerData dataPlayer = new PlayerData();
        dataPlayer.playerList = playerList;
        dataPlayer.lastPlayer = lastPlayer;
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        if (File.Exists(filePathPlayer))
        {
            fs = File.OpenWrite(filePathPlayer);
        }else{
            fs = File.Create(filePathPlayer);
        }
        formatter.Serialize(fs, dataPlayer);
        fs.Close();
    }

    /// <summary>
    /// Makes name the active player and copies every saved field into the properties. It then
    /// applies the audio and screen settings and records the player in player.dat. If the file is
    /// absent or cannot be deserialized, a default save is written, the error window is shown, the
    /// defaults are loaded and false is returned.
    /// </summary>
    public bool LoadPlayerData(string name)
    {
        bool result = true;
        lastPlayer = name;
        string filePathPlayer = Path.Combine(dataPath, name + ".sav");
        FileStream fs;
        GameData data = new GameData();

        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        if (File.Exists(filePathPlayer))
        {
            fs = File.OpenRead(filePathPlayer);
            print("Trying to read file " + filePathPlayer);
            try{
                data = (GameData)formatter.Deserialize(fs);
            }catch(System.Exception){
                fs.Close();
                fs = File.OpenWrite(filePathPlayer);
                data = new GameData();
                formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                formatter.Serialize(fs, data);
                ShowFileErrorWindow();
                result = false;
            }
            
        }else{
            fs = File.Create(filePathPlayer);
            formatter.Serialize(fs, data);
            ShowFileErrorWindow();
            result = false;
        }
        sfx = data.sfx;
        music = data.music;
        fullscreen = data.fullscreen;
        tutorial = data.tutorial;
        sfxVolume = data.sfxVolume;
        musicVolume = data.musicVolume;
        chapterIndex = data.chapter;
        stageIndex = data.stage;
        relaxed = data.relaxed;
        elements = data.elements;
        openingMovie = data.openingMovie;
        endingMovie = data.endingMovie;
        gameFinished = data.gameFinished;
        chapterVoice = data.chapterVoice;
        relaxedSaved = data.relaxedSaved;
        score = data.score;
        upgrade = data.upgrade;
        unlockedChip = data.unlockedChips;
        displayedHint = data.displayedHint;
        lastUpgrade = data.lastUpgrade;
        lastBG = data.lastBG;
        ChangeBGMMute();
        ChangeBGMVolume();
        ChangeSFXMute();
        ChangeSFXVolume();
        ChangeFullscreen();
        fs.Close();
        UpdatePlayerData();
        return result;
    }

    /// <summary>
    /// Shows the profile error dialog only if an object named ConfirmProfileError with a
    /// ConfirmControl exists in the scene; otherwise it does nothing.
    /// </summary>
    void ShowFileErrorWindow()
    {
        GameObject confirmObj = GameObject.Find("ConfirmProfileError");
        if (confirmObj)
        {
            ConfirmControl confirmCon = confirmObj.GetComponent<ConfirmControl>();
            if (confirmCon)
            {
                confirmCon.ShowWindow();
            }
        }
    }

    public void SaveCurrentPlayerData()
    {
        SavePlayerData( lastPlayer);
    }

    /// <summary>
    /// Mirrors LoadPlayerData field by field; a new GameData field must be added to both methods to
    /// survive a save and load.
    /// </summary>
    public void SavePlayerData(string name)
    {
        string filePathPlayer = Path.Combine(dataPath, name + ".sav");
        FileStream fs;
        GameData data = new GameData();
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        if(File.Exists(filePathPlayer)){
            fs = File.OpenWrite(filePathPlayer);
        }else{
            fs = File.Create(filePathPlayer);
        }
        data.sfx = sfx;
        data.music = music;
        data.fullscreen = fullscreen;
        data.tutorial = tutorial;
        data.sfxVolume = sfxVolume;
        data.musicVolume = musicVolume;
        data.chapter = chapterIndex;
        data.stage = stageIndex;
        data.relaxed = relaxed;
        data.elements = elements;
        data.openingMovie = openingMovie;
        data.endingMovie = endingMovie;
        data.gameFinished = gameFinished;
        data.chapterVoice = chapterVoice;
        data.relaxedSaved = relaxedSaved;
        data.score = score;
        data.upgrade = upgrade;
        data.unlockedChips = unlockedChip;
        data.displayedHint = displayedHint;
        data.lastUpgrade = lastUpgrade;
        data.lastBG = lastBG;
        formatter.Serialize(fs, data);
        fs.Close();
    }

    /// <summary>
    /// Picks a random clip other than the previous pick when two or more are available; with
    /// exactly one clip it always returns that clip, and an empty pool makes the indexer throw.
    /// </summary>
    public AudioClip GetRandomGameplayBGM()
    {
        int index = Random.Range(0, availableGameplayAudio.Count);
        while (index == lastgameplayBGMIndex && availableGameplayAudio.Count > 1)
        {
            index = Random.Range(0, availableGameplayAudio.Count);
        }
        lastgameplayBGMIndex = index;
        return availableGameplayAudio[index];
    }

    /// <summary>
    /// Restarts playback only for a different clip; passing the clip already playing keeps it
    /// going, and its loop setting is not changed.
    /// </summary>
    public void PlayBGM(AudioClip audio, bool loop = true)
    {
        if(globalBGMPlayer.clip != audio)
        {
            globalBGMPlayer.clip = audio;
            globalBGMPlayer.loop = loop;
            globalBGMPlayer.Play();
        }
    }

    public bool hasEligibleUpgrade()
    {
        return hasEligibleUpgrade(elements);
    }

    /// <summary>
    /// The chapter's upgrades occupy upgradeCount rows of upgradeCosts, starting at (chapterIndex -
    /// 1) * upgradeCount, and row i maps to upgrade[i - start]. It returns true as soon as one
    /// unfinished upgrade has every cost covered by checkedElements. Example: with upgradeCount 4,
    /// chapter 2 checks rows 4 to 7 against upgrade[0] to upgrade[3].
    /// </summary>
    public bool hasEligibleUpgrade(float[] checkedElements)
    {
        int upgradeIndex = (chapterIndex - 1) * upgradeCount;
        int j = upgradeIndex + upgradeCount;
        for (int i = upgradeIndex; i < j; ++i)
        {
            List<float> currUpgradeCost = upgradeCosts[i];
            bool eligible = true;
            if (upgrade[i - upgradeIndex]){
                continue;
            }
            for(int x = 0; x < currUpgradeCost.Count; x++)
            {
                if(checkedElements[x] < currUpgradeCost[x]){
                    eligible = false;
                }
            }
            if (eligible)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An empty upgrade array counts as all finished.
    /// </summary>
    public bool IsAllUpgradeFinished()
    {
        for(int i = 0; i < upgrade.Length; i++)
        {
            if (!upgrade[i])
            {
                return false;
            }
        }
        return true;
    }

    public bool IsHintDisplayed(int id)
    {
        return displayedHint.Contains(id);
    }

    /// <summary>
    /// The list is sorted after each add, and an ID that is already present is added again.
    /// </summary>
    public void AddDisplayedHint(int id)
    {
        displayedHint.Add(id);
        displayedHint.Sort();
    }
    
	// Update is called once per frame
	void Update () {

	}
}
