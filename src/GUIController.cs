/*
 * Turns each frame's touches, or mouse buttons 0 to 4 when no finger is down, into DOWN, ON and UP
 * states. It raycasts the HUD layers of two cameras to find the buttons under each pointer and
 * calls their handlers. touchedButtons keeps, per touch id or mouse button, the buttons held until
 * UP releases them. Static SwitchScreen calls run screen transitions on the instance held in me,
 * with a stack for going back. It also sizes nine-tile corner pieces and truncates decimal
 * strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIController : MonoBehaviour {
    public GUIScreen currentScreen;

    List<GUIScreen> screens = new List<GUIScreen>();

    public static GUIController me;

    public static float scale = .04f;
    public static int[] corners = new int[4] { 0, 2, 6, 8 };

    public NineTileSet[] allNineTileSets;

    public Camera perspCam, orthoCam;

    public Camera VRLeftEye, VRRightEye;

    public TextMesh wrapTestText;

    Transform nineTileParent;

    // Use this for initialization
    void Awake () {
        me = this;

        foreach (Camera c in GetComponentsInChildren<Camera>()) {
            // A Unity object compares equal to false when null, so a camera set in the inspector
            // is kept and only an empty slot is filled by name.
            if (perspCam == false && c.name == "PerspCam") perspCam = c;
            if (orthoCam == false && c.name == "OrthoCam") orthoCam = c;
        }

        // Unity does not run Awake on inactive objects, so screens that start hidden are woken
        // here. me is set first because their cam property reads it.
        foreach (Transform child in transform) {
            if (!child.gameObject.activeSelf) {
                GUIScreen s = child.GetComponent<GUIScreen>();
                if (s) {
                    s.Awake();
                }
            }
        }
    }

    void Start() {
        // Keeps the device display from sleeping.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        InitNineTiles();

        foreach (Transform child in transform) {
            GUIScreen s = child.GetComponent<GUIScreen>();
            if (s) {
                screens.Add(s);
                // Inactive screens get Start by hand, since Unity would not call it for them.
                if (!child.gameObject.activeSelf) {
                    s.Start();
                }
            }
        }

    }

    public void InitNineTiles() {
        GameObject nT = GameObject.Find("9Tile parts");
        // Removes parts left by an earlier call, so repeated calls do not pile up copies.
        if (nT != null) Utility.OmniDestroy(nT);

        nineTileParent = new GameObject("9Tile parts").transform;
        nineTileParent.parent = transform;

        for (int j = 0; j < corners.Length; j++) {
            foreach (NineTileSet nTs in allNineTileSets) {
                GameObject nTp = Instantiate(nTs.ULPivotPlane) as GameObject;
                nTp.name = nTs.name+" corner "+corners[j];
                // The copy is not drawn; it only carries the corner's size.
                nTp.renderer.enabled = false;
                // World size is texture pixels times scale, so a 32 by 16 tile becomes 1.28 by
                // 0.64. Each set needs at least nine tiles, since index 8 is read.
                nTp.transform.localScale =
                    new Vector3(nTs.tiles[corners[j]].width * scale, nTs.tiles[corners[j]].height * scale, 1);
                nTs.cornerSizes[corners[j]] = nTp.transform.localScale;
                nTp.transform.parent = nineTileParent;
            }
        }
    }


    public virtual void Update () {
        // While any finger is down, mouse input is ignored. A mouse button number and a finger id
        // share the same touchedButtons keys.
        if (Input.touchCount > 0) {
            foreach (Touch t in Input.touches) {
                ProcessTouches(t.fingerId, t.position, TouchToTouchState(t), true);
            }
        }
        else {
            for (int i = 0; i < 5; i++) {
                ProcessTouches(i, Input.mousePosition, CurrentMouseState(i), false);
            }
        }
    }

    void RepositionAll() {
        foreach (GUIScreen s in screens) {
            s.PositionElements();
        }
    }

    public static void RepositionAllPositionables() {
        if (me) me.RepositionAll();
    }

    // ---------------------- Touch Handling ----------------------

    public enum TouchState { NONE, DOWN, ON, UP };

    TouchState CurrentMouseState(int button) {
        // DOWN is tested first because GetMouseButton is also true on the frame a button goes
        // down.
        if (Input.GetMouseButtonDown(button)) return TouchState.DOWN;
        if (Input.GetMouseButton(button)) return TouchState.ON;
        if (Input.GetMouseButtonUp(button)) return TouchState.UP;
        return TouchState.NONE;
    }

    public TouchState TouchToTouchState(Touch touch) {
        switch (touch.phase) {
            case TouchPhase.Began:
                return TouchState.DOWN;
            case TouchPhase.Moved:
                return TouchState.ON;
            case TouchPhase.Stationary:
                return TouchState.ON;
            // A cancelled touch counts as UP, so its buttons still get released.
            case TouchPhase.Canceled:
                return TouchState.UP;
            case TouchPhase.Ended:
                return TouchState.UP;
            default:
                return TouchState.NONE;
        }
    }

    Dictionary<int, HashSet<Button>> touchedButtons = new Dictionary<int, HashSet<Button>>();

    public static bool disabled=false;

    public void ProcessTouches(int id, Vector3 position, TouchState state, bool isTouch) {
        // While disabled nothing is dispatched, UP included, so presses in progress keep their
        // state.
        if (disabled) return;
        switch (state) {
            case TouchState.DOWN:
                SearchForButtons(id, position);
                if (touchedButtons.ContainsKey(id)) {
                    foreach (Button b in touchedButtons[id]) {
                        b.OnButtonDown(id, isTouch);
                    }
                }
                break;

            case TouchState.ON:
                // The search runs every frame, so a button the pointer slides onto joins the set
                // and gets moves without a prior down. The set drops no buttons until UP.
                SearchForButtons(id, position);
                if (touchedButtons.ContainsKey(id)) {
                    foreach (Button b in touchedButtons[id]) {
                        b.OnButtonMove(position, id, isTouch);
                    }
                }
                break;

            case TouchState.UP:
                if (touchedButtons.ContainsKey(id)) {
                    // Iterates a copy because entries are removed from the live set inside the
                    // loop, which would break its enumeration.
                    HashSet<Button> temp = new HashSet<Button>(touchedButtons[id]);
                    foreach (Button b in temp) {
                        // Set before OnButtonUp, whose base version zeroes it, so an override can
                        // read the release point first.
                        b.clickPosition = position;
                        b.OnButtonUp(id, isTouch);
                        // Cleared here whatever an override of OnButtonUp does.
                        b.clickDown = false;
                        touchedButtons[id].Remove(b);
                    }
                }
                break;
        }
    }

    void SearchForButtons(int id, Vector3 position) {
        Ray ray = orthoCam.ScreenPointToRay(position);
        Debug.DrawRay(ray.origin, ray.direction * orthoCam.farClipPlane);

        RaycastHit[] m = Physics.RaycastAll(ray, orthoCam.farClipPlane,
            LayerNames.ORTHO_HUD_LAYER_MASK);

        ray = perspCam.ScreenPointToRay(position);
        Debug.DrawRay(ray.origin, ray.direction * perspCam.farClipPlane);

        RaycastHit[] h = Physics.RaycastAll(ray, perspCam.farClipPlane,
            LayerNames.PERSP_HUD_LAYER_MASK);

        // Hits from both cameras are merged and then sorted by distance from the camera that
        // produced each, so the nearest hit across both HUDs comes first.
        RaycastHit[] hits = new RaycastHit[m.Length + h.Length];

        System.Array.Copy(m, hits, m.Length);
        System.Array.Copy(h, 0, hits, m.Length, h.Length);

        float[] dists = new float[hits.Length];
        for (int j = 0; j < hits.Length; j++) {
            if (j < m.Length) dists[j] = (hits[j].point - orthoCam.transform.position).magnitude;
            else dists[j] = (hits[j].point - perspCam.transform.position).magnitude;
        }

        // Sorts hits in step with dists, which act as the keys.
        System.Array.Sort(dists, hits);


        foreach (RaycastHit hit in hits) {
            // A blocker-tagged collider ends the search, so nothing behind it is pressed.
            if (hit.collider.tag == LayerNames.GUI_BLOCKER_TAG) break;

            Button b = hit.collider.gameObject.GetComponent<Button>();
            if (b == null) continue;
            if (!touchedButtons.ContainsKey(id)) touchedButtons[id] = new HashSet<Button>();

            if (b) {
                touchedButtons[id].Add(b);
                b.clickPosition = position;
            }

            // A passThrough button lets hits behind it be pressed too; e.g. a passThrough button
            // at distance 5, a plain one at 8 and another at 12 adds the first two and stops.
            if (!b.passThrough) break;
        }
    }



    // ---------------------- Navigation ----------------------

    public bool switching = false;

    public static void SwitchScreen(GUIScreen screenToSwichTo, bool useHistory = true) {
        // Switching to the current screen or to null does nothing and leaves the history alone.
        if (me.currentScreen == screenToSwichTo) return;

        if (!screenToSwichTo) {
            return;
        }

        me.switching = true;
        if (me.currentScreen) {
            if (useHistory) {
                // add to history
                backStack.Push(me.currentScreen);
            }
            // Coroutines run on the controller rather than on the screens, because Unity won't
            // start one on an inactive object and TransitionOut deactivates its own screen. Each
            // runs up to its first yield inside StartCoroutine.
            me.StartCoroutine(me.currentScreen.TransitionOut());
        }

        me.StartCoroutine(screenToSwichTo.TransitionIn());
        me.currentScreen = screenToSwichTo;
        me.switching = false;
    }

    /// <summary>
    /// Static, so the history is shared by all controller instances.
    /// </summary>
    static Stack<GUIScreen> backStack = new Stack<GUIScreen>();

    public static void SwitchScreen() {

        // Going back with an empty history does nothing.
        if (backStack.Count == 0) {
            return;
        }

        // always use false as an argument here,
        // it keeps us from adding to the back stack when we pop
        SwitchScreen(backStack.Pop(), false);
    }

    // ---------------------- Strings + Fonts ----------------------

    public static string focusedElement = null;

    public static string DecimalChop(string str, int decimalPlaces) {
        // Truncates rather than rounds: "7.9" with 0 places gives "7".
        if (decimalPlaces == 0) {
            if (str.IndexOf(".") != -1)
                str = str.Substring(0, (str.IndexOf(".")));
        }
        else {
            // Cuts only when there are at least decimalPlaces digits after the dot: "3.14159" with
            // 2 gives "3.14", while "2.5" stays as it is. A string without a dot comes back
            // unchanged.
            if (str.IndexOf(".") != -1 && str.Length >= (str.IndexOf(".") + decimalPlaces + 1))
                str = str.Substring(0, (str.IndexOf(".") + decimalPlaces + 1));
        }

        return str;
    }

    public static string DecimalChop(string str) {
        return DecimalChop(str, 2);
    }

    public static string DecimalChop(float f) {
        // Invariant culture guarantees a dot separator whatever the locale, and the pattern writes
        // up to nine decimals; 1.999f becomes "1.999", then "1.99".
        return DecimalChop(f.ToString("0.#########", System.Globalization.CultureInfo.InvariantCulture), 2);
    }
}
[System.Serializable]
public class NineTileSet {
    public string name;
    public GameObject ULPivotPlane;
    public Texture2D[] tiles;
    /// <summary>
    /// Filled at runtime by InitNineTiles and keyed by corner index. Unity does not serialize
    /// dictionaries, so it starts empty on each load.
    /// </summary>
    public Dictionary<int, Vector3> cornerSizes = new Dictionary<int, Vector3>();
}
