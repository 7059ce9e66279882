/*
 * Drives a game with a monkey through a simulated scene and checks what it shows, sounds and
 * saves. Each test points PlayerPrefs at a fresh temporary file, seeds a score, builds a Scene and
 * advances time with Wait or EngineLoop.Frame. It then taps objects by name and reads back the
 * visible names, the score text, card sprites, recorded sound clips and the monkey's animator
 * state. Start and Play set up and step the scene. Cards, Items and Sprite pick out the game
 * cards, Sounds drains the spawner's clip log, and GroupOf looks cards up in the context map.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

// The tests share the engine's one scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Path.GetRandomFileName only makes a name, so each call yields a separate PlayerPrefs file
    /// and no test sees another's score or purchases.
    /// </summary>
    static string NewPrefs()
    {
        return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    }

    // A scene on its own PlayerPrefs file, with the points given, after two seconds of frames.
    static Scene Start(int score = 0, string prefs = null)
    {
        // The path is set before GameData and Scene are made, so both read and write the new file.
        // Passing an existing path lets a test start again on saved data.
        PlayerPrefs.path = prefs ?? NewPrefs();
        new GameData().IncreaseScoreBy(score);
        var scene = new Scene();
        scene.Wait(2);
        return scene;
    }

    /// <summary>
    /// One second between taps lets menus and animations settle. A tap that finds nothing fails the
    /// test with the tap's name as the message.
    /// </summary>
    static void Play(Scene scene, params string[] taps)
    {
        foreach (string tap in taps)
        {
            Assert.True(scene.Tap(tap), tap);
            scene.Wait(1);
        }
    }

    static string[] Names(Scene scene) { return scene.Visible().Select(t => t.name).ToArray(); }
    static string Text(Transform t) { return t.GetComponent<Text>().text; }
    /// <summary>
    /// Reads the score from the on-screen text rather than from GameData, so it checks what the
    /// player sees.
    /// </summary>
    static string Score(Scene scene) { return Text(scene.controller.scoreTextTransform); }
    /// <summary>
    /// Yields null for items with no Image or sprite, such as the text cards of the count game, and
    /// two nulls compare equal in GroupBy.
    /// </summary>
    static string Sprite(Transform t) { return t.GetComponent<Image>()?.sprite?.name; }
    static bool Shows(string tag) { return GameObject.FindGameObjectWithTag(tag).transform.GetChild(0).gameObject.activeSelf; }
    static bool InState(Scene scene, string state) { return scene.monkey.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }
    static List<Transform> Cards(Scene scene) { return scene.Visible().Where(t => t.GetComponent<GameItem>()).ToList(); }

    static List<Transform> Items(Scene scene)
    {
        // Unlike Cards, this scans every canvas child, hidden ones included. An empty result
        // therefore proves that no game item is left at all.
        return Enumerable.Range(0, scene.canvas.childCount).Select(scene.canvas.GetChild).Where(t => t.GetComponent<GameItem>()).ToList();
    }

    static string Sounds(Scene scene)
    {
        // Clearing after reading means each assert sees only the clips played since the previous
        // call.
        string sounds = string.Join(",", scene.spawner.source.played.Select(clip => clip.name));
        scene.spawner.source.played.Clear();
        return sounds;
    }

    /// <summary>
    /// Loaded once for the class and shared by every test that calls GroupOf.
    /// </summary>
    static readonly ContextMap map = ContextMap.CreateFromJSON((Resources.Load("contextGameMap") as TextAsset).text);

    static int GroupOf(string card)
    {
        // Card sprites are named by number. For example, sprite "12" gives the index of the first
        // group listing 12, or -1 if none does.
        return System.Array.FindIndex(map.groups, g => g.items.Contains(int.Parse(card)));
    }

    [Fact]
    public void GameDataKeepsScoreAndPurchasesInPlayerPrefs()
    {
        string prefs = NewPrefs();
        PlayerPrefs.path = prefs;
        var data = new GameData();
        data.IncreaseScoreBy(5);
        // Score changes add up, so 5 and then -2 leave 3.
        data.IncreaseScoreBy(-2);
        data.MarkAsPurchased("ItemHat");
        PlayerPrefs.path = prefs;
        Assert.Equal(3, data.GetScore());
        Assert.True(data.IsItemPurchased("ItemHat") && data.IsItemActvive("ItemHat"));
        Assert.False(data.IsItemPurchased("ItemScarf"));
        // Taking an item off leaves it purchased, so only the active flag changes.
        data.MarkAsInActve("ItemHat");
        Assert.True(data.IsItemPurchased("ItemHat") && data.IsItemInActvive("ItemHat") && !data.IsItemActvive("ItemHat"));
    }

    [Fact]
    public void StartShowsTheMainMenuTheScoreAndWornAccessories()
    {
        string prefs = NewPrefs();
        PlayerPrefs.path = prefs;
        // The hat is bought on the same file before Start, so the new scene must read it and put
        // the hat on at once.
        new GameData().MarkAsPurchased("ItemHat");
        Scene scene = Start(7, prefs);
        Assert.Equal(new[] { "background", "banana", "score", "exit", "petting", "match", "context", "count" }, Names(scene));
        Assert.Equal("7", Score(scene));
        // The main menu dims the background to 0.8 alpha.
        Assert.Equal(0.8f, scene.controller.background.GetComponent<Image>().color.a, 2);
        Assert.Equal(1f, GameObject.Find("match").transform.localScale.x, 2);
        Assert.True(Shows("Hat"));
        Assert.False(Shows("Glasses"));
    }

    [Fact]
    public void MatchGameScoresRightPairsAndEndsWithTheWinAfterLevelFour()
    {
        Scene scene = Start();
        Play(scene, "match");
        List<Transform> cards = Cards(scene);
        // Taps the first card and then one with a different sprite: a wrong pair, which plays fail
        // and scores nothing.
        scene.Tap(cards.First());
        scene.Tap(cards.First(c => Sprite(c) != Sprite(cards.First())));
        Assert.Equal("click,click,fail", Sounds(scene));
        Assert.Equal("0", Score(scene));
        scene.Wait(1);
        // Sixteen pairs make four levels of four pairs. For example, pair 5 gives level (4/4)+1 =
        // 2. Odd levels deal four cards and even ones six, and levels 3 and 4 tint every card
        // black.
        for (int pair = 1; pair <= 16; pair++)
        {
            cards = Cards(scene);
            int level = (pair - 1) / 4 + 1;
            Assert.Equal(level % 2 == 1 ? 4 : 6, cards.Count);
            Assert.Equal(level > 2, cards.All(c => c.GetComponent<Image>().color.Equals(Color.black)));
            // Exactly one sprite appears twice among the dealt cards; tapping both cards makes the
            // right pair.
            foreach (Transform card in cards.GroupBy(Sprite).Single(g => g.Count() == 2)) scene.Tap(card);
            Assert.Equal("click,click,success", Sounds(scene));
            // The fourth pair of each level scores +2 and the others +1, so the total is pair +
            // pair/4. After pair 8 that is 8 + 2 = 10.
            Assert.Equal(pair % 4 == 0 ? "+2" : "+1", Text(scene.controller.scoreIncrease));
            Assert.Equal((pair + pair / 4).ToString(), Score(scene));
            scene.Wait(1.5f);
        }
        // After the last level the monkey plays Congrat, every item is removed and the main menu
        // returns.
        Assert.True(InState(scene, "Congrat"));
        Assert.Empty(Items(scene));
        Assert.Contains("match", Names(scene));
    }

    [Fact]
    public void ContextGameScoresTheOddOneOut()
    {
        Scene scene = Start();
        Play(scene, "context");
        List<Transform> cards = Cards(scene);
        Assert.Equal(3, cards.Count);
        // Of three cards, the odd one is the only card whose map group occurs once among them.
        scene.Tap(cards.Single(c => cards.Count(o => GroupOf(Sprite(o)) == GroupOf(Sprite(c))) == 1));
        Assert.Equal("click,success", Sounds(scene));
        Assert.Equal("1", Score(scene));
        scene.Wait(1.5f);
        cards = Cards(scene);
        // A card that shares its group with another is a wrong pick: fail plays and the score
        // stays at 1.
        scene.Tap(cards.First(c => cards.Count(o => GroupOf(Sprite(o)) == GroupOf(Sprite(c))) == 2));
        Assert.Equal("click,fail", Sounds(scene));
        Assert.Equal("1", Score(scene));
    }

    [Fact]
    public void CountGameScoresTheRightCount()
    {
        Scene scene = Start();
        Play(scene, "count");
        List<Transform> pictures = Cards(scene).Where(c => c.GetComponent<Image>()).ToList();
        Assert.Equal(5, pictures.Count);
        Assert.Contains("= ?", Cards(scene).Select(c => c.GetComponent<Text>()?.text));
        // The expected answer is the size of the one repeated sprite group minus one. For example,
        // three copies of one sprite give "2".
        string count = (pictures.GroupBy(Sprite).Single(g => g.Count() > 1).Count() - 1).ToString();
        // Only cards whose text parses as an integer are answers, so the "= ?" card is left out.
        List<Transform> answers = Cards(scene).Where(c => int.TryParse(c.GetComponent<Text>()?.text, out _)).ToList();
        Assert.Equal(3, answers.Count);
        // A wrong answer first does not stop the right one from scoring afterwards.
        scene.Tap(answers.First(a => Text(a) != count));
        Assert.Equal("click,fail", Sounds(scene));
        scene.Tap(answers.Single(a => Text(a) == count));
        Assert.Equal("click,success", Sounds(scene));
        Assert.Equal("1", Score(scene));
    }

    [Fact]
    public void CareMenuShowsOneRowAtATime()
    {
        Scene scene = Start();
        Play(scene, "petting", "PetFeed");
        // Skips the first three visible names and checks the care menu's feed row with its tabs in
        // order.
        Assert.Equal(new[] { "back", "PetFeed", "ActionBanna", "ActionApple", "ActionPear", "PetClothes", "PetActions" }, Names(scene).Skip(3).Take(7));
        Play(scene, "PetClothes");
        Assert.Contains("ItemHat", Names(scene));
        Assert.DoesNotContain("ActionBanna", Names(scene));
    }

    [Fact]
    public void FeedingServesWhatIsPaidForAndRefusesTooFewPoints()
    {
        // With 7 points the apple costs 5, leaving 2, and the cost shows as "-5".
        Scene scene = Start(7);
        Play(scene, "petting", "PetFeed");
        Assert.True(scene.Tap("ActionApple"));
        Assert.Equal("2", Score(scene));
        Assert.Equal("-5", Text(scene.controller.scoreIncrease));
        scene.Wait(2.1f);
        // Food appears as five pieces while the care menu is hidden. Eating then uses them up, 5
        // to 2 to 0, and the held apple goes away.
        Assert.Equal(5, scene.food.childCount);
        Assert.DoesNotContain("PetFeed", Names(scene));
        scene.Wait(1);
        Assert.True(Shows("Apple") && InState(scene, "BananaEat"));
        scene.Wait(1);
        Assert.Equal(2, scene.food.childCount);
        scene.Wait(2);
        Assert.Equal(0, scene.food.childCount);
        Assert.False(Shows("Apple"));
        // With 2 points the banana is refused: no food appears and the score stays at 2, but the
        // actions tab still opens.
        Play(scene, "PetFeed", "ActionBanna");
        scene.Wait(2);
        Assert.Equal(0, scene.food.childCount);
        Assert.Equal("2", Score(scene));
        Play(scene, "PetActions");
        Assert.Contains("ActionFlip", Names(scene));
    }

    [Fact]
    public void ClothesAreBoughtToggledAndWornAgainAtTheNextStart()
    {
        string prefs = NewPrefs();
        Scene scene = Start(12, prefs);
        // Tapping the glasses here does not put them on.
        Play(scene, "petting", "PetClothes", "ItemGlasses");
        Assert.False(Shows("Glasses"));
        Transform hat = GameObject.Find("ItemHat").transform;
        // Child 0 shows the price sprite until the item is bought, and after the purchase it shows
        // the sprite for the worn state.
        Assert.Equal("hat-price", Sprite(hat.GetChild(0)));
        Play(scene, "ItemHat");
        // The hat costs 10 of the 12 points, and buying it also starts a Flip a second later.
        Assert.Equal("2", Score(scene));
        Assert.True(Shows("Hat"));
        Assert.False(hat.GetChild(1).gameObject.activeSelf);
        Assert.Equal("hat-inactive", Sprite(hat.GetChild(0)));
        scene.Wait(1);
        Assert.True(InState(scene, "Flip"));
        scene.Wait(3);
        // Tapping an owned hat takes it off and tapping again puts it back on, with no further
        // charge.
        Play(scene, "PetClothes", "ItemHat");
        Assert.False(Shows("Hat"));
        Assert.Equal("hat-active", Sprite(hat.GetChild(0)));
        scene.Wait(4);
        Play(scene, "PetClothes", "ItemHat");
        Assert.True(Shows("Hat"));
        Assert.Equal("2", Score(scene));
        // A new scene on the same file wears the hat, so both the purchase and its active state
        // persist.
        Start(0, prefs);
        Assert.True(Shows("Hat"));
    }

    [Fact]
    public void TrickIsPaidAndTheMenuComesBack()
    {
        Scene scene = Start(5);
        Play(scene, "petting", "PetActions", "ActionFlip");
        // The flip costs 2 of the 5 points, and the menu stays hidden until the trick is over.
        Assert.Equal("3", Score(scene));
        Assert.DoesNotContain("PetActions", Names(scene));
        scene.Wait(1);
        Assert.True(InState(scene, "Flip"));
        scene.Wait(3);
        Play(scene, "PetFeed");
        Assert.Contains("ActionBanna", Names(scene));
    }

    [Fact]
    public void CareMenuComesBackAfterTheHopAndTapsWork()
    {
        Scene scene = Start(5);
        Play(scene, "petting", "PetActions", "ActionHop");
        // The hop starts at once and the care menu returns about a second and a half later.
        Assert.True(InState(scene, "HopRight"));
        Assert.DoesNotContain("PetActions", Names(scene));
        scene.Wait(1.5f);
        Play(scene, "PetFeed");
        Assert.Contains("ActionBanna", Names(scene));
    }

    [Fact]
    public void BackReturnsToTheMainMenuAndExitQuits()
    {
        Scene scene = Start();
        Play(scene, "match", "back");
        // Back removes every game item, hidden ones too, and restores the main menu.
        Assert.Empty(Items(scene));
        Assert.Contains("match", Names(scene));
        Assert.DoesNotContain("back", Names(scene));
        Assert.True(scene.Tap("exit"));
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void CameraKeepsFacingTheMonkey()
    {
        Scene scene = Start();
        // After the monkey moves, one short frame must turn the camera's forward axis onto the
        // unit vector toward it.
        scene.monkey.transform.position = new Vector3(4, 3, 2);
        scene.Wait(0.02f);
        Vector3 forward = scene.camera.forward, to = scene.monkey.transform.position - scene.camera.position;
        float length = (float)System.Math.Sqrt(to.x * to.x + to.y * to.y + to.z * to.z);
        Assert.Equal(to.x / length, forward.x, 3);
        Assert.Equal(to.y / length, forward.y, 3);
        Assert.Equal(to.z / length, forward.z, 3);
    }

    [Fact]
    public void CardScaleGrowsBackToItsOriginalScaleAndShrinksToNothing()
    {
        Scene scene = Start();
        // Adds CardScale to a copy of the spawner's card. FadeRate 5 over three seconds is enough
        // to reach scale 0 and then return to 0.7.
        CardScale card = Object.Instantiate(scene.spawner.gameCard).gameObject.AddComponent<CardScale>();
        card.FadeRate = 5;
        card.SetOriginalScale(0.7f);
        card.FadeOut();
        scene.Wait(3);
        Assert.Equal(0f, card.transform.localScale.x, 3);
        card.FadeIn();
        scene.Wait(3);
        Assert.Equal(0.7f, card.transform.localScale.x, 3);
    }

    /// <summary>
    /// Exposes the base class's protected material so the test can check its caching and lifetime.
    /// </summary>
    class Effect : ImageEffectBase
    {
        public Material Material { get { return material; } }
    }

    static Effect MakeEffect(Shader shader)
    {
        Effect effect = new GameObject("effect").AddComponent<Effect>();
        effect.shader = shader;
        // One frame lets the effect run its start-up checks before enabled is read.
        EngineLoop.Frame();
        return effect;
    }

    [Fact]
    public void ImageEffectBaseSwitchesItselfOffWhereUnsupportedAndOwnsItsMaterial()
    {
        new Scene();
        // A null shader, an unsupported shader and a device without image effects each leave the
        // effect switched off.
        Assert.False(MakeEffect(null).enabled);
        Assert.False(MakeEffect(new Shader { isSupported = false }).enabled);
        SystemInfo.supportsImageEffects = false;
        Assert.False(MakeEffect(new Shader()).enabled);
        // The flag is static engine state, so it is set back before the supported case.
        SystemInfo.supportsImageEffects = true;
        var shader = new Shader();
        Effect effect = MakeEffect(shader);
        Assert.True(effect.enabled && effect.GetComponent<Camera>());
        Material material = effect.Material;
        // Reading the property twice gives the same instance, so the material is made once and
        // cached.
        Assert.Same(material, effect.Material);
        Assert.Same(shader, material.shader);
        Assert.Equal(HideFlags.HideAndDontSave, material.hideFlags);
        effect.enabled = false;
        // Unity's implicit bool is false for a destroyed object, so disabling the effect destroys
        // its material.
        Assert.False(material);
    }

    [Fact]
    public void MatchLevelsPutThePairOnTheLastCardAtTimes()
    {
        Scene scene = Start();
        bool last = false;
        // Levels are dealt at random, so this retries up to 100 levels until the pair lands on the
        // last card.
        for (int i = 0; i < 100 && !last; i++)
        {
            scene.spawner.StartMatchGame();
            EngineLoop.Frame();
            List<Transform> cards = Items(scene);
            last = cards.Count(c => Sprite(c) == Sprite(cards.Last())) == 2;
        }
        Assert.True(last);
    }

    [Fact]
    public void ContextLevelsUseEveryCardOfTheMapAndPutTheOddOneLastAtTimes()
    {
        Scene scene = Start();
        bool last = false;
        var used = new HashSet<string>();
        // Always runs all 1000 levels to gather the sprites used. The |= below keeps any level
        // that put the odd one last.
        for (int i = 0; i < 1000; i++)
        {
            scene.spawner.StartContextGame();
            EngineLoop.Frame();
            List<Transform> cards = Items(scene);
            used.UnionWith(cards.Select(Sprite));
            last |= cards.Count(c => GroupOf(Sprite(c)) == GroupOf(Sprite(cards.Last()))) == 1;
        }
        Assert.True(last);
        // 61 distinct sprites must appear across the levels, one for each card of the map.
        Assert.Equal(61, used.Count);
    }

    [Fact]
    public void CountLevelsCountTheFirstCardAtTimes()
    {
        Scene scene = Start();
        bool first = false;
        for (int i = 0; i < 100 && !first; i++)
        {
            scene.spawner.StartCountGame();
            EngineLoop.Frame();
            List<Transform> pictures = Items(scene).Where(t => t.GetComponent<Image>()).ToList();
            // Looks for a level whose first picture shares its sprite with the fifth.
            first = Sprite(pictures[0]) == Sprite(pictures[4]);
        }
        Assert.True(first);
    }
}
