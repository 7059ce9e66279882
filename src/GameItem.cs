/*
 * Runs one clickable item shown on a card. A click activates it and reports it to the spawner,
 * while deactivation waits half a second before the card's shadow drops back and a hideable image
 * turns black again. SetCard must run before activation or the delayed hide, since both read the
 * card's Shadow.
 */
using UnityEngine;
using UnityEngine.UI;
public class GameItem : MonoBehaviour {
    public AudioClip successSound;
    private Image cardImage;
    private Spawner spawner;
    public int id;
    public bool isActive;
    private bool locked;
    private bool isHideable;
    private Transform gameCard;
    private bool waitForHide;
    private float inActiveDelay = 0.5f;

    AudioSource source
    {
        get { return GetComponent <AudioSource> (); }
    }
    Image image
    {
        get { return GetComponent <Image> (); }
    }
    void Start ()
    {
        // The component is added at runtime, and the source property looks it up again on every
        // access.
        gameObject.AddComponent<AudioSource>();
    }
    public void setObjectSource(string newimgsrc)
    {
        image.sprite = Resources.Load<Sprite>(newimgsrc);
    }
    public void SetObjectText(string text)
    {
        GetComponent<Text>().text = text;
    }

    public void MarkAsActive()
    {
        gameCard.GetComponent<Shadow>().effectDistance = new Vector2(15, -15);
        isActive = true;
        waitForHide = false;
        // Locked items stay black even while active; only unlocked hideable items are revealed.
        if (isHideable && !locked)
        {
            image.color = Color.white;
        }
    }
    public void SetCard(Transform card)
    {
        this.gameCard= card;
        cardImage = card.GetComponent<Image>();
    }
    public void MarkAsHideable(bool lockedMode)
    {
        isHideable = true;
        locked = lockedMode;
        image.color = Color.black;
    }
    public void MarkAsInactive()
    {
        inActiveDelay = 0.5f;
        // Restarting the 0.5 s delay means repeated calls postpone the hide. MarkAsActive clears
        // waitForHide, which cancels a pending hide.
        waitForHide = true;
        isActive = false;        
    }
    public void SetID(int cid)
    {
        id = cid;
    }
    private void Update()
    {
        if (waitForHide)
        {
            inActiveDelay-= Time.deltaTime;
            if (inActiveDelay <= 0)
            {

                gameCard.GetComponent<Shadow>().effectDistance = new Vector2(1, -1);
                if (isHideable && !locked)
                {
                    image.color = Color.black;
                }
                waitForHide = false;
            }
        }
    }
    public void SetSpawner(Spawner spw)
    {
        spawner = spw;
    }
    public void OnClick()
    {
        if (spawner == null)
        {
            return;
        }

        // Only an inactive item is activated and reported; clicks on an already active one do
        // nothing.
        if (isActive == false)
        {
            MarkAsActive();
            spawner.OnClick(this);
        }
    }
}
