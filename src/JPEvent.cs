using UnityEngine;

/// <summary>
/// One event of a map section's table: the text it shows and what it does to the van.
/// </summary>
public class JPEvent {
	public string text;
	public float food;
	public float fuel;
	public float money;
	/// <summary>
	/// Added to every crew member's morale, which stays at or below PlayerVan.maxMorale.
	/// </summary>
	public float morale;
	public bool used;

	public JPEvent(JSONObject eventJSON)
	{
		text = eventJSON.GetField("text").str;
		food = Number(eventJSON, "food");
		fuel = Number(eventJSON, "fuel");
		money = Number(eventJSON, "money");
		morale = Number(eventJSON, "morale");
	}

	static float Number(JSONObject eventJSON, string field)
	{
		return eventJSON.HasField(field) ? eventJSON.GetField(field).n : 0;
	}

	public void DoEvent()
	{
		PlayerVan.me.food += food;
		PlayerVan.me.fuel += fuel;
		PlayerVan.me.money += money;
		foreach(Character character in PlayerVan.me.characters)
			character.morale = Mathf.Min(character.morale + morale, PlayerVan.maxMorale);
		used = true;
	}
}
