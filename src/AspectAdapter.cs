/*
 * On start, sets the attached camera's orthographic size so the view spans the same world width
 * that defaultSize gives at defaultResolution, growing or shrinking the height with the screen's
 * shape.
 */
using UnityEngine;
using UnityEngine.UI;
public class AspectAdapter : MonoBehaviour {

	public Vector2 defaultResolution = new Vector2(1920,1080);
	public float defaultSize = 5.35f;

	// Use this for initialization
	void Start () {
		AdaptSize(); 
	}

	void AdaptSize()
	{
		Camera cameraToAdapt = GetComponent<Camera>();
		float adaptedSize = defaultSize;
		Vector2 currentDimension = new Vector2(Screen.width, Screen.height);

		float syncHeight = CalculateSyncHeight(currentDimension);

		print(currentDimension);
		print(syncHeight);

		if (syncHeight != defaultResolution.y)
		{
			float pixelPerUnit = defaultResolution.y / (defaultSize * 2);
			// This equals defaultSize * syncHeight / defaultResolution.y: a 1280x960 screen gives
			// a syncHeight of 1440 and a size of about 7.13.
			adaptedSize = syncHeight / (pixelPerUnit * 2);
		}

		print("AdaptedSize = " + adaptedSize);
		cameraToAdapt.orthographicSize = adaptedSize;
	}

	private float GetAspectFactor(Vector2 dimension)
	{
		float factor = dimension.x / dimension.y;
		return factor;
	}

	private float CalculateSyncHeight(Vector2 dimension)
	{
		return (defaultResolution.x / dimension.x) * dimension.y;
	}
}
