/*
 * F5 toggles an on-screen FPS readout. While it is on, UpdateFPS runs every half second and writes
 * the frame rate. The text's parent object is shown or hidden with each toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSChanger : MonoBehaviour {
	public Text					textFPS				= null;
	private int                 defaultFPS			= 0;
	private bool				fpsCounterOn		= false;
	
	// Use this for initialization
	void Start () {
        defaultFPS		= Application.targetFrameRate;
        fpsCounterOn	= false;
        // defaultFPS is only logged here.
        print("Default FPS: " + defaultFPS);
    }
    //Updates at the normal rate
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F5))
        {
            ToggleFPSCounter();
        }
    }

	void ToggleFPSCounter() {
		if (fpsCounterOn) {
			fpsCounterOn		= false;
			CancelInvoke("UpdateFPS");
		}
		else {
			fpsCounterOn		= true;
			InvokeRepeating ("UpdateFPS", 0.0f, 0.5f);
		}
		textFPS.transform.parent.gameObject.SetActive( fpsCounterOn );
	}

	void UpdateFPS() {
		// The rate comes from the last frame's unscaled time: a delta of 0.016 seconds gives 62.5,
		// shown as 62.
		float fps = (1 / Time.unscaledDeltaTime);
		textFPS.text				= "FPS: " + (int)fps;
	}
}
