/*
 * Makes a UI image follow the mouse while a tool is held. ToolControl calls Activate with its
 * sprite, and a right click or any Deactivate call hides the cursor and tells that tool to cancel.
 * Mouse pixels are scaled to the parent canvas size so the position fits the canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolCursorControl : MonoBehaviour
{
	public Vector2 defaultScreenSize;

	private Vector2 windowSize;
	private Vector2 windowScale;
	private Image cursorImage;
	private RectTransform cursorRect;
	private ToolControl selectedController;

	// Use this for initialization
	void Start ()
	{
		InitVars ();
	}

	private void InitVars()
	{
		UpdateScreenSize ();
		Transform content = transform.GetChild (0);

		cursorImage = content.GetComponent<Image> ();
		cursorRect = GetComponent<RectTransform> ();

		Deactivate ();
	}
		
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 mousePos = GetScaledMousePos();
		Reposition (mousePos);

		if (Input.GetMouseButtonDown (1)) 
		{
			Deactivate ();
		}
	}

	private Vector3 GetScaledMousePos()
	{
		Vector3 mousePos = Input.mousePosition;
		// Example: a 1920x1080 canvas on a 960x540 window gives scale 2, so mouse (100,50) becomes
		// (200,100).
		if (windowSize != defaultScreenSize) {
			mousePos.x *= windowScale.x;
			mousePos.y *= windowScale.y;
		}
		return mousePos;
	}

	public void Activate(Sprite cursorSprite, ToolControl controller)
	{
		selectedController = controller;

		enabled = true;
		cursorImage.sprite = cursorSprite;
		gameObject.SetActive (true);
	}

	public void Deactivate()
	{
		enabled = false;
		Reposition (new Vector3 (0, 0, 0));
		gameObject.SetActive (false);

		//Force To Deselect Tool
		if (selectedController) 
		{
			selectedController.ToolCanceled ();
		}
	}

	private void Reposition(Vector3 pos)
	{
		cursorRect.anchoredPosition3D = pos;
	}

	private void UpdateScreenSize()
	{
		windowSize = new Vector2 (Screen.width, Screen.height);
		RectTransform parentCanvas = transform.parent.GetComponent<RectTransform> ();
		// The measured canvas size replaces any defaultScreenSize value set in the inspector.
		defaultScreenSize = parentCanvas.sizeDelta;

		windowScale = new Vector2 (defaultScreenSize.x / windowSize.x, defaultScreenSize.y / windowSize.y);

		print (parentCanvas.sizeDelta);

		print ("Window Size: " + windowSize);
		print ("Window Scale: " + windowScale);
	}
}
