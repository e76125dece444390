/*
 * Forwards pointer and hotkey input for one clickable element to its acceptor and tracks the state
 * of each press. GUIController calls OnButtonDown, OnButtonMove and OnButtonUp with a touch id or
 * mouse button number. Update feeds the same calls from the hotkey and fires OnButtonLongHeld once
 * per press after heldThreshhold seconds. Only while clickDown is set does an up reach the
 * acceptor's DoButtonUp.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Button : Positionable {

    public string hotkey = string.Empty;

    /// <summary>
    /// Seconds a press must last before Update calls OnButtonLongHeld.
    /// </summary>
    const float heldThreshhold = .3f;

    /// <summary>
    /// Infinity before any press, so the elapsed-time check in Update cannot pass early.
    /// </summary>
    protected float timeDowned = float.PositiveInfinity;

    public ActionAcceptor acceptor;

    GUIScreen _screen;
    public GUIScreen screen {
        get {
            // Caches the acceptor cast to GUIScreen. A null acceptor leaves the cache empty, so
            // the cast is tried again on the next read. An acceptor of another type makes the cast
            // throw.
            if (_screen == null) { _screen = (GUIScreen)acceptor; }
            return _screen;
        }
    }

    public ButtonName buttonName;
    public string buttonNameString;
    public string args;
    public TextMesh buttonText;
    public GameObject buttonBillboard;
    protected RaycastHit hit;
    protected Ray ray;

    public Vector2 clickPosition, clickDXY;

    public bool passThrough;

    public bool clickDown, wasLongHolding, acceptMoreClicks;

    public int row;

    // virtual functions allow subclasses to tap into this function
    public virtual bool OnButtonDown(int buttonNum = 0, bool isTouch = false) {
        // Extra mouse buttons (a number above 0, not a touch) are refused unless acceptMoreClicks
        // is set; touches pass whatever their finger id is. Every handler below uses the same
        // gate.
        if (!acceptMoreClicks && buttonNum > 0 && !isTouch) return false;
        clickDown = true;
        timeDowned = Time.time;
        // Reset so the new press can fire its own long hold.
        wasLongHolding = false;
        if (acceptor != null) acceptor.DoButtonDown(this, buttonNum, isTouch);
        else Debug.LogWarning("no screen in " + name, this);
        return true;
    }
    public void InvalidateButtonDown() {
        // With clickDown cleared, the coming OnButtonUp skips DoButtonUp, and Update stops
        // tracking the press and its long hold.
        clickDown = false;
    }


    public virtual bool OnButtonUp(int buttonNum = 0, bool isTouch = false) {
        if (!acceptMoreClicks && buttonNum > 0 && !isTouch) return false;
        if (clickDown) {
            if (acceptor != null) acceptor.DoButtonUp(this, buttonNum, isTouch);
            else Debug.LogWarning("no acceptor in " + name, this);
        }

        clickDown = false;
        clickPosition = Vector2.zero;
        clickDXY = Vector2.zero;
        return true;
    }

    public virtual bool OnButtonOffAndUp(int buttonNum = 0, bool isTouch = false) {
        if (!acceptMoreClicks && buttonNum > 0 && !isTouch) return false;
        clickPosition = Vector2.zero;
        clickDXY = Vector2.zero;
        return true;
    }

    public virtual bool OnButton(int buttonNum = 0, bool isTouch = false) {
        if (!acceptMoreClicks && buttonNum > 0 && !isTouch) return false;
        return true;
    }

    public virtual bool OnButtonLongHeld(int buttonNum = 0, bool isTouch = false) {
        if (!acceptMoreClicks && buttonNum > 0 && !isTouch) return false;

        wasLongHolding = true;
        return true;
    }

    public virtual bool OnButtonMove(Vector2 position, int buttonNum = 0, bool isTouch = false) {
        if (!acceptMoreClicks && buttonNum > 0 && !isTouch) return false;
        // A zero clickPosition means there is no earlier point, so no delta is taken; e.g. a move
        // from (100,50) to (110,45) makes clickDXY (10,-5).
        if (clickPosition != Vector2.zero) clickDXY = position - clickPosition;
        clickPosition = position;
        if (acceptor != null) acceptor.DoTouchMove(this, buttonNum, isTouch);
        return true;
    }

    public virtual void Awake() { }

    public virtual void Start() {
        if (doPosition) {
            if (screen) Position(screen.cam);
            else Debug.LogWarning("screen null, wtf?", this);
        }
    }

    public void OnHover() {
    }

    public virtual void Update() {
        if (clickDown) {
            clickPosition = Input.mousePosition;
        }

        if (!string.IsNullOrEmpty(hotkey)) {
            // A hotkey acts as mouse button 0, so the acceptMoreClicks gate never rejects it.
            if (Input.GetKeyDown(hotkey)) {
                OnButtonDown();
            }
            else if (Input.GetKeyUp(hotkey)) {
                OnButtonUp();
            }
            else if (Input.GetKey(hotkey)) {
                OnButton();
            }
        }

        // wasLongHolding limits the long-hold call to once per press.
        if (clickDown && !wasLongHolding && Time.time - timeDowned > heldThreshhold) {
            OnButtonLongHeld();
        }
    }

    public void GreyOutButton() {

        if (buttonBillboard != null) buttonBillboard.renderer.material.color = Color.gray;
        if (buttonText != null) buttonText.renderer.material.color = Color.gray;
    }

    public void DisableButton() {
        if (buttonBillboard != null) buttonBillboard.renderer.enabled = false;
        if (buttonText != null) buttonText.renderer.enabled = false;
        gameObject.SetActive(false);
    }

    public void EnableButton() {
        gameObject.SetActive(true);
        if (buttonBillboard != null) buttonBillboard.renderer.enabled = true;
        if (buttonText != null) buttonText.renderer.enabled = true;
    }
}
