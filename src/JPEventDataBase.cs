using System.Collections.Generic;

public class JPEventTable {
	public List<JPEvent> events = new List<JPEvent>();
}

/// <summary>
/// The event tables, one a map section by its sectionN, then the static events; loaded from the
/// event file's list of tables, each {"events": [...]}.
/// </summary>
public class JPEventDataBase {
	public static JPEventDataBase me = new JPEventDataBase();

	public List<JPEventTable> eventTables = new List<JPEventTable>();

	public void Load(JSONObject data)
	{
		eventTables.Clear();
		foreach(JSONObject tableJSON in data.list)
		{
			JPEventTable table = new JPEventTable();
			foreach(JSONObject eventJSON in tableJSON.GetField("events").list)
				table.events.Add(new JPEvent(eventJSON));
			eventTables.Add(table);
		}
	}
}
