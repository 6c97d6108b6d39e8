/*
 * Zooms this singleton camera's orthographic size at a constant rate from initialSize toward
 * targetSize. For example, going from 5.4 to 4.5 over 3 seconds gives a rate of -0.3 per second.
 */
using UnityEngine;

public class CamScaler : MonoBehaviour {
  public static CamScaler Instance;
	public float initialSize = 5.4f;
	public float targetSize = 4.5f;

	Camera selfCamera;
	float speed;

	void Awake () {
    Instance = this;
		selfCamera = GetComponent<Camera>();
	}

  public void InitScaler(float duration){
    selfCamera.orthographicSize = initialSize;
		speed = (targetSize - initialSize)/duration;
		enabled = true;
  }

	void Update () {
		selfCamera.orthographicSize += speed*Time.deltaTime;
	}
}
