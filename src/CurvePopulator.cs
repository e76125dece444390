/*
 * Places a list of transforms along a curve and keeps them there. Each object has an entry in six
 * parallel lists, which AddObject and RemoveObject keep the same length. UpdatePlacement turns an
 * index into a 0 to 1 fraction, samples the curve at it, offsets the point, and can turn the
 * object along the curve. It is subscribed to the curve's UpdateAdditions, so changes to the curve
 * move the objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurvePopulator : MonoBehaviour {

	public CurveObject placementCurve;

	public bool ShowListOfObjects;

	public List<Transform> placedObjects = new List<Transform>();
	public List<float> objectPlacement = new List<float>();
	public List<Vector3> objectPlacementOffset = new List<Vector3>();

	[SerializeField]
	public bool placeEvenly = true;
	public bool placeOnEnds = true;

	public bool lengthPlacement = true;

	public bool aroundCurve = false;

	public List<float> angleAroundCurve = new List<float>();
	public List<float> distanceFromCurve = new List<float>();

	public bool onSurface = false;

	[SerializeField]
	public bool _updatePlacement = true;
	/// <summary>
	/// Switching this subscribes or unsubscribes UpdatePlacement on the curve; removing before
	/// adding keeps the handler attached at most once.
	/// </summary>
	public bool updatePlacement
	{ 
		get { return _updatePlacement;}
		set { 
			if(_updatePlacement != value) {
				if(placementCurve) {
					if(_updatePlacement == true) {
						placementCurve.UpdateAdditions -= UpdatePlacement;
					}
					else {
						if(placementCurve.UpdateAdditions != null) {
							placementCurve.UpdateAdditions -= UpdatePlacement;
						}
						placementCurve.UpdateAdditions += UpdatePlacement;
					}
				}
				
				_updatePlacement = value;
			}

		}
	}

	[SerializeField]
	public bool orientObjects;

	public bool useOrientationOffsets;

	public List<Vector3> orientationOffsets = new List<Vector3>();
	public Vector3 universalOrientationOffset;


	
	void Awake() {
		if(!placementCurve) {
			placementCurve = GetComponent<CurveObject>();
		}
		if(!placementCurve) {
			return;
		}

		// Removing first keeps a repeated Awake from adding the handler a second time.
		if(placementCurve.UpdateAdditions != null) {
			placementCurve.UpdateAdditions -= UpdatePlacement;
		}
		if(updatePlacement) {
			placementCurve.UpdateAdditions += UpdatePlacement;
		}
	}

	public void UpdatePlacement() {
		for(int i = 0; i < placedObjects.Count; i ++) {
			UpdatePlacement(i);
		}
	}

	public void UpdatePlacement(int i) {
		// Evenly spaced fractions. With 3 objects and ends included, spacing is 1/2, giving 0,
		// 0.5, 1. Without ends, spacing is 1/4, giving 0.25, 0.5, 0.75. A single object with ends
		// included stands at 0.
		float placementAdjuster = 1f/Mathf.Max(1, placedObjects.Count-1+(placeOnEnds ? 0 : 2));
		float objectPlacementAmount = placeEvenly ? (i+(placeOnEnds ? 0 : 1))*placementAdjuster : objectPlacement[i];
		if(aroundCurve) {
			// Offsets the curve point in the world XZ plane. The angle is in radians, so 0 points
			// along +X and pi/2 along +Z. The distance is distanceFromCurve plus, when onSurface
			// is set, the curve's surface distance at that fraction.
			placedObjects[i].position = (lengthPlacement ? placementCurve.GetCurveLengthDistributedLerp(0f, 1f, objectPlacementAmount) :
															placementCurve.GetCurveLerp(0f, 1f, objectPlacementAmount)) 
				+ new Vector3(Mathf.Cos(angleAroundCurve[i]), 0, Mathf.Sin(angleAroundCurve[i])) * (distanceFromCurve[i] + (onSurface ? placementCurve.GetSurfaceDistance(objectPlacementAmount) : 0));
		}
		else {
			placedObjects[i].position = (lengthPlacement ? placementCurve.GetCurveLengthDistributedLerp(0f, 1f, objectPlacementAmount) : 
															  placementCurve.GetCurveLerp(0f, 1f, objectPlacementAmount))
				+ objectPlacementOffset[i];
		}

		if(orientObjects) {
			if(useOrientationOffsets) {
				// Faces along the curve direction sampled with a step of 0.005, then applies this
				// object's Euler offset.
				placedObjects[i].rotation = Quaternion.LookRotation(placementCurve.GetDirection(objectPlacementAmount, 0.005f).normalized)*Quaternion.Euler(orientationOffsets[i]);
			}
			else {
				placedObjects[i].rotation = Quaternion.LookRotation(placementCurve.GetDirection(objectPlacementAmount, 0.005f).normalized)*Quaternion.Euler(universalOrientationOffset);
			}
		}
	}

	/// <summary>
	/// Writes even fractions with the ends included; 5 objects give 0, 0.25, 0.5, 0.75, 1. They are
	/// used only while placeEvenly is off.
	/// </summary>
	public void SetObjectPlacementAsEven() {
		for(int i = 0; i < placedObjects.Count; i ++) {
			// A single object stands at 0.
			objectPlacement[i] = (i*(1f/Mathf.Max(1, placedObjects.Count-1)));
		}
	}

	public void SetObjectOrientationAsUniversal() {
		for(int i = 0; i < placedObjects.Count; i ++) {
			orientationOffsets[i] = universalOrientationOffset;
		}
	}

	/// <summary>
	/// Returns the new object's index; its fraction, angle, distance and offsets all start at zero.
	/// </summary>
	public int AddObject(Transform AddedObject) {
		int returnCount = placedObjects.Count;
		placedObjects.Add(AddedObject);
		objectPlacement.Add(0);
		angleAroundCurve.Add(0);
		distanceFromCurve.Add(0);
		orientationOffsets.Add(Vector3.zero);
		objectPlacementOffset.Add(Vector3.zero);

		return returnCount;
	}

	/// <summary>
	/// If the transform is not in the list, IndexOf gives -1 and RemoveAt throws.
	/// </summary>
	public void RemoveObject(Transform toRemove) {
		int index = placedObjects.IndexOf(toRemove);
		RemoveObject(index);
	}

	public void RemoveObject(int index) {
		placedObjects.RemoveAt(index);
		objectPlacement.RemoveAt(index);
		angleAroundCurve.RemoveAt(index);
		distanceFromCurve.RemoveAt(index);
		orientationOffsets.RemoveAt(index);
		objectPlacementOffset.RemoveAt(index);
	}
}
