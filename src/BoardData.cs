/*
 * Holds one board's level data as settable properties: four per-cell 2D grids, chip and goal
 * arrays, bubble combo and chance values, and a time.
 */
using UnityEngine;

using System;
using System.Xml.Serialization;

public class BoardData : UnityEngine.Object
{
	public int[,] bgId{ get; set; }
	public int[,] tile{ get; set; }
	public int[,] chain{ get; set; }
	public int[,] potion{ get; set; }

	public int[] chips{ get; set; }
	public int[] goal{ get; set; }
	public int[] goalCOunt{ get; set; }
	public int bubleCombo{ get; set; }
	public float bubbleChance{ get; set; }
	public float time{ get; set; }
}
