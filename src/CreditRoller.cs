/*
 * Scrolls a Text upward in a repeating loop. InitVars sizes the RectTransform to the text's
 * preferred height and computes the end position. The component starts disabled, so Update moves
 * the text only after StartCreditRoll.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditRoller : MonoBehaviour {
	public RectTransform						rolledObject					= null;
	private Text								rolledText						= null;
	private float								speed							= 0.0f;
	private Vector3								defaultPos						= Vector3.zero;
	private Vector3								targetPos						= Vector3.zero;
	
	// Use this for initialization
	void Start () {
		InitVars();
	}

	void InitVars() {
		enabled								= false;
		rolledText							= rolledObject.GetComponent<Text>();
		defaultPos							= rolledObject.anchoredPosition3D;
		float height						= rolledText.preferredHeight;
		Vector2 size						= rolledObject.sizeDelta;
		size.y								= height;
		rolledObject.sizeDelta				= size;
		targetPos							= defaultPos;
		// Mirrors the start y across zero, then adds the height: a start y of -300 with height
		// 1000 gives a target of 300 + 1000 = 1300.
		targetPos.y							+= 2 * -(defaultPos.y);
		targetPos.y							+= height;
		// This speed moves the text by its own height in 20 seconds.
		speed								= height / 20.0f;
	}

	public void StartCreditRoll() {
		rolledObject.anchoredPosition3D		= defaultPos;
		enabled								= true;
	}

	public void StopCreditRoll() {
		enabled								= false;
	}

	// Update is called once per frame
	void Update () {
		Vector3 anchoredPos					= rolledObject.anchoredPosition3D;
		anchoredPos.y						+= speed * Time.deltaTime;
		rolledObject.anchoredPosition3D		= anchoredPos;
		// On reaching the target the text jumps back to the start, so the roll repeats until
		// StopCreditRoll.
		if( anchoredPos.y >= targetPos.y ) {
			rolledObject.anchoredPosition3D				= defaultPos;
		}
	}
}
