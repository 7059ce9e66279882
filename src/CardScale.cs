/*
 * Shrinks or grows this object uniformly: FadeOut targets scale 0, FadeIn targets originalScale as
 * read at call time, and Update eases localScale toward it.
 */
using UnityEngine;

public class CardScale : MonoBehaviour {
	public float FadeRate;
	private bool visible;
	public float originalScale = 1.0f;
	public float targetScale;

	// Use this for initialization
	void Start () {

	}

	public void FadeOut() {
		this.targetScale = 0.0f;
	}

	public void FadeIn() {
		this.targetScale = this.originalScale;
	}

	public void SetOriginalScale (float os){
		this.originalScale = os;
	}

	private bool IsVisible() {
		return visible;
	}

	void Update () {
		float delta = Mathf.Abs (this.gameObject.transform.localScale.x - this.targetScale);
		if(delta > 0.0001f) {
			// Only x is compared and lerped; the result sets both x and y, and z is set to 0.
			float s = Mathf.Lerp (this.gameObject.transform.localScale.x, this.targetScale, this.FadeRate * Time.deltaTime);
			this.gameObject.transform.localScale = new Vector3 (s, s, 0f) ;
		}
	}
}
