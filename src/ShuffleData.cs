using UnityEngine;

/// <summary>
/// One cell of a shuffle: where it is, where its chip goes, and that chip's object and value.
/// </summary>
public class ShuffleData {
	public Vector2 pos;
	public Vector2 suffledPos;
	public GameObject suffledObj;
	public int suffledChip;
}
