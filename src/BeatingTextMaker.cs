/*
 * Builds one line of a text asset as a row of per-character UI text objects under this object,
 * placing each by the previous characters' preferred widths and then shifting the whole row so it
 * centers on the parent.
 */
using UnityEngine;
using UnityEngine.UI;
public class BeatingTextMaker : MonoBehaviour {

	public Transform textPrefab;
	public TextAsset textAssetToDraw;
	public int textIndex;
	public bool initialActive = false;
	public MakerType makerType;

	// Use this for initialization
	void Start () {
		gameObject.SetActive(initialActive);
		ConstructText();
	}

	void ConstructText()
	{
		string[] lines = textAssetToDraw.text.Split("\n"[0]);
		string line = lines[textIndex];

		// In ReplaceChapter mode, every "[number]" becomes the chapter index of the first
		// GameManager found in the scene.
		if(makerType == MakerType.ReplaceChapter)
		{
			string chapterStr = FindObjectOfType<GameManager>().chapterIndex.ToString();
			line = line.Replace("[number]", chapterStr);
		}

		Vector3 start = Vector3.zero;
		Vector3 currentPos = start;
		
		for (int i = 0; i < line.Length; i++)
		{
			RectTransform newTransform = Instantiate( textPrefab ) as RectTransform;
			Text text = newTransform.GetComponent<Text>();
			Text innerText = newTransform.GetChild(0).GetComponent<Text>();
			string currentString = line.Substring(i, 1);

			newTransform.SetParent(transform);
			newTransform.anchoredPosition3D = currentPos;
			newTransform.localScale = Vector3.one;
			text.text = currentString;
			innerText.text = currentString;

			currentPos.x += text.preferredWidth;
		}

		// Widths 20, 30 and 10 give a total of 60, so positions 0, 20 and 50 become -30, -10 and
		// 20.
		float halfOfWidth = currentPos.x / 2;

		for (int i = 0; i < line.Length; i++)
		{
			// Children are read by index, so this object must start with no children; each prefab
			// also needs a Text on its first child.
			RectTransform textTransform = transform.GetChild(i).GetComponent<RectTransform>();
			Vector3 pos = textTransform.anchoredPosition3D;

			pos.x -= halfOfWidth;

			textTransform.anchoredPosition3D = pos;
		}
	}
}
