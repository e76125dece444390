/*
 * Holds one named score, and whether saving adds it to the stored total.
 */
using UnityEngine;

public class ScorePair
{
	public string scoreName;
	public float scoreNumber;
	public bool additive;
	
	public ScorePair(string name, float number, bool isAdditive = false)
	{
		scoreName = name;
		scoreNumber = number;
		additive = isAdditive;		
	}
}
