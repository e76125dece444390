using UnityEngine;

public class Utility
{
	/// <summary>
	/// Bounds of every renderer in the object and its children, leaving out those tagged
	/// ExcludeFromMetaBounds; zero-size bounds at the object's position where there are none.
	/// </summary>
	public static Bounds MetaBounds(Transform t)
	{
		Bounds bounds = new Bounds(t.position, Vector3.zero);
		bool found = false;
		foreach(Renderer r in t.GetComponentsInChildren<Renderer>())
		{
			if(r.tag == LayerNames.EXLUDE_FROM_METABOUNDS_TAG)
				continue;
			if(found)
				bounds.Encapsulate(r.bounds);
			else
				bounds = r.bounds;
			found = true;
		}
		return bounds;
	}

	/// <summary>
	/// Destroy while playing; DestroyImmediate in the editor, where Destroy is not allowed.
	/// </summary>
	public static void OmniDestroy(Object o)
	{
		if(Application.isPlaying)
			Object.Destroy(o);
		else
			Object.DestroyImmediate(o);
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach(Transform child in go.transform)
			SetLayerRecursively(child.gameObject, layer);
	}
}
