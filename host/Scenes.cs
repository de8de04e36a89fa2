using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The stand-in for the scene files: builds each scene in code (build index = level number) and
/// sets the serialized fields as Unity's deserialiser would. Art and sound are named blanks.
/// </summary>
public static class Scenes
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static void Build(int index)
    {
        switch (index)
        {
            case 0: MainMenuScene(); break;
            case 1: Room(false); break;
            case 2: Room(true); break;
            case 3: Ending(); break;
        }
    }

    private static void MainMenuScene()
    {
        GameObject core = Make("Core");
        var coreController = Add<CoreController>(core, "_levels", new[] { 1, 2, 3 });
        coreController.SteamIntegration = Add<SteamIntegration>(core, "_steamID", 480u, "_achievements", new[] { "FIRST_NIGHT", "BOSS_BEATEN" });
        var menu = Add<MainMenu>(Make("Main Menu"));
        Button("New Game", menu.gameObject, menu.NewGame);
        Set(menu, "_continue", Button("Continue", menu.gameObject, menu.Continue));
        Button("Exit", menu.gameObject, menu.Exit);
        VolumeControl(null);
        FadeObject(true);
    }

    private static void Room(bool bossFight)
    {
        GameObject game = Make("Game");
        var gameController = Add<GameController>(game);
        AudioSource tapSource = Source(game, Clip("tap", 0.1f));

        var ui = Add<UIController>(Make("UI"));
        GameObject win = Menu("Win Menu", ui, "You win!"), lose = Menu("Lose Menu", ui, "You lose!"), pause = Menu("Pause Menu", ui, "Paused");
        Button("Next", win, gameController.WinButton);
        Button("Main Menu", win, gameController.MainMenuButton);
        Button("Restart", lose, gameController.Restart);
        Button("Main Menu", lose, gameController.MainMenuButton);
        Button("Resume", pause, gameController.Pause);
        Button("Main Menu", pause, gameController.MainMenuButton);
        GameObject cheat = Make("Warning", ui.gameObject, active: false);
        Add<TextMeshProUGUI>(cheat).text = "Too fast! Slow down.";
        Set(ui, "_winMenu", win, "_loseMenu", lose, "_pauseMenu", pause, "_cheatMenu", cheat, "_smartPhone", Phone("", gameController.Tap));

        GameObject player = Make("Player", null, -4.5f, -1);
        player.tag = "Player";
        var playerController = Add<PlayerController>(player);
        var body = Add<Rigidbody2D>(player);
        var box = Add<BoxCollider2D>(player, "size", new Vector2(0.8f, 0.4f));
        var input = Add<PlayerInput>(player);
        GameObject skeleton = Make("Player", player);
        var anim = Add<AnimationController>(skeleton, "_skeletonAnimation", Add<SkeletonAnimation>(skeleton),
            "_idle", Anim("idle"), "_walk", Anim("walk"), "_run", Anim("run"), "_win", Anim("win"), "_inBedIdle", Anim("bed idle"),
            "_first", Anim("face 1"), "_second", Anim("face 2"), "_third", Anim("face 3"), "_forth", Anim("face 4"),
            "_idleHandInBed", Anim("hands in bed"), "_leftHand", Anim("left hand"), "_rightHand", Anim("right hand"),
            "_additiveAnimInBed", Anim("blanket"));
        var mesh = Add<MeshRenderer>(skeleton);
        GameObject cloud = Make("Cloud", player, 0, 2, false);
        Sprite(cloud, "cloud");
        Set(playerController, "_speed", 5f, "_runSpeed", 8f, "_minMaxX", new Vector2(-6, 6), "_minMaxY", new Vector2(-3, 1),
            "_minMaxScale", new Vector2(0.8f, 1.2f), "_input", input, "_rig", body, "_collider", box, "_anim", anim,
            "_cloud", cloud, "_cloudEnemySprite", Sprite(Make("Cloud Enemy", cloud), null));

        GameObject bed = Make("Bed", null, -4.5f, -1);
        Sprite(bed, "bed");
        GameObject bedTrigger = Make("Bed Trigger", bed);
        Add<BoxCollider2D>(bedTrigger, "size", new Vector2(2.4f, 1.6f), "isTrigger", true);
        Add<TriggerEvent>(bedTrigger, "Trigger", Event(gameController.PlacePlayerOnBed));
        GameObject table = Make("Table", null, 2.5f, -1);
        Sprite(table, "table");
        Add<BoxCollider2D>(table, "size", new Vector2(1.5f, 1));
        GameObject wardrobe = Make("Wardrobe", null, 5, 0.5f);
        Add<PlayerOrder>(wardrobe, "_offset", -0.5f, "_rend", Sprite(wardrobe, "wardrobe"), "_skeleton", mesh);

        if (bossFight)
        {
            SmartPhone rival = Phone("Rival ", null);
            Add<BossFightController>(Make("Rival"), "_bossSmartPhone", rival,
                "_timeArray", new[] { 0.12f, 0.2f, 0.3f }, "_arraySwitchTimer", new[] { 4, 8, 12 });
        }
        else
        {
            Enemies();
        }

        GameObject sound = Make("Sound");
        AudioSource coreSource = Source(sound, null, 0.5f);
        Add<DefaultVolume>(sound);
        Add<SoundController>(sound, "_coreSource", coreSource, "_winSound", Clip("win", 2),
            "_loseSound", new[] { Clip("lose", 1.5f), Clip("lose again", 1.5f) });
        VolumeControl(pause);
        FadeObject(false);

        Set(gameController, "_scoreData", new[] { Tier(3, 1, 10, 1, 0), Tier(6, 2, 20, 2, 1), Tier(9, 3, 30, 3, 2), Tier(100, 5, 40, 4, 1) },
            "_bedTrigger", bedTrigger, "_player", playerController, "_anim", anim, "_inBed", true,
            "_bedSpecificPosition", new Vector3(-4.5f, -1, 0), "_leaveBedSpecificPosition", new Vector3(-2.5f, -1, 0),
            "_tapSource", tapSource);
    }

    private static void Enemies()
    {
        GameObject door = Make("Open Door", null, 0, 2, false);
        Sprite(door, "open door");
        var system = Add<EnemySystem>(Make("Enemies"));
        Set(system, "_enemiesInDoor", new[] { Enemy(system, "Door Enemy", "Enemy at the Door", 1.8f, false) },
            "_enemiesInRoom", new[] { Enemy(system, "Walker", "Walker in the Room", -2, true) },
            "_randomEnemyPauseTimer", new[] { new Vector2(6, 10) }, "_randomEnemySpawnTimer", new[] { new Vector2(3, 5) },
            "_openDoorObject", door, "_stepSource", Source(system.gameObject, null), "_door", Clip("door", 0.5f));
    }

    // A walker's shown object is a trigger: the player walking into it chases the walker away.
    private static Enemy Enemy(EnemySystem system, string name, string shownName, float y, bool walker)
    {
        GameObject g = Make(name, system.gameObject);
        var enemy = Add<Enemy>(g);
        GameObject shown = Make(shownName, g, 0, y, false);
        Sprite(shown, name.ToLowerInvariant());
        if (walker)
        {
            Add<BoxCollider2D>(shown, "isTrigger", true);
            Add<TriggerEvent>(shown, "Trigger", Event(system.RoomEnemyLeave, enemy.DespawnEnemy));
        }
        return Set(enemy, "_source", walker ? null : g.GetComponent<AudioSource>(), "_enemyObject", shown,
            "_randomEnemyStayTimer", new[] { new Vector2(2, 3) }, "_stepSound", Clip("steps", 1),
            "_enterSound", Clip(name.ToLowerInvariant() + " enters", 1), "_playerLoseSound", Clip("caught", 1.5f));
    }

    private static void Ending()
    {
        Add<TextMeshProUGUI>(Make("The End")).text = "Morning came. Good night!";
        Add<TimerLoad>(Make("Timer"), "_time", 8f, "_levelLoad", 0, "_fade", FadeObject(true));
    }

    private static SmartPhone Phone(string prefix, UnityAction tap)
    {
        GameObject g = Make(prefix + "Phone");
        var phone = Add<SmartPhone>(g);
        Add<Animator>(g);
        var bar = Add<Image>(Make(prefix + "Progress", g));
        bar.fillAmount = 0;
        Set(phone, "_scoreText", Text(prefix + "Score", g), "_scorePerTapText", Text(prefix + "Per Tap", g),
            "_multiplyText", Text(prefix + "Multiplier", g), "_progressBar", bar);
        if (tap != null) Set(phone, "_tapButton", Button("Tap", g, tap).gameObject);
        var pool = Add<EffectsPool>(Make(prefix + "Effects", g));
        pool.Effects = new[] { Effect(pool, prefix + "Tap Effect", false), Effect(pool, prefix + "Fire Effect", true) };
        return phone;
    }

    private static EffectsPool.EffectElement Effect(EffectsPool pool, string name, bool mirror)
    {
        GameObject prefab = Make(name, active: false);
        Sprite(prefab, name);
        return new EffectsPool.EffectElement
        {
            _effectPrefab = prefab.transform,
            _effectTransform = pool.transform,
            _poolCount = 5,
            _scale = mirror,
            _spawnPositions = new[] { -0.5f, 0, 0.5f }.Select(x => Make("Spot", pool.gameObject, x, 0.5f).transform).ToArray(),
        };
    }

    private static GameObject Menu(string name, UIController ui, string message)
    {
        GameObject menu = Make(name, ui.gameObject, active: false);
        Add<TextMeshProUGUI>(Make("Menu", menu)).text = message;
        return menu;
    }

    private static void VolumeControl(GameObject sliderParent)
    {
        var volume = Add<Volume>(Make("Volume Control"));
        var slider = Add<Slider>(Make("Volume", sliderParent));
        slider.value = 1;
        slider.onValueChanged.AddListener(volume.SetVolumeValue);
        Set(volume, "_volume", slider);
    }

    private static Fade FadeObject(bool enable)
    {
        GameObject g = Make("Fade");
        return Add<Fade>(g, "_fadeImage", Add<Image>(g, "color", new Color(0, 0, 0, 1)), "_fadeSpeed", 1.5f, "_enable", enable);
    }

    private static GameController.ScoreArrayMultiplyer Tier(int max, int multiplier, int decay, int emotion, int hand) =>
        Set(new GameController.ScoreArrayMultiplyer(), "_maxTapPerSecond", max, "_scoreMultiplyer", multiplier,
            "_scoreRemovePerPauseTap", decay, "_currentEmotion", emotion, "_currentHandAction", hand);

    #region Helpers
    private static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent?.transform);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    // Adds the component, gives its unset serialized lists, arrays and events an empty value as
    // Unity's deserialiser does, then sets the named fields.
    private static T Add<T>(GameObject g, params object[] fields) where T : Component
    {
        T component = g.AddComponent<T>();
        for (Type t = typeof(T); typeof(MonoBehaviour).IsAssignableFrom(t) && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Fields))
                if (f.GetValue(component) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    && (f.FieldType.IsArray || typeof(IList).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(UnityEvent)))
                    f.SetValue(component, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType, true));
        return Set(component, fields);
    }

    private static T Set<T>(T target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
            Field(target.GetType(), (string)fields[i]).SetValue(target, fields[i + 1]);
        return target;
    }

    private static FieldInfo Field(Type type, string name) => type.GetField(name, Fields) ?? Field(type.BaseType, name);

    private static Button Button(string name, GameObject parent, UnityAction onClick)
    {
        var button = Add<Button>(Make(name, parent));
        button.onClick.AddListener(onClick);
        return button;
    }

    private static TextMeshProUGUI Text(string name, GameObject parent) => Add<TextMeshProUGUI>(Make(name, parent));

    private static SpriteRenderer Sprite(GameObject g, string sprite) => Add<SpriteRenderer>(g, "sprite", sprite == null ? null : new Sprite(sprite));

    private static AudioSource Source(GameObject g, AudioClip clip, float volume = 1) => Add<AudioSource>(g, "clip", clip, "volume", volume);

    private static AudioClip Clip(string name, float length) => new AudioClip(name, length);

    private static AnimationReferenceAsset Anim(string name) => new AnimationReferenceAsset(name);

    private static UnityEvent Event(params UnityAction[] calls)
    {
        var e = new UnityEvent();
        foreach (UnityAction call in calls) e.AddListener(call);
        return e;
    }
    #endregion
}
