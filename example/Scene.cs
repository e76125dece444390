// Does the engine's part for the journey game: builds what its scene would hold. Missing art is a
// blank placeholder (blank materials, blank 32x32 tiles).
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// With orthographicSize 2.5 the main camera's view is 5 units tall and 5 * 800 / 600 ≈ 6.67
	/// units wide; MapZ is the depth at which the start, the end and every section are placed.
	/// </summary>
	public const int Width = 800, Height = 600;
	public const float MapZ = 15;

	public static PlayerVan van;

	public static void Build()
	{
		// This is set before any projection is made, because Camera.aspect reads Screen.width and
		// Screen.height, and the section widths below assume the same 800x600.
		Screen.SetResolution(Width, Height, false);

		GameObject cameraGO = new GameObject("Main Camera");
		// Camera.main finds only an enabled camera on an active object with this tag, and
		// Program's Pixel uses it to turn world positions into pixels.
		cameraGO.tag = "MainCamera";
		Camera mainCamera = cameraGO.AddComponent<Camera>();
		mainCamera.orthographic = true;
		mainCamera.orthographicSize = 2.5f;

		BuildGUI();

		// Start is an empty marker and End is a half-unit cube; both sit at the map centre at
		// depth MapZ.
		GameObject start = new GameObject("Start");
		start.transform.position = new Vector3(0, 0, MapZ);
		GameObject end = GameObject.CreatePrimitive(PrimitiveType.Cube);
		end.name = "End";
		end.transform.position = new Vector3(0, 0, MapZ);
		end.transform.localScale = Vector3.one * 0.5f;

		GameObject vanGO = GameObject.CreatePrimitive(PrimitiveType.Cube);
		vanGO.name = "Van";
		vanGO.transform.localScale = Vector3.one * 0.4f;
		// The Rigidbody has gravity off, so the van does not fall; food 10, fuel 10 and money 30
		// are its starting stocks.
		vanGO.AddComponent<Rigidbody>().useGravity = false;
		van = vanGO.AddComponent<PlayerVan>();
		van.food = 10;
		van.fuel = 10;
		van.money = 30;
		string[] crew = { "Ada", "Ben", "Cleo", "Dev" };
		// This writes into van.characters, which must already hold at least four slots.
		for (int i = 0; i < crew.Length; i++)
			van.characters[i] = new Character { name = crew[i] };

		// Five sections across the map from the start (right) to the destination (left), with
		// buffs each map tick; on Ignore Raycast so that clicks reach the route.
		int[,] buffs = { { 0, 0, 0 }, { 1, 0, 0 }, { 0, 0, 0 }, { 0, -1, 0 }, { 0, 0, -1 } };
		// 2 * 2.5 * 800 / 600 / 5 ≈ 1.333, so five sections exactly fill the view's width.
		float sectionWidth = 2 * mainCamera.orthographicSize * Width / Height / 5;
		for (int i = 0; i < 5; i++)
		{
			GameObject sectionGO = new GameObject("Section " + i);
			sectionGO.layer = LayerMask.NameToLayer("Ignore Raycast");
			// Centres run from x = +2.667 for section 0 to -2.667 for section 4, so the outer
			// edges land at ±3.333, the view's half width.
			sectionGO.transform.position = new Vector3(sectionWidth * (2 - i), 0, MapZ);
			// The box is 20 deep and tall, so each section spans the whole height of the map.
			sectionGO.AddComponent<BoxCollider>().size = new Vector3(sectionWidth, 20, 20);
			MapSection section = sectionGO.AddComponent<MapSection>();
			// Row i of buffs gives food, fuel and money: section 1 adds food, section 3 takes fuel
			// and section 4 takes money; sectionN also picks the section's event table.
			section.sectionN = i;
			section.foodBuff = buffs[i, 0];
			section.fuelBuff = buffs[i, 1];
			section.moneyBuff = buffs[i, 2];
		}

		JourneyPlannerGameController controller = new GameObject("Game").AddComponent<JourneyPlannerGameController>();
		controller.startPoint = start.transform;
		controller.endPoint = end.transform;
		controller.pathMat = new Material();
		controller.trailMat = new Material();
	}

	// The GUI is built inactive and switched on whole, so Awake sees every field set.
	static void BuildGUI()
	{
		GameObject gui = new GameObject("GUI");
		gui.SetActive(false);
		// This keeps the GUI and its two cameras 1000 units from the map along z, apart from the
		// map objects.
		gui.transform.position = new Vector3(0, 0, -1000);
		GUIController controller = gui.AddComponent<GUIController>();
		Child("PerspCam", gui, Vector3.zero).AddComponent<Camera>();
		Camera ortho = Child("OrthoCam", gui, Vector3.zero).AddComponent<Camera>();
		ortho.orthographic = true;
		// Size 3 gives a view 6 units tall and 8 wide, which holds every screen text and button
		// placed below, from x ±3.8 and y 2.8 down to y -2.6.
		ortho.orthographicSize = 3;
		controller.wrapTestText = Text(gui, "Wrap test", Vector3.zero, "");

		// The tile template is a cube that stays inactive; its nine tiles are blank 32x32 textures
		// in a single set named Panel.
		GameObject tileTemplate = GameObject.CreatePrimitive(PrimitiveType.Cube);
		tileTemplate.name = "Tile";
		tileTemplate.transform.parent = gui.transform;
		tileTemplate.SetActive(false);
		Texture2D[] tiles = new Texture2D[9];
		for (int i = 0; i < tiles.Length; i++) tiles[i] = new Texture2D(32, 32);
		controller.allNineTileSets = new[] { new NineTileSet { name = "Panel", ULPivotPlane = tileTemplate, tiles = tiles } };

		MapScreen map = ScreenObject<MapScreen>("Map", gui);
		map.timeText = Text(map.gameObject, "Time", new Vector3(-3.8f, 2.8f, 0), "");
		map.foodText = Text(map.gameObject, "Food", new Vector3(-3.8f, 2.4f, 0), "");
		map.fuelText = Text(map.gameObject, "Fuel", new Vector3(-3.8f, 2.0f, 0), "");
		map.moneyText = Text(map.gameObject, "Money", new Vector3(-3.8f, 1.6f, 0), "");
		map.memberTexts = new TextMesh[4];
		for (int i = 0; i < 4; i++)
			map.memberTexts[i] = Text(map.gameObject, "Member " + i, new Vector3(2, 2.8f - 0.4f * i, 0), "");
		map.buttons = new[] {
			MakeButton(map.gameObject, ButtonName.BEGIN, "b", new Vector3(-3, -2.6f, 0)),
			MakeButton(map.gameObject, ButtonName.SETUP, "s", new Vector3(3, -2.6f, 0))
		};

		EventScreen events = ScreenObject<EventScreen>("Event", gui);
		events.eventText = Text(events.gameObject, "Event text", new Vector3(-3, 1.5f, 0), "");
		// A 6x3 box that EventScreen passes to WordWrap as the bounds for eventText.
		BoxCollider box = Child("Text box", events.gameObject, Vector3.zero).AddComponent<BoxCollider>();
		box.size = new Vector3(6, 3, 0.1f);
		events.textBox = box;
		events.buttons = new[] { MakeButton(events.gameObject, ButtonName.READY, "r", new Vector3(0, -2.6f, 0)) };

		EndScreen end = ScreenObject<EndScreen>("End", gui);
		end.causeText = Text(end.gameObject, "Cause", new Vector3(-3, 0.5f, 0), "");
		// This is an empty array rather than null, so the end screen has no buttons.
		end.buttons = new Button[0];

		gui.SetActive(true);
	}

	static T ScreenObject<T>(string name, GameObject gui) where T : GUIScreen
	{
		GameObject go = Child(name, gui, new Vector3(0, 0, 10));
		// The screen object is switched off itself, so it stays off when the whole GUI is switched
		// on at the end of BuildGUI.
		go.SetActive(false);
		T screen = go.AddComponent<T>();
		screen.orthographic = true;
		return screen;
	}

	static GameObject Child(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	static TextMesh Text(GameObject parent, string name, Vector3 localPosition, string text)
	{
		TextMesh mesh = Child(name, parent, localPosition).AddComponent<TextMesh>();
		mesh.characterSize = 0.2f;
		mesh.text = text;
		return mesh;
	}

	static Button MakeButton(GameObject screen, ButtonName buttonName, string hotkey, Vector3 localPosition)
	{
		GameObject go = Child(buttonName.ToString(), screen, localPosition);
		Button button = go.AddComponent<Button>();
		button.buttonName = buttonName;
		button.hotkey = hotkey;
		// The label reads, for example, "BEGIN (b)", built from the enum name and the hotkey.
		button.buttonText = Text(go, "Label", new Vector3(-0.5f, 0.1f, 0), buttonName + " (" + hotkey + ")");
		return button;
	}
}
