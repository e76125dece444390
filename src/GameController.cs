/*
 * Records, on a single globally reachable instance, the world-space box seen by the main camera,
 * widened by margins, together with its centre and pixel-to-world ratios. SetupAdditions runs
 * after these are filled.
 */
using UnityEngine;

public class GameController : MonoBehaviour {

    public float offScreenXMargin;
    public float offScreenYMargin;

    public Vector3 topLeftWorld;
    public Vector3 bottomRightWorld;
    public Vector3 centerWorld;
    public Vector3 screenWorldDimensions;

    public float hRatio, wRatio;

    public float midZ;

    protected static GameController _me;
    public static GameController me { get { return _me; } }

    public virtual void Awake() {
        _me = this;
    }

    // Use this for initialization
    public virtual void Start () {
        Setup();
    }
	
	// Update is called once per frame
	public virtual void Update () {
	}

    public CurveUtilityDuplicates.EmptyVoid SetupAdditions;
    public void Setup() {
        // Half of each margin goes on each side. The corners are taken 10 and 20 units from the
        // camera, so the box has depth.
        topLeftWorld = Camera.main.ScreenToWorldPoint(new Vector3(-offScreenXMargin / 2, Screen.height + offScreenYMargin / 2, 10));
        bottomRightWorld = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width + offScreenXMargin / 2, -offScreenYMargin / 2, 20));

        screenWorldDimensions = new Vector3(bottomRightWorld.x - topLeftWorld.x, topLeftWorld.y - bottomRightWorld.y, topLeftWorld.z-bottomRightWorld.z);

        midZ = topLeftWorld.z - screenWorldDimensions.z / 2;   

        centerWorld = new Vector3(topLeftWorld.x+screenWorldDimensions.x/2,topLeftWorld.y-screenWorldDimensions.y/2,midZ);

        // Helpful for scaling things to the screen size
        hRatio = Screen.height / screenWorldDimensions.y;
        // Pixels per world unit: 1080 pixels over 18 units gives 60.
        wRatio = Screen.width / screenWorldDimensions.x;

        if (SetupAdditions != null) {
            SetupAdditions();
        }
    }
}
