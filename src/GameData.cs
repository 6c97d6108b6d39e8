/*
 * A serializable record of settings and progress. The attribute lets Unity's serializer store it.
 * By default, sound and music are on at volume 7 and progress starts at chapter 1, stage 1.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameData {
	public bool					sfx						= true;
	public bool					music					= true;
	public bool					fullscreen				= true;
	public bool					tutorial				= true;
	public int					sfxVolume				= 7;
	public int					musicVolume				= 7;
	/// <summary>
	/// The arrays have fixed lengths: five element values and four upgrade flags.
	/// </summary>
	public float[]				elements				= new float[5];
	public int					chapter					= 1;
	public int					stage					= 1;
	public bool[]				upgrade					= new bool[4];
	public List<int>			unlockedChips			= new List<int>();
	public List<int>			displayedHint			= new List<int>();
	public string				lastUpgrade				= "0-0";
	public bool					openingMovie			= false;
	public bool					endingMovie				= false;
	public bool					gameFinished			= false;
	public bool					chapterVoice			= false;
	public bool					relaxedSaved			= false;
	public bool					relaxed					= false;
	public float				score					= 0;
	public int					lastBG					= 0;
}
