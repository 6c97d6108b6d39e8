/*
 * Places this rect just right of a Text element at Start, offsetting the text's anchored position
 * by its preferred width.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslatableReposer : MonoBehaviour
{
	public RectTransform anchoredObject;
	private RectTransform selfRect;

	// Use this for initialization
	void Start ()
	{
		RepositionRect ();
	}

	private void RepositionRect()
	{
		selfRect = transform.GetComponent<RectTransform> ();

		Vector3 anchoredPos = anchoredObject.anchoredPosition3D;
		Text anchoredText = anchoredObject.GetComponent<Text> ();

		float width = anchoredText.preferredWidth;

		anchoredPos.x += width;
		selfRect.anchoredPosition3D = anchoredPos;
	}
}
