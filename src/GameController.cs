/*
 * Drives the game's screen flow. It builds a main menu of four mini-game tiles and a petting menu
 * from JSON data, sizes the score, back and exit controls from the screen height, and dispatches
 * tile names passed to LoadGame. Score and item ownership live in a GameData instance created in
 * Start. Petting actions and purchases spend score, hide the petting menu, then run timed
 * coroutines that trigger Monkey animations and reopen the menu. The clickDisabled, lockedChange
 * and bringBackPettingMenu flags link these delayed steps, so taps are ignored while one runs and
 * going back to the main menu stops the menu from reopening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{

    private bool scoreNotificationRunning;
    public Spawner spawner;
    public Transform background;
    public Transform menuItemPrefab;
    public Transform banana;
    public Transform scoreTextTransform;
    public Transform backTransform;
    public Transform exitTransform;
    public Transform parent;
    public Monkey monkey;
    public Transform bigBanana;
    public Transform scoreIncrease;
    public Transform gameTextPrefab;
    /// <summary>
    /// Each game's text is shown centred for about two seconds when that game starts; the feeding
    /// text is the one used when the petting screen opens.
    /// </summary>
    public string contextGameExplanationText;
    public string feedindGameExplanationText;
    public string matchGameExplanationText;
    public string countGameExplanationText;
    public Transform bannanaPrefab;
    public Transform applePrefab;
    public Transform pearPrefab;
    /// <summary>
    /// Parent of the spawned food pieces; the eating coroutines destroy its children in batches.
    /// </summary>
    public Transform clearableParent;

    /// <summary>
    /// Both are divisors of Screen.height: on a 1080-pixel-high screen the default 20 gives a
    /// margin of 54 pixels.
    /// </summary>
    public int controlsSpacing = 20;
    public int controlsVerticalSpacing = 20;

    private bool pettingMenuInitialized = false;
    private bool mainMenuInitialized = false;
    /// <summary>
    /// Number of main-menu tiles that are built, faded and hidden; menuItems is allocated with six
    /// slots, but the loops stop at this count.
    /// </summary>
    private int mainMenuItems = 4;
    private Transform explanationText;

    /// <summary>
    /// Set after a hop, so that Update reopens the petting menu once the monkey reports it is idle.
    /// </summary>
    private bool bringBackPettingMenu = false;

    private GameData gameData;

    private int controlsMargin;
    private int controlsVerticalMargin;

    private PettingMenuData pettingMenuData;

    private Transform[] menuItems;
    /// <summary>
    /// Top-level petting tiles are stored from index 1, in the order they appear in the JSON data,
    /// so slot 0 stays null.
    /// </summary>
    private Transform[] pettingMenuItems;
    /// <summary>
    /// Sub-items are indexed as [parent position, child position], and both positions count from 1.
    /// ExtendPettingMenu(n) therefore addresses the children of the n-th top-level tile.
    /// </summary>
    private Transform[,] pettingMenuSubItems = new Transform[7, 7];
    private float requestActionAfter;
    /// <summary>
    /// True while a tap is being handled; LoadGame ignores all taps until the path that handles the
    /// action clears it again.
    /// </summary>
    private bool clickDisabled = false;
    /// <summary>
    /// Set when the player returns to the main menu while an action is still running. The pending
    /// completion step then skips reopening the petting menu and clears the flag.
    /// </summary>
    private bool lockedChange = false;

    /// <summary>
    /// Kept in a field so that StartEating and FinalizeEating find objects with the same tag after
    /// their delays.
    /// </summary>
    private string consumableObjectTag;

    private int pettingMenuStartsFrom;

    /// <summary>
    /// Countdown for the explanation text. Update reduces it by 1.5 per second, so 3.0 lasts about
    /// two seconds.
    /// </summary>
    private float hideTextAfter = 3.0f;
    private bool hideTextRequested;

    /// <summary>
    /// The order matters here: gameData must exist before ShowScore and ResolveUsedItems read it,
    /// and the margins must be set before any control is positioned.
    /// </summary>
    void Start()
    {

        gameData = new GameData();

        // The score notification starts at zero scale, so it stays invisible until its Scale
        // component is faded in.
        bigBanana.transform.localScale = new Vector3(0, 0, 0);
        scoreIncrease.transform.localScale = new Vector3(0, 0, 0);

        if (pettingMenuData == null)
        {
            // The petting menu structure is read from the "pettingMenu" text resource, but only if
            // no data is already set.
            TextAsset data = Resources.Load("pettingMenu") as TextAsset;
            pettingMenuData = PettingMenuData.CreateFromJSON(data.text);
        }

        // Screen.height / 2 is integer division: a 1080-pixel-high screen gives a 540 by 540
        // notification.
        int scoreNotificationSize = Mathf.RoundToInt(Screen.height / 2);
        bigBanana.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(scoreNotificationSize, scoreNotificationSize);
        scoreIncrease.GetComponent<Text>().rectTransform.sizeDelta = new Vector2(scoreNotificationSize, scoreNotificationSize);


        // The arrays are allocated here because ShowMainMenu and ShowPettingMenu fill them and
        // HidePettingItems reads them.
        menuItems = new Transform[6];
        pettingMenuItems = new Transform[20];

        controlsMargin = Mathf.RoundToInt(Screen.height / controlsSpacing);
        controlsVerticalMargin = Mathf.RoundToInt(Screen.height / controlsVerticalSpacing);

        ShowMainMenu();
        ShowScore();
        ResolveUsedItems();

        Background bg = background.GetComponent<Background>();
        bg.FadeIn();

        this.ShowExitControl();
    }

    /// <summary>
    /// Hides the control by moving it to a fixed far position instead of deactivating it;
    /// ShowExitControl brings it back by recalculating its position.
    /// </summary>
    private void HideExitControl()
    {
        exitTransform.SetPositionAndRotation(new Vector3(3111, 3111, 0), exitTransform.rotation);
    }

    /// <summary>
    /// The back control and the exit control share one screen spot, so hiding one shows the other.
    /// The spawner is asked to clear the current level before the menu tiles fade back in.
    /// </summary>
    public void BackToMainMenu()
    {
        this.HideBackToMainMenuControl();
        spawner.RequestClearLevel();
        ShowMainMenu();

        // If an action is still running, this tells its completion step not to reopen the petting
        // menu over the main menu.
        if (clickDisabled)
        {
            this.lockedChange = true;
        }
    }

    public void Exit()
    {
        Debug.Log("Exit");
        Application.Quit();
    }

    /// <summary>
    /// Adds to the stored score, shows the banana notification with a "+" amount and refreshes the
    /// score label. Unlike UseScoreFromCart, it schedules no hide, so the notification stays until
    /// HideScoreNotification is called.
    /// </summary>
    public void AddScoreToCart(int scoreToAdd)
    {
        gameData.IncreaseScoreBy(scoreToAdd);
        bigBanana.GetComponent<Scale>().FadeIn();
        scoreIncrease.GetComponent<Scale>().FadeIn();
        scoreIncrease.GetComponent<Text>().text = "+" + scoreToAdd.ToString();
        this.scoreNotificationRunning = true;
        this.UpdateScore();
    }

    public void UseScoreFromCart(int scoreToUse)
    {
        // Spending works by adding the negative amount, so a price of 5 lowers the score by 5.
        gameData.IncreaseScoreBy(scoreToUse * -1);
        bigBanana.GetComponent<Scale>().FadeIn();
        scoreIncrease.GetComponent<Scale>().FadeIn();
        scoreIncrease.GetComponent<Text>().text = "-" + scoreToUse.ToString();
        this.scoreNotificationRunning = true;

        this.UpdateScore();
        // HideShowScore fades the notification out again after one second.
        StartCoroutine("HideShowScore");
    }

    public void HideScoreNotification()
    {
        bigBanana.GetComponent<Scale>().FadeOut();
        scoreIncrease.GetComponent<Scale>().FadeOut();
    }

    private void UpdateScore()
    {
        scoreTextTransform.GetComponent<Text>().text = gameData.GetScore().ToString();
    }

    /// <summary>
    /// Fades the background out and starts the monkey's congratulation. BackToMainMenu then returns
    /// to the menu, and its ShowMainMenu call fades the background back in.
    /// </summary>
    public void ShowWinAnim()
    {
        Background bg = background.GetComponent<Background>();
        bg.FadeOut();
        monkey.GetComponent<Monkey>().Congrat();
        this.BackToMainMenu();
    }

    public void OnClick()
    {
    }

    /// <summary>
    /// Lays out the banana icon and the score text in the top-right corner. On a 1080-pixel-high
    /// screen the icon is 90 pixels (1080 / 12 in integer division) and the text box is 405 by 90.
    /// </summary>
    private void ShowScore()
    {
        Debug.Log(controlsMargin);
        float size = Mathf.RoundToInt(Screen.height / 12);
        int sizeScore = Mathf.RoundToInt(size * 4.5f);
        banana.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(size, size);
        // The icon's centre is half its size plus the margins in from the right and top edges.
        banana.SetPositionAndRotation(new Vector3(Screen.width - (size / 2) - controlsMargin, Screen.height - size / 2 - controlsVerticalMargin, 0), banana.rotation);

        scoreTextTransform.GetComponent<Text>().text = gameData.GetScore().ToString();
        scoreTextTransform.GetComponent<Text>().rectTransform.sizeDelta = new Vector2(sizeScore, size);
        // The text box's x value is width - (405 - 90) - margin + 30 in the 1080 example. This
        // places the box's centre to the right of the icon's left edge so the digits line up
        // beside it.
        scoreTextTransform.SetPositionAndRotation(new Vector3(Mathf.RoundToInt(Screen.width - (sizeScore - size) - controlsMargin) + (size / 3), Mathf.RoundToInt(Screen.height - size / 2 - controlsVerticalMargin), 0), scoreTextTransform.rotation);
    }

    private void ShowBackToMainMenuControl()
    {
        this.HideExitControl();
        // Screen.height / 14 is integer division: 1080 gives 77 pixels. The back button sits in
        // the top-left corner at the same spot as the exit button.
        float size = Screen.height / 14;
        backTransform.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(size, size);
        backTransform.SetPositionAndRotation(new Vector3((size / 2) + controlsMargin, Screen.height - size / 2 - controlsVerticalMargin, 0), backTransform.rotation);
    }

    private void ShowExitControl()
    {
        float size = Screen.height / 14;
        exitTransform.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(size, size);
        exitTransform.SetPositionAndRotation(new Vector3((size / 2) + controlsMargin, Screen.height - size / 2 - controlsVerticalMargin, 0), exitTransform.rotation);
    }

    private void HideBackToMainMenuControl()
    {
        this.ShowExitControl();
        backTransform.SetPositionAndRotation(new Vector3(3111, 3111, 0), backTransform.rotation);
    }

    /// <summary>
    /// The tiles are built only on the first call. Later calls just fade the existing tiles back
    /// in. Petting items are hidden first so the two menus never show together.
    /// </summary>
    private void ShowMainMenu()
    {
        this.HidePettingItems();
        this.ShowBackground();
        if (mainMenuInitialized)
        {
            for (int i = 0; i < mainMenuItems; i++)
            {
                menuItems[i].GetComponent<Scale>().FadeIn();
            }
            return;
        }
        mainMenuInitialized = true;
        // The width is split into mainMenuItems + 2 slots: 1920 / 6 = 320 in integer division,
        // which gives 256-pixel tiles and 64 pixels of spacing.
        int itemSize = Mathf.RoundToInt((Screen.width / (mainMenuItems + 2) * 0.8f));
        int itemXSpacing = Mathf.RoundToInt((Screen.width / (mainMenuItems + 2) * 0.2f));
        for (int i = 0; i < mainMenuItems; i++)
        {
            Transform item = Instantiate(menuItemPrefab);
            item.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(itemSize, itemSize);
            item.transform.localScale = new Vector3(0, 0, 0);
            string img = String.Empty;
            switch (i)
            {
                case 0:
                    img = "monkey";
                    // The object name is what identifies the tile as a game: these lower-case
                    // names reach the game switch in LoadGame, not its "Pet" branch.
                    item.name = "petting";
                    break;
                case 1:
                    img = "match";
                    item.name = "match";
                    break;
                case 2:
                    img = "context";
                    item.name = "context";
                    break;
                case 3:
                    img = "count";
                    item.name = "count";
                    break;
            }

            if (img != String.Empty)
            {
                // Icons are loaded from Resources/Icons; the inner image takes 80% of the tile's
                // size.
                item.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/" + img);
                item.GetChild(0).GetComponent<Image>().rectTransform.sizeDelta = new Vector2(Mathf.RoundToInt(itemSize * 0.8f), Mathf.RoundToInt(itemSize * 0.8f));
            }


            item.transform.SetParent(parent);
            menuItems[i] = item;

            int positionCoefX = i + 2;
            int positionCoefY = 1;
            // With the 1920 example, tile i sits at x = (i+2)*256 + 64 + 64*(i-1), which gives
            // 512, 832, 1152 and 1472 (320 apart), at a y of 256.
            item.SetPositionAndRotation(new Vector3(positionCoefX * itemSize + itemXSpacing + (itemXSpacing * (i - 1)), positionCoefY * itemSize, 0), Quaternion.identity);
            // SetController gives each tile this controller.
            item.GetComponent<MenuItemHandler>().SetController(this);
            menuItems[i].GetComponent<Scale>().FadeIn();
        }
    }

    private void ShowBackground()
    {
        Background bg = background.GetComponent<Background>();
        bg.FadeIn();
    }

    private void HideBackground()
    {
        Background bg = background.GetComponent<Background>();
        bg.FadeOut();
    }

    /// <summary>
    /// Dispatches by name prefix: "Pet" names open a petting sub-row, "Item" names buy or toggle an
    /// item, "Action" names run a paid monkey action, and any other name starts a main-menu game.
    /// Taps are ignored while clickDisabled is set.
    /// </summary>
    public void LoadGame(string gameName)
    {
        if (clickDisabled == true)
        {
            return;
        }

        this.clickDisabled = true;

        // The check is case-sensitive, so the main-menu tile "petting" falls through to the game
        // switch below instead.
        if (gameName.Substring(0, 3) == "Pet")
        {
            Debug.Log(gameName.Substring(0, 3));
            switch (gameName)
            {
                case "PetClothes":
                    ExtendPettingMenu(2);
                    break;
                case "PetInventory":
                    ExtendPettingMenu(3);
                    break;
                case "PetFeed":
                    ExtendPettingMenu(1);
                    break;
                case "PetActions":
                    ExtendPettingMenu(3);
                    break;
                default:

                    break;
            }

            // Opening a sub-row has no timed part, so taps are re-enabled right away.
            clickDisabled = false;
        }
        else if (gameName.Substring(0, 4) == "Item")
        {
            // PurchaseItem either clears clickDisabled itself or leaves that to the FinalizeAction
            // coroutine that MonkeyFlip starts.
            this.PurchaseItem(gameName);
        }
        else if (gameName.Substring(0, Mathf.Min(6, gameName.Length)) == "Action")
        {
            Debug.Log(gameName.Substring(0, 6));
            this.ExecuteAction(gameName);
        }
        else
        {
            // Starting a game re-enables taps at once. It swaps the exit control for the back
            // control and fades out the menu tiles before handing over to the spawner or the
            // petting menu.
            clickDisabled = false;
            ShowBackToMainMenuControl();
            this.HideMenuItems();
            switch (gameName)
            {
                case "match":
                    this.spawner.StartMatchGame();
                    ShowGameExplanationText(this.matchGameExplanationText);
                    break;
                case "context":
                    this.spawner.StartContextGame();
                    ShowGameExplanationText(this.contextGameExplanationText);
                    break;
                case "petting":
                    StartMonkeyPetting();
                    ShowGameExplanationText(this.feedindGameExplanationText);
                    break;
                case "count":
                    this.spawner.StartCountGame();
                    ShowGameExplanationText(this.countGameExplanationText);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Runs a paid monkey action. It looks up the tapped tile by name to read its price, spends the
    /// score only if the balance covers it, then starts the matching animation sequence.
    /// </summary>
    void ExecuteAction(string itemName)
    {
        Debug.Log("Purchase requested: " + itemName);
        // This relies on ShowPettingMenu naming each sub-item after its data entry and attaching
        // that entry to its MenuItemHandler.
        GameObject menuItem = GameObject.Find(itemName);
        MenuItemData menuItemData = menuItem.GetComponent<MenuItemHandler>().menuItemData;
        // A score equal to the price is enough; if the score is too low, taps are re-enabled and
        // nothing else happens.
        if (gameData.GetScore() >= menuItemData.price)
        {
            this.UseScoreFromCart(menuItemData.price);
        }
        else
        {
            clickDisabled = false;
            return;
        }
        switch (itemName)
        {
            case "ActionBanna":
                // The price also sets how many food pieces are spawned: a price of 7 puts 7 pieces
                // next to the monkey.
                this.StartCoroutine(Eat(menuItemData.price, this.bannanaPrefab, "Bannana"));
                break;
            case "ActionApple":
                this.StartCoroutine(Eat(menuItemData.price, this.applePrefab, "Apple"));
                break;
            case "ActionPear":
                this.StartCoroutine(Eat(menuItemData.price, this.pearPrefab, "Pear"));
                break;
            case "ActionFlip":
                this.StartCoroutine(MonkeyFlip());
                break;
            case "ActionHop":
                // A hop has no timer. Instead, Update waits for the monkey to become idle before
                // reopening the menu and re-enabling taps.
                this.HidePettingItems();
                monkey.RequestHopRight();
                this.bringBackPettingMenu = true;
                break;
            case "ActionHappy":
                this.StartCoroutine(MonkeyHappy());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hides the petting menu, waits 1.5 seconds, triggers the flip, then lets FinalizeAction
    /// reopen the menu three seconds later.
    /// </summary>
    IEnumerator MonkeyFlip()
    {
        this.HidePettingItems();
        yield return new WaitForSeconds(1.5f);
        monkey.RequestFlip();
        this.StartCoroutine(FinalizeAction());
    }

    IEnumerator MonkeyHappy()
    {
        this.HidePettingItems();
        yield return new WaitForSeconds(1.5f);
        monkey.RequestHappy();
        this.StartCoroutine(FinalizeAction());
    }

    /// <summary>
    /// Waits two seconds after the menu is hidden, then stacks the food pieces 0.2 units apart
    /// vertically beside the monkey and places them under clearableParent so the eating steps can
    /// remove them.
    /// </summary>
    IEnumerator Eat(int consumables, Transform consumablePrefab, string consumableTag)
    {
        this.HidePettingItems();
        yield return new WaitForSeconds(2);
        // Stored before StartEating runs so that both it and FinalizeEating search for the same
        // tag.
        this.consumableObjectTag = consumableTag;
        for (int i = 0; i < consumables; i++)
        {
            Transform instance = Instantiate(consumablePrefab, new Vector3(monkey.transform.position.x, monkey.transform.position.y + i * 0.2f, 0), Quaternion.identity);
            // The piece is first created at the monkey's x value and then moved 0.5 to the right
            // and 0.2 along z.
            instance.SetPositionAndRotation(new Vector3(monkey.transform.position.x + 0.5f, monkey.transform.position.y + i * 0.2f, monkey.transform.position.z + 0.2f), Quaternion.identity);
            instance.SetParent(clearableParent);
        }
        this.StartCoroutine("StartEating");
    }

    /// <summary>
    /// One second after the food appears, this enables the first child of the first object with the
    /// stored tag and starts the eating animation. It then schedules the removal steps, which run
    /// 1, 2 and 3 seconds later.
    /// </summary>
    IEnumerator StartEating()
    {
        yield return new WaitForSeconds(1);
        // FindGameObjectWithTag returns a single object, so only one tagged object shows its
        // child.
        GameObject consumableToShow = GameObject.FindGameObjectWithTag(this.consumableObjectTag);
        consumableToShow.transform.GetChild(0).gameObject.SetActive(true);
        monkey.RequestBananaEat();
        this.StartCoroutine("FinalizeEating");
        this.StartCoroutine("VisualizeFirstPortionOfEating");
        this.StartCoroutine("VisualizeSecondPortionOfEating");
        this.StartCoroutine("VisualizeLastPortionOfEating");
    }

    /// <summary>
    /// Started from UseScoreFromCart, so the "-" notification shows for one second.
    /// </summary>
    IEnumerator HideShowScore()
    {
        yield return new WaitForSeconds(1);
        HideScoreNotification();
    }

    /// <summary>
    /// Runs three seconds after eating starts, at the same time the last food pieces are removed.
    /// It hides the tagged object's child again and re-enables taps.
    /// </summary>
    IEnumerator FinalizeEating()
    {
        yield return new WaitForSeconds(3);

        GameObject consumableToHide = GameObject.FindGameObjectWithTag(this.consumableObjectTag);
        consumableToHide.transform.GetChild(0).gameObject.SetActive(false);
        this.clickDisabled = false;
        // The menu is reopened only if the player has not returned to the main menu in the
        // meantime; either way the flag is cleared.
        if (!this.lockedChange)
        {
            ShowPettingMenu();
        }
        else
        {
            this.lockedChange = false;
        }
    }

    /// <summary>
    /// Shared ending for the flip and happy animations, and for purchases that go through
    /// MonkeyFlip.
    /// </summary>
    IEnumerator FinalizeAction()
    {
        yield return new WaitForSeconds(3);
        this.clickDisabled = false;
        if (!this.lockedChange)
        {
            ShowPettingMenu();
        }
        else
        {
            this.lockedChange = false;
        }
    }

    IEnumerator FinalizePurchaseAction()
    {
        yield return new WaitForSeconds(2.5f);
        this.clickDisabled = false;
        if (!this.lockedChange)
        {
            ShowPettingMenu();
        }
        else
        {
            this.lockedChange = false;
        }
    }

    /// <summary>
    /// With a price of 7, three pieces go after one second, three more after two seconds, and the
    /// last one after three seconds.
    /// </summary>
    IEnumerator VisualizeFirstPortionOfEating()
    {
        yield return new WaitForSeconds(1);
        this.DestroyClearableParentItems(3);
    }

    IEnumerator VisualizeSecondPortionOfEating()
    {
        yield return new WaitForSeconds(2);
        this.DestroyClearableParentItems(3);
    }

    IEnumerator VisualizeLastPortionOfEating()
    {
        yield return new WaitForSeconds(3);
        this.DestroyClearableParentItems();
    }

    /// <summary>
    /// Destroys up to items children of clearableParent, counting from the first. With the default
    /// 0, the count never matches once a child has been destroyed, so every child is destroyed.
    /// </summary>
    void DestroyClearableParentItems(int items = 0)
    {
        int i = 0;
        for (int childId = 0; childId < clearableParent.childCount; childId++)
        {
            Transform child = clearableParent.GetChild(childId);
            if (child)
            {
                // Unity's Destroy takes effect after the current frame, so childCount and the
                // indices stay stable during this loop.
                Destroy(child.gameObject);
                i += 1;
            }
            if (i == items)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Handles a storable item tile. If the item is already owned, a tap toggles it between active
    /// and inactive. If not, it buys the item when the score covers the price. Either way, the
    /// tile's first child is shown or hidden on every object tagged with the item's objectName, and
    /// a flip animation follows.
    /// </summary>
    void PurchaseItem(string itemName)
    {
        Debug.Log("Purchase requested: " + itemName);
        GameObject menuItem = GameObject.Find(itemName);
        MenuItemData menuItemData = menuItem.GetComponent<MenuItemHandler>().menuItemData;

        Debug.Log("Activate + " + menuItemData.objectName);

        // Tiles whose data is not marked stored are ignored apart from re-enabling taps.
        if (menuItemData.stored)
        {
            GameObject[] objectsToActivate = GameObject.FindGameObjectsWithTag(menuItemData.objectName);
            if (gameData.IsItemPurchased(itemName))
            {
                if (gameData.IsItemActvive(itemName))
                {
                    gameData.MarkAsInActve(itemName);
                    // The icon suffix is the opposite of the new state, which matches how
                    // ShowPettingMenu picks icons: active items get "-inactive" and inactive ones
                    // get "-active".
                    menuItem.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/" + menuItemData.img + "-active");
                    for (int i = 0; i < objectsToActivate.Length; i++)
                    {
                        objectsToActivate[i].transform.GetChild(0).gameObject.SetActive(false);
                    }
                }
                else
                {
                    gameData.MarkAsActive(itemName);
                    menuItem.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/" + menuItemData.img + "-inactive");
                    for (int i = 0; i < objectsToActivate.Length; i++)
                    {
                        objectsToActivate[i].transform.GetChild(0).gameObject.SetActive(true);
                    }
                }
                this.StartCoroutine(MonkeyFlip());
            }
            else
            {
                // Buying marks the item purchased and active, hides the price label (the tile's
                // second child) and spends the score, as in ExecuteAction.
                if (gameData.GetScore() >= menuItemData.price)
                {
                    gameData.MarkAsPurchased(itemName);
                    gameData.MarkAsActive(itemName);
                    menuItem.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/" + menuItemData.img + "-inactive");
                    menuItem.transform.GetChild(1).gameObject.SetActive(false);
                    this.UseScoreFromCart(menuItemData.price);
                    for (int i = 0; i < objectsToActivate.Length; i++)
                    {
                        objectsToActivate[i].transform.GetChild(0).gameObject.SetActive(true);
                    }
                    this.StartCoroutine(MonkeyFlip());
                }
                else
                {
                    clickDisabled = false;
                }
            }
        }
        else
        {
            clickDisabled = false;
        }
    }

    /// <summary>
    /// The null check allows calls before the tiles exist, for example before ShowMainMenu has run.
    /// </summary>
    private void HideMenuItems()
    {
        for (int i = 0; i < mainMenuItems; i++)
        {
            if (menuItems[i])
            {
                menuItems[i].GetComponent<Scale>().FadeOut();
            }
        }
    }

    /// <summary>
    /// Each call creates a new text object and overwrites explanationText. Only the most recent
    /// text is faded out by the timer in Update.
    /// </summary>
    private void ShowGameExplanationText(string text)
    {
        explanationText = Instantiate(gameTextPrefab);
        explanationText.GetComponent<Text>().rectTransform.sizeDelta = new Vector2(Mathf.RoundToInt(Screen.width * 0.7f), Mathf.RoundToInt(Screen.height * 0.7f));
        explanationText.GetComponent<Text>().text = text;
        explanationText.transform.localScale = new Vector3(0, 0, 0);
        explanationText.SetPositionAndRotation(new Vector3(Screen.width / 2, Screen.height / 2, 0), Quaternion.identity);
        explanationText.transform.SetParent(parent);
        // Starting the timer here resets it even if an earlier text was still counting down.
        hideTextRequested = true;
        hideTextAfter = 3.0f;
        explanationText.GetComponent<Scale>().FadeIn();
    }

    /// <summary>
    /// Sub-items are faded out only for top-level slots that hold a tile.
    /// </summary>
    private void HidePettingItems()
    {
        for (int i = 0; i < 8; i++)
        {
            if (pettingMenuItems[i])
            {
                pettingMenuItems[i].GetComponent<Scale>().FadeOut();
                for (int y = 0; y < 7; y++)
                {
                    if (pettingMenuSubItems[i, y])
                    {
                        pettingMenuSubItems[i, y].GetComponent<Scale>().FadeOut();
                    }
                }
            }
        }
    }

    private void StartMonkeyPetting()
    {
        this.ShowPettingMenu();
    }

    /// <summary>
    /// Collapses every open sub-row and then fades in the children of the top-level tile at
    /// position menuItemIndex.
    /// </summary>
    private void ExtendPettingMenu(int menuItemIndex)
    {
        Debug.Log("CALLED");
        for (int i = 0; i < 6; i++)
        {
            for (int y = 0; y < 6; y++)
            {
                if (pettingMenuSubItems[i, y])
                {
                    pettingMenuSubItems[i, y].GetComponent<Scale>().FadeOut();
                }
            }
        }

        for (int y = 0; y < 6; y++)
        {
            if (pettingMenuSubItems[menuItemIndex, y])
            {
                pettingMenuSubItems[menuItemIndex, y].GetComponent<Scale>().FadeIn();
            }
        }
    }

    /// <summary>
    /// At startup, this restores the scene for stored items that GameData reports as active by
    /// enabling the first child of every object tagged with the item's objectName. This is the same
    /// change PurchaseItem makes when it activates an item.
    /// </summary>
    private void ResolveUsedItems()
    {
        for (int i = 1; i <= pettingMenuData.items.Length; i++)
        {
            MenuItemData item = pettingMenuData.items[i - 1];
            if (item.children.Length > 0)
            {
                for (int y = 1; y <= item.children.Length; y++)
                {
                    MenuItemData child = item.children[y - 1];
                    if (child.stored)
                    {
                        if (gameData.IsItemActvive(child.name))
                        {
                            GameObject[] consumablesToActivate = GameObject.FindGameObjectsWithTag(child.objectName);
                            for (int key = 0; key < consumablesToActivate.Length; key++)
                            {
                                consumablesToActivate[key].transform.GetChild(0).gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Like the main menu, this is built once and only faded back in afterwards. Sub-items start at
    /// the prefab's zero scale and are never faded in here, so rows appear only through
    /// ExtendPettingMenu.
    /// </summary>
    private void ShowPettingMenu()
    {
        this.HideBackground();
        if (pettingMenuInitialized)
        {
            // Slot 0 is never filled, so the null check skips it.
            for (int i = 0; i <= pettingMenuData.items.Length; i++)
            {
                if (pettingMenuItems[i])
                {
                    pettingMenuItems[i].GetComponent<Scale>().FadeIn();
                }
            }
            return;
        }
        pettingMenuInitialized = true;
        int menuItemsCount = 6;
        // Screen.height / menuItemsCount is integer division: 1080 gives 180-pixel tiles and a
        // 54-pixel margin.
        float size = Screen.height / menuItemsCount;
        int margin = Mathf.RoundToInt(size * 0.3f);
        // This centres the row. With four top-level items on a 1920 by 1080 screen, startX is
        // (1920 - 180*3) / 2 - 54*3 = 528.
        int startX = Mathf.RoundToInt((Screen.width - (size * (pettingMenuData.items.Length - 1))) / 2) - (margin * (pettingMenuData.items.Length - 1));
        for (int i = 1; i <= pettingMenuData.items.Length; i++)
        {
            MenuItemData item = pettingMenuData.items[i - 1];

            Transform instance = Instantiate(menuItemPrefab);
            instance.name = item.name;
            instance.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(size, size);
            instance.GetChild(0).GetComponent<Image>().rectTransform.sizeDelta = new Vector2(Mathf.RoundToInt(size * 0.8f), Mathf.RoundToInt(size * 0.8f));
            instance.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/" + item.img);
            instance.transform.SetParent(parent);
            pettingMenuItems[i] = instance;

            int positionCoefX = i;
            int positionCoefY = 1;
            // Continuing the example, the tile centres fall at 564, 798, 1032 and 1266 (size plus
            // margin apart), and the y value is 180 - 90 + 30 = 120.
            instance.SetPositionAndRotation(new Vector3(startX + ((positionCoefX - 1) * size) + (size / 2) + ((positionCoefX - 2) * margin), positionCoefY * size - (Screen.height / menuItemsCount / 2) + 30, 0), Quaternion.identity);
            instance.GetComponent<MenuItemHandler>().SetController(this);
            pettingMenuItems[i].GetComponent<Scale>().FadeIn();

            if (item.children.Length > 0)
            {
                // Each sub-row is centred on its own item count with the same formula, and it sits
                // one tile height plus the margin above the top row.
                int childrenStartX = Mathf.RoundToInt((Screen.width - (size * (item.children.Length - 1))) / 2) - (margin * (item.children.Length - 1));
                for (int y = 1; y <= item.children.Length; y++)
                {
                    MenuItemData child = item.children[y - 1];

                    Transform instanceC = Instantiate(menuItemPrefab);

                    instanceC.name = child.name;
                    instanceC.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(size, size);
                    instanceC.GetComponent<MenuItemHandler>().menuItemData = child;
                    instanceC.GetChild(0).GetComponent<Image>().rectTransform.sizeDelta = new Vector2(Mathf.RoundToInt(size * 0.8f), Mathf.RoundToInt(size * 0.8f));

                    string imageToSet = child.img;
                    // A stored child shows its ownership state: "-inactive" if it is active,
                    // "-active" if it is inactive, and otherwise a visible price label with the
                    // "-price" icon.
                    if (child.stored)
                    {
                        if (gameData.IsItemActvive(child.name))
                        {
                            imageToSet = imageToSet + "-inactive";
                        }
                        else if (gameData.IsItemInActvive(child.name))
                        {
                            imageToSet = imageToSet + "-active";
                        }
                        else
                        {
                            instanceC.GetChild(1).GetComponent<Text>().text = child.price.ToString();
                            instanceC.GetChild(1).GetComponent<Text>().rectTransform.sizeDelta = new Vector2(Mathf.RoundToInt(size * 0.8f), Mathf.RoundToInt(size));
                            instanceC.GetChild(1).GetComponent<Text>().resizeTextMaxSize = Mathf.RoundToInt(size * 0.4f);
                            instanceC.GetChild(1).gameObject.SetActive(true);
                            imageToSet = imageToSet + "-price";
                        }
                    }
                    else
                    {
                        instanceC.GetChild(1).GetComponent<Text>().text = child.price.ToString();
                        instanceC.GetChild(1).GetComponent<Text>().rectTransform.sizeDelta = new Vector2(Mathf.RoundToInt(size * 0.8f), Mathf.RoundToInt(size));
                        instanceC.GetChild(1).GetComponent<Text>().resizeTextMaxSize = Mathf.RoundToInt(size * 0.4f);
                        instanceC.GetChild(1).gameObject.SetActive(true);
                    }

                    instanceC.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/" + imageToSet);

                    instanceC.transform.SetParent(parent);
                    pettingMenuSubItems[i, y] = instanceC;

                    int positionCoefXC = y;
                    int positionCoefYC = 2;
                    instanceC.SetPositionAndRotation(new Vector3(childrenStartX + ((positionCoefXC - 1) * size) + (size / 2) + ((positionCoefXC - 2) * margin), positionCoefYC * size - (Screen.height / menuItemsCount / 2) + 30 + margin, 0), Quaternion.identity);
                    instanceC.GetComponent<MenuItemHandler>().SetController(this);
                }
            }
        }
    }

    /// <summary>
    /// Each frame, this finishes a pending hop once the monkey is idle and counts down the
    /// explanation text.
    /// </summary>
    private void Update()
    {
        if (this.bringBackPettingMenu && monkey.IsInIddle())
        {
            // The flags are cleared whether or not the menu reopens, so a return to the main menu
            // during the hop only cancels the reopening.
            if (!this.lockedChange)
            {
                ShowPettingMenu();
            }
            bringBackPettingMenu = false;
            this.lockedChange = false;
            this.clickDisabled = false;
        }

        if (hideTextRequested)
        {
            if (hideTextAfter > 0.0f)
            {
                Debug.Log("1");
                // The countdown is frame-rate independent: 3.0 at 1.5 per second reaches zero
                // after about two seconds, then the text fades out and the timer resets to 3.0.
                hideTextAfter -= 1.5f * Time.deltaTime;
            }
            else
            {
                hideTextAfter = 3.0f;
                hideTextRequested = false;
                if (explanationText)
                {
                    explanationText.GetComponent<Scale>().FadeOut();
                }
            }
        }
    }
}
