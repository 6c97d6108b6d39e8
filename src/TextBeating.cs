/*
 * Offsets the start of this object's "TextBeat" animation by its sibling index mod 3, each step a
 * quarter of the clip length, so neighbouring texts beat out of step. For example, with a 1 s
 * clip, sibling 4 starts at 0.25 s.
 */
using UnityEngine;

public class TextBeating : MonoBehaviour
{
    public int modifier = 3;
    public float distance = 5;
    public float duration = 0.5f;

    Animation selfAnim;
    RectTransform selfRect;
    
    float startTime;
    float time;
    Vector3 defaultPos;
    Vector3 minPos;
    Vector3 maxPos;
    float posModifier;
    Vector3 targetPos;

    void Start()
    {
        InitVars();
    }

    private void InitVars()
    {
        selfRect = GetComponent<RectTransform>();
        
        selfAnim = GetComponent<Animation>();
        
        AnimationClip animClip = selfAnim.GetClip("TextBeat");
        float animLength = animClip.length;

        float playTiming = 0;
        
        //Sync beat
        int siblingIndex = transform.GetSiblingIndex();
        int lastIndex = siblingIndex % 3;
        
        playTiming = lastIndex * (animLength / 4);
        
        Invoke("PlayAnim", playTiming);
    }

    private void PlayAnim()
    {
        selfAnim.Play("TextBeat", PlayMode.StopAll);
    }
    
    void Update()
    {
    }
}
