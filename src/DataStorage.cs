/*
 * Defines the save model that MessagePack serializes, which is levels made of placed elements plus
 * player settings with a screen resolution, and a scene singleton that maps enum types to the
 * prefabs, sprites, clips and materials set in the Inspector. Level data nests as Data, then
 * DataLevelClass, then DataElementClass, while settings are a separate GameSettings object. Every
 * static lookup on Storage goes through Instance, which Awake assigns, so the lookups only work
 * once that Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.IO.Compression;
using MessagePack;

#region DataElements
/// <summary>
/// With MessagePackObject(false), fields are written under their integer Key numbers, so
/// renumbering a Key stops earlier saved data from mapping back onto the same field.
/// </summary>
[System.Serializable]
[MessagePackObject(false)]
public class DataElementClass {
    [Key(3)] public ElementTypes Type;
    [Key(8)] public bool Locked;
    [Key(9)] public bool Unknown;
    [Key(5)] public Vector3 Position;
    [Key(4)] public bool FreeMove = true;
    public DataElementClass() { }
}

[System.Serializable]
[MessagePackObject(false)]
public class DataLevelClass {
    [Key(1)][HideInInspector] public byte[] LevelPicture;
    [Key(2)] public List<DataElementClass> ElementList = new List<DataElementClass>();
    public DataLevelClass() { }
}

/// <summary>
/// Clone is shallow, so the copy shares the same LevelList object with the original.
/// </summary>
[System.Serializable]
[MessagePackObject(false)]
public class Data : System.ICloneable {
    [Key(0)] public List<DataLevelClass> LevelList;
    public object Clone() { return this.MemberwiseClone(); }
    public Data() { }
}

#endregion

#region GameSettings
/// <summary>
/// Clone is shallow, so the copy shares the same Resolution object with the original.
/// </summary>
[System.Serializable]
[MessagePackObject(false)]
public class GameSettings : System.ICloneable {
	[Key(0)] public int LevelAvailable = 1;
	[Key(1)] public double AudioVolume = 1f;
	[Key(2)] public int Quality = 5;
	[Key(3)] public bool FX_Antialiasing = true;
	[Key(4)] public bool FX_AmbientOcclusion = true;
	[Key(5)] public bool FX_Reflection = true;
	[Key(6)] public bool FX_MotionBlur = true;
	[Key(7)] public bool FX_Bloom = true;
	[Key(8)] public ScreenResolutionClass Resolution = new ScreenResolutionClass();
    [Key(9)] public int Brightness = 50;
    public object Clone() { return this.MemberwiseClone(); }
    public GameSettings() { }
}

/// <summary>
/// With MessagePackObject(true), members are keyed by their names rather than by numbers, so
/// renaming a field changes how it is stored.
/// </summary>
[System.Serializable]
[MessagePackObject(true)]
public class ScreenResolutionClass {
	public int Width;
	public int Height;
	public int RefreshRate;
	public bool Fullscreen = true;
	public ScreenResolutionClass() { }
	/// <summary>
	/// Acts only while Width is zero or negative, as on a new instance, and fills in the current
	/// screen mode; a resolution that is already set is left untouched.
	/// </summary>
	public void ResetToDefaultResolution() {
		if(Width <= 0) {
			Width = Screen.currentResolution.width;
			Height = Screen.currentResolution.height;
			RefreshRate = Screen.currentResolution.refreshRate;
			Fullscreen = true;
		}
	}
}
#endregion

#region Storage
[System.Serializable] public class StorageElementClass {
	public ElementTypes Type;
	public GameObject Prefab;
	public Sprite Graphic;
}
[System.Serializable] public class StorageExtraClass {
	public ExtraTypes Type;
	public GameObject Prefab;
}
[System.Serializable] public class StorageUIClass {
	public UITypes Type;
	public GameObject Prefab;
}
[System.Serializable] public class StorageAudioClass {
	public AudioTypes Type;
	public AudioClip Clip;
}
[System.Serializable] public class StorageMaterialClass {
	public ElementTypes Type;
	public Material Material;
}
[System.Serializable] public class StorageFXClass {
	public FXTypes Type;
	public GameObject Prefab;
	public AudioClip SFX;
}
[System.Serializable] public class StorageTutorialClass {
	public int Index;
	public bool IsAvailable;
	public string Title;
	public string AchievementLabel;
	public Sprite Graphic;
}

public class Storage : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake; the static getters below read it and do not check it for null.
	/// </summary>
	public static Storage Instance;
	public Transform UIStage;
	public Transform GameStage;

	public List<StorageUIClass> UIList;
	public List<StorageElementClass> ElementList;
	public List<StorageExtraClass> ExtraList;
	public List<StorageAudioClass> AudioList;
	public List<StorageMaterialClass> MaterialList;
	public List<StorageTutorialClass> TutorialList;
	public List<StorageFXClass> FxList;
	public List<ScreenResolutionClass> ResolutionList;

	void Awake () {
		Instance = this;
	}
	/// <summary>
	/// Each lookup returns the first entry whose key matches, so later duplicates are ignored, and
	/// returns null when no entry matches.
	/// </summary>
	public static StorageElementClass GetElement(ElementTypes _type) { return Instance.ElementList.FirstOrDefault(x => x.Type == _type); }
	public static StorageUIClass GetUI(UITypes _type) { return Instance.UIList.FirstOrDefault(x => x.Type == _type); }
	public static StorageExtraClass GetExtra(ExtraTypes _type) { return Instance.ExtraList.FirstOrDefault(x => x.Type == _type); }
	/// <summary>
	/// AudioTypes.None returns null without searching the list.
	/// </summary>
	public static StorageAudioClass GetAudio(AudioTypes _type) { return _type != AudioTypes.None? Instance.AudioList.FirstOrDefault(x => x.Type == _type): null; }
	public static StorageMaterialClass GetMaterial(ElementTypes _type) { return Instance.MaterialList.FirstOrDefault(x => x.Type == _type); }
	public static StorageTutorialClass GetTutorial(int _index) { return Instance.TutorialList.FirstOrDefault(x => x.Index == _index); }
	public static List<StorageTutorialClass> GetAvailableTutorialList() { return Instance.TutorialList.FindAll(x => x.IsAvailable == true); }
	public static StorageFXClass GetFX(FXTypes _type) { return Instance.FxList.FirstOrDefault(x => x.Type == _type); }
	/// <summary>
	/// Rebuilds ResolutionList from Screen.resolutions and keeps only the first mode for each width
	/// and height. For example, 1920x1080 at 60 Hz followed by 1920x1080 at 144 Hz keeps only the
	/// 60 Hz entry.
	/// </summary>
	public static List<ScreenResolutionClass> GetResolutions() { 
		Instance.ResolutionList.Clear();
		Resolution[] list = Screen.resolutions;
		foreach(Resolution r in list) {
			ScreenResolutionClass resolution = new ScreenResolutionClass() {
				Width = r.width,
				Height = r.height,
				RefreshRate = r.refreshRate
			};
			if(!Instance.ResolutionList.Exists(x => x.Width == resolution.Width && x.Height == resolution.Height))
				Instance.ResolutionList.Add(resolution);
		}
		// Returns a new list sorted by width. The stored ResolutionList stays in the order of
		// Screen.resolutions, and since the sort is stable, entries of equal width keep that
		// order.
		return Instance.ResolutionList.OrderBy(x => x.Width).ToList();
	 }
}
#endregion
