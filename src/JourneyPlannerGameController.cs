/*
 * Runs a travel game along an editable curve from a start point at the right screen edge to an end
 * point at the left edge, with a trail curve behind the player and an event database loaded from a
 * JSON file. Once StartPathTraverse sets a per-step speed, FixedUpdate advances placement (0 to 1
 * along the path) and Update moves the player there, drops trail points and fires random events,
 * applies section buffs and food and fuel drain, refreshes the map screen and checks end
 * conditions. Events set paused until EndEvent is set true. UpdateJourney and NewPath set
 * updating, freezing play until StartPathTraverse clears it.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class JourneyPlannerGameController : GameController {
	/// <summary>
	/// Values index events in the static table; MONEYCONVERSION is 0, the first event there.
	/// </summary>
	enum STATIC_EVENT {
		MONEYCONVERSION,
		ENDGAME,
		MEMBERLOSS
	}
	
	public CurveObject path;
	public CurveObject trail;
	public CurvePopulator pathPop;
	public CurveClicker pathCC;
	
	public GameObject mapGO;
	
	public Transform startPoint;
	public Transform endPoint;
	
	public GameObject player;
	
	//GAME DATA
	public bool paused = false;
	public bool gameOver = false;
	public float globalTime = 0;
	/// <summary>
	/// Time.time at the last frame; Update keeps it current while halted so globalTime does not
	/// jump by the halted duration on resume.
	/// </summary>
	float lastRecordedTime;
	
	public float travelSpeed; // total curvelength over time
	public float placement; // percentage along curve from 0 to 1 not appropriate for event splicing but is a known storage stage
	public int atrophiedManips;
	
	//MISC
	Vector3 trailOffset = Vector3.forward * -0.5f;
	float lastMapTick;
	float mapTick = 1.75f;
	
	float lastResourceDrainTick;
	float resourceDrainTick = 3.0f;
	
	public static JourneyPlannerGameController _me2;
	
	/// <summary>
	/// Casts the inherited me on first access and caches the result.
	/// </summary>
	public static JourneyPlannerGameController me2
	{
	    get
	    {
	        if(!_me2)
	            _me2 = (JourneyPlannerGameController)me;
	        return _me2;
	    }
	}
	
	public Material trailMat;
	public Material pathMat;
	
	//EVENT STUFF
	int staticEventTableIndex = 5;
	string newGameEventName = "newGameEventHandler.txt";
	public static string loadPath;
	FileStream saveFileStream = null;
	byte[] bytesRead;
	
	public JPEvent currentEvent;
	
	/// <summary>
	/// With the 3 second interval, the first event fires once globalTime passes 7.
	/// </summary>
	float lastGeneratedEvent = 4;
	
	float generationInterval = 3.0f;
	
	bool _endEvent = false;
	
	//updating
	public bool updating = false;
	
	float ongoingPlacement;
	
	public override void Awake ()
	{
		base.Awake ();
		// MapSetup and EventSetup are added to the inherited SetupAdditions delegate rather than
		// called here.
		CurveUtility.AddDelegate(ref SetupAdditions, MapSetup);
		CurveUtility.AddDelegate(ref SetupAdditions, EventSetup);
	}
	
	void MapSetup()
	{
		// Start sits at the right world edge and the end at the left, both vertically centred,
		// each keeping its own z.
		startPoint.position = new Vector3(bottomRightWorld.x, centerWorld.y, startPoint.position.z);
		endPoint.position = new Vector3(topLeftWorld.x, centerWorld.y, endPoint.position.z);
		endPoint.gameObject.AddComponent<Destination>();
		
		if(PlayerVan.me)
			player = PlayerVan.me.gameObject;
		// Must precede NewPath, which reads the player position for the first control point.
		player.transform.position = startPoint.position;
		
		path = CurveObject.CreateCurve();
		NewPath();
		path.curveMat = pathMat;
		ManipulationPoint.ScreenRatio = new Vector2(wRatio, hRatio);
		path.meshDisplay = true;
		path.radius = 0.25f;
		path.subdivisions = 8;
		path.widthDivisions = 8;
		path.edgeOffset = 5;
		path.updateCurve = true;
		path.UpdateCurve();
		
		// The trail starts as three coincident points at the start position.
		trail = CurveObject.CreateCurve(new Vector3[]{startPoint.position, startPoint.position, startPoint.position});
		trail.meshDisplay = true;
		trail.subdivisions = 4;
		trail.radius = 0.25f;
		trail.widthDivisions = 8;
		trail.curveMat = trailMat;
		trail.UpdateCurve();
		
		pathPop = path.gameObject.AddComponent<CurvePopulator>();
		pathPop.placementCurve = path;
		pathPop.placeEvenly = false;
		// Automatic placement is off because Update and UpdateJourney set each object's placement
		// themselves.
		pathPop._updatePlacement = false;
		
		pathCC = path.gameObject.AddComponent<CurveClicker>();
		pathCC.curve = path;
		
		// Without an existing van, a gravity-free cube with a PlayerVan component is built and
		// placed on the path instead.
		if(PlayerVan.me)
			pathPop.AddObject(PlayerVan.me.transform);
		else
		{
			player = GameObject.CreatePrimitive(PrimitiveType.Cube);
		
			Rigidbody playerRB = player.AddComponent<Rigidbody>();
			playerRB.useGravity = false;
			playerRB.freezeRotation = true;
			player.AddComponent<PlayerVan>();
			
			player.transform.localEulerAngles = Vector3.right * 90;
	    	pathPop.AddObject(player.transform);
		}
		
		
	}
	
	public void EventSetup()
	{
		string eventPath = string.Empty;
		// loadPath is used once and cleared, so the next setup falls back to the new-game file.
		if(loadPath != null)
		{
			eventPath = loadPath;
			loadPath = null;
		}
		else
			eventPath = Path.Combine(Application.dataPath, newGameEventName);
		
		// With no file present, the database is not loaded.
		if(File.Exists(eventPath))
		{
			saveFileStream = File.OpenRead(eventPath);
			bytesRead = new byte[saveFileStream.Length];
			int amountToRead = (int)(saveFileStream.Length);
			while(amountToRead > 0)
			{
				int readCount = saveFileStream.Read(bytesRead, 0, (int)(saveFileStream.Length));
				if(readCount == 0) break;
				amountToRead -= readCount;
			}
	
			// The whole buffer is decoded as UTF-8 text and parsed as JSON.
			JSONObject jsonObject = new JSONObject(new System.Text.UTF8Encoding(true).GetString(bytesRead, 0, (int)(saveFileStream.Length)));
			saveFileStream.Close();
			Debug.Log("loading DB");
			JPEventDataBase.me.Load(jsonObject);
		}
	}
	
	
	// Use this for initialization
	public override void Start ()
	{
        globalTime = 0;
		travelSpeed = .003f;
		placement = 0;
		paused = false;
		base.Start();
		GUIController.SwitchScreen(MapScreen.me, true);
	}

    void FixedUpdate()
    {
        if (paused || updating || gameOver)
            return;
        // pathTravelSpeed is 0 until StartPathTraverse sets it, so placement stays put before
        // then.
        placement += pathTravelSpeed;
    }
	
	// Update is called once per frame
	public override void Update ()
	{
		// Paused, updating or gameOver halts everything below.
		if(paused || updating || gameOver)
		{
			lastRecordedTime = Time.time;
		}
		
		if(paused || updating || gameOver)
			return;
		
		// Every placed object gets the same fraction along the path.
		for(int i = 0; i < pathPop.placedObjects.Count; i ++)
		{
			pathPop.objectPlacement[i] = placement;
			pathPop.UpdatePlacement(i);
		}
		
		// Every 3 seconds of game time the trail gains a point behind the player (z offset -0.5),
		// then an event fires and pauses play.
		if(globalTime - lastGeneratedEvent > generationInterval)
		{
			trail.AddControlPoint(player.transform.position + trailOffset);
			trail.UpdateCurve();
			GenerateEvent();
			lastGeneratedEvent = globalTime;
		}
		
		// Section buffs apply every 1.75 seconds, only once the van has entered a section.
		if(PlayerVan.me && PlayerVan.me.currentMapSection && globalTime - lastMapTick > mapTick)
		{
		 	PlayerVan.me.food += PlayerVan.me.currentMapSection.foodBuff;
		 	PlayerVan.me.fuel += PlayerVan.me.currentMapSection.fuelBuff;
		 	PlayerVan.me.money += PlayerVan.me.currentMapSection.moneyBuff;
			lastMapTick = globalTime;
		}
		
		// Every 3 seconds one unit each of food and fuel is used.
		if(globalTime - lastResourceDrainTick > resourceDrainTick)
		{
			PlayerVan.me.food --;
		 	PlayerVan.me.fuel --;
			lastResourceDrainTick = globalTime;
		}
		
		if(GUIController.me.currentScreen == MapScreen.me)
		{
			if(MapScreen.me.timeText)
				MapScreen.me.timeText.text = "Time: " + Mathf.Round(globalTime);
			if(MapScreen.me.foodText)
				MapScreen.me.foodText.text = "Food: " + PlayerVan.me.food;
			if(MapScreen.me.fuelText)
				MapScreen.me.fuelText.text = "Fuel: " + PlayerVan.me.fuel;
			if(MapScreen.me.moneyText)
				MapScreen.me.moneyText.text = "Money: " + PlayerVan.me.money;
			
			MapScreen.me.UpdateMemberDisplay();
		}
		
		
		// Running below zero on food or fuel ends the game when money is at most 0; otherwise the
		// money conversion event fires, which pauses play.
		if(PlayerVan.me.food < 0 || PlayerVan.me.fuel < 0)
		{
			if(PlayerVan.me.money <= 0)
			{
				EndScreen.endGameCause = EndScreen.END_GAME_CAUSE.OUT_OF_MONEY;
				EndGame();
			}
			else
			{
				currentEvent = JPEventDataBase.me.eventTables[staticEventTableIndex].events[(int)STATIC_EVENT.MONEYCONVERSION];// possible event for money convert which is item 0 on table 5 in the factory-ish database

				TriggerEvent();
			}
		}
		// The game ends once two or more characters have morale at or below 0.
		int deadMembers = 0;
		for(int i = 0; i < PlayerVan.me.characters.Length; i ++)
		{
			if(PlayerVan.me.characters[i].morale <= 0)
				deadMembers ++;
		}
		if(deadMembers >= 2)
		{
			EndScreen.endGameCause = EndScreen.END_GAME_CAUSE.MEMBER_LOSS;
			EndGame();
		}
		// Adds the real time elapsed since the last running frame.
		globalTime += Time.time - lastRecordedTime;
		lastRecordedTime = Time.time;
		
	}
	
	/// <summary>
	/// Fraction of the path covered per physics step, set by StartPathTraverse.
	/// </summary>
	float pathTravelSpeed;
	
	/// <summary>
	/// Setting gameOver halts both Update and FixedUpdate; the end screen shows only if one exists.
	/// </summary>
	public void EndGame()
	{
		gameOver = true;
		if(EndScreen.me)
			GUIController.SwitchScreen(EndScreen.me, true);
	}
	
	void GenerateEvent()
	{
		// sectionN is the table index; a section past the last table yields no event.
		if(PlayerVan.me.currentMapSection.sectionN >= JPEventDataBase.me.eventTables.Count)
		{
			Debug.Log("section larger then event tables");
			return;
		}
		
		currentEvent = JPEventDataBase.me.eventTables[PlayerVan.me.currentMapSection.sectionN].events[Random.Range(0, JPEventDataBase.me.eventTables[PlayerVan.me.currentMapSection.sectionN].events.Count)];
		
		// Retries while the picked event is marked used, at most count minus one times; with 5
		// events, counter starts at 3 and allows 4 retries, after which a used event may still
		// fire.
		int counter = JPEventDataBase.me.eventTables[PlayerVan.me.currentMapSection.sectionN].events.Count - 2;
		while(currentEvent.used && counter >= 0)
		{
			counter --;
			currentEvent = JPEventDataBase.me.eventTables[PlayerVan.me.currentMapSection.sectionN].events[Random.Range(0, JPEventDataBase.me.eventTables[PlayerVan.me.currentMapSection.sectionN].events.Count)];
		}
		
		TriggerEvent();
	}
	
	void TriggerEvent()
	{
		// Pausing first stops Update and FixedUpdate while the event runs.
		paused = true;
		currentEvent.DoEvent();
		if(EventScreen.me)
            GUIController.SwitchScreen(EventScreen.me, true);
		
		// InEvent goes to CurveUtility as the wait condition and EventEnd as the follow-up.
		CurveUtility.DoFuncUntilBangFuncThenFunc(null, InEvent, EventEnd, this);
	}
	
	/// <summary>
	/// Setting true makes InEvent return false.
	/// </summary>
	public bool EndEvent
	{
		set
		{
			_endEvent = value;
		}
	}
	
	bool InEvent()
	{
		return !_endEvent;
	}
	
	void EventEnd()
	{
		GUIController.SwitchScreen(MapScreen.me, true);
		paused = false;
		// Reset so the next event waits for EndEvent again.
		_endEvent = false;
	}
	
	public void UpdateJourney()
	{
		updating = true;
		
		List<GameObject> newControlPoints = new List<GameObject>();
		// Control point i counts as passed when i divided by the count is at most placement; with
		// 4 points and placement 0.3, points 0 and 1 (0 and 0.25) join the trail and points 2 and
		// 3 stay.
		for(int i = 0; i < path.curveControlPoints.Count; i ++)
		{
			if(i * (1f / path.curveControlPoints.Count) <= placement)
			{
				// The check avoids adding a point the trail already holds, such as the shared
				// first point of a previous path.
				if(!trail.curveControlPoints.Contains(path.curveControlPoints[i]))
					trail.curveControlPoints.Add(path.curveControlPoints[i]);
			}
			else
				newControlPoints.Add(path.curveControlPoints[i]);
		}

		
		trail.AddControlPoint(player.transform.position, true).AddComponent<ManipulationPoint>();
		
		
		// The new path starts at the player's point just added to the trail, so path and trail
		// join there.
		newControlPoints.Insert(0, trail.curveControlPoints[trail.curveControlPoints.Count - 1]);
		path.curveControlPoints = newControlPoints;
		path.UpdateCurve();
		// Progress is kept in ongoingPlacement and placement restarts at 0 for the shortened path.
		ongoingPlacement += placement;
		Debug.Log("placement: " + placement + " ongoingPlacement: " + ongoingPlacement);
		placement = 0;
		
		// Trail points lose their colliders and are hidden.
		for(int i = 0; i < trail.curveControlPoints.Count; i ++)
		{
			if(trail.curveControlPoints[i].collider)
				Destroy(trail.curveControlPoints[i].collider);
			if(trail.curveControlPoints[i].GetComponent<Renderer>())
				trail.curveControlPoints[i].GetComponent<Renderer>().enabled = false;
		}
		
		trail.UpdateCurve();
		
		// Placed objects are moved to the start of the new path; updating stays true until
		// StartPathTraverse.
		for(int i = 0; i < pathPop.placedObjects.Count; i ++)
		{
			pathPop.objectPlacement[i] = placement;
			pathPop.UpdatePlacement(i);
		}
	}
	
	/// <summary>
	/// Rebuilds the path as three points: the player, a point halfway to the end, and the end, and
	/// turns on adding points by clicking.
	/// </summary>
	public void NewPath()
	{
		updating = true;
		path.Clear();
		path.AddControlPoint(player.transform.position).AddComponent<ManipulationPoint>();
		path.AddControlPoint(Vector3.Lerp(player.transform.position, endPoint.position, .5f), true).AddComponent<ManipulationPoint>();
		path.AddControlPoint(endPoint.position).AddComponent<ManipulationPoint>();
		
		if(pathCC)
			pathCC.createManipulationPointOnClick = true;
	}
	
	public void StartPathTraverse()
	{
		placement = 0;
		// Dividing by path length makes travelSpeed a distance per step; with travelSpeed 0.003
		// and length 30, placement grows 0.0001 per step, reaching 1 after 10000 steps.
		pathTravelSpeed = (travelSpeed / path.TotalDistance); //make pathTravelSpeed a factor of length
		
		pathCC.createManipulationPointOnClick = false;
		
		// Every control point is hidden and made unclickable, locking the route during travel.
		for(int i = 0; i < path.curveControlPoints.Count; i ++)
		{
			ManipulationPoint manip = path.curveControlPoints[i].GetComponent<ManipulationPoint>();
			if(path.curveControlPoints[i].GetComponent<Renderer>())
				path.curveControlPoints[i].GetComponent<Renderer>().enabled = false;
			
			manip.canClick = false;
		}
		
		updating = false;
	}
}
