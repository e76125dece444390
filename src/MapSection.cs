/*
 * Marks a map region: sectionN selects an event table, and the buffs are per-tick gains.
 */
using UnityEngine;

public class MapSection : MonoBehaviour {
	public int sectionN;
	
	public int foodBuff;
	
	public int moneyBuff;
	
	public int fuelBuff;

}
