// The start. It does the Unity host's part: builds what the scene and prefabs would hold, runs the
// frames, and hands typed commands (the player's pointer and keys, the editor's buttons) to the
// game's own handlers, printing what a player would see and hear.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Example
{
    static Element hovered;

    static Example()
    {
        Game.ShowUIEvent += t => Console.WriteLine("screen " + t + " opened");
        Game.CloseUIEvent += t => Console.WriteLine("screen " + t + " closed");
        Game.HUDEvent += on => Console.WriteLine("HUD " + OnOff(on));
    }

    public static void Main(string[] args)
    {
        string root = ProjectRoot();
        Build(args.Contains("--debug"), args.Contains("--demo"), Path.Combine(root, "src"), Path.Combine(root, "Saves"));
        for (string line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
        {
            try { Run(line); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) { Console.WriteLine("bad command: " + line + " (" + e.Message + ")"); }
        }
    }

    /// <summary>The folder that holds Program.csproj, above the running program.</summary>
    public static string ProjectRoot()
    {
        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Program.csproj"))) dir = dir.Parent;
        return dir.FullName;
    }

    /// <summary>
    /// The scene, built under one inactive root that is then activated, so every Awake sees its
    /// fields as after a scene load, and its first frame. dataPath holds Resources/; settings are
    /// saved under savePath.
    /// </summary>
    public static void Build(bool debug, bool demo, string dataPath, string savePath)
    {
        Application.dataPath = dataPath;
        Application.persistentDataPath = savePath;
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        Transform s = scene.transform;

        GameObject camera = Make("Main Camera", s);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();

        Database database = Make("Database", s).AddComponent<Database>();
        database.data = new Data { LevelList = new List<DataLevelClass>() };
        database.gameSettings = new GameSettings();
        database.savePathFileName = "LevelData";

        Storage storage = Make("Storage", s).AddComponent<Storage>();
        storage.UIStage = Make("UIStage", s).transform;
        storage.ElementList = Values<ElementTypes>().Select(t => new StorageElementClass { Type = t, Prefab = BoxPrefab(t) }).ToList();
        storage.ExtraList = Values<ExtraTypes>().Select(t => new StorageExtraClass { Type = t, Prefab = t == ExtraTypes.Ghost ? Prefab<Extra_Ghost>("Ghost") : Prefab<Resource>(t.ToString()) }).ToList();
        storage.FxList = Values<FXTypes>().Select(t => new StorageFXClass { Type = t, Prefab = t == FXTypes.Explosion ? ExplosionPrefab() : Prefab<Resource>(t.ToString()), SFX = Clip("FX_" + t) }).ToList();
        storage.UIList = Values<UITypes>().Select(t => new StorageUIClass { Type = t, Prefab = Prefab<UI>(t.ToString()) }).ToList();
        storage.AudioList = Values<AudioTypes>().Where(t => t != AudioTypes.None).Select(t => new StorageAudioClass { Type = t, Clip = Clip(t.ToString()) }).ToList();
        storage.MaterialList = Values<ElementTypes>().Where(t => t <= ElementTypes.Box_Yellow).Select(t => new StorageMaterialClass { Type = t, Material = new Material { name = t.ToString() } }).ToList();
        storage.TutorialList = new List<StorageTutorialClass> { new StorageTutorialClass { Index = 1, IsAvailable = true, Title = "Drag a box", AchievementLabel = "Tutorial", Graphic = new Sprite() } };
        storage.ResolutionList = new List<ScreenResolutionClass>();

        GameObject audio = Make("AudioManager", s);
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioManager>();

        Game game = Make("Game", s).AddComponent<Game>();
        game.ChameleonIgnoreList = new List<ElementTypes> { ElementTypes.Box_Special, ElementTypes.Box_Bomb, ElementTypes.Box_Chameleon };
        game.debug_On = debug;
        game.debug_demoVersion = demo;
        storage.GameStage = game.transform;

        EditModeListener editMode = Make("Edit mode", s).AddComponent<EditModeListener>();
        editMode.Grid = Make("Grid", editMode.transform);
        editMode.FXRootPoint = editMode.gameObject.AddComponent<ParticleSystem>();

        TutorialManager tutorial = Make("Tutorial", s).AddComponent<TutorialManager>();
        tutorial.GraphicElement = tutorial.gameObject.AddComponent<SpriteRenderer>();

        GameObject label = Make("Label", s);
        label.AddComponent<TMP_Text>();
        label.AddComponent<AutoLocalization>().XML_Key = "Play";

        scene.SetActive(true);
        Engine.Step();
    }

    static IEnumerable<T> Values<T>() { return Enum.GetValues(typeof(T)).Cast<T>(); }

    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    static GameObject Make(string name, Transform parent)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent);
        return g;
    }

    static GameObject Prefab<T>(string name) where T : Component, new()
    {
        GameObject g = Make(name, Engine.Prefabs);
        g.AddComponent<T>();
        return g;
    }

    static GameObject BoxPrefab(ElementTypes type)
    {
        GameObject g = Make(type.ToString(), Engine.Prefabs);
        g.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        Box box = type == ElementTypes.Box_Bomb ? g.AddComponent<Box_Bomb>() : type == ElementTypes.Box_Chameleon ? g.AddComponent<Box_Chameleon>() : g.AddComponent<Box>();
        box.Type = box.OriginalType = type;
        box.RendererComponent = g.AddComponent<Renderer>();
        if (box is Box_Bomb) ((Box_Bomb)box).SFX_BombArm = Clip("SFX_BombArm");
        if (box is Box_Chameleon) ((Box_Chameleon)box).FieldClockTimerList = new[] { Make("Clock", g.transform).AddComponent<Image>() };
        return g;
    }

    static GameObject ExplosionPrefab()
    {
        GameObject g = Make("Explosion", Engine.Prefabs);
        BoxCollider blast = g.AddComponent<BoxCollider>();
        blast.isTrigger = true;
        blast.center = new Vector3(0f, 0.5f, 0f);
        blast.size = Vector3.one * 3f;
        g.AddComponent<Explosion>();
        return g;
    }

    /// <summary>Runs one typed command; the game runs only inside commands.</summary>
    public static void Run(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        Func<int, float> n = i => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "play": Game.StartGame(); break;
            case "wait": Engine.Run(n(1)); break;
            case "drag": Drag(At(n(1), n(2), n(3)), n(4), n(5)); break;
            case "click": Click(At(n(1), n(2), n(3)), (PointerEventData.InputButton)Enum.Parse(typeof(PointerEventData.InputButton), w[4], true)); break;
            case "hover": Hover(At(n(1), n(2), n(3))); break;
            case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); Engine.Step(); break;
            case "add":
                GameObject box = UnityEngine.Object.Instantiate(Storage.GetElement((ElementTypes)Enum.Parse(typeof(ElementTypes), w[1])).Prefab, Game.Instance.transform, false);
                box.transform.position = new Vector3(n(2), n(3), n(4));
                break;
            case "save": Database.SaveLevelData(); break;
            case "next": Game.NextLevel(); break;
            case "prev": Game.PrevLevel(); break;
            case "volume": Game.MasterVolume = n(1); break;
            case "language": Localization.Language = w[1]; break;
            case "board": Board(); break;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
    }

    static Element At(float x, float y, float z)
    {
        Element e = Game.Instance.GetComponentsInChildren<Element>().FirstOrDefault(b => !b.IsDead && Game.Snap(b.transform.position) == new Vector3(x, y, z));
        if (!e) throw new ArgumentException("no box there");
        return e;
    }

    static PointerEventData Pointer(float x, float z, PointerEventData.InputButton button)
    {
        return new PointerEventData { button = button, position = new Vector2(x, z), pressEventCamera = Camera.main, clickCount = 1 };
    }

    static void Hover(Element e)
    {
        if (hovered) hovered.OnPointerExit(Pointer(0f, 0f, PointerEventData.InputButton.Left));
        hovered = e;
        if (e) e.OnPointerEnter(Pointer(e.transform.position.x, e.transform.position.z, PointerEventData.InputButton.Left));
    }

    static void Click(Element e, PointerEventData.InputButton button)
    {
        PointerEventData p = Pointer(e.transform.position.x, e.transform.position.z, button);
        p.clickCount = button == PointerEventData.InputButton.Left ? 2 : 1;
        e.OnPointerClick(p);
    }

    /// <summary>
    /// Picks the box up, moves the pointer over column (x, z) in half-cell steps with frames between,
    /// holds it there while the box climbs onto the column, and lets go.
    /// </summary>
    static void Drag(Element e, float x, float z)
    {
        Vector3 from = e.transform.position;
        int steps = Math.Max(1, (int)Math.Ceiling(2f * Math.Max(Math.Abs(x - from.x), Math.Abs(z - from.z))));
        Hover(e);
        PointerEventData p = Pointer(from.x, from.z, PointerEventData.InputButton.Left);
        e.OnBeginDrag(p);
        for (int i = 1; i <= steps + 4; i++)
        {
            float t = Math.Min(1f, i / (float)steps);
            p.position = new Vector2(from.x + (x - from.x) * t, from.z + (z - from.z) * t);
            e.OnDrag(p);
            Engine.Run(0.1f);
        }
        e.OnEndDrag(p);
        Hover(null);
    }

    static string OnOff(bool on) { return on ? "on" : "off"; }

    static void Board()
    {
        Console.WriteLine("level " + Game.CurrentLevel + " credit " + Game.MoveCredit + " edit " + OnOff(Game.EditMode)
            + " grid " + OnOff(UnityEngine.Object.FindObjectsOfType<EditModeListener>()[0].Grid.activeSelf)
            + " tutorial " + OnOff(UnityEngine.Object.FindObjectsOfType<TutorialManager>()[0].GraphicElement.color.a > 0f));
        foreach (AutoLocalization label in UnityEngine.Object.FindObjectsOfType<AutoLocalization>())
            Console.WriteLine("label " + label.XML_Key + ": " + label.GetComponent<TMP_Text>().text);
        foreach (Element e in Game.Instance.GetComponentsInChildren<Element>().Where(b => !b.IsDead))
        {
            Vector3 cell = Game.Snap(e.transform.position);
            Console.WriteLine("box " + e.Type + " " + (int)cell.x + " " + (int)cell.y + " " + (int)cell.z
                + (e.IsFreeMove ? "" : " pinned") + (e.IsLocked ? " locked" : "") + (e.IsUnknown ? " hidden" : ""));
        }
    }
}
