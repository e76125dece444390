/*
 * Groups the HUD elements of one screen and acts as the ActionAcceptor for its buttons. It draws
 * through the controller's orthographic or perspective camera and puts its whole hierarchy on the
 * matching HUD layer, so the controller's raycasts reach its colliders. It derives world-space
 * corners at its own depth. Start wires every descendant Button to this screen and positions all
 * Positionables. Transitions show or hide the screen, and the base DoButtonUp handles BACK and
 * EXIT.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIScreen : MonoBehaviour, ActionAcceptor {

    protected float transitionLast = 0;
    protected bool transitionStarted = false;

    public bool orthographic;

    public float transitionInTime = .5f;
    public float transitionOutTime = .5f;

    public Button[] buttons;


    public bool startScreen = false;

    [System.NonSerialized]
    public GUIScreen lastScreen = null;

    float screenWidth = 0.0f;
    public float ScreenWidth { get { return screenWidth; } }
    float screenHeight = 0.0f;
    public float ScreenHeight { get { return screenHeight; } }

    /// <summary>
    /// Distance along world z from camera to screen. It is the depth passed to ScreenToWorldPoint,
    /// so the corner points lie on the screen's plane.
    /// </summary>
    public float z { get { return transform.position.z - cam.transform.position.z; } }

    public Vector3 topLeftWorld { get { return cam.ScreenToWorldPoint(
        new Vector3(0, Screen.height, z)); } }

    public Vector3 bottomRightWorld { get { return cam.ScreenToWorldPoint(
        new Vector3(Screen.width, 0, z)); } }

    public Vector3 centerScreenWorld { get { return new Vector3((topLeftWorld.x + bottomRightWorld.x)/2, // average!
                topLeftWorld.y + (bottomRightWorld.y - topLeftWorld.y)/2, z); } }
	
    protected Ray ray;

    /// <summary>
    /// Reads GUIController.me, so the controller's Awake must run before any screen uses it.
    /// </summary>
    public Camera cam { get { return orthographic ? GUIController.me.orthoCam : GUIController.me.perspCam; } }
    public int layerNum { get { return orthographic ? LayerNames.ORTHO_HUD_LAYER_NUM : LayerNames.PERSP_HUD_LAYER_NUM; } }
    public int LayerMask { get { return orthographic ? LayerNames.ORTHO_HUD_LAYER_MASK : LayerNames.PERSP_HUD_LAYER_MASK; } }

    public bool clickDown = false;
    public bool wasHolding = false;
    protected float heldThreshhold;
    protected float timeDowned = 0;

    protected RaycastHit hit;
    protected Button hitButton;

    public virtual void Awake() {
        Utility.SetLayerRecursively(gameObject, layerNum);

        foreach (Button b in buttons) {
            if (b == null) { Debug.LogError("Null button! Check the buttons list on this GUIScreen.", this); continue; }
            b.Position(cam);
            b.acceptor = this;
        }

        // Measured once, from the screen size at Awake.
        screenWidth = bottomRightWorld.x - topLeftWorld.x;
        screenHeight = topLeftWorld.y - bottomRightWorld.y;
    }

    public virtual void Start() {
        // Catches buttons missing from the buttons array and calls their Awake by hand.
        SetupChildren(transform);
        PositionElements();
        // The start screen is shown through SwitchScreen, so it also becomes currentScreen.
        if (startScreen) GUIController.SwitchScreen(this);
    }

    void SetupChildren(Transform trans) {
        foreach (Transform child in trans) {
            // if it's a positionable, call positionable events
            Positionable p = child.GetComponent<Positionable>();

            if (p) {
                Button b = child.GetComponent<Button>();
                if (b) {
                    b.acceptor = this;
                    b.Awake();
                }                
            }

            SetupChildren(child);
        }
    }

    public void PositionElements() {
        PosEl(transform);
    }

    void PosEl(Transform trans) {
        foreach (Transform child in trans) {
            // if it's a positionable, call positionable events
            Positionable p = child.GetComponent<Positionable>();

            if (p) {
                // Position records cam even when doPosition is off, then returns early.
                p.Position(cam);
            }
            PosEl(child);
        }
    }

    public virtual System.Collections.IEnumerator TransitionIn() {
        // The screen is activated before positioning, and its elements are placed again on each
        // entry.
        gameObject.SetActive(true);
        PositionElements();
        yield return null;
    }

    public virtual System.Collections.IEnumerator TransitionOut() {
        gameObject.SetActive(false);
        yield return null;
    }

    public void AddHudObject(GameObject GO) {
        GO.transform.parent = transform;
    }

    public Vector3 PercentPosition(float topPercent, float leftPercent) {
        Vector3 pos = new Vector3();
        // Fractions run from the top-left corner: (0.5, 0.5) gives the centre and (1, 1) the
        // bottom-right; z stays 0.
        pos.x = Mathf.Lerp(topLeftWorld.x, bottomRightWorld.x, leftPercent);
        pos.y = Mathf.Lerp(topLeftWorld.y, bottomRightWorld.y, topPercent);
        return pos;
    }

    public Vector3 GetButtonBottom(Button b) {
        if (b == null) { Debug.Log("no button given!"); return Vector3.zero; }
        Transform t = b.transform;
        if (t == null) { Debug.Log("no button transform..."); return Vector3.zero; }

        // Bottom middle of the collider's bounds: a centre y of 2 with an extent of 0.5 gives 1.5.
        return new Vector3(t.collider.bounds.center.x, t.collider.bounds.center.y - t.collider.bounds.extents.y,
                    t.collider.bounds.center.z);
    }

    public virtual void DoButtonDown(Button button, int buttonNum = 0, bool isTouch = false) {
    }

    public virtual void DoButtonUp(Button button, int buttonNum = 0, bool isTouch=false)
    {
        switch (button.buttonName)
        {
            case ButtonName.BACK:
                // BACK returns to the previous screen in the history; EXIT only restores the
                // normal time scale.
                GUIController.SwitchScreen();
                break;
            case ButtonName.EXIT:
                Time.timeScale = 1;
                break;
        }

    }
    public virtual void DoTouchMove(Button button, int buttonNum = 0, bool isTouch = false) {
    }
}
