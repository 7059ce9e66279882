using UnityEngine;
public class CameraLookAt : MonoBehaviour {

    public Transform target;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Runs every frame, so the camera keeps facing the target as it moves.
        transform.LookAt(target);
    }
}
