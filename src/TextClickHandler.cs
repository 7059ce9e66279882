using UnityEngine;

public class TextClickHandler : MonoBehaviour{
    // Start is called before the first frame update
    void Start()
    {
        
    }
    /// <summary>
    /// Only fades the text out; it does not remove it.
    /// </summary>
    public void Click(){
        GetComponent<Scale>().FadeOut();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
