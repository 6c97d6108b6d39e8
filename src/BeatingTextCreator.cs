using UnityEngine;
using UnityEngine.UI;
public class BeatingTextCreator : MonoBehaviour {

	public Transform textPrefab;
	public TextAsset textAssetToDraw;
	public int textIndex;
	public string textOrder;
	public Sprite[] textSpriteInOrder;
	// Distance between text
	public float characterDistance = 35;

	// Use this for initialization
	void Start () {
		// The letters are still built as children while inactive and appear once the object is
		// activated.
		gameObject.SetActive(false);
		ConstructText();
	}

	void ConstructText()
	{
		print("Constructing");
		string[] lines = textAssetToDraw.text.Split("\n"[0]);

		// textIndex must be a valid line index, or this throws.
		string line = lines[textIndex];

		int totalCharacterNumber = line.Length; 

		// when character number is odd, start from the middle character
		float start = Mathf.Ceil(totalCharacterNumber / 2.0f) - 1;

		// but if character Number is even, sit at the midpoint.
		if (totalCharacterNumber % 2 == 0)
		{
			start += 0.5f;
		}
				
		// set start from left
		start *= -characterDistance;

		// Example with characterDistance 35: five characters sit at -70, -35, 0, 35, 70; four sit
		// at -52.5, -17.5, 17.5, 52.5.
		for (int i = 0; i < totalCharacterNumber; i++)
		{
			string currentString = line.Substring(i, 1).ToUpper();

			// Spaces and characters missing from textOrder create nothing but keep their slot,
			// because the x position comes from i.
			if (currentString != " ")
			{
				// search current Character in Order String
				int textSpriteIndex = textOrder.IndexOf(currentString);

				if (textSpriteIndex >= 0)
				{
					// Get Picture fits to Character
					Transform thisPrefab = Instantiate( textPrefab );					
					// textSpriteInOrder must follow the order of textOrder and be at least as
					// long.
					Sprite thisSprite = textSpriteInOrder[textSpriteIndex];
					Image img = thisPrefab.GetComponent<Image>();
					RectTransform rt = thisPrefab.GetComponent<RectTransform>();
					Vector3 pos = Vector3.zero;
					Vector3 scale = Vector3.one;

					// set parent for drawing
					thisPrefab.SetParent(transform);
					// paste sprite
					img.sprite = thisSprite;

					// set position with adequate space between Characters
					pos.x = start + i * characterDistance;
					rt.anchoredPosition3D = pos;

					rt.localScale = scale;
				}
			}
		}
	}
}
