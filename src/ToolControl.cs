/*
 * Drives one tool button: its sprite shows whether the tool is usable, hovered or disabled, and
 * pressing it either picks the tool onto a cursor or fires it at once. In picker mode a press only
 * works when the board has no selected tool; the button hides its image and hands its cursor
 * sprite to ToolCursorControl. The image stays hidden until the cursor calls ToolCanceled. SetTool
 * enables and disables the button, playing an unlock sound and highlight only on a
 * disabled-to-enabled change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolControl : MonoBehaviour
{
	public Transform logicObj;
	public Transform toolCursor;

	public AudioClip pickToolAudio;
	public AudioClip[] toolUnlockSound;

	public Sprite nonActiveSprite;
	public Sprite activeSprite;
	public Sprite hoverSprite;
	public Sprite cursorSprite;

	public int toolIndex;

	// Change behaviour for pc/hardware tool
	public bool picker = true;

	//Internal Variable
	private bool pointerActive;
	private Image toolImage;
	private Transform toolHighlightAnim;
	private BoardLogic logicCenter;
	private ToolCursorControl toolCursorLogic;
	private ManaBarControl manaBarLogic;

	private AudioSource selfAudio;

	// Use this for initialization
	void Start ()
	{
		InitVars ();
	}

	private void InitVars()
	{
		//Initialize Class Variable
		pointerActive = true;

		//Initizlize Child Object Ref
		toolHighlightAnim = transform.GetChild (0);
		// Child 0 must be the highlight animation and child 1 the tool image, so the hierarchy
		// order matters.
		Transform content = transform.GetChild (1);
		toolImage = content.GetComponent<Image> ();

		//Initizlize Logic Reference
		toolCursorLogic = toolCursor.GetComponent<ToolCursorControl>();
		manaBarLogic = GetComponentInParent<ManaBarControl>();
		logicCenter = logicObj.GetComponent<BoardLogic> ();

		//Initialize Audio Reference
		selfAudio = GetComponent<AudioSource>();

	}

	private void PlayToolAudio(AudioClip clip)
	{
		selfAudio.clip = clip;
		selfAudio.Play ();
	}

	public void CursorEntered()
	{
		if (pointerActive)
			toolImage.sprite = hoverSprite;
	}

	public void CursorExit()
	{
		if (pointerActive)
			toolImage.sprite = activeSprite;
	}

	public void ToolCanceled()
	{
		toolImage.gameObject.SetActive (true);
		logicCenter.SetSelectedTool (-1);
	}

	public void ToolPressed()
	{
		if (pointerActive) 
		{
			StopHighlightAnim ();

			if (picker) {
				int selectedTool = logicCenter.GetSelectedTool ();

				// -1 means no tool is held; pressing while another tool is selected does nothing.
				if (selectedTool == -1) {
					logicCenter.SetSelectedTool (toolIndex);
					toolImage.gameObject.SetActive (false);
					toolCursorLogic.Activate (cursorSprite, this);

					PlayToolAudio (pickToolAudio);
				}
			} else {
				logicCenter.UseClickerTool(toolIndex);
			}
		}
	}

	public void SetTool(bool state)
	{
		//Trigger Something When Enabled From Thins Disabled
		if (pointerActive != state)
		{
			if (state) 
			{
				//Play tool unlocked sound by current tool energy
				float currentTool = logicCenter.toolEnergy [toolIndex];
				// Example: energy 25 plays clip 0, 45 plays clip 1 and 75 plays clip 2, so
				// toolUnlockSound needs at least three entries.
				AudioClip clip = toolUnlockSound[1];
				if (currentTool <= 30) {
					clip = toolUnlockSound[0];
				} else if (currentTool >= 60) {
					clip = toolUnlockSound[2];
				}

				PlayToolAudio (clip);
				manaBarLogic.ShineManaBar ();

				//Activate Highlight When This Tool Is Enabled
				Animation toolAnim = toolHighlightAnim.GetComponent<Animation> ();
				toolAnim.Play ("ActivateTool");
			}
		}

		// The state is stored after the change check, so repeated SetTool(true) calls skip the
		// sound and animation but still refresh the sprite.
		pointerActive = state;

		if (state) 
		{
			EnableTool ();
		}
		else
		{
			DisableTool ();
		}
	}

	private void EnableTool()
	{
		toolImage.sprite = activeSprite;
	}

	private void DisableTool()
	{
		toolImage.sprite = nonActiveSprite;

		StopHighlightAnim ();
	}

	private void StopHighlightAnim()
	{
		//Stop Anim And Disable Image;
		Animation toolAnim = toolHighlightAnim.GetComponent<Animation> ();
		toolAnim.Stop ();

		Image highlightImage = toolHighlightAnim.GetComponent<Image> ();
		highlightImage.enabled = false;
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
