/*
 * Singleton that stores level layouts and player settings. Awake publishes the instance, and every
 * static property forwards to its fields, so none may be used before Awake has run.
 * CollectGameData copies each Element in the scene into the current level's entry. SaveLevelData
 * writes that entry with MessagePack to a numbered file, and LoadLevelData rebuilds the level list
 * from numbered assets or files. Settings pass through MessagePack's JSON form into ZPlayerPrefs
 * under the key "Data".
 */
using MessagePack;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Linq;

public class Database : MonoBehaviour
{
    public static Database Instance;
    public static Action ApplySettingsDataEvent;

    public TextAsset levelDataFile;
    public static TextAsset LevelDataFile { get { return Instance.levelDataFile; } set { Instance.levelDataFile = value; } }

    public string savePathFileName = "LevelData";
    public static string SavePathFileName { get { return Instance.savePathFileName; } set { Instance.savePathFileName = value; } }

    [SerializeField] public Data data;
    public static Data Data { get { return Instance.data; } set { Instance.data = value; } }

    [SerializeField] public GameSettings gameSettings;
    public static GameSettings GameSettingsData { get { return Instance.gameSettings; } set { Instance.gameSettings = value; } }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ZPlayerPrefs.Initialize("YOUR_PASSWORD", "YOUR_SALT");
    }

    /// <summary>
    /// Levels are 1-based: for Game.CurrentLevel 3 the entry index is 2. When the list is too
    /// short, one empty entry is appended before that index is used.
    /// </summary>
    public void CollectGameData()
    {
        if (Data.LevelList.Count <= Game.CurrentLevel - 1 || Data.LevelList.Count <= 0)
        {
            Data.LevelList.Add(new DataLevelClass());
        }

        // Cleared first so repeated saves of the same level replace its elements rather than
        // duplicating them.
        Data.LevelList[Game.CurrentLevel - 1].ElementList.Clear();
        // Only Element subclasses are recorded, so overlays and effects derived from Resource
        // alone are not saved. OriginalType is stored rather than Type, so a chameleon's current
        // colour is not kept.
        Element[] elements = FindObjectsOfType<Element>();
        foreach (Element e in elements)
        {
            Data.LevelList[Game.CurrentLevel - 1].ElementList.Add(new DataElementClass
            {
                Type = e.OriginalType,
                Position = e.transform.position,
                FreeMove = e.IsFreeMove,
                Locked = e.IsLocked,
                Unknown = e.IsUnknown
            });
        }

        // Call the function, providing a callback to the action
        TakePictureByRenderTexture.TakePicture(encodedImage =>
        {
            // Store the encoded image in the appropriate place
            Data.LevelList[Game.CurrentLevel - 1].LevelPicture = encodedImage;
        }, 256, 16);
    }

    /// <summary>
    /// With the default name, level 3 is written as "LevelData_3.bytes" in the folder above
    /// Application.dataPath, then SaveEvent listeners are told.
    /// </summary>
    public static void SaveLevelData()
    {
        Instance.CollectGameData();
        byte[] bytes = MessagePackSerializer.Serialize(Data.LevelList[Game.CurrentLevel - 1]);
        File.WriteAllBytes(Application.dataPath + "/../" + SavePathFileName + "_" + Game.CurrentLevel + ".bytes", bytes);
        Game.SaveEvent?.Invoke();
    }

    /// <summary>
    /// Levels load consecutively from 1 up to 99, and the first missing number stops the loop, so a
    /// gap hides every later level. Normal runs read TextAssets through Resources. Debug runs read
    /// the files that SaveLevelData writes to disk.
    /// </summary>
    public static void LoadLevelData()
    {
        Data.LevelList.Clear();
        // Get Info
        for (int x = 1; x < 100; x++)
        {
            if (Game.DEBUG_On == false)
            {
                TextAsset db = Resources.Load(SavePathFileName + "_" + x) as TextAsset;
                if (db)
                {
                    DataLevelClass data = MessagePackSerializer.Deserialize<DataLevelClass>(db.bytes);
                    Database.Data.LevelList.Add(data);
                }
                else
                {
                    break;
                }
            }
            else
            {
                string path = Application.dataPath + "/../" + SavePathFileName + "_" + x + ".bytes";
                if (File.Exists(path))
                {
                    // Load the binary file
                    byte[] bytes = File.ReadAllBytes(path);

                    // Deserialize the bytes back into the DataLevelClass object
                    DataLevelClass data = MessagePackSerializer.Deserialize<DataLevelClass>(bytes);
                    Database.Data.LevelList.Add(data);
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The 1x1 texture is only a starting object that LoadImage resizes to the decoded image. An
    /// exception yields null instead.
    /// </summary>
    public static Texture2D ConvertBytesToTexture2D(byte[] _bytes)
    {
        try
        {
            var texture = new Texture2D(1, 1);
            texture.LoadImage(_bytes);
            return texture;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Copies the live volume, unlocked level count and quality level into the settings object
    /// before serialising, so the stored JSON reflects the current session.
    /// </summary>
    public static void SaveSettings()
    {
        GameSettingsData.AudioVolume = Game.MasterVolume;
        GameSettingsData.LevelAvailable = Game.LevelAvailable;
        GameSettingsData.Quality = QualitySettings.GetQualityLevel();

        // Serialize data as JSON
        string jsonPlayerData = MessagePackSerializer.ToJson<GameSettings>(GameSettingsData);

        // Saving local data to disk
        ZPlayerPrefs.SetString("Data", jsonPlayerData);
    }

    /// <summary>
    /// An empty string means nothing was saved yet and the current settings object stays.
    /// ApplySettingsDataEvent fires in both cases, so listeners also apply defaults.
    /// </summary>
    public static void LoadSettings()
    {
        // Loading local data from disk
        string jsonPlayerData = ZPlayerPrefs.GetString("Data", string.Empty);
        if (jsonPlayerData != string.Empty)
        {
            GameSettingsData = MessagePackSerializer.Deserialize<GameSettings>(MessagePackSerializer.FromJson(jsonPlayerData));
        }

        ApplySettingsDataEvent?.Invoke();
    }
}
