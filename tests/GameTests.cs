// The game, through the start's scene, typed keys and mouse presses.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test rebuilds the scene through Start and then acts only through keys, mouse presses and
/// frames run by Host, reading the controller, van and screens that the build leaves behind.
/// </summary>
public class GameTests
{
	static JourneyPlannerGameController G => JourneyPlannerGameController.me2;
	static PlayerVan Van => Scene.van;
	/// <summary>
	/// Copies one event table to an array: in the new-game data index 0 gives the first event on
	/// the route and index 5 the forced money conversion.
	/// </summary>
	static JPEvent[] Table(int n) => JPEventDataBase.me.eventTables[n].events.ToArray();

	/// <summary>
	/// Clears the static state a previous test could leave (host, end cause, load path) and seeds
	/// Random, so the same seed always draws the same events; the two frames let the scene start up
	/// before any input.
	/// </summary>
	static void Start(int seed = 1, string load = null)
	{
		Host.Reset();
		EndScreen.endGameCause = default;
		JourneyPlannerGameController.loadPath = load;
		Random.InitState(seed);
		Scene.Build();
		Host.RunFrames(2);
	}

	/// <summary>
	/// Presses the key for one frame and releases it on the next, so the game sees both the press
	/// and the release.
	/// </summary>
	static void Key(string k)
	{
		Input.SetKey(k, true);
		Host.RunFrame();
		Input.SetKey(k, false);
		Host.RunFrame();
	}

	/// <summary>
	/// Sets only the left button; tests that need the right button hold it with
	/// Input.SetMouseButton(1, …) around these calls.
	/// </summary>
	static void Mouse(float x, float y, bool left)
	{
		Input.SetMousePosition(new Vector3(x, y, 0));
		Input.SetMouseButton(0, left);
		Host.RunFrame();
	}

	static void Click(float x, float y)
	{
		Mouse(x, y, true);
		Mouse(x, y, false);
	}

	// Asserts the pixel an object stands on.
	static void At(float x, float y, GameObject o)
	{
		// Compares in screen pixels with a tolerance of one pixel, so the route's pixel layout can
		// be checked directly.
		Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
		Assert.Equal(x, p.x, 1.0);
		Assert.Equal(y, p.y, 1.0);
	}

	static GUIScreen Cur => GUIController.me.currentScreen;

	/// <summary>
	/// Checks the whole end state at once: the flag, the end screen being current, the cause and
	/// the text shown for that cause.
	/// </summary>
	static void Ended(EndScreen.END_GAME_CAUSE cause, string text)
	{
		Assert.True(G.gameOver);
		Assert.Same(EndScreen.me, Cur);
		Assert.Equal(cause, EndScreen.endGameCause);
		Assert.Equal(text, EndScreen.me.causeText.text);
	}

	[Fact]
	public void StartPlacesVanRouteAndLoadsNewGameEvents()
	{
		Start();
		// The van starts at the right edge and the end point at the left, with the route's middle
		// point halfway at pixel 400.
		At(800, 300, Van.gameObject);
		At(0, 300, G.endPoint.gameObject);
		Assert.Equal(3, G.path.curveControlPoints.Count);
		At(800, 300, G.path.curveControlPoints[0]);
		At(400, 300, G.path.curveControlPoints[1]);
		At(0, 300, G.path.curveControlPoints[2]);
		Assert.Equal(6, JPEventDataBase.me.eventTables.Count);
		Assert.Equal("A roadside stall sells you fresh bread.", Table(0)[0].text);
		Assert.Same(MapScreen.me, Cur);
	}

	[Fact]
	public void ClickAddsAndDragsPointClampsToPlayAreaRightClickRemoves()
	{
		Start();
		// Press at 200 and drag to 420 while held: the new point follows the drag and is inserted
		// at index 2, between the middle point and the end point, in route order.
		Mouse(200, 300, true);
		Mouse(200, 420, true);
		Mouse(200, 420, false);
		var points = G.path.curveControlPoints;
		Assert.Equal(4, points.Count);
		GameObject added = points[2];
		At(200, 420, added);

		Mouse(200, 420, true);
		// Dragging to pixel 700 stops at 600, the play area's lower limit.
		Mouse(200, 700, true);
		Mouse(200, 700, false);
		At(200, 600, added);

		GameObject middle = points[1];
		// Holding the right button while clicking over the middle point removes it; the destroyed
		// object then compares equal to null through Unity's == operator.
		Input.SetMouseButton(1, true);
		Click(400, 300);
		Input.SetMouseButton(1, false);
		Host.RunFrame();
		Assert.Equal(3, points.Count);
		Assert.DoesNotContain(middle, points);
		Assert.True(middle == null);

		Start();
		// Each click lands in x order between the start point at 800 and the middle point at 400,
		// whatever order the clicks came in.
		foreach (float x in new[] { 700f, 600f, 500f }) Click(x, 300);
		float[] inOrder = { 800, 700, 600, 500, 400, 0 };
		for (int i = 0; i < 6; i++) At(inOrder[i], 300, G.path.curveControlPoints[i]);

		Camera.main.transform.position = new Vector3(0, 0, -100); // further than the route's bounds reach from the origin
		// After the camera moves, the new point at 300 is index 5, between 400 and the end, and
		// still sits under the clicked pixel.
		Click(300, 300);
		At(300, 300, G.path.curveControlPoints[5]);
	}

	[Fact]
	public void BeginMovesVanShowsStatsDrainsAndAddsSectionBuffs()
	{
		Start();
		// Putting the van in section 1 by hand gives it that section's buff from the first tick.
		Van.currentMapSection = GameObject.Find("Section 1").GetComponent<MapSection>(); // food +1 a tick
		Key("b");
		Host.RunSeconds(5);
		// 250 frames at 0.003 units a frame: 0.75 units, 90 pixels.
		At(710, 300, Van.gameObject);
		MapScreen m = MapScreen.me;
		Assert.Equal("Time: 5", m.timeText.text);
		Assert.Equal("Food: 11", m.foodText.text); // 10, +1 at 1.75 s and 3.5 s, -1 at 3 s
		// Fuel 10 minus one drain; money and morale unchanged after 5 s.
		Assert.Equal("Fuel: 9", m.fuelText.text);
		Assert.Equal("Money: 30", m.moneyText.text);
		Assert.Equal("Ada: 10", m.memberTexts[0].text);
		Assert.Equal("Dev: 10", m.memberTexts[3].text);
	}

	[Fact]
	public void EventFiresAfterTravelPausesShowsTextAndReadyResumes()
	{
		Start(1);
		Key("b");
		Host.RunSeconds(7.5f);
		Assert.Same(EventScreen.me, Cur);
		Assert.True(G.paused);
		Assert.Same(Table(0)[0], G.currentEvent);
		Assert.Equal("A roadside stall sells you fresh bread.", EventScreen.me.eventText.text);
		// Money 30 at 5 s becomes 28 by the time the event shows.
		Assert.Equal(11, Van.food); // 10, -2 drained, +3
		Assert.Equal(28, Van.money);
		// The trail gained a point at the van.
		Assert.Equal(4, G.trail.curveControlPoints.Count);
		Vector3 van = Van.transform.position;
		// The trail point sits half a unit in front of the van along z.
		Assert.Equal(van + new Vector3(0, 0, -0.5f), G.trail.curveControlPoints[3].transform.position);

		Host.RunSeconds(1);
		// While paused the van does not move, even with frames running.
		Assert.Equal(van, Van.transform.position);
		Key("r");
		Assert.Same(MapScreen.me, Cur);
		Assert.False(G.paused);
		Host.RunSeconds(2.8f);
		Assert.Same(MapScreen.me, Cur);
		// Resumed travel moves the van left, toward the end point.
		Assert.True(Van.transform.position.x < van.x);
		Host.RunSeconds(0.4f);
		// 3 s later, now in section 1.
		Assert.Same(EventScreen.me, Cur);
		Assert.Contains(G.currentEvent, Table(1));
	}

	[Fact]
	public void FuelBelowZeroWithMoneyForcesMoneyConversion()
	{
		Start();
		Van.fuel = 0;
		Key("b");
		Host.RunSeconds(3.5f);
		Assert.Same(EventScreen.me, Cur);
		Assert.Same(Table(5)[0], G.currentEvent);
		Assert.Equal("Supplies ran out, so you spend money on food and fuel.", EventScreen.me.eventText.text);
		// Fuel 0 at the start goes below zero after one drain, which forces table 5's event at 3.5
		// s instead of a random one; money goes from 30 to 20.
		Assert.Equal(4, Van.fuel); // -1 drained, +5
		Assert.Equal(14, Van.food);
		Assert.Equal(20, Van.money);
		Assert.False(G.gameOver);
	}

	[Fact]
	public void ShortageForcesConversionAgainThenEndsOutOfMoney()
	{
		Start();
		Van.food = -6;
		Van.money = 5;
		Key("b");
		// With food already at -6, pressing b fires the conversion at once: food -6 + 5 = -1,
		// money 5 - 10 = -5.
		Assert.Same(EventScreen.me, Cur);
		Assert.Equal(-1, Van.food);
		Assert.Equal(-5, Van.money);
		Key("r");
		Assert.False(G.gameOver);
		// Food is still below zero after resuming, and with no money left the next frame ends the
		// game instead of converting again, so money stays at -5.
		Host.RunFrame();
		Ended(EndScreen.END_GAME_CAUSE.OUT_OF_MONEY, "Out of money: the van can go no further.");
		Assert.Equal(-5, Van.money);
	}

	[Fact]
	public void SecondCrewMemberAtZeroMoraleEndsGame()
	{
		Start();
		Van.characters[0].morale = 0;
		Key("b");
		Host.RunSeconds(1);
		Assert.False(G.gameOver); // one is not enough
		// A second member at or below zero morale is enough to end the game.
		Van.characters[2].morale = -1;
		Host.RunFrame();
		Ended(EndScreen.END_GAME_CAUSE.MEMBER_LOSS, "Too many of the crew have given up.");
	}

	// Both causes in one frame: crew loss, checked last, names the end.
	[Fact]
	public void EndTextFollowsCauseWhenMoneyAndCrewRunOutTogether()
	{
		Start();
		Van.food = -1;
		Van.money = 0;
		Van.characters[0].morale = 0;
		Van.characters[1].morale = 0;
		Key("b");
		Host.RunFrame();
		Ended(EndScreen.END_GAME_CAUSE.MEMBER_LOSS, "Too many of the crew have given up.");
	}

	[Fact]
	public void VanReachingDestinationEndsGame()
	{
		Start(0);
		Key("b");
		// Events are resumed as soon as they show; the 200-round cap stops the loop if the game
		// never ends.
		for (int i = 0; i < 200 && !G.gameOver; i++)
		{
			if (Cur == EventScreen.me) Key("r");
			else Host.RunSeconds(1);
			Assert.True(G.trail.curveControlPoints.Count < 20); // a point an event, not a frame
		}
		Ended(EndScreen.END_GAME_CAUSE.DESTINATION, "The van arrived at its destination.");
		At(54, 300, Van.gameObject); // touching the destination's cube
	}

	[Fact]
	public void SetupRestartsRouteAtVanAndBeginGoesOn()
	{
		Start();
		Key("b");
		// At 0.003 units a frame the van is at pixel 710 after 5 s.
		Host.RunSeconds(5);
		GameObject start = G.path.curveControlPoints[0];
		Key("s");
		var path = G.path.curveControlPoints;
		var trail = G.trail.curveControlPoints;
		Assert.Equal(3, path.Count);
		Assert.Equal(5, trail.Count); // 3 seeds, the passed start point, the van's point
		Assert.Same(start, trail[3]);
		Assert.Same(trail[4], path[0]);
		Assert.Equal(Van.transform.position, path[0].transform.position);
		At(710, 300, Van.gameObject);
		Assert.Equal(0, G.placement);
		// After s the van stays at 710 until b is pressed again.
		Host.RunSeconds(1);
		At(710, 300, Van.gameObject); // stopped while re-planning

		Key("b");
		Host.RunSeconds(1);
		// One more second moves it 18 pixels (90 pixels in 5 s), from 710 to 692.
		At(692, 300, Van.gameObject);
		// The 0.06 beyond the 6 s run matches three 0.02 s frames (250 frames in 5 s) from the key
		// presses.
		Assert.Equal(6.06f, G.globalTime, 0.01f);
	}

	[Fact]
	public void SetupMovesPointsWhoseIndexShareIsAtMostPlacement()
	{
		Start();
		// Clicks at 740, 670, 600 and 200 give seven points in x order: 800, 740, 670, 600, 400,
		// 200, 0.
		foreach (float x in new float[] { 740, 670, 600, 200 }) Click(x, 300);
		var before = G.path.curveControlPoints.ToArray();
		Assert.Equal(7, before.Length);
		Key("b");
		Host.RunSeconds(6.8f);
		Key("s");
		// placement 0.15: shares 0 and 1/7 passed, 2/7 not.
		var trail = G.trail.curveControlPoints;
		// Trail: three seed points, before[0] and before[1] that were passed, and a new point at
		// the van.
		Assert.Equal(6, trail.Count);
		Assert.Same(before[0], trail[3]);
		Assert.Same(before[1], trail[4]);
		var path = G.path.curveControlPoints;
		// Path: the van's new point followed by the five points before[2] to before[6] not yet
		// reached.
		Assert.Equal(6, path.Count);
		Assert.Same(trail[5], path[0]);
		Assert.Same(before[2], path[1]);
		Assert.Same(before[6], path[5]);
	}

	[Fact]
	public void GenerateEventRerollsPastUsedEventsAndFiresWhenAllUsed()
	{
		Start(3); // the first draw is event 1, which is used
		JPEvent[] t0 = Table(0), t1 = Table(1);
		// Table 0 leaves only event 2 unused, so the rerolls must end on it.
		t0[0].used = t0[1].used = t0[3].used = true;
		foreach (JPEvent e in t1) e.used = true;
		Key("b");
		Host.RunSeconds(7.5f);
		Assert.Same(t0[2], G.currentEvent);
		Key("r");
		// Every event in table 1 is used, yet an event from it still fires.
		Host.RunSeconds(3.2f);
		Assert.Same(EventScreen.me, Cur);
		Assert.Contains(G.currentEvent, t1);
	}

	[Fact]
	public void LoadPathLoadsSavedEventsOnceThenNewGameFile()
	{
		string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jp-saved-events.txt");
		System.IO.File.WriteAllText(file, "[{\"events\": [{\"text\": \"A saved event.\", \"food\": 4}]}]");
		try
		{
			Start(1, file);
			// The load path is cleared after use, so the saved file is read only once.
			Assert.Null(JourneyPlannerGameController.loadPath);
			// The saved file holds one table with a single event, replacing the six new-game
			// tables.
			Assert.Single(JPEventDataBase.me.eventTables);
			Key("b");
			Host.RunSeconds(7.5f);
			Assert.Equal("A saved event.", EventScreen.me.eventText.text);
			Assert.Equal(12, Van.food); // 10, -2 drained, +4
			Key("r");
			Host.RunSeconds(4); // section 1 has no table: no event, play goes on
			Assert.Same(MapScreen.me, Cur);
			Assert.Equal(5, G.trail.curveControlPoints.Count);
			Assert.Equal("Time: 11", MapScreen.me.timeText.text);
			// With the load path cleared, setting up events again reads the six new-game tables.
			G.EventSetup();
			Assert.Equal(6, JPEventDataBase.me.eventTables.Count);
		}
		finally
		{
			System.IO.File.Delete(file);
		}
	}
}
