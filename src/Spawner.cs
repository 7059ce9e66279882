/*
 * Builds and runs the rounds of three picture games: finding a matching pair, counting copies of
 * one card, and spotting the item from a different context group. Each Start method resets
 * `level`, sets `gameMode` and generates the first round. Generated items and cards are stored by
 * their 1-based ID in two slot arrays, which clearing, fading and completion checks all scan.
 * Clicks arrive as `GameItem` arguments to `OnClick`, which records up to two IDs and passes them
 * to the resolver for the current mode; a right answer goes to `ResolveLevel`, which scores and
 * arms a timer. `Update` then fades out every slot, waits until each fade finishes, and calls
 * `NextLevel`, which picks the next layout from `level` or shows the win animation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Spawner : MonoBehaviour
{
    //Public variables
    public GameData gameData;
    /// <summary>
    /// Picture item prefab used for every grid cell and for the count game's sample image; it needs
    /// a `GameItem` and an `Image`, and the match and count layouts also use its `Scale`.
    /// </summary>
    public Transform gameItem;
    /// <summary>
    /// Text prefab used for the count game's answer numbers and its "= ?" sign; it needs `Text`,
    /// `GameItem` and `Scale`.
    /// </summary>
    public Transform gameTextItem;
    /// <summary>
    /// Card prefab placed behind each item in the match and context grids, and behind each answer
    /// in the count game.
    /// </summary>
    public Transform gameCard;
    /// <summary>
    /// Every generated item, card and sign is reparented under this transform.
    /// </summary>
    public Transform parent;
    /// <summary>
    /// Card IDs come from `Random.Range(1, definedCards)`, which excludes the upper bound, so with
    /// 62 they run from 1 to 61 and load as `Cards/1` to `Cards/61`. There must be at least as many
    /// IDs as cells, or the uniqueness retry loops never end.
    /// </summary>
    public int definedCards = 62;
    /// <summary>
    /// Pixel threshold under which a cell shrinks its items; the count game also uses it as the
    /// largest item size.
    /// </summary>
    public int objectSpriteWidth = 400;
    public int objectSpritHeight = 400;
    public AudioClip successSound;
    public AudioClip failSound;
    /// <summary>
    /// Container prefab behind the count game's sample image, which gets its alpha set to 0.35.
    /// </summary>
    public Transform gameContainerPrefab;
    public AudioClip clickSound;
    public GameController controller;
    /// <summary>
    /// Scale taken off items so that neighbours don't touch: three times this, 0.15, in every match
    /// and context cell, plus a random 0 to 0.1 in the context game.
    /// </summary>
    private float minSpacing = 0.05f;

    //Private variables
    int firstMatching;
    /// <summary>
    /// The pair's other card ID; only the match game uses it.
    /// </summary>
    int secondMatching;
    /// <summary>
    /// Card ID for each grid cell in row-major order, so a cell with item ID n reads `objects[n -
    /// 1]`.
    /// </summary>
    int[] objects;
    /// <summary>
    /// Indexed by item ID, so index 0 is never filled; every loop over the slots covers 1 to 15.
    /// </summary>
    private Transform[] gameObjectTransforms;
    private Transform[] gameObjectCardTransforms;
    GameItem firstClickedGameItem;
    GameItem secondClickedGameItem;
    /// <summary>
    /// Set when a round is won; `Update` waits out the timer and then starts the fade-out.
    /// </summary>
    bool newLevelRequested = false;
    /// <summary>
    /// Set once the fade-out starts; `Update` then polls until every fade has finished.
    /// </summary>
    bool cardsDestroyRequested = false;
    float newLevelAfterDefault = 3;
    float newLevelAfter;
    /// <summary>
    /// -1 means no click is pending in that slot.
    /// </summary>
    int firstClick = -1;
    int secondClick = -1;
    /// <summary>
    /// Parsed on the first context game and reused after that.
    /// </summary>
    ContextMap contextGameMap;
    /// <summary>
    /// Right answers still needed before `level` goes up: 4, or 8 in the context game.
    /// </summary>
    int levelCountDown;
    int defaultLevelCountDown = 4;
    public int level = 1;

    protected Transform backgroundObject;
    protected string gameMode;
    public AudioSource source;
    /// <summary>
    /// Stores the previous answer row so that the next count round puts the right answer in a
    /// different row.
    /// </summary>
    int lastRightSelection;
    int rightSelection;
    /// <summary>
    /// Stores the previous count target so that consecutive count rounds ask for different numbers.
    /// </summary>
    int lastCount;
    int objectsToCount;

    void Start()
    {
        // 25 slots cover the largest layout, the 3 by 3 count game, which uses IDs 1 to 13 plus
        // slot 14 for the equals sign.
        gameObjectTransforms = new Transform[25];
        gameObjectCardTransforms = new Transform[25];
    }
    /// <summary>
    /// Starts the fade-in of the controller's background.
    /// </summary>
    void BeforAllGames()
    {
        Background backgroundScript = controller.background.GetComponent<Background>();
        backgroundScript.FadeIn();
    }

    public void StartMatchGame()
    {
        level = 1;
        BeforAllGames();
        gameMode = "match";
        BeforAllGames();
        // Four right answers are needed before the match game moves to level 2.
        levelCountDown = defaultLevelCountDown;
        // Uses the same 2 by 2 layout as level 1 in `NextLevel`.
        GenerateMatchLevel(2, 2);
    }
    public void StartCountGame()
    {
        level = 1;
        BeforAllGames();
        gameMode = "count";
        BeforAllGames();
        levelCountDown = defaultLevelCountDown;

        // A 2 by 2 grid to count from, with three answer rows.
        GenerateCountLevel(2, 2, 3);
    }
    public void StartContextGame()
    {
        if (contextGameMap == null)
        {
            TextAsset data = Resources.Load("contextGameMap") as TextAsset;
            contextGameMap = ContextMap.CreateFromJSON(data.text);
        }
        level = 1;
        BeforAllGames();
        gameMode = "context";
        // The context game needs twice as many right answers per level as the other two.
        levelCountDown = defaultLevelCountDown * 2;
        GenerateContextLevel(1, 3);
    }
    /// <summary>
    /// Destroys the items and cards in slots 1 to 15, including the count game's equals sign in
    /// slot 14. The slots keep their references, but Unity's overloaded bool treats destroyed
    /// objects as false, so later checks skip them.
    /// </summary>
    public void RequestClearLevel()
    {
        for (int i = 1; i <= 15; i++)
        {
            if (gameObjectTransforms[i] && gameObjectTransforms[i].gameObject) Destroy(gameObjectTransforms[i].gameObject);
            if (gameObjectCardTransforms[i] && gameObjectCardTransforms[i]) Destroy(gameObjectCardTransforms[i].gameObject);
        }
    }

    /// <summary>
    /// Fills a grid with items from one random context group, except for one item taken from a
    /// different group. That odd item's ID is the answer.
    /// </summary>
    void GenerateContextLevel(int rowsCount, int objectsCount)
    {
        RequestClearLevel();
        // The new array starts as zeros, so the `Contains` checks below compare against earlier
        // picks and the remaining zeros.
        objects = new int[rowsCount * objectsCount];
        // Random.Range with int bounds excludes the upper bound, so this picks 1 to Length; the
        // pick is then shifted back to a zero-based index.
        int group1 = Random.Range(1, contextGameMap.groups.Length + 1);
        ContextGroup g1 = contextGameMap.groups[group1 - 1];
        int group2 = group1;
        // Needs at least two groups in the map, since with fewer the retry can never find a
        // second group.
        while (group2 == group1)
        {//Get different group
            group2 = Random.Range(1, contextGameMap.groups.Length + 1);
        }
        ContextGroup g2 = contextGameMap.groups[group2 - 1];

        // The odd item is taken from any index of the other group.
        int foreignItem = g2.items[Random.Range(0, g2.items.Length)];
        //Generate predefined items
        int item;
        // Upper bound is excluded, so with 3 items the odd position is 1, 2 or 3.
        int foreignPosition = Random.Range(1, rowsCount * objectsCount + 1);
        // The odd item's slot is filled first when the loop reaches it; every other slot gets an
        // item from the main group.
        for (int i = 0; i < rowsCount * objectsCount; i++)
        {
            if (i == foreignPosition - 1)
            {
                objects[i] = foreignItem;
                continue;
            }
            // Picks any index of the group's items, with the same 1-based draw shifted back to
            // zero-based.
            item = g1.items[Random.Range(1, g1.items.Length + 1) - 1];
            // Retries until the item isn't already in the grid. If no unused item turns up in 100
            // retries, for example when the group has fewer items than there are cells, the last
            // pick is kept even if it repeats.
            int fails = 0;
            while (objects.Contains(item))
            {
                fails++;
                item = g1.items[Random.Range(1, g1.items.Length + 1) - 1];
                Debug.Log(item);
                if (fails == 100)
                {
                    Debug.Log(objects + "");
                    break;
                }
            }
            objects[i] = item;

        }
        // IDs below are given in row-major order starting at 1, so the 1-based odd position is
        // also the odd item's ID.
        firstMatching = foreignPosition;

        //Generation of animals area
        float x = Screen.width / objectsCount;
        float y = Screen.height / rowsCount;

        //Generate helper cards as children
        int numberOfObject = 1;

        // IDs go row by row, left to right, starting at 1, which keeps `objects[numberOfObject -
        // 1]` in step with each cell.
        for (int row = 1; row <= rowsCount; row++)
        {
            for (int col = 1; col <= objectsCount; col++)
            {
                Transform go = Instantiate(gameItem, new Vector3(col * 10, row * 10, 0), Quaternion.identity);
                Transform card = Instantiate(gameCard, new Vector3(col * 10, row * 10, 0), Quaternion.identity);

                GameItem script = go.GetComponent<GameItem>();
                script.SetSpawner(this);
                script.SetID(numberOfObject);
                script.SetCard(card);

                gameObjectTransforms[numberOfObject] = go;
                gameObjectCardTransforms[numberOfObject] = card;


                script.setObjectSource("Cards/" + objects[numberOfObject - 1]);

                card.transform.SetParent(parent);
                go.transform.SetParent(parent);

                // `col * x` minus half a cell gives the cell centre: with 1920 width and 3 columns
                // the centres are 320, 960 and 1600, and with one row on a 1080 screen the row
                // centre is 540.
                go.SetPositionAndRotation(new Vector3(col * x - Screen.width / objectsCount / 2, row * y - Screen.height / rowsCount / 2, 0), Quaternion.identity);
                card.SetPositionAndRotation(new Vector3(col * x - Screen.width / objectsCount / 2, row * y - Screen.height / rowsCount / 2, 0), Quaternion.identity);
                // `w` is cell height over `objectSpriteWidth` and `h` is cell width over
                // `objectSpritHeight`. When either cell side is under the threshold, the ratio of
                // the smaller side is used. For example, on an 800 by 600 screen with 1 by 3
                // cells, `x` is 266 and `y` is 600, so the factor is 266/400, about 0.665, and a
                // scale of 1 drops to 0.665.
                float w = (float)Screen.height / rowsCount / objectSpriteWidth;
                float h = (float)Screen.width / objectsCount / objectSpritHeight;
                if (y < objectSpriteWidth || x < objectSpritHeight)
                {
                    float factor = y > x ? h : w;
                    go.transform.localScale -= new Vector3(1 - factor, 1 - factor, 0);
                    card.transform.localScale -= new Vector3(1 - factor, 1 - factor, 0);

                }

                // The extra random shrink is applied only to the item, so cards keep their size
                // while the items vary slightly.
                float xyRandom = Random.Range(0f, minSpacing * 2f);
                go.transform.localScale -= new Vector3(minSpacing * 3f, minSpacing * 3f, 0);
                go.transform.localScale -= new Vector3(xyRandom, xyRandom, 0);

                numberOfObject += 1;
            }
        }
    }
    /// <summary>
    /// Builds a grid of distinct cards in which one card appears several times. To the right it
    /// adds the sample card with "= ?" and a column of number answers, one of which is the count.
    /// </summary>
    void GenerateCountLevel(int rowsCount, int objectsCount, int selections)
    {
        RequestClearLevel();
        objects = new int[rowsCount * objectsCount];


        // The grid takes the left 65% of the width and 90% of the height plus two 5% margins, 100%
        // in all; `xV` adds no horizontal margin.
        float x = Screen.width;
        float y = Screen.height;
        int xFill = Mathf.RoundToInt(x * 0.65f);
        int yFill = Mathf.RoundToInt(y * 0.90f);
        int yV = Mathf.RoundToInt(y * 0.05f);
        int xV = Mathf.RoundToInt(x * 0.0f);

        xFill += xV * 2;
        yFill += yV * 2;

        //PreGenerate unique cards
        int item;
        for (int i = 0; i < rowsCount * objectsCount; i++)
        {
            item = Random.Range(1, definedCards);
            while (objects.Contains(item))
            {
                item = Random.Range(1, definedCards);
            }
            objects[i] = item;
        }

        while (lastCount == objectsToCount) objectsToCount = Mathf.Min(5, Random.Range(1, rowsCount * objectsCount));
        lastCount = objectsToCount;
        if (objectsToCount != 0)
        {
            //Resolve objects to count
            int onlyToCount = objects[objectsToCount];
            for (int i = 1; i <= objectsToCount - 1; i++)
            {
                int r = Random.Range(0, rowsCount * objectsCount);
                while (objects[r] == onlyToCount)
                {
                    //re-assign count item;
                    r = Random.Range(0, rowsCount * objectsCount);
                }
                objects[r] = onlyToCount;
            }
        }



        // Integer division again: on a 1920 by 1080 screen, `xFill` is 1248, giving 624 wide cells
        // centred at 312 and 936, and `yFill` is 972 + 108 = 1080, giving 540 high rows.
        float deltaX = xFill / objectsCount;
        float deltaY = Mathf.RoundToInt(yFill / rowsCount);

        int numberOfObject = 1;

        for (int row = 1; row <= rowsCount; row++)
        {
            for (int col = 1; col <= objectsCount; col++)
            {
                Transform go = Instantiate(gameItem, new Vector3(col * 10, row * 10, 0), Quaternion.identity);
                GameItem script = go.GetComponent<GameItem>();
                script.setObjectSource("Cards/" + objects[numberOfObject - 1]);
                go.transform.SetParent(parent);
                gameObjectTransforms[numberOfObject] = go;
                go.SetPositionAndRotation(new Vector3(col * deltaX - xFill / objectsCount / 2, row * deltaY - yFill / rowsCount / 2, 0), Quaternion.identity);

                float fixer = 0.6f;
                // Item size is the smallest of 60% of the cell width, 60% of the cell height and
                // `objectSpriteWidth`; in the example that is min(374, 324, 400), which is 324.
                int n = Mathf.Min(new int[] { Mathf.RoundToInt(deltaX * fixer), Mathf.RoundToInt(deltaY * fixer), objectSpriteWidth });

                go.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(n, n);

                // The computed scale is handed to `Scale` before it is zeroed, since after zeroing
                // it can't be read any more.
                go.GetComponent<Scale>().SetOriginalScale(go.transform.localScale.x);
                go.transform.localScale = new Vector3(0, 0, 0);
                go.GetComponent<Scale>().FadeIn();

                numberOfObject++;
            }
        }



        // Width left for the answer column: 1920 - 1248 = 672 in the example.
        int xLeft = (Screen.width - xFill);
        int selectionfields = selections + 1;

        deltaX = xLeft;
        // `Screen.height / selectionfields` is an integer division: 1080 / 4 = 270, times 0.98 is
        // 264.6, which rounds to 265.
        deltaY = Mathf.RoundToInt(Screen.height / selectionfields * 0.98f);
        // These are reused as a one column layout with one row per field, so the position formula
        // below matches the grid's form.
        objectsCount = 1;
        rowsCount = selectionfields;
        // Starts equal to the correct count, which is already in `shownNumbers`, so each wrong
        // answer is always freshly drawn.
        int wrongNumber = objectsToCount;
        while (rightSelection == lastRightSelection) rightSelection = Random.Range(1, selections + 1);
        lastRightSelection = rightSelection;

        // Index 0 holds the correct count. The other slots start at 0, which `Random.Range(1, 5)`
        // never returns, so they can't block a draw.
        int[] shownNumbers = new int[selections + 1];
        shownNumbers[0] = objectsToCount;
        int shownNumbersIndex = 1;
        for (int row = 1; row <= selectionfields; row++)
        {
            Transform go;
            Transform secondContainer;
            // Row 1 is the sample picture on a translucent container; rows 2 onward are text
            // answers on cards.
            if (row == 1)
            {
                go = Instantiate(gameItem, new Vector3(0, 0, 0), Quaternion.identity);
                secondContainer = Instantiate(gameContainerPrefab, new Vector3(0, 0, 0), Quaternion.identity);
                Color c = secondContainer.GetComponent<Image>().color;
                c.a = 0.35f;
                secondContainer.GetComponent<Image>().color = c;
            }
            else
            {
                go = Instantiate(gameTextItem, new Vector3(0, 0, 0), Quaternion.identity);
                secondContainer = Instantiate(gameCard, new Vector3(0, 0, 0), Quaternion.identity);
            }


            GameItem script = go.GetComponent<GameItem>();
            // Only answer rows get the spawner and an ID; the sample row gets neither.
            if (row != 1)
            {
                script.SetSpawner(this);
                script.SetID(numberOfObject);
            }
            script.SetCard(secondContainer);
            gameObjectTransforms[numberOfObject] = go;
            gameObjectCardTransforms[numberOfObject] = secondContainer;

            //Set text of everything but the first which is always right object
            if (rightSelection == row - 1)
            {
                script.SetObjectText(objectsToCount + "");
                firstMatching = numberOfObject;
                script.SetID(numberOfObject);
            }//If it's wrong set some text
            else if (row != 1)
            {
                while (shownNumbers.Contains(wrongNumber)) wrongNumber = Random.Range(1, 5);//Pick different number
                shownNumbers[shownNumbersIndex] = wrongNumber;
                shownNumbersIndex += 1;
                script.SetObjectText(wrongNumber + "");
            }
            // The sample shows the image of the card being counted.
            if (row == 1) script.setObjectSource("Cards/" + objects[objectsToCount]);

            //Set containers as child which is source of new objects
            secondContainer.transform.SetParent(parent);
            go.transform.SetParent(parent);

            // In the example, x is 672 × 0.9 − 336 + 1248 = 1516.8. The y value counts down from
            // the top: row 1 sits at 4 × 265 − 121.5 = 938.5 and row 4 at 143.5.
            go.SetPositionAndRotation(new Vector3(deltaX * 0.9f - xLeft / objectsCount / 2 + xFill, (selectionfields + 1 - row) * deltaY - (Screen.height * 0.9f) / rowsCount / 2f, 0), Quaternion.identity);
            secondContainer.SetPositionAndRotation(new Vector3(deltaX * 0.9f - xLeft / objectsCount / 2 + xFill, (selectionfields + 1 - row) * deltaY - (Screen.height * 0.9f) / rowsCount / 2f, 0), Quaternion.identity);
            // In the example the container size is min(400, 212, 538), which is 212.
            int n = Mathf.Min(new int[] { objectSpriteWidth, Mathf.RoundToInt(deltaY * 0.8f), Mathf.RoundToInt(deltaX * 0.8f) });
            secondContainer.transform.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(n, n);
            if (row == 1)
            {
                // The sample picture is 80% of its container.
                go.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(Mathf.RoundToInt(n * 0.8f), Mathf.RoundToInt(n * 0.8f));
            }
            else
            {
                go.GetComponent<Text>().rectTransform.sizeDelta = new Vector2(n, n);
            }

            // The equals sign is given the sample image's width and is placed half that width to
            // the right, while the image moves half that width to the left, so the two sit side by
            // side around the row's centre.
            if (row == 1)
            {
                Transform gameEqualSignItem = Instantiate(gameTextItem, new Vector3(0, 0, 0), Quaternion.identity);
                gameEqualSignItem.GetComponent<Text>().text = "= ?";
                gameEqualSignItem.transform.SetParent(parent);
                int sign_text_width = Mathf.RoundToInt(go.GetComponent<Image>().rectTransform.sizeDelta.x);
                gameEqualSignItem.transform.GetComponent<Text>().rectTransform.sizeDelta = new Vector2(sign_text_width, go.GetComponent<Image>().rectTransform.sizeDelta.y);
                gameEqualSignItem.SetPositionAndRotation(new Vector3(go.position.x + sign_text_width / 2, go.position.y, 0), Quaternion.identity);
                go.SetPositionAndRotation(new Vector3(go.position.x - sign_text_width / 2, go.position.y, 0), Quaternion.identity);
                secondContainer.transform.SetParent(null);
                gameEqualSignItem.transform.localScale = new Vector3(0, 0, 0);
                gameEqualSignItem.GetComponent<Scale>().FadeIn();
                // Slot 14 holds the sign so that the clear and fade loops over 1 to 15 reach it;
                // the answer IDs stop at 13 even in the 3 by 3 layout.
                gameObjectCardTransforms[14] = gameEqualSignItem;
            }

            go.GetComponent<Scale>().SetOriginalScale(go.transform.localScale.x);
            go.transform.localScale = new Vector3(0, 0, 0);
            go.GetComponent<Scale>().FadeIn();

            secondContainer.GetComponent<Scale>().SetOriginalScale(secondContainer.transform.localScale.x);
            secondContainer.transform.localScale = new Vector3(0, 0, 0);
            secondContainer.GetComponent<Scale>().FadeIn();
            numberOfObject += 1;
        }
    }

    /// <summary>
    /// Fills a grid with distinct cards, then copies one random card onto another position so that
    /// exactly one pair matches. `hideMode` and `hideLockMode` are passed on to each item's
    /// `MarkAsHideable`.
    /// </summary>
    void GenerateMatchLevel(int rowsCount, int objectsCount, bool hideMode = false, bool hideLockMode = false)
    {
        RequestClearLevel();
        objects = new int[rowsCount * objectsCount];


        //PreGenerate unique cards
        int item;
        for (int i = 0; i < rowsCount * objectsCount; i++)
        {
            item = Random.Range(1, definedCards);
            while (objects.Contains(item))
            {
                item = Random.Range(1, definedCards);
            }
            objects[i] = item;
        }

        // The upper bound is excluded, so any card from 1 to the last can be one of the pair.
        firstMatching = Random.Range(1, rowsCount * objectsCount + 1);
        secondMatching = Random.Range(1, rowsCount * objectsCount + 1);
        while (firstMatching == secondMatching)
        {
            secondMatching = Random.Range(1, rowsCount * objectsCount + 1);
        }
        objects[secondMatching - 1] = objects[firstMatching - 1];
        float x = Screen.width / objectsCount;
        float y = Screen.height / rowsCount;
        int numberOfObject = 1;

        for (int row = 1; row <= rowsCount; row++)
        {
            for (int col = 1; col <= objectsCount; col++)
            {
                Transform go = Instantiate(gameItem, new Vector3(col * 10, row * 10, 0), Quaternion.identity);
                Transform card = Instantiate(gameCard, new Vector3(col * 10, row * 10, 0), Quaternion.identity);

                GameItem script = go.GetComponent<GameItem>();
                script.SetSpawner(this);
                script.SetID(numberOfObject);
                script.SetCard(card);

                gameObjectTransforms[numberOfObject] = go;
                gameObjectCardTransforms[numberOfObject] = card;


                script.setObjectSource("Cards/" + objects[numberOfObject - 1]);

                card.transform.SetParent(parent);
                go.transform.SetParent(parent);

                go.SetPositionAndRotation(new Vector3(col * x - Screen.width / objectsCount / 2, row * y - Screen.height / rowsCount / 2, 0), Quaternion.identity);
                card.SetPositionAndRotation(new Vector3(col * x - Screen.width / objectsCount / 2, row * y - Screen.height / rowsCount / 2, 0), Quaternion.identity);
                float w = (float)Screen.height / rowsCount / objectSpriteWidth;
                float h = (float)Screen.width / objectsCount / objectSpritHeight;
                // Uses the same shrink rule as the context grid.
                if (y < objectSpriteWidth || x < objectSpritHeight)
                {
                    float factor = y > x ? h : w;
                    go.transform.localScale -= new Vector3(1 - factor, 1 - factor, 0);
                    card.transform.localScale -= new Vector3(1 - factor, 1 - factor, 0);

                }
                // Only the item gets the spacing shrink, so the card behind it stays larger.
                go.transform.localScale -= new Vector3(minSpacing * 3f, minSpacing * 3f, 0);

                // The scale is recorded before it is zeroed, since after zeroing it can't be read
                // any more.
                go.GetComponent<Scale>().SetOriginalScale(go.transform.localScale.x);
                go.transform.localScale = new Vector3(0, 0, 0);
                go.GetComponent<Scale>().FadeIn();

                card.GetComponent<Scale>().SetOriginalScale(card.transform.localScale.x);
                card.transform.localScale = new Vector3(0, 0, 0);
                card.GetComponent<Scale>().FadeIn();

                if (hideMode) script.MarkAsHideable(hideLockMode);
                numberOfObject += 1;
            }
        }
    }

    /// <summary>
    /// Handles a right answer: plays the success sound, counts down the rounds left in this level,
    /// and arms the timer that leads to the next round.
    /// </summary>
    void ResolveLevel()
    {
        source.PlayOneShot(successSound); levelCountDown -= 1;
        if (levelCountDown == 0)
        {
            level += 1;
            // When the countdown hits zero, `level` goes up and the countdown resets to 4, or 8 in
            // the context game.
            levelCountDown = gameMode == "context" ? defaultLevelCountDown * 2 : defaultLevelCountDown;
            // A level-up scores 2 points; any other right answer scores 1.
            controller.AddScoreToCart(2);
        }
        else
        {
            controller.AddScoreToCart(1);
        }
        // `Update` turns this flag into a fade-out and then a new round.
        newLevelRequested = true;
        newLevelAfter = newLevelAfterDefault;
    }
    /// <summary>
    /// Records the clicked item's ID in the first free click slot. If both slots are already set,
    /// the click is not recorded but is still resolved.
    /// </summary>
    public void OnClick(GameItem item)
    {
        source.PlayOneShot(clickSound);
        if (firstClick == -1)
        {
            firstClick = item.id;
            firstClickedGameItem = item;

        }
        else if (secondClick == -1)
        {
            secondClick = item.id;
            secondClickedGameItem = item;

        }

        // The mode string set by the Start methods picks the resolver; any other value ignores the
        // click.
        if (gameMode == "match") resolveMatchClick();
        else if (gameMode == "context") resolveContextClick();
        else if (gameMode == "count") resolveCountClick();
    }
    /// <summary>
    /// Nothing happens until a second click arrives. The pair counts only if both IDs belong to it
    /// and differ, so clicking one card of the pair twice fails. Both slots are reset either way.
    /// </summary>
    void resolveMatchClick()
    {
        //Resolve results of clicking
        if (secondClick != -1)
        {
            //checkthe condition
            if ((firstClick == firstMatching || firstClick == secondMatching) && (secondClick == firstMatching || secondClick == secondMatching) && firstClick != secondClick)
            {
                //request new level

                ResolveLevel();
            }
            else
            {
                source.PlayOneShot(failSound);
            }
            firstClick = -1;
            secondClick = -1;
            firstClickedGameItem.MarkAsInactive();
            secondClickedGameItem.MarkAsInactive();


        }
    }
    /// <summary>
    /// A single click decides the round: only the odd item's ID wins.
    /// </summary>
    void resolveContextClick()
    {
        if (firstClick != -1)
        {
            //request new level
            if (firstClick == firstMatching)
            {
                ResolveLevel();
            }
            else
            {
                source.PlayOneShot(failSound);
            }
            firstClick = -1;
            firstClickedGameItem.MarkAsInactive();
        }
    }
    /// <summary>
    /// A single click decides the round: only the answer row holding the correct count wins.
    /// </summary>
    void resolveCountClick()
    {
        if (firstClick != -1)
        {
            //request new level
            Debug.Log("RWEA");
            Debug.Log(firstClick);
            Debug.Log(firstMatching);
            if (firstClick == firstMatching)
            {
                ResolveLevel();
            }
            else
            {
                source.PlayOneShot(failSound);
            }
            firstClick = -1;
            firstClickedGameItem.MarkAsInactive();
        }
    }

    /// <summary>
    /// Builds the next round for the current `level`. The match game has four layouts, with levels
    /// 3 and 4 using hide mode, and shows the win animation at level 5. The count and context games
    /// have three layouts each and show the win animation at level 4.
    /// </summary>
    void NextLevel()
    {
        if (gameMode == "match")
        {
            switch (level)
            {
                case 1:
                    GenerateMatchLevel(2, 2);
                    break;
                case 2:
                    GenerateMatchLevel(2, 3);
                    break;
                case 3:
                    // Turns on hide mode, with `hideLockMode` left false.
                    GenerateMatchLevel(2, 2, true);
                    break;
                case 4:
                    GenerateMatchLevel(2, 3, true);
                    break;
                case 5:
                    RequestClearLevel();
                    controller.ShowWinAnim();
                    break;

            }
        }
        else if (gameMode == "count")
        {
            switch (level)
            {
                case 1:
                    GenerateCountLevel(2, 2, 3);
                    break;
                case 2:
                    GenerateCountLevel(2, 3, 3);
                    break;
                case 3:
                    GenerateCountLevel(3, 3, 3);
                    break;
                case 4:
                    RequestClearLevel();
                    controller.ShowWinAnim();
                    break;

            }
        }
        else if (gameMode == "context")
        {
            switch (level)
            {
                case 1:
                    GenerateContextLevel(1, 3);
                    break;
                case 2:
                    GenerateContextLevel(2, 2);
                    break;
                case 3:
                    GenerateContextLevel(2, 3);
                    break;
                case 4:
                    RequestClearLevel();
                    controller.ShowWinAnim();
                    break;

            }
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (newLevelRequested == true)
        {
            // Counts down 18 per second (0.3 a frame at 60 frames a second), so from 3 the delay
            // is about a sixth of a second at any frame rate.
            if (newLevelAfter > 0) newLevelAfter -= 18f * Time.deltaTime;
            else
            {
                // Starts the fade-out of every occupied item and card slot, including the count
                // game's equals sign.
                for (int i = 1; i <= 15; i++)
                {
                    if (gameObjectTransforms[i]) gameObjectTransforms[i].GetComponent<Scale>().FadeOut();
                    if (gameObjectCardTransforms[i]) gameObjectCardTransforms[i].GetComponent<Scale>().FadeOut();
                }
                // Switching phases here makes the fade-out start only once.
                cardsDestroyRequested = true;
                newLevelRequested = false;

            }
        }

        if (cardsDestroyRequested == true)
        {

            // Stops at the first fade that is still running and checks again next frame.
            bool allClosed = true;
            for (int i = 1; i <= 15; i++)
            {
                if (gameObjectTransforms[i] && gameObjectTransforms[i].GetComponent<Scale>().IsAnimationCompleted() == false)
                {
                    allClosed = false; break;
                }
                if (gameObjectCardTransforms[i] && gameObjectCardTransforms[i].GetComponent<Scale>().IsAnimationCompleted() == false)
                {
                    allClosed = false; break;
                }
            }
            if (allClosed == true)
            {
                // The next layout is built only after every fade has finished; each generator
                // clears the old objects first.
                controller.HideScoreNotification();
                cardsDestroyRequested = false;
                NextLevel();
            }
        }
    }
}
