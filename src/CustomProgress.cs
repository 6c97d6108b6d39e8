/*
 * Shows progress by scaling a mask's width to a fraction of its starting width. SetValue jumps
 * straight to a value. UpdateValue raises the target and enables Update, which adds 0.002 per
 * frame until the target is reached and then disables itself.
 */
using UnityEngine;

public class CustomProgress : MonoBehaviour {
	public RectTransform						maskRect						= null;
	public ProgressTarget						direction						= ProgressTarget.Horizontal;
	private Vector3								defaultMaskSize;
	private Vector3								maxSize;
	private float								value							= 0.0f;
	private float								targetValue						= 0.0f;
	
	// Use this for initialization
	void Awake () {
		InitVars();
	}

	void InitVars() {
		defaultMaskSize						= maskRect.sizeDelta;
		maxSize								= defaultMaskSize;
		enabled								= false;
	}
	
	/// <summary>
	/// percent is a fraction of the starting width: 0.5 gives half width.
	/// </summary>
	public void SetValue( float percent ) {
		targetValue							= percent;
		value								= percent;
		UpdateValueUI ();
	}

	public void UpdateValue( float addedPercent ) {
		targetValue							+= addedPercent;
		enabled								= true;
	}

	void UpdateValueUI() {
		Vector3 vector						= defaultMaskSize;
		vector.x							*= value;
		maskRect.sizeDelta					= vector;
	}

	// Update is called once per frame
	void Update () {
		// Only increases animate; when the target is lower, the component simply disables itself.
		if (targetValue > value) {
			value							+= 0.002f;
			UpdateValueUI ();
		}
		else {
			enabled							= false;
		}
	}
}
