/*
 * Grows the object's local x and y scale by a constant amount per second, at a rate that
 * InitScaler sets.
 */
using UnityEngine;

public class ImageScaler : MonoBehaviour {

    private float speed;
    public float targetSize = 1.2f;
	void Start () {
        
	}

    /// <summary>
    /// The rate makes the scale rise by targetSize - 1 over duration seconds; for example, 1.2 over
    /// 2 s gives 0.1 per second. Until this is called the rate is 0 and nothing grows.
    /// </summary>
    public void InitScaler(float duration)
    {
        speed = (targetSize-1)/duration;
    }
	
	// Update is called once per frame
	void Update () {
        Vector3 moveSize = new Vector3(speed * Time.deltaTime, speed * Time.deltaTime, 0);
        transform.localScale += moveSize;
	}
}
