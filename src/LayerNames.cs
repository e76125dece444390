/*
 * Gathers the project's layer and tag names as string constants, and turns each layer name into
 * either its layer index or a one-bit mask. Each property calls LayerMask.NameToLayer every time
 * it is read, so nothing is cached and the result always follows the project's current layer
 * settings.
 */
using UnityEngine;

public class LayerNames : MonoBehaviour 
{
	public const string PERSP_HUD_LAYER = "PerspHUD";
	public const string ORTHO_HUD_LAYER = "OrthoHUD";
	public const string TERRAIN_LAYER = "Terrain";
	public const string DUMMY_TERRAIN_LAYER = "DummyTerrain";
	public const string FLOATER_LAYER = "Floater";
	public const string DROPPLANE_LAYER = "DropPlane";
	public const string ARCHITECT_LAYER = "Architect";
	public const string STOP_ON_BOUNDS_LAYER = "StopOnBounds";
	public const string ARCHI_DROP_LAYER = "ArchiDrop";
	public const string PROP_LAYER = "PropLayer";
	public const string PICKUP_LAYER = "Pickup";
	public const string KNOT_START_LAYER = "KnotStart";

	/// <summary>
	/// Tag names are kept apart from the layer names above, though one string can serve as both, as
	/// "Pickup" does for PICKUP_LAYER and PICKUP_TAG.
	/// </summary>
	public const string UNTAGGED = "Untagged";
	public const string PLAYER_TAG = "Player";
	public const string PICKUP_TAG = "Pickup";
	public const string OBSTACLE_TAG = "Obstacle";
	public const string COIN_TAG = "Coin";
	public const string BULLET_TAG = "Bullet"; 
	public const string GUI_BLOCKER_TAG = "GUIBlocker";
	public const string EXLUDE_FROM_METABOUNDS_TAG = "ExcludeFromMetaBounds";

	
	/// <summary>
	/// Each mask shifts 1 left by the layer index, so a layer at index 8 gives 1 &lt;&lt; 8 = 256,
	/// a mask that picks out that layer alone. The int result converts implicitly to LayerMask. If
	/// the name is not defined, NameToLayer returns -1, and because C# masks the shift count to 31,
	/// the result has only the top bit set.
	/// </summary>
	public static LayerMask TERRAIN_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(TERRAIN_LAYER); }
	}
	public static LayerMask DUMMY_TERRAIN_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(DUMMY_TERRAIN_LAYER); }
	}
	public static LayerMask FLOATER_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(FLOATER_LAYER); }
	}
	public static LayerMask DROPPLANE_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(DROPPLANE_LAYER); }
	}
	public static LayerMask ARCHITECT_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(ARCHITECT_LAYER); }
	}
	public static LayerMask STOP_ON_BOUNDS_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(STOP_ON_BOUNDS_LAYER); }
	}
	public static LayerMask ARCHI_DROPS_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(ARCHI_DROP_LAYER); }
	}
	public static LayerMask ORTHO_HUD_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(ORTHO_HUD_LAYER); }
	}
	public static LayerMask PERSP_HUD_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(PERSP_HUD_LAYER); }
	}
	public static int	PROP_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(PROP_LAYER); }
	}

	public static int KNOT_START_LAYER_MASK
	{
		get { return 1 << LayerMask.NameToLayer(KNOT_START_LAYER); }
	}


	/// <summary>
	/// These return the plain layer index, the form GameObject.layer uses, not a bit mask. Use the
	/// masks above for filters such as raycasts.
	/// </summary>
	public static int TERRAIN_LAYER_NUM
	{
		get { return LayerMask.NameToLayer(TERRAIN_LAYER); }
	}
	public static int DUMMY_TERRAIN_LAYER_NUM
	{
		get { return LayerMask.NameToLayer(DUMMY_TERRAIN_LAYER); }
	}
	public static int FLOATER_LAYER_NUM
	{
		get { return LayerMask.NameToLayer(FLOATER_LAYER); }
	}
	public static int ARCHITECT_LAYER_NUM
	{
		get { return LayerMask.NameToLayer(ARCHITECT_LAYER); }
	}
	public static LayerMask PICKUP_LAYER_NUM
	{
		get { return LayerMask.NameToLayer(PICKUP_LAYER); }
	}
	public static int ORTHO_HUD_LAYER_NUM
	{
		get { return LayerMask.NameToLayer(ORTHO_HUD_LAYER); }
	}
	public static int PERSP_HUD_LAYER_NUM
	{
		get { return LayerMask.NameToLayer(PERSP_HUD_LAYER); }
	}
	public static int PROP_LAYER_NUM
	{
		get { return LayerMask.NameToLayer(PROP_LAYER); }
	}

	public static int KNOT_START_LAYER_NUM
	{
		get { return LayerMask.NameToLayer(KNOT_START_LAYER); }
	}



}
