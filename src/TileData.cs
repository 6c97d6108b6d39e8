/// <summary>
/// Holds one board tile's chip id, status, chain, tile value, web flag and chip object.
/// </summary>
public class TileData : UnityEngine.Object
{
	public int chipId { get; set; }
	public Status tileStatus { get; set; }
	public int chain { get; set; }
	public int tile { get; set; }
	public bool webbed { get; set; }

	public UnityEngine.GameObject chipObj {get;set;}
}
