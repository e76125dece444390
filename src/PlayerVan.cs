/*
 * Defines party members and the van holding food, fuel, money and members; the van tracks the
 * section it last hit and ends the game at the destination.
 */
using UnityEngine;

[System.Serializable]
public class Character
{
	public float morale = 10;
	
	public string name;
	
	public string portraitName;
}

public class PlayerVan : MonoBehaviour {
	public static PlayerVan me;
	
	public static float maxMorale = 10;
	
	public float food;
	public float fuel;
	public float money;
	
	public Character[] characters = new Character[4];
	
	public MapSection currentMapSection; 
	public MapSection lastMapSection;
	
	public float mapSectionLastTick;
	
	void Awake()
	{
		// The most recently awakened van becomes me, which the controller reads.
		me = this;
	}
	
	void OnCollisionEnter(Collision data)
	{
		// On hitting a section the previous one is kept and the entry time stored in game time.
		MapSection tempSection = data.collider.gameObject.GetComponent<MapSection>();
		if(tempSection)
		{
			mapSectionLastTick = JourneyPlannerGameController.me2.globalTime;
			lastMapSection = currentMapSection;
			currentMapSection = tempSection;
		}
		
		Destination tempDestination = data.collider.gameObject.GetComponent<Destination>();
		if(tempDestination)
		{
			JourneyPlannerGameController.me2.EndGame();
		}
	}
}
