/*
 * A 0 to 10 slider drawn as a masked bar. AddValue and SubsValue move the target by one within
 * range and report the new integer to the parent OptionsControl under this object's name. They
 * also enable Update, which moves the shown value 0.1 per frame toward the target and then
 * disables itself. InitValue sets both values at once without reporting.
 */
using UnityEngine;

public class CustomSlider : MonoBehaviour {
	public float maxValue					= 0.0f;
	private float value						= 0.0f;
	private float targetValue				= 0.0f;
	private RectTransform maskRect			= null;
	private OptionsControl controller		= null;
	private Vector2 maskSize				= Vector2.zero;
	// Use this for initialization
	void Start () {
		maskRect							= transform.Find( "MaskInside" ).GetComponent<RectTransform>();
		controller							= GetComponentInParent<OptionsControl> ();
		maskSize							= maskRect.sizeDelta;
		enabled								= false;
	}

	public void AddValue() {
		float newTarget						= targetValue + 1;
		// Presses beyond 0 or 10 are ignored and nothing is reported.
		if (newTarget <= 10) {
			targetValue						= newTarget;
			ReportValueChanged ();
			enabled							= true;
		}
	}

	public void SubsValue() {
		float newTarget						= targetValue - 1;
		if (newTarget >= 0) {
			targetValue						= newTarget;
			ReportValueChanged ();
			enabled							= true;
		}
	}

	public void ReportValueChanged() {
		controller.SliderChanged (name, GetValue ());
	}
	public void InitValue( float value ) {
		this.value							= value;
		targetValue							= value;
		UpdateValueUI ();
	}

	public void UpdateValueUI() {
		// maxValue is the value that fills the mask's starting width: with maxValue 10 and width
		// 200, a value of 4 gives width 80.
		float newWidth						= value / maxValue * maskSize.x;
		maskRect.sizeDelta					= new Vector2 (newWidth, maskSize.y);
	}

	/// <summary>
	/// Nothing calls this; Update performs the animation instead.
	/// </summary>
	void UpdateValue() {
		float step							= 0.1f;
		if (value > targetValue)
			step							*= -1;
		if (targetValue == value)
			step							*= 0;
		float nextValue						= value + step;
		if (nextValue == targetValue) {
			value							= nextValue;
			UpdateValueUI();
			CancelInvoke();
		}
		else {
			value							+= step;	
			UpdateValueUI();
		}
	}

	/// <summary>
	/// Returns the target, not the animated value, so the controller sees the new setting at once.
	/// </summary>
	public int GetValue() {
		return (int)targetValue;
	}

	// Update is called once per frame
	void Update () {
		float step							= 0.1f;
		if (value > targetValue)
			step							*= -1;
		if (value == targetValue)
			step							*= 0;
		float nextValue						= value + step;
		// Rounding to two decimals absorbs float drift from repeated 0.1 steps, so 2.9999 counts
		// as reaching 3 and the animation stops on an exact value.
		nextValue							*= 100;
		nextValue							= Mathf.Round (nextValue);
		nextValue							/= 100;
		if (nextValue == targetValue) {
			value							= nextValue;
			UpdateValueUI();
			enabled							= false;
		}
		else {
			value							+= step;	
			UpdateValueUI();
		}
	}
}
