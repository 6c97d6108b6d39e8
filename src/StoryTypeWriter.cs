/*
 * Reveals story text row by row across child rows, each of which holds a Text in its first child,
 * while moving a particle effect along the row being revealed. SetWriterText lays out the rows and
 * measures their widths, SetWriterDuration divides the time among the rows, and StartWrite enables
 * Update, which grows each row's width over its share of time. The component stays disabled
 * between SetWriterText and StartWrite, so Update only runs once the widths and durations are set.
 */
using UnityEngine;
using UnityEngine.UI;
public class StoryTypeWriter : MonoBehaviour
{
    public Transform particleParent;
    
    string[] storyText;
    /// <summary>
    /// Full width of each row's text at its final font size. Update grows the row to this width.
    /// </summary>
    float[] xLength;
    
    //Every Index is word per time
    float[] lineDuration;

    //Total duration
    float writeTime;
    float currentTime;
    int currentLine;
    
    ParticleSystem textParticle;
    
    void Start()
    {
        
    }

    public void SetWriterText(string[] texts)
    {
        // Update stays off while the layout is being rebuilt.
        this.enabled = false;
        this.storyText = texts;
        float highestWidth = 0;

        // Starts high so that the first best-fit size found replaces it.
        int availableSize = 1000;
        bool needResize = false;
        
        xLength = new float[texts.Length];
        
        // Children past the number of text lines are hidden, and text lines past the number of
        // children are never shown.
        for (int i = 0; i < transform.childCount; i++) {
            RectTransform textRect = transform.GetChild(i).GetComponent<RectTransform>();
            
            if (i < storyText.Length) {
                //Include in text
                textRect.gameObject.SetActive(true);
                
                Vector2 size = textRect.sizeDelta;
                // The row starts at zero width, and Update widens it as the text is written.
                size.x = 0;
                textRect.sizeDelta = size;

                Text text = textRect.GetChild(0).GetComponent<Text>();
                text.resizeTextForBestFit = true;
                text.horizontalOverflow = HorizontalWrapMode.Wrap;

                text.text = storyText[i];
                print(storyText[i]);
                
                //Calculating
                text.cachedTextGenerator.Invalidate();

                Vector2 extents = text.gameObject.transform.GetComponent<RectTransform>().rect.size;
                TextGenerationSettings settings = text.GetGenerationSettings(extents);

                settings.scaleFactor = 1;
                if (text.cachedTextGenerator.Populate(storyText[i], settings)) {
                    print("Error");
                }
                
                // If best fit picks a size other than fontSize, the line does not fit at its set
                // size. The smallest such size is then kept for all rows.
                int minSize = text.cachedTextGenerator.fontSizeUsedForBestFit;
                print("Size is " + minSize);
                if (minSize != text.fontSize) {
                    if (minSize < availableSize) {
                        //Set Minimum Size
                        availableSize = minSize;
                    }

                    needResize = true;
                }
                else {
                    //Not needed resize
                    text.resizeTextForBestFit = false;
                    text.horizontalOverflow = HorizontalWrapMode.Overflow;
                    float currentWidht = text.preferredWidth;
                    

                    if (currentWidht > highestWidth) {
                        highestWidth = currentWidht;
                    }
                    xLength[i] = currentWidht;
                }
            }
            else {
                textRect.gameObject.SetActive(false);
            }
            
        }
        
        // When any row had to shrink, every row is set to the same smallest size and measured
        // again, so all rows share one font size.
        if (needResize) {
            print("RESIZED " + availableSize);
            //Calculate each text each
            highestWidth = 0;
            
            for (int i = 0; i < transform.childCount; i++) {
                RectTransform textRect = transform.GetChild(i).GetComponent<RectTransform>();
            
                if (i < storyText.Length) {
                    //Find text
                    Text text = textRect.GetChild(0).GetComponent<Text>();

                    text.fontSize = availableSize;
                    text.resizeTextMaxSize = availableSize;
                    text.resizeTextForBestFit = false;
                    text.horizontalOverflow = HorizontalWrapMode.Overflow;

                    float currentWidht = text.preferredWidth;
                    if (currentWidht > highestWidth) {
                        highestWidth = currentWidht;
                    }
                    
                    xLength[i] = currentWidht;
                }
            }
        }
        
        
        //Calculate width
        print("MaxWidth " + highestWidth);
        // Every row is shifted left by half the widest row. For example, a widest row of 800 gives
        // x = -400.
        for (int i = 0; i < transform.childCount; i++) {
            RectTransform textRect = transform.GetChild(i).GetComponent<RectTransform>();

            Vector3 childPos = textRect.anchoredPosition3D;
            childPos.x = -(highestWidth / 2);
            textRect.anchoredPosition3D = childPos;
        }
    }
    
    /// <summary>
    /// Splits the total time among rows by their share of characters. For example, 4 s over rows of
    /// 30 and 10 characters gives 0.1 s per character, so the rows get 3 s and 1 s.
    /// </summary>
    public void SetWriterDuration(float duration)
    {
        writeTime = duration;

        //Count all of text
        float totalText = 0;
        for (int i = 0; i < storyText.Length; i++) {
            totalText += storyText[i].Length;
        }
        
        float durationTime = writeTime / totalText;
        
        //line duration first
        lineDuration = new float[storyText.Length];
        for (int i = 0; i < storyText.Length; i++) {
            lineDuration[i] = durationTime * storyText[i].Length;
        }
    }

    public void StartWrite()
    {
        currentLine = 0;
        currentTime = 0;

        // The particle is only used if the first child of particleParent has a child of its own.
        if (particleParent.GetChild(0).childCount > 0) {
            Transform firstParticle = particleParent.GetChild(0).GetChild(0);
            textParticle = firstParticle.GetComponent<ParticleSystem>();
            
            particleParent.position = transform.GetChild(currentLine).position;
            textParticle.Play();
        }
        
        this.enabled = true;
    }
    
    void Update()
    {
        if (currentLine >= storyText.Length) {
            //End written
            if (textParticle) {
                textParticle.Stop();
            }
            this.enabled = false;
            return;
        }

        // Each frame, the row's width and the particle's x offset are both set to the elapsed
        // fraction of the row's time times the row's full width. For example, a 600-wide row with
        // 3 s, at 1.5 s, gets 300.
        RectTransform textRect = transform.GetChild(currentLine).GetComponent<RectTransform>();
        RectTransform particleRect = particleParent.GetChild(0).GetComponent<RectTransform>();

        Vector3 childPos = particleRect.anchoredPosition3D;
        Vector2 size = textRect.sizeDelta;
        
        currentTime += Time.deltaTime;

        float t = currentTime / lineDuration[currentLine];
        float lerpNumber = (t) * xLength[currentLine];
        
        size.x = lerpNumber;
        childPos.x = lerpNumber;
        
        textRect.sizeDelta = size;
        particleRect.anchoredPosition3D = childPos;
        
        // Once the row's time is used up, the particle moves to the next row and its offset and
        // the timer return to zero. Time left over from the last frame is dropped.
        if (currentTime >= lineDuration[currentLine]) {
            //Lerp next line
            currentLine++;
            
            if (currentLine < storyText.Length) {
                particleParent.position = transform.GetChild(currentLine).position;
                particleRect.anchoredPosition3D = Vector3.zero;
            }
            
            currentTime = 0;
        }
    }
}
