/*
 * Anchors an object to the left, centre or right and the bottom, centre or top of the screen seen
 * by a camera, so that its combined bounds sit just inside that edge. It then shifts the object by
 * offsets along the camera's axes and keeps its depth.
 */
using UnityEngine;

public class Positionable : MonoBehaviour {
    public bool doPosition = false;
	public POSITION_X positionX;
	public POSITION_Y positionY;
	public float offsetX;
	public float offsetY;
    public Camera lastCam;
	
	public void Position(Camera cam){
        lastCam = cam;
		if (!doPosition) return;
		
		float x = 0, y = 0;
		// The mod pushes the bounds inward: 1 at the left or bottom, -1 at the right or top, 0 at
		// the centre.
		int xMod = 1, yMod = 1;
		switch (positionX){
		case POSITION_X.LEFT: x = 0;
			xMod = 1;
			break;
		case POSITION_X.CENTER: x = Screen.width/2  ;
			xMod = 0;
			break;
		case POSITION_X.RIGHT: x = Screen.width ;
			xMod = -1;
			break;
		}

		switch (positionY){
		case POSITION_Y.BOTTOM: y = 0 ;
			yMod = 1;
			break;
		case POSITION_Y.CENTER: y = Screen.height/2 ;
			yMod = 0;
			break;
		case POSITION_Y.TOP: y = Screen.height ;
			yMod = -1;
			break;
		}

        bool deactivate = false;
        // Bounds are measured with the object active, and its inactive state is restored
        // afterwards.
        if (!gameObject.activeSelf) {
            deactivate = true;
            gameObject.SetActive(true);
        }

        Bounds bounds = Utility.MetaBounds(transform);

        if (deactivate) gameObject.SetActive(false);

		// Moving the anchor by position minus bounds centre places the bounds centre on it; e.g.
		// LEFT with extents.x 2 and offsetX 0.5 puts that centre 2.5 units right of the left edge.
		Vector3 newPos = cam.ScreenToWorldPoint(new Vector3(x, y, transform.position.z - cam.transform.position.z))+transform.position-bounds.center
			+cam.transform.right.normalized*(bounds.extents.x*xMod+offsetX)
			+cam.transform.up.normalized*(bounds.extents.y*yMod+offsetY);
		newPos.z = this.transform.position.z;
		this.transform.position = newPos;
	}
}
