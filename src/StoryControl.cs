/*
 * Plays a narrated story sequence of images, voice clips and text lines, then leaves for gameplay
 * or the main scene depending on storyType. Start first marks the opening or ending as watched and
 * saves player data, then builds hidden image copies named "Story0", "Story1" and so on, plus a
 * list of text lines. NextDialog steps through the voices, with each step showing one image,
 * playing one clip and handing one text line to the StoryTypeWriter. It then schedules itself
 * again with Invoke until the voices run out or skip is pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryControl : MonoBehaviour
{
    public StoryType storyType;
    public Transform[] images;
    public AudioClip[] voices;
    public AudioClip BGM;
    public TextAsset textStory;
    public Transform imageContainer;
    AudioSource voiceAudio;
    Transform textContainer;
    Animation faderAnimation;
    SceneChanger sceneChanger;
    GameManager gameManager;
    List<string> storyText;
    /// <summary>
    /// Index into voices, storyText and the "Story" image names. It starts at -1 so the first
    /// NextDialog call moves it to 0.
    /// </summary>
    int storyIndex;

    /// <summary>
    /// Character limit per displayed row, used by SplitLine.
    /// </summary>
    private int maxLetterNumber = 90;
    
    private void Start()
    {
        // SavingData runs first because it fills gameManager and sceneChanger, which
        // FinishWatchScene needs later.
        SavingData();
        InitVars();
    }
    private void InitVars()
    {
        storyIndex = -1;

        GameManager.Instance.PlayBGM(BGM, true);
        
        //Access child
        voiceAudio = transform.Find("Voice").GetComponent<AudioSource>();
        textContainer = transform.Find("TextContainer/Texts");
        faderAnimation = transform.Find("Hider").GetComponent<Animation>();
        
        InitializeImages();
        InitializeTexts();
        // The first NextDialog call starts a chain that reschedules itself.
        NextDialog();
    }

    private void SavingData()
    {
        // Both GameManager and SceneChanger are read from the one object named "SceneChanger".
        Transform sceneChange = GameObject.Find("SceneChanger").transform;
        gameManager = sceneChange.GetComponent<GameManager>();
        sceneChanger = sceneChange.GetComponent<SceneChanger>();
        
        if (storyType == StoryType.Opening) {
            gameManager.openingMovie = true;
        }
        else {
            gameManager.endingMovie = true;
        }
        
        gameManager.SaveCurrentPlayerData();
    }
    
    private void NextDialog()
    {
        // There is one step per voice clip, so storyText and the images are expected to have at
        // least as many entries as voices.
        if (storyIndex < voices.Length - 1) {
            FadeOut();

            // On the first call storyIndex is -1, so no "Story-1" exists and nothing is hidden.
            Transform oldImage = imageContainer.Find("Story" + storyIndex);
            print("Index " + storyIndex);
            if (oldImage) {
                oldImage.gameObject.SetActive(false);
            }
            storyIndex++;
            print(storyIndex);

            Transform newImage = imageContainer.Find("Story" + storyIndex);
            newImage.gameObject.SetActive(true);

            AudioClip speech = voices[storyIndex];
            voiceAudio.clip = speech;
            voiceAudio.Play();
            
            UpdateText();

            // Each step lasts the clip length plus 2 seconds before fading in. For example, a 3 s
            // clip fades in at 5 s, and the next step starts at 5 s plus the "StoryFadeIn" clip
            // length.
            float timing = speech.length + 2;
            float fadeTiming = faderAnimation.GetClip("StoryFadeIn").length;
            CamScaler.Instance.InitScaler(timing);
            
            Invoke("FadeIn", timing);
            Invoke("NextDialog", timing + fadeTiming);
        
        }
        else {
            FinishWatchScene();
        }
    }

    void UpdateText()
    {
        string[] textLines = SplitLine(storyText[storyIndex]);
        StoryTypeWriter typewriter = textContainer.GetComponent<StoryTypeWriter>();
        // The text is typed out over half of the voice clip's length.
        float duration = voices[storyIndex].length / 2;
        //Set Text
        typewriter.SetWriterText(textLines);
        //Set Duration
        typewriter.SetWriterDuration(duration);
        
        //Don't forget this
        typewriter.StartWrite();
    }

    /// <summary>
    /// Greedy word wrap: words are appended until a row would pass maxLetterNumber, and then the
    /// row is closed without the new word. A single word longer than the limit still gets its own
    /// row. A trailing space is added after every word and trimmed when a row is stored.
    /// </summary>
    private string[] SplitLine(string lineText)
    {
        //Max is 90 Letters
        List<string> lines = new List<string>();
        string[] words = lineText.Split(' ');
        string currentLine = string.Empty;

        for (int i = 0; i < words.Length; i++) {
            string previousLine = currentLine;
            currentLine = currentLine +  words[i];
            if (currentLine.Length > maxLetterNumber) {
                lines.Add(previousLine.TrimEnd(' '));
                currentLine = words[i];
            }
            currentLine += " ";
        }
        
        //Last Sentence
        if (currentLine != string.Empty) {
            currentLine = currentLine.TrimEnd(' ');
            lines.Add(currentLine);
        }
        
        return lines.ToArray();
    }
    
    void FadeIn()
    {
        faderAnimation.Play("StoryFadeIn", PlayMode.StopAll);
    }

    void FadeOut()
    {
        faderAnimation.Play("StoryFadeOut", PlayMode.StopAll);
    }

    private void InitializeImages()
    {
        // Each copy is named after its index so NextDialog can find it with imageContainer.Find.
        // All copies start hidden.
        for (int i = 0; i < images.Length; i++) {
            Transform storyImage = Instantiate(images[i]);
            storyImage.name = "Story" + i;
            storyImage.SetParent(imageContainer);
            storyImage.localScale = Vector3.one;
            storyImage.localPosition = Vector3.zero;
            storyImage.SetSiblingIndex(0);
            storyImage.gameObject.SetActive(false);
        }
    }

    private void InitializeTexts()
    {
        //Initialize text here
        storyText = new List<string>();
        string storyParagraph = textStory.text;
        // Each newline-separated row of the text asset becomes one story step, in order.
        string[] rowParagraph = storyParagraph.Split('\n');
        for (int i = 0; i < rowParagraph.Length; i++) {
            storyText.Add(rowParagraph[i]);
        }
    }
    
    void Update()
    {
        
    }

    public void SkipPressed()
    {
        print("PressSkip");
        FinishWatchScene();
    }
    
    /// <summary>
    /// The opening leads on to gameplay after loading the stage design, and any other story type
    /// returns to the main scene.
    /// </summary>
    private void FinishWatchScene()
    {
        if (storyType == StoryType.Opening) {
            gameManager.LoadStageDesign();
            sceneChanger.ChangeToGameplayScene();
        }
        else {
            sceneChanger.ChangeToMainScene();
        }
    }
}
