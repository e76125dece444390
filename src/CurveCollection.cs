/*
 * Groups curves under this transform and acts on them together. It creates and names curves, loads
 * them from JSON or from a directory of .txt files, and saves each curve to its own file. It
 * applies one setting to every curve through a shared per-curve delegate. Update runs in edit mode
 * as well as in play mode and moves a cube along the whole collection over 20 seconds, with each
 * curve getting an equal slice of that time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[ExecuteInEditMode]
public class CurveCollection: MonoBehaviour {


	public List<CurveObject> curveList = new List<CurveObject>();

	public GameObject follower;

	void Update() {
		if(follower == null) {
			follower = GameObject.CreatePrimitive(PrimitiveType.Cube);
		}
		else {
			follower.transform.position = GetCurveCollectionLerp(0f, 20f, Time.time);
		}
	}

	/// <summary>
	/// Splits the span into equal slices, one per curve in list order, and passes that curve's
	/// slice to its GetCurveLerp. Example: with 4 curves, span 0 to 20 and currentTime 7, t is 0.35
	/// and tInt is floor(1.4) = 1. Slices are 5 long, so curve 1 runs from 5 to 10 and is sampled
	/// at 7. Once t reaches 1 the index passes the list and zero is returned.
	/// </summary>
	public Vector3 GetCurveCollectionLerp(float timeStart, float timeEnd, float currentTime) {
		if(curveList.Count <= 0) {
			return Vector3.zero;
		}

		float t = (currentTime)/(timeEnd-timeStart);
		int tInt = Mathf.FloorToInt(curveList.Count * t);
		int tInt2 = tInt + 1;

		if(curveList.Count <= tInt) {
			return Vector3.zero;
		}

		float duration = timeEnd-timeStart;
		float duration2 = duration/curveList.Count;
		float start = tInt*duration2 + timeStart;
		float end = tInt2*duration2 + timeStart;

		return curveList[tInt].GetCurveLerp(start, end, currentTime);
	}

	/// <summary>
	/// Shared shape for per-curve operations; each helper reads only the one argument it needs (b,
	/// str or i).
	/// </summary>
	private delegate void CurveGroupDelegate (CurveObject co, 
	                                          bool b=false, string str="", int i=0, float n = 0);


	private void DoThingToCurves(CurveGroupDelegate curveGroupDelegate,
	                             bool b = false, string str = "", int i = 0, float n = 0) {
		foreach (CurveObject co in curveList) {
			curveGroupDelegate(co, b, str, i, n);
		}
	}

	private void SetCPVisibility(CurveObject co, 
	                             bool b = false, string str = "", int i = 0, float n = 0) {
		co.ToggleControlPointVisibility(b);
	}

	private void SetCPCVisibility(CurveObject co, 
	                              bool b = false, string str = "", int i = 0, float n = 0) {
		co.DisplayControlPointConnections = b;
	}

	private void SaveCurve(CurveObject co, 
	                       bool b = false, string str = "", int i = 0, float n = 0) {
		co.SaveToFile(str + co.name + curveFileExtension);
	}

	private void SetCurveSubdivisionDel(CurveObject co, 
	                                    bool b = false, string str = "", int i = 0, float n = 0) {
		co.subdivisions = i;
	}

	private void SetCurveMeshDisplay(CurveObject co, 
	                                 bool b = false, string str = "", int i = 0, float n = 0) {
		co.meshDisplay = b;
	}

	private void SetCurveUpdate(CurveObject co,
	                            bool b = false, string str = "", int i = 0, float n = 0) {
		co.updateCurve = b;
		if(b) {
			co.UpdateCurve();
		}
	}
	public void SetCollectionUpdate(bool display) {
		DoThingToCurves(SetCurveUpdate, display);
	}

	public void SetCollectionMeshDisplay(bool display) {
		DoThingToCurves(SetCurveMeshDisplay, display);
	}

	public void SetCPVis(bool display) {
		DoThingToCurves(SetCPVisibility, display);
	}
	public void SetCPCVis(bool display) {
		DoThingToCurves(SetCPCVisibility, display);
	}

	public void SaveAllCurves(string path) {
		// Adds a separator when missing, so SaveCurve can form each file as path + curve name +
		// .txt.
		if(!path.EndsWith("\\") && !path.EndsWith("/")) {
			path = path + "/";
		}
		Debug.Log(path);
		DoThingToCurves(SaveCurve, false, path);
	}

	public void SetCurveSubdivision(int subd) {
		DoThingToCurves(SetCurveSubdivisionDel, false, "", subd);
	}


	public CurveObject CreateCurve() {
		CurveObject newCurve = CurveObject.CreateCurve();
		// The number is count + 1 taken before the add; after removals names can repeat, and
		// RenameToGeneric renumbers them in list order.
		newCurve.name = "Curve" + (curveList.Count+1);
		newCurve.transform.parent = transform;
		curveList.Add(newCurve);
		return newCurve;
	}

	public CurveObject CreatePhysicsCurve() {
		PhysicsCurve newCurve = PhysicsCurve.CreateCurve();
		newCurve.name = "Curve" + (curveList.Count+1);
		newCurve.transform.parent = transform;
		curveList.Add(newCurve);
		return newCurve;
	}

	private string curveFileExtension = ".txt";

	public void LoadCurveCollection(JSONObject curveCollection) {
		if(curveCollection.list.Count > 0) {
			foreach(JSONObject curve in curveCollection.list) {
				CurveObject newCurve = CreateCurve();
				newCurve.LoadCurve(curve);
			}
		}
	}

	public void LoadFromDirectory(string path) {
		if(Directory.Exists(path)) {
			// Existing curves are destroyed first, so the directory's files replace the
			// collection.
			ClearCurves();
			string[] filePaths = Directory.GetFiles(path);
			// Ordinal sort fixes the load order; it puts Curve10 before Curve2.
			System.Array.Sort(filePaths, System.StringComparer.Ordinal);
			foreach(string s in filePaths) {
				if(s.EndsWith(curveFileExtension)) {
					CurveObject newCurve = CreateCurve();
					string entireFile = File.ReadAllText(s);
					Debug.Log(entireFile);
					newCurve.LoadCurve(JSONObject.Create(entireFile));
				}
			}
		}
	}

	public void RenameToGeneric() {
		for(int i = 1; i <= curveList.Count; i ++) {
			curveList[i-1].name = "Curve" + i;
		}
	}

	public void ClearCurves() {
		foreach(CurveObject co in curveList) {
			// DestroyImmediate is needed because Destroy is not allowed in edit mode, where this
			// component also runs.
			DestroyImmediate(co.gameObject);
		}

		curveList.Clear();
	}
}
