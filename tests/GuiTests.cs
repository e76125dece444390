/*
 * Checks the GUI layer and its helper classes by building a small scene in code and driving it
 * with simulated input frames from Host. Build makes an inactive GUI root holding a controller,
 * two cameras and Rec screens, Btn adds buttons to a screen, and Go activates the root so the
 * controller starts. Tests then press mice, touches and keys and read back what the Rec screens
 * logged or where objects moved. The screen stays at 800 by 600 pixels, so one world unit is 100
 * pixels in front of the ortho camera. The last tests call the word-wrap, number, high-score and
 * game-controller helpers without a GUI.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GuiTests
{
	// A screen that notes what its buttons pass on: d(own), u(p), m(ove) and the button's name.
	class Rec : GUIScreen
	{
		/// <summary>
		/// Each handled press appends d, u or m and the button's name, so the order of calls can be
		/// compared as one string.
		/// </summary>
		public string log = "";
		public override void DoButtonDown(Button b, int n = 0, bool t = false) { log += "d" + b.name; }
		/// <summary>
		/// Calls the base after logging so the screen's default handling of the release, as for
		/// BACK, still runs.
		/// </summary>
		public override void DoButtonUp(Button b, int n = 0, bool t = false) { log += "u" + b.name; base.DoButtonUp(b, n, t); }
		public override void DoTouchMove(Button b, int n = 0, bool t = false) { log += "m" + b.name; }
	}

	class Hold : Button
	{
		/// <summary>
		/// Counts long-hold callbacks while returning the base result, so holding still behaves as
		/// normal.
		/// </summary>
		public int held;
		public override bool OnButtonLongHeld(int n = 0, bool t = false) { held++; return base.OnButtonLongHeld(n, t); }
	}

	GameObject gui;
	GUIController ctl;

	/// <summary>
	/// xUnit makes a new instance for each test, so each starts from a reset host at 800 by 600
	/// pixels, the size the pixel-to-world numbers below rely on.
	/// </summary>
	public GuiTests() { Host.Reset(); Screen.SetResolution(800, 600, false); }

	static Vector3 V(float x, float y = 0, float z = 0) => new Vector3(x, y, z);
	/// <summary>
	/// Compares vectors with a 0.001 tolerance, since world positions come from float math.
	/// </summary>
	static void Near(Vector3 e, Vector3 a) => Assert.True((e - a).magnitude < 1e-3f, $"expected {e}, got {a}");

	static GameObject Child(string name, GameObject parent, Vector3 local = default)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = local;
		return go;
	}

	// As example/Scene.cs: an inactive root, cameras found by name, screens as inactive children
	// 10 in front of the ortho camera (size 3, so pixel 400 + 100x, 300 + 100y is world x, y).
	Rec[] Build(int count)
	{
		gui = new GameObject("GUI");
		// Kept inactive until Go, so nothing starts before the screens and buttons are in place.
		gui.SetActive(false);
		gui.transform.position = V(0, 0, -1000);
		ctl = gui.AddComponent<GUIController>();
		ctl.allNineTileSets = new NineTileSet[0];
		Child("PerspCam", gui).AddComponent<Camera>();
		var ortho = Child("OrthoCam", gui).AddComponent<Camera>();
		ortho.orthographic = true;
		ortho.orthographicSize = 3;
		var r = new Rec[count];
		for (int i = 0; i < count; i++)
		{
			var go = Child("S" + i, gui, V(0, 0, 10));
			go.SetActive(false);
			r[i] = go.AddComponent<Rec>();
			r[i].orthographic = true;
			// Only S0 is the start screen, so it is current after Go.
			r[i].startScreen = i == 0;
			// Starts empty because Btn grows the array one button at a time.
			r[i].buttons = new Button[0];
		}
		return r;
	}

	static T Btn<T>(GUIScreen s, string name, float z = 0) where T : Button
	{
		// The z offset sets the button's depth, which decides which button is nearest when two
		// overlap.
		var b = Child(name, s.gameObject, V(0, 0, z)).AddComponent<T>();
		s.buttons = s.buttons.Append(b).ToArray();
		return b;
	}

	/// <summary>
	/// Activates the root and runs one frame so the controller and screens start.
	/// </summary>
	void Go() { gui.SetActive(true); Host.RunFrame(); }

	/// <summary>
	/// x 400 and y 300 is the screen's centre, world x 0, where every button sits unless moved.
	/// </summary>
	static void Mouse(bool held, int button = 0, float x = 400)
	{
		Input.SetMousePosition(V(x, 300));
		Input.SetMouseButton(button, held);
		Host.RunFrame();
	}

	static void Click(int button = 0) { Mouse(true, button); Mouse(false, button); }

	static void Touch(TouchPhase phase)
	{
		// One touch at the screen's centre with finger id 2.
		Input.SetTouches(new Touch { fingerId = 2, position = new Vector2(400, 300), phase = phase });
		Host.RunFrame();
	}

	[Fact]
	public void ButtonPressReachesItsScreen()
	{
		var s = Build(1)[0];
		var b = Btn<Button>(s, "A");
		b.buttonName = ButtonName.EXIT;
		b.hotkey = "k";
		Go();
		Time.timeScale = 0;
		Mouse(true);
		// Moving to pixel 410 while held logs a move; the release there still reaches the same
		// button.
		Mouse(true, 0, 410);
		Mouse(false, 0, 410);
		Assert.Equal("dAmAuA", s.log);
		// The press put time back to 1 after the test set it to 0.
		Assert.Equal(1, Time.timeScale);
		// The hotkey gives the same down and up as a mouse press.
		Input.SetKey("k", true); Host.RunFrame();
		Input.SetKey("k", false); Host.RunFrame();
		Assert.Equal("dAmAuAdAuA", s.log);
	}

	[Fact]
	public void NearestButtonOnlyUnlessPassThroughAndBlockerStops()
	{
		var s = Build(1)[0];
		var near = Btn<Button>(s, "N", -1);
		// The near button sits at z -1 and the far one at z 1, both under the centre pixel.
		var far = Btn<Button>(s, "F", 1);
		var blocker = Child("Blocker", s.gameObject);
		blocker.AddComponent<BoxCollider>();
		blocker.tag = LayerNames.GUI_BLOCKER_TAG;
		blocker.SetActive(false);
		Go();
		Click();
		Assert.Equal("dNuN", s.log);
		near.passThrough = true;
		s.log = "";
		Click();
		// Eight characters means two downs and two ups, so with passThrough the press reaches both
		// buttons; only dF is checked because the order is not asserted.
		Assert.Equal(8, s.log.Length);
		Assert.Contains("dF", s.log);
		// The tagged blocker at z 0 lies between the two buttons and stops the press going past
		// the near one.
		blocker.SetActive(true);
		s.log = "";
		Click();
		Assert.Equal("dNuN", s.log);
	}

	[Fact]
	public void ExtraMouseButtonsNeedAcceptMoreClicksTouchesDoNot()
	{
		var s = Build(1)[0];
		var b = Btn<Button>(s, "A");
		Go();
		// A right click is ignored until the button accepts more clicks.
		Click(1);
		Assert.Equal("", s.log);
		b.acceptMoreClicks = true;
		Click(1);
		Assert.Equal("dAuA", s.log);
		b.acceptMoreClicks = false;
		// Touches reach the button even after acceptMoreClicks is set back to false.
		Touch(TouchPhase.Began);
		Touch(TouchPhase.Ended);
		Assert.Equal("dAuAdAuA", s.log);
	}

	[Fact]
	public void LongHoldFiresOncePerPress()
	{
		var s = Build(1)[0];
		var b = Btn<Hold>(s, "A");
		Go();
		Mouse(true);
		Host.RunSeconds(0.2f);
		// 0.2 s of holding is too short for a long hold.
		Assert.Equal(0, b.held);
		Host.RunSeconds(1);
		// Still held after 1.2 s, the callback has fired only once.
		Assert.Equal(1, b.held);
		Mouse(false);
		// A new press starts the count again, giving the second long hold.
		Mouse(true);
		Host.RunSeconds(1);
		Assert.Equal(2, b.held);
	}

	[Fact]
	public void BackReturnsThroughTheHistory()
	{
		var r = Build(3);
		Btn<Button>(r[2], "B").buttonName = ButtonName.BACK;
		Go();
		Assert.Same(r[0], ctl.currentScreen);
		GUIController.SwitchScreen(r[1]);
		GUIController.SwitchScreen(r[2], false);
		Host.RunFrame();
		Click();
		// BACK from r[2] lands on r[0], skipping r[1], which was left by a switch with false as
		// its second argument; only r[0] stays active.
		Assert.Same(r[0], ctl.currentScreen);
		Assert.True(r[0].gameObject.activeSelf);
		Assert.False(r[1].gameObject.activeSelf || r[2].gameObject.activeSelf);
	}

	[Fact]
	public void GreyOutDisableAndEnableButton()
	{
		var s = Build(1)[0];
		var b = Btn<Button>(s, "A");
		b.buttonText = Child("Label", b.gameObject).AddComponent<TextMesh>();
		Go();
		b.GreyOutButton();
		// Greying out colours the label's material grey.
		Assert.Equal(Color.gray, b.buttonText.renderer.material.color);
		b.DisableButton();
		// A disabled button gets no presses and hides its label until enabled again.
		Click();
		Assert.Equal("", s.log);
		Assert.False(b.buttonText.renderer.enabled);
		b.EnableButton();
		Click();
		Assert.Equal("dAuA", s.log);
		Assert.True(b.buttonText.renderer.enabled);
	}

	[Fact]
	public void InitNineTilesMeasuresCorners()
	{
		Build(1);
		var tile = GameObject.CreatePrimitive(PrimitiveType.Cube);
		tile.SetActive(false);
		// All nine entries share one 32 by 16 texture except the last, which is 8 by 64.
		var tiles = Enumerable.Repeat(new Texture2D(32, 16), 9).ToArray();
		tiles[8] = new Texture2D(8, 64);
		var set = new NineTileSet { name = "P", ULPivotPlane = tile, tiles = tiles };
		ctl.allNineTileSets = new[] { set };
		Go();
		// 32 by 16 pixels give 1.28 by 0.64 units and 8 by 64 give 0.32 by 2.56, so 25 pixels make
		// one unit.
		Near(V(1.28f, 0.64f, 1), set.cornerSizes[0]);
		Near(V(0.32f, 2.56f, 1), set.cornerSizes[8]);
		ctl.InitNineTiles();
		Host.RunFrame();
		// The parts live under one child of the GUI root named "9Tile parts".
		var parts = gui.transform.Cast<Transform>().Single(t => t.name == "9Tile parts");
		Assert.Equal(4, parts.childCount);
	}

	[Fact]
	public void PositionablesSnapToScreenEdges()
	{
		var s = Build(1)[0];
		Positionable P(POSITION_X x, POSITION_Y y, float ox, float oy)
		{
			var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
			go.transform.parent = s.transform;
			go.transform.localPosition = Vector3.zero;
			var p = go.AddComponent<Positionable>();
			(p.doPosition, p.positionX, p.positionY, p.offsetX, p.offsetY) = (true, x, y, ox, oy);
			return p;
		}
		var tr = P(POSITION_X.RIGHT, POSITION_Y.TOP, -1, -0.5f);
		var bl = P(POSITION_X.LEFT, POSITION_Y.BOTTOM, 0, 0);
		var c = P(POSITION_X.CENTER, POSITION_Y.CENTER, 1, 0);
		Go();
		// The screen sits at z -990 (root -1000 plus 10) and spans x ±4, y ±3; each unit cube
		// snaps by its edge, so top right is 4 - 0.5 - 1 = 2.5 and 3 - 0.5 - 0.5 = 2.
		Near(V(2.5f, 2, -990), tr.transform.position);
		// Bottom left without offset: -4 + 0.5 = -3.5 and -3 + 0.5 = -2.5.
		Near(V(-3.5f, -2.5f, -990), bl.transform.position);
		Near(V(1, 0, -990), c.transform.position);
		Screen.SetResolution(1000, 600, false);
		// At 1000 pixels wide the half width grows to 5, and the positions keep that layout after
		// the resolution is set back.
		GUIController.RepositionAllPositionables();
		Screen.SetResolution(800, 600, false);
		// 5 - 0.5 - 1 = 3.5 on the right; -5 + 0.5 = -4.5 on the left.
		Near(V(3.5f, 2, -990), tr.transform.position);
		Near(V(-4.5f, -2.5f, -990), bl.transform.position);
	}

	static TextMesh Text() => new GameObject().AddComponent<TextMesh>(); // 0.5 wide a character, 1 high a line

	static BoxCollider Box(float w, float h)
	{
		var box = new GameObject().AddComponent<BoxCollider>();
		box.size = V(w, h, 1);
		return box;
	}

	const string Words = "aaaa bbbb cccc dddd";

	[Fact]
	public void WrapTextFitsTheBoxWidth()
	{
		TextMesh text = Text(), test = Text();
		// A box 5 wide holds 10 characters, so "aaaa bbbb " fits one line; nothing is left over
		// and one line break is added.
		Assert.Equal("", WordWrap.WrapText(Words, text, Box(5, 10), false, false, test, out int lines));
		Assert.Equal("aaaa bbbb \ncccc dddd", text.text);
		Assert.Equal(1, lines);
		// Width 2.5 holds 5 characters, giving four lines and three breaks, the count returned.
		Assert.Equal(3, WordWrap.WrapTextExact(Words, text, Box(2.5f, 10), test));
		Assert.Equal("aaaa\nbbbb\ncccc\ndddd", text.text);
	}

	[Fact]
	public void WrapTextOverflowIndentAndLongWords()
	{
		TextMesh text = Text(), test = Text();
		var box = Box(5, 1.5f);
		// Height 1.5 holds one line, so the rest is returned and the text ends with the break.
		Assert.Equal("cccc dddd", WordWrap.WrapText(Words, text, box, false, false, test));
		Assert.Equal("aaaa bbbb \n", text.text);
		// With the fourth argument true the text overflows the height instead of being cut.
		Assert.Equal("", WordWrap.WrapText(Words, text, box, true, false, test));
		Assert.Equal("aaaa bbbb \ncccc dddd", text.text);
		WordWrap.WrapText(Words, text, box, true, true, test);
		// The indent narrows the first lines, so "aaaa bbbb" no longer fits on one and each word
		// takes its own line.
		Assert.Equal("\t\t  aaaa \n\t\t  bbbb \ncccc dddd", text.text);
		WordWrap.WrapText("aaaa bbbbb cccc", text, Box(5.2f, 9), true, false, test); // first guess too wide
		Assert.Equal("aaaa \nbbbbb cccc", text.text);
		// A word wider than the box stays whole on its own line.
		Assert.Equal("", WordWrap.WrapText("aa bbbbbbbbbbbb cc dddddddddddd", text, Box(2.5f, 10), true, false, test)); // words wider than the box
		Assert.Equal("aa \nbbbbbbbbbbbb \ncc \ndddddddddddd", text.text);
		// The 12-character word is kept whole though wider than 10 characters, leaving one break.
		Assert.Equal(1, WordWrap.WrapTextExact("abcdefghijkl xy", text, box, test));
		Assert.Equal("abcdefghijkl\nxy", text.text);
	}

	[Fact]
	public void WrapTextKeepsNewlines()
	{
		TextMesh text = Text(), test = Text();
		WordWrap.WrapText("aa\nbb", text, Box(5, 10), true, false, test);
		Assert.Equal("aa\nbb", text.text);
		// Wrapping counts from each existing line break: "bbbb cccc " fills the 10 characters
		// after it.
		WordWrap.WrapText("aaaa\nbbbb cccc dddd", text, Box(5, 10), true, false, test);
		Assert.Equal("aaaa\nbbbb cccc \ndddd", text.text);
	}

	[Fact]
	public void DecimalChopTruncates()
	{
		Assert.Equal("3.14", GUIController.DecimalChop("3.14159", 2));
		// Digits are cut, not rounded: 3.7 keeps 3 and 2.999 keeps 2.99.
		Assert.Equal("3", GUIController.DecimalChop("3.7", 0));
		Assert.Equal("3.1", GUIController.DecimalChop("3.1", 2));
		Assert.Equal("42", GUIController.DecimalChop("42", 2));
		Assert.Equal("2.99", GUIController.DecimalChop(2.999f));
	}

	[Fact]
	public void HighScoresKeepTheBestAndAddTotals()
	{
		PlayerPrefs.DeleteAll();
		Assert.True(PersistentHighScore.SetScoreReturnHigh("best", 5));
		// An equal score is not a new high.
		Assert.False(PersistentHighScore.SetScoreReturnHigh(new ScorePair("best", 5)));
		// A score of -1 is not a high and leaves no stored key.
		Assert.False(PersistentHighScore.SetScoreReturnHigh("low", -1));
		Assert.False(PlayerPrefs.HasKey("low"));
		// Best 3 is below the stored 5 and is dropped; the two totals add to 15.
		PersistentHighScore.SetScores(new ScorePair("best", 3), new ScorePair("tot", 10, true), new ScorePair("tot", 5, true));
		Assert.Equal((5f, 15f), (PersistentHighScore.GetScore("best"), PersistentHighScore.GetScore("tot")));
		PersistentHighScore.SetScores(new ScorePair("best", 8));
		Assert.Equal(8, PersistentHighScore.GetScore("best"));
	}

	[Fact]
	public void SetupMeasuresThePlayAreaThenRunsAdditions()
	{
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		var c = cam.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = 2.5f;
		var gc = new GameObject().AddComponent<GameController>();
		gc.offScreenXMargin = 80;
		Vector3 seen = default;
		gc.SetupAdditions = () => seen = gc.bottomRightWorld;
		Host.RunFrame();
		// Ortho size 2.5 at 800 by 600 gives a height of 5 units, so hRatio is 600 / 5 = 120; the
		// margin widens the area to 22/3 units, which gives wRatio.
		Near(V(-11f / 3, 2.5f, 10), gc.topLeftWorld);
		Near(V(11f / 3, -2.5f, 20), gc.bottomRightWorld);
		// The additions ran after the play area was measured, so they saw the final bottom-right
		// corner.
		Assert.Equal(gc.bottomRightWorld, seen);
		Near(V(0, 0, 15), gc.centerWorld);
		Assert.Equal(120, gc.hRatio, 3);
		Assert.Equal(800 / (22f / 3), gc.wRatio, 3);
		Assert.Equal((9, 8, 512, 1 << 19), (LayerNames.ORTHO_HUD_LAYER_NUM, LayerNames.PERSP_HUD_LAYER_NUM,
			(int)LayerNames.ORTHO_HUD_LAYER_MASK, LayerNames.KNOT_START_LAYER_MASK));
	}
}
