using UnityEngine;
using System.Collections.Generic;

public class PhysicsCurve : CurveObject
{
	public static new PhysicsCurve CreateCurve()
	{
		return new GameObject().AddComponent<PhysicsCurve>();
	}

	// Control points carry a Rigidbody so they fall, and the curve is rebuilt every frame to follow them.
	public override void Update()
	{
		UpdateCurve();
	}

	public override GameObject AddControlPoint(Vector3 position, bool makeCube = false)
	{
		GameObject ob = base.AddControlPoint(position, makeCube);
		ob.AddComponent<Rigidbody>();
		return ob;
	}

	public override GameObject InsertControlPoint(int idxBefore, bool forceInsert)
	{
		GameObject ob = base.InsertControlPoint(idxBefore, forceInsert);
		// Inserting past the end falls back to AddControlPoint, which has already given the
		// point its Rigidbody, so a second one is not added.
		if(ob.GetComponent<Rigidbody>() == null)
			ob.AddComponent<Rigidbody>();
		return ob;
	}
}
