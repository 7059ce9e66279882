/*
 * Fades this object's Image alpha: Start sets it to 0.70, FadeOut targets 0, FadeIn targets 0.8,
 * and Update eases toward the latest target.
 */
using UnityEngine;
using UnityEngine.UI;

public class Background : MonoBehaviour {
	public float FadeRate;
	private Image image;
	private bool visible;
	private float targetAlpha = 0.70f;

	// Use this for initialization
	void Start () {
		this.image = this.GetComponent<Image> ();
		if (this.image == null) {
			Debug.LogError ("Error: No image on " + this.name);
		}
		Color c = this.image.color;
		c.a = 0.70f;
		this.image.color = c;
		this.targetAlpha = 0.70f;
	}

	public void FadeOut() {
		this.targetAlpha = 0.0f;
		Debug.Log ("HIY");
		Debug.Log (this.targetAlpha);
	}

	public void FadeIn() {
		this.targetAlpha = 0.8f;
	}

	private bool IsVisible() {
		return visible;
	}

	void Update () {
		Color c = this.image.color;

		float delta = Mathf.Abs (c.a - this.targetAlpha);
		if(delta > 0.0001f) {
			// Each frame closes a FadeRate * deltaTime share of the gap, e.g. 3 * 0.016 ≈ 5%, so
			// the fade slows as it nears the target.
			c.a = Mathf.Lerp (c.a, this.targetAlpha, this.FadeRate * Time.deltaTime);
			this.image.color = c;
		}
	}
}
