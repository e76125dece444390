/*
 * Lets the user click a curve's mesh collider to add a control point there, or grab a point
 * already under the cursor. Awake finds or adds the curve and its collider. OnMouseDown casts the
 * mouse ray through every collider and marks any hit ManipulationPoint as held. If no point was
 * hit, it inserts a new control point at the hit position and holds it, unless CanCreate refuses.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CurveClicker : MonoBehaviour {
	
	public CurveObject curve;
	public MeshCollider curveCollider;
	public bool createManipulationPointOnClick = true;

	public bool preserveEnd = true;

	private RaycastHit[] mouseHits = new RaycastHit[0];

	/// <summary>
	/// Optional veto: when set and it returns false, a click adds no point.
	/// </summary>
	public CurveUtilityDuplicates.EmptyBool CanCreate;

	void Awake () {
		if(curve == null)
			curve = GetComponent<CurveObject>();
		if(curve && curveCollider == null) {
			curve.createCollider = true;
			curveCollider = GetComponent<MeshCollider>();
			if(curveCollider == null)
				curveCollider = gameObject.AddComponent<MeshCollider>();
		}
	}

	private Vector3 clickPosition;
	public Vector3 ClickPosition {
	    get{return clickPosition;}
	}

	private Ray mouseRay;
	private bool hitManipPoint = false;
	void OnMouseDown() {
		hitManipPoint = false;
		mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		// By the triangle inequality this sum is at least the distance from the ray origin to the
		// bounds centre, so the ray reaches the curve.
		mouseHits = 
			Physics.RaycastAll(mouseRay, mouseRay.origin.magnitude + curveCollider.bounds.center.magnitude + curveCollider.bounds.max.magnitude + curveCollider.bounds.min.magnitude);
		
		if(mouseHits.Length > 1) {
			for(int i = 0; i < mouseHits.Length; i ++) {
				if(mouseHits[i].collider == curveCollider)
					clickPosition = mouseHits[i].point;
				else {
					ManipulationPoint mP = mouseHits[i].collider.gameObject.GetComponent<ManipulationPoint>();
					if(mP) {
						mP.Held = true;
						hitManipPoint = true;
					}
				}
			}
		}
		else
			clickPosition = mouseHits[0].point;

		bool shouldCreatePoint = true;

		if(CanCreate != null) {
		    if(!CanCreate())
				shouldCreatePoint = false;
		}

		if(!hitManipPoint && createManipulationPointOnClick 
		   && shouldCreatePoint) {
			GameObject newCP = curve.InsertControlPoint(curve.GetInsertIndexOnCurve(clickPosition), preserveEnd);
			newCP.transform.localPosition = clickPosition;
			ManipulationPoint curveController = newCP.AddComponent<ManipulationPoint>();
			curveController.Held = true;
		}
	}
}
