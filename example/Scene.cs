// Plays the part of the game's Unity scene: builds the objects it holds, runs its frames, turns taps
// into the handlers' calls and shows the screen.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    /// <summary>
    /// The tags given to the monkey's holders, in child order; Show names the tag of each holder
    /// whose first child is active.
    /// </summary>
    static readonly string[] Holders = { "Hat", "Glasses", "Scarf", "Bannana", "Apple", "Pear" };
    /// <summary>
    /// Every state Show can name: its First throws if the Animator reports a state missing here, so
    /// a trigger added to Monkey needs its name in this list.
    /// </summary>
    static readonly string[] States = { "Idle", "BananaEat", "Flip", "Happy", "HopRight", "Congrat" };

    public readonly Transform canvas;
    public readonly Transform food;
    public readonly Transform camera;
    public readonly Monkey monkey;
    public readonly Spawner spawner;
    public readonly GameController controller;
    /// <summary>
    /// The list the last Show printed; a tap by number indexes into it, so numbers refer to the
    /// screen as last shown.
    /// </summary>
    List<Transform> shown = new List<Transform>();

    public Scene()
    {
        // Empties the static engine state first, so a new Scene inherits no objects, coroutines,
        // clock or quit request from an earlier one.
        EngineLoop.Reset();
        canvas = Make("canvas", null);
        Transform background = Make("background", canvas, typeof(Image), typeof(Background));
        background.GetComponent<Background>().FadeRate = 2;
        background.GetComponent<Image>().color = Color.black;
        Transform banana = Make("banana", canvas, typeof(Image));
        Transform score = Make("score", canvas, typeof(Text));
        Transform back = Make("back", canvas, typeof(Image));
        // Off the 1200 by 600 screen, so Visible leaves the back button out while it stays here.
        back.position = new Vector3(3111, 3111, 0);
        Transform exit = Make("exit", canvas, typeof(Image));
        Transform bigBanana = Make("bigBanana", canvas, typeof(Image), typeof(Scale));
        Transform scoreIncrease = Make("scoreIncrease", canvas, typeof(Text), typeof(Scale));

        // Prefabs: the menus fade their items in, so a menu item starts at scale 0.
        Transform menuItem = Make("menuItem", null, typeof(Image), typeof(Scale), typeof(MenuItemHandler));
        menuItem.localScale = new Vector3(0, 0, 0);
        Make("icon", menuItem, typeof(Image));
        Make("price", menuItem, typeof(Text)).gameObject.SetActive(false);
        Transform[] prefabs =
        {
            menuItem,
            Make("card", null, typeof(Image), typeof(Scale), typeof(GameItem)),
            Make("answer", null, typeof(Text), typeof(Scale), typeof(GameItem)),
            Make("cardBack", null, typeof(Image), typeof(Shadow), typeof(Scale)),
            Make("sampleBack", null, typeof(Image), typeof(Scale)),
            Make("explanation", null, typeof(Text), typeof(Scale), typeof(TextClickHandler)),
            Make("bannanaPiece", null), Make("applePiece", null), Make("pearPiece", null),
        };
        // Taken out of the scene, so they get no Start or Update and Find can't reach them; only
        // their Instantiate copies take part.
        foreach (Transform prefab in prefabs) EngineLoop.MakePrefab(prefab.gameObject);

        // The monkey: each holder is tagged and shows its first child, an accessory worn or a food held.
        monkey = Make("monkey", null, typeof(Animator), typeof(Monkey)).GetComponent<Monkey>();
        // The Animator stub reports this state whenever no triggered clip is playing, which is
        // what Monkey.IsInIddle tests.
        monkey.GetComponent<Animator>().defaultState = "Idle";
        foreach (string tag in Holders)
        {
            Transform holder = Make(tag + "Holder", monkey.transform);
            holder.gameObject.tag = tag;
            Make(tag, holder).gameObject.SetActive(false);
        }
        food = Make("food", null);
        camera = Make("camera", null, typeof(Camera), typeof(CameraLookAt));
        camera.position = new Vector3(0, 1, -10);
        camera.GetComponent<CameraLookAt>().target = monkey.transform;

        spawner = Make("spawner", null, typeof(Spawner), typeof(AudioSource)).GetComponent<Spawner>();
        controller = Make("controller", null, typeof(GameController)).GetComponent<GameController>();
        spawner.source = spawner.GetComponent<AudioSource>();
        spawner.clickSound = new AudioClip { name = "click" };
        spawner.successSound = new AudioClip { name = "success" };
        spawner.failSound = new AudioClip { name = "fail" };
        // Indices follow the prefabs array: 1 card, 2 answer, 3 cardBack, 4 sampleBack; 5
        // explanation and 6 to 8 the food pieces go to the controller.
        spawner.gameItem = prefabs[1];
        spawner.gameTextItem = prefabs[2];
        spawner.gameCard = prefabs[3];
        spawner.gameContainerPrefab = prefabs[4];
        spawner.parent = canvas;
        spawner.controller = controller;

        controller.spawner = spawner;
        controller.background = background;
        controller.menuItemPrefab = menuItem;
        controller.banana = banana;
        controller.scoreTextTransform = score;
        controller.backTransform = back;
        controller.exitTransform = exit;
        controller.parent = canvas;
        controller.monkey = monkey;
        controller.bigBanana = bigBanana;
        controller.scoreIncrease = scoreIncrease;
        controller.gameTextPrefab = prefabs[5];
        controller.matchGameExplanationText = "Find the two same pictures";
        controller.contextGameExplanationText = "Find the picture that does not belong";
        controller.countGameExplanationText = "How many times is the picture there?";
        controller.feedindGameExplanationText = "Feed, dress and play with the monkey";
        controller.bannanaPrefab = prefabs[6];
        controller.applePrefab = prefabs[7];
        controller.pearPrefab = prefabs[8];
        controller.clearableParent = food;
    }

    /// <summary>
    /// Adds the components in the order given, RequireComponent possibly adding others first; any
    /// object that has a Scale gets FadeRate 5.
    /// </summary>
    static Transform Make(string name, Transform parent, params System.Type[] components)
    {
        var gameObject = new GameObject(name);
        foreach (System.Type type in components) gameObject.AddComponent(type);
        if (gameObject.GetComponent<Scale>()) gameObject.GetComponent<Scale>().FadeRate = 5;
        gameObject.transform.SetParent(parent);
        return gameObject.transform;
    }

    /// <summary>
    /// Runs round(seconds / 0.02) frames: Wait(2) runs 100, Wait(0.001) and negative times run
    /// none, and it stops early once the game has asked to quit.
    /// </summary>
    public void Wait(float seconds)
    {
        for (int frame = Mathf.RoundToInt(seconds / Time.deltaTime); frame > 0 && !EngineLoop.QuitRequested; frame--)
            EngineLoop.Frame();
    }

    /// <summary>What the player sees: the canvas's active objects, grown above 0, on the screen.</summary>
    public List<Transform> Visible()
    {
        var visible = new List<Transform>();
        for (int i = 0; i < canvas.childCount; i++)
        {
            Transform t = canvas.GetChild(i);
            // Only the canvas's direct children are checked; each must be active with its
            // ancestors, have x scale above 0.001 (menu items start at 0) and sit within Screen's
            // bounds, edges included.
            if (t.gameObject.activeInHierarchy && t.localScale.x > 0.001f && t.position.x >= 0 && t.position.x <= Screen.width
                && t.position.y >= 0 && t.position.y <= Screen.height)
                visible.Add(t);
        }
        return visible;
    }

    public bool Tap(string what)
    {
        // A number picks the n-th line of the last Show, counting from 1 (0, negative or too large
        // give null and so false); anything else matches by name what is visible now, first match
        // winning.
        return Tap(int.TryParse(what, out int number) ? shown.ElementAtOrDefault(number - 1) : Visible().FirstOrDefault(v => v.name == what));
    }

    /// <summary>What a tap on the object does in the Unity scene; a hidden object can't be tapped.</summary>
    public bool Tap(Transform t)
    {
        // Checked against the present screen, so an item from an older Show that has gone or left
        // the screen can't be tapped.
        if (t == null || !Visible().Contains(t)) return false;
        // Back and exit are tested before any handler, and only the first handler in this order
        // runs on an object that has several.
        if (t == controller.backTransform) controller.BackToMainMenu();
        else if (t == controller.exitTransform) controller.Exit();
        else if (t.GetComponent<MenuItemHandler>()) t.GetComponent<MenuItemHandler>().OnClick();
        else if (t.GetComponent<GameItem>()) t.GetComponent<GameItem>().OnClick();
        else if (t.GetComponent<TextClickHandler>()) t.GetComponent<TextClickHandler>().Click();
        else return false;
        return true;
    }

    public string Show()
    {
        shown = Visible();
        var screen = new StringBuilder();
        for (int i = 0; i < shown.Count; i++)
            screen.AppendLine($"{i + 1,3} {Describe(shown[i])}");
        Animator animator = monkey.GetComponent<Animator>();
        // Takes the tag of each monkey child whose first child is active; every child of the
        // monkey must have at least one child for GetChild(0).
        IEnumerable<string> shows = Enumerable.Range(0, monkey.transform.childCount).Select(monkey.transform.GetChild)
            .Where(holder => holder.GetChild(0).gameObject.activeSelf).Select(holder => holder.gameObject.tag);
        screen.AppendLine("score: " + new GameData().GetScore());
        screen.AppendLine("monkey: " + States.First(state => animator.GetCurrentAnimatorStateInfo(0).IsName(state))
            + (shows.Any() ? ", shows " + string.Join(", ", shows) : ""));
        screen.AppendLine("food pieces: " + food.childCount);
        screen.AppendLine("sounds: " + string.Join(", ", spawner.source.played.Select(clip => clip.name)));
        // Clearing the log makes each Show list only the sounds played since the previous one.
        spawner.source.played.Clear();
        return screen.ToString();
    }

    public static string Describe(Transform t)
    {
        var parts = new List<string> { t.name };
        // Looks at the object itself, then its direct children, skipping inactive ones: an Image
        // adds its sprite name and any non-white colour, a Text its quoted text; e.g. a black
        // Image without sprite gives "background colour 0,0,0,1 scale 1.00".
        foreach (Transform part in new[] { t }.Concat(Enumerable.Range(0, t.childCount).Select(t.GetChild)))
        {
            if (!part.gameObject.activeSelf) continue;
            if (part.GetComponent<Image>() is Image image)
            {
                if (image.sprite) parts.Add(image.sprite.name);
                if (!image.color.Equals(Color.white)) parts.Add($"colour {image.color.r:0.##},{image.color.g:0.##},{image.color.b:0.##},{image.color.a:0.##}");
            }
            if (part.GetComponent<Text>() is Text text) parts.Add($"\"{text.text}\"");
        }
        parts.Add($"scale {t.localScale.x:0.00}");
        return string.Join(" ", parts);
    }
}
