/*
 * Makes a control point draggable with the mouse: a left press holds it and a right press removes
 * it from its curve. Setting Held to true records the start positions and passes DoHold and
 * GetHeld to CurveUtility. The drag continues until GetHeld returns false.
 */
using UnityEngine;

public class ManipulationPoint : MonoBehaviour {

	public CurveObject curve;

	public static Vector2 ScreenRatio;

	private bool exitHeld = false;

	/// <summary>
	/// Linear search through the curve's list; gives 0 when the point is not found.
	/// </summary>
	public int myIndex {
		get
		{
			int indexedAt = 0;
			for(int i = 0; i < curve.curveControlPoints.Count; i ++) {
				if(curve.curveControlPoints[i] == gameObject) {
					indexedAt = i;
				}
			}

			return indexedAt;
		}
	}

	public bool held = false;
	public bool Held
	{ 
		get { return held;}
		set { 
		if(canClick) {
				if(held != value) {
						if(!held) {
							exitHeld = false;
							SetHeld();
						}
						else {
							exitHeld = true;
						}
				}
				held = value;
			}
		}
	}

	private bool GetHeld() {
		if(this == null) {
			return false;
		}
		// A release set through Held ends the hold at the next check.
		if(exitHeld) {
			exitHeld = false;
			return false;
		}
		if(!Input.GetMouseButton(0)) {
			return Held = false;
		}
		return true;
	}

	Vector3 clickStartPosition;
	Vector3 startPosition;

	CurveUtilityDuplicates.EmptyVoid OnUnHeld;

	void SetHeld() {
		clickStartPosition = Input.mousePosition;
		startPosition = transform.localPosition;
		if(OnUnHeld != null) {
			CurveUtility.DoFuncUntilBangFuncThenFunc(DoHold, GetHeld, OnUnHeld, this);
		}
		else {
			CurveUtility.DoFuncUntilBangFunc(DoHold, GetHeld, this);
		}
	}

	void DoHold() {
		// Moves by the mouse offset since the press, divided by ScreenRatio (pixels per unit)
		// along camera up and right. For example, 50 pixels right with ScreenRatio.x at 100 moves
		// 0.5 units. The x and y values are then clamped to GameController.me's world rectangle.
		Vector3 newPos =  startPosition - (clickStartPosition.y - Input.mousePosition.y) * Camera.main.transform.up/ScreenRatio.y
								   - (clickStartPosition.x - Input.mousePosition.x) * Camera.main.transform.right/ScreenRatio.x;
		newPos = new Vector3(Mathf.Clamp(newPos.x, GameController.me.topLeftWorld.x, GameController.me.bottomRightWorld.x),
							 Mathf.Clamp(newPos.y, GameController.me.bottomRightWorld.y, GameController.me.topLeftWorld.y),
		                     newPos.z);
		transform.localPosition = newPos;
	}



	public bool canClick = true;

	void OnMouseDown() {
		if(!curve) {
			curve = transform.parent.gameObject.GetComponent<CurveObject>();
			
		}
		if(Input.GetMouseButton(1)) {
			if(curve != null) {
				curve.curveControlPoints.Remove(gameObject);
			}
			Destroy(gameObject);
		}
		else
			Held = true;
	}

	void OnMouseUp() {
		Held = false;
	}
}
