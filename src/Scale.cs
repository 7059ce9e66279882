/*
 * Animates a uniform scale toward zero or back to originalScale, easing a little each frame.
 * Callers poll IsAnimationCompleted to learn when the scale has settled.
 */
using UnityEngine;
public class Scale : MonoBehaviour {
    public float FadeRate;
    public float originalScale = 1f;
    public float targetScale;
    private bool scaleRequested;
    private bool completed = true;

    // Use this for initialization
    void Start () {
		
	}
    public void FadeOut()
    {
        completed = false;
        scaleRequested = true;
        targetScale = 0;        
    }
    public void FadeIn()
    {
        completed = false;
        scaleRequested = true;
        targetScale = originalScale;
    }
    public void SetOriginalScale(float os)
    {
        originalScale = os;
    }
    public bool IsAnimationCompleted()
    {
        return completed;
    }
    // Update is called once per frame
    void Update () {
        if (scaleRequested)
        {
            // Only x is read; y follows it, and z is forced to 0 below.
            float progress = Mathf.Abs(gameObject.transform.localScale.x - targetScale);
            if (progress > 0.0001)
            {
                // The rate rises as scale drops below 1: at scale 0.5 it is FadeRate + 5, at 1 and
                // above it is FadeRate.
                float fadeRate = Mathf.Max(FadeRate, -1 * (gameObject.transform.localScale.x * 10 - 10) + FadeRate);
                // Lerp covers a fraction of the remaining gap each frame and is clamped at the
                // whole gap. With FadeRate 5, deltaTime 0.02 and scale 1 heading to 0, t is 0.1
                // and gives 0.9; the rate then becomes 6, so t is 0.12 and gives 0.792.
                float scale = Mathf.Lerp(gameObject.transform.localScale.x, targetScale, fadeRate* Time.deltaTime);
                gameObject.transform.localScale = new Vector3(scale, scale, 0);                            
            } else
            {
                this.scaleRequested = false;
                completed = true;
            }
        }
        
    }
}
