using UnityEngine;
public class Monkey : MonoBehaviour {
    Animator animator
    {
        get { return GetComponent <Animator> (); }
    }
    public void RequestBananaEat()
    {
        animator.SetTrigger("BananaEat");
    }
    public void RequestFlip()
    {
        animator.SetTrigger("Flip");
    }
    public void RequestHappy()
    {
        animator.SetTrigger("Happy");
    }
    public void RequestHopRight()
    {
        animator.SetTrigger("HopRight");
    }
    public void Congrat()
    {
        animator.SetTrigger("Congrat");
    }
    /// <summary>
    /// True while the Animator is in its idle state, between the animations the triggers start.
    /// </summary>
    public bool IsInIddle()
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName("Idle");
    }
}
