/*
 * Central singleton that holds level progress, edit mode, volume and cursor credit, and passes
 * state changes to other components through static events. Start loads data and then either opens
 * the intro or starts play. Setting CurrentLevel fires ChangeLevelEvent, which SetupGame handles
 * by rebuilding the level's elements as children of this object, and one second later
 * DelayLevelRefresh shows the level UI. Timed steps run through LeanTween delayed calls whose ids
 * are stored, so a repeated call cancels the pending one. Clearing the stage leads to
 * LevelComplete, which unlocks the next level and advances to it, while a coroutine keeps cycling
 * through the box types on stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Game : MonoBehaviour {
	
	public static Game Instance;

    #region Fields
    [SerializeField] private bool editMode;
	[SerializeField] private string gameVersion = string.Empty;
	/// <summary>
	/// The value is 1-based, and level N is read from LevelList[N - 1].
	/// </summary>
	[SerializeField] public int currentLevel = 1;
	[SerializeField] public int maxLevel = 3;
	[SerializeField] private int levelAvailable = 1;
	[SerializeField] private float masterVolume = 1f;

    public static System.Action<int> ChangeLevelEvent;
    public static System.Action<int> LevelCompleteEvent;
    public static System.Action GameOverEvent;
    public static System.Action SaveEvent;
    public static System.Action<bool> ShowBeginTutorialEvent;
    public static System.Action<UITypes> ShowUIEvent;
    public static System.Action<UITypes> CloseUIEvent;
    public static System.Action<bool> HUDEvent;
    public static System.Action<float> AudioEvent;
    public static System.Action<bool> EditModeEvent;
    public static System.Action BoxAlignEvent;

    public Texture2D CursorNormal;
    public Texture2D CursorMove;

    /// <summary>
    /// Holds the id of the pending start call, so that calling StartGame again cancels the earlier
    /// call instead of setting the level twice.
    /// </summary>
    private static int loadGameId;
    #endregion
    #region Back Props
    public static string GameVersion {
		get { return Instance.gameVersion; }
		set { Instance.gameVersion = value; }
	}

	public static int CurrentLevel {
		get { return Instance.currentLevel; }
		// Resetting MoveCredit hides the cursor until DelayLevelRefresh grants a credit again. The
		// new value is clamped to 1..MaxLevel; for example, with 3 levels unlocked outside edit
		// mode, setting 5 gives 3. Restarting the Invoke timer means several quick changes lead to
		// one refresh, one second after the last change.
		set { 
            MoveCredit = 0;
			Instance.currentLevel = Mathf.Clamp(value, 1, MaxLevel);
			ChangeLevelEvent?.Invoke(Instance.currentLevel);
			Instance.CancelInvoke("DelayLevelRefresh");
			Instance.Invoke("DelayLevelRefresh", 1f); 
		}
	}
	public static int MaxLevel {
		// The getter also writes maxLevel. In edit mode every level in the data can be reached,
		// and otherwise only the unlocked ones can.
		get { 
			int total = EditMode? Database.Data.LevelList.Count: LevelAvailable;
			Instance.maxLevel = total;
			return Instance.maxLevel;
		}
	}
	public static bool EditMode {
		get { return Instance.editMode; }
		set { 
			Instance.editMode = value; 
			if(Instance.editMode) ShowUI(UITypes.Toolbox);
			if(!Instance.editMode) CloseUI(UITypes.Toolbox);
			EditModeEvent?.Invoke(Instance.editMode);
		}
	}
	
	public static int LevelAvailable {
		get { return Instance.levelAvailable; }
		set { Instance.levelAvailable = Mathf.Clamp(value, 1, Database.Data.LevelList.Count); }
	}
	public static float MasterVolume {
		get { return Instance.masterVolume; }
		set { 
			// The volume is clamped to 0..1 before AudioManager and the listeners receive it.
			Instance.masterVolume = Mathf.Clamp(value, 0f, 1f);
			AudioManager.SetVolume_Master(Instance.masterVolume);
			AudioEvent?.Invoke(Instance.masterVolume);
		}
	}
    public static int moveCredit = 0;
    public static int MoveCredit {
        get { return moveCredit; }
        set 
        {
            moveCredit = value;
            // A credit of zero hides the cursor. Any other value shows it through ChangeCursor(0),
            // which also rebuilds the chameleon list.
            if (moveCredit == 0) Game.ChangeCursor(-1);
            else Game.ChangeCursor(0);
        }
    }
    #endregion
    #region Chameleon
    public float ChameleonSpeed = 2.6f;
    public ElementTypes CurrentChameleonType;
    public static System.Action<ElementTypes> ChameleonChangeEvent;
    public static System.Action<float> ChameleonPercentEvent;
    public int chameleonIndex = 0;
    public int ChameleonIndex {
    get { return chameleonIndex; }
    set { 
        // With no box types on stage the setter returns early and does not restart the routine, so
        // cycling stops until the list has entries again.
        if (ChameleonList.Count <= 0) return;

        chameleonIndex = value;
        if (chameleonIndex > ChameleonList.Count - 1) chameleonIndex = 0;
        // Steps past the entry that is already current, so a change always switches type when two
        // or more types exist. For example, with [A, B, C] and B current, setting 1 lands on B and
        // moves to C, while setting 3 wraps to 0, which is A.
        if (CurrentChameleonType == ChameleonList[chameleonIndex]) 
        {
            chameleonIndex++;
            if (chameleonIndex > ChameleonList.Count - 1) chameleonIndex = 0;
        }
        CurrentChameleonType = ChameleonList[chameleonIndex];
        ChameleonChangeEvent?.Invoke(CurrentChameleonType);
        if (ChameleonRoutineID != null)
            StopCoroutine(ChameleonRoutineID);
        ChameleonRoutineID = StartCoroutine(ChameleonRoutine()); } }

    public List<ElementTypes> ChameleonList = new List<ElementTypes>();
    public List<ElementTypes> ChameleonIgnoreList;
    /// <summary>
    /// The running routine is stopped before a new one starts; otherwise two timers would each
    /// advance the index.
    /// </summary>
    private Coroutine ChameleonRoutineID;
    #endregion

    #region DEBUG
    [Header("[DEBUG]")]
    public bool debug_On;
    public bool debug_demoVersion;
    public bool DEBUG_FastStart = true;
    public int DEBUG_AutoLoad = 46;
	public static bool DEBUG_On {
		get { return Instance.debug_On; }
		set { Instance.debug_On = value; }
	}
	public static bool DEBUG_DEMOVERSION {
		get { return Instance.debug_demoVersion; }
		set { Instance.debug_demoVersion = value; }
	}
	public static bool MachinimaCam;
	public static bool MachinimaHUD = true;
	#endregion

	/// <summary>
	/// Subscribing here means each ChangeLevelEvent, including the one fired by ResetLevel,
	/// rebuilds the stage through SetupGame.
	/// </summary>
	private void OnEnable() {
		Game.ChangeLevelEvent += this.SetupGame;
		Database.ApplySettingsDataEvent += this.ApplySettings;
	}
	
	private void OnDisable() {
		Game.ChangeLevelEvent -= this.SetupGame;
		Database.ApplySettingsDataEvent -= this.ApplySettings;
	}

	void Awake () {
		Instance = this;
		LeanTween.init(3000);
    }
    #region Game Settings

    /// <summary>
    /// Level data is loaded before settings because ApplySettings assigns LevelAvailable, which is
    /// clamped against the loaded level count.
    /// </summary>
    void Start () {
		Database.LoadLevelData();
		Database.LoadSettings();
        if (DEBUG_On) StartGame();
        else Game.ShowUI(UITypes.Intro);
    }

	private void ApplySettings() {
		LevelAvailable = Database.GameSettingsData.LevelAvailable;
		// Goes through the MasterVolume setter, so the value is clamped and pushed to
		// AudioManager.
		MasterVolume = (float)Database.GameSettingsData.AudioVolume;
		QualitySettings.SetQualityLevel(Database.GameSettingsData.Quality);
	}
    
    /// <summary>
    /// Debug keys only run when debugging is on. Holding S slows time to 0.03, Space toggles edit
    /// mode, G clears the stage and completes the level, and Q pauses the editor.
    /// </summary>
    void Update() {
		if(!DEBUG_On) return;
		if (Input.GetKey(KeyCode.S)) 
			Time.timeScale = 0.03f;
		else 
            Time.timeScale = 1f;

        if (Input.GetKeyDown(KeyCode.Space)) {
			Game.EditMode = !Game.EditMode;
			Game.ToggleHUD(true);
		}
		if (Input.GetKeyDown(KeyCode.G)) {
            // Each element is marked dead at once, so LevelComplete below sees a cleared stage; the
            // objects go later, so childCount stays fixed while this loops.
            for (int i = 0; i < Instance.transform.childCount; i++)
            {
                Element e = Instance.transform.GetChild(i).GetComponent<Element>();
                e.DestroyElement();
            }
            Game.CanContinue = true;
			Game.LevelComplete();
		}
		// Re-applied every frame, so the cursor stays visible while editing.
		if(Game.EditMode) Game.MoveCredit = 1;
		if (Input.GetKeyDown(KeyCode.Q)) Debug.Break();
	}

	/// <summary>
	/// Type -1 hides the cursor, 0 and 1 both show it and refresh the chameleon list, and any other
	/// value changes nothing.
	/// </summary>
	public static void ChangeCursor(int _type, Vector2? _hotspot = null) {
		switch(_type) {
			case -1:
				Cursor.visible = false;
			break;
			case 0:
				Cursor.visible = true;
				RefreshListBoxTypesOnStage();
			break;
			case 1:
                Cursor.visible = true;
                RefreshListBoxTypesOnStage();
				break;
		}
	}

	/// <summary>
	/// Invoked by name one second after a level change. Passing the level number as UI data also
	/// starts the begin tutorial through ShowUI when that number is 1.
	/// </summary>
	public void DelayLevelRefresh() {
        Game.MoveCredit = 1;
        Game.ShowUI(UITypes.LevelChange);
        StorageTutorialClass _tutorial = Storage.GetTutorial(Game.CurrentLevel);
		if(_tutorial != null) {
			Game.ShowUI(UITypes.Tutorial, Game.CurrentLevel);
			SDK.ShowAchievement(_tutorial.AchievementLabel);
		}
	}

	/// <summary>
	/// Rounds each axis to the nearest whole number, and Mathf.Round sends halves to the even
	/// neighbour. For example, (1.4, 2.5, -0.6) becomes (1, 2, -1).
	/// </summary>
	public static Vector3 Snap(Vector3 _position) {
		return new Vector3(Mathf.Round(_position.x), Mathf.Round(_position.y), Mathf.Round(_position.z));
	}
	
	public static void StartGame() {
		CameraController.SetZoom(15f);
		CameraController.SetRotation(0.01f);
        LeanTween.cancel(loadGameId);
        // CurrentLevel clamps the chosen level, so a DEBUG_AutoLoad value above MaxLevel becomes
        // the highest reachable level.
        loadGameId = LeanTween.delayedCall(Instance.gameObject, 2f, () => {
		if (DEBUG_On && Instance.DEBUG_FastStart && Instance.DEBUG_AutoLoad > 0)
			CurrentLevel = Instance.DEBUG_AutoLoad;
		else 
			CurrentLevel = LevelAvailable;
		ToggleHUD(true); }).id;
    }
    #endregion

    #region Element Background
    public void SetupGame(int _index) {
		ClearGame();
		if(Database.Data.LevelList == null) return;
		// Leaves the stage empty when the current level has no data. For example, with 3 levels
		// and CurrentLevel 4, the check 3 <= 3 returns.
		if(Database.Data.LevelList.Count <= CurrentLevel-1 || Database.Data.LevelList.Count <= 0) return;
		foreach(DataElementClass _data in Database.Data.LevelList[CurrentLevel-1].ElementList) {
		// Elements are parented to this object, because ClearGame, HasElementOnStage,
		// GetGameBounds and the chameleon refresh all work on its children.
		GameObject _go = Instantiate(Storage.GetElement(_data.Type).Prefab, transform, false);
			_go.transform.position = _data.Position;
            _go.GetComponent<Element>().IsFreeMove = _data.FreeMove;
            _go.GetComponent<Element>().IsLocked = _data.Locked;
            _go.GetComponent<Element>().IsUnknown = _data.Unknown;
        }

        RefreshListBoxTypesOnStage();
		// Restarts chameleon cycling from the first box type on the new stage.
		ChameleonIndex = 0;
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so childCount stays steady while this
	/// loop runs.
	/// </summary>
	public static void ClearGame() {
		for(int i=0; i < Instance.transform.childCount; i++) {
			Element _el = Instance.transform.GetChild(i).GetComponent<Element>();
			if(_el) _el.DestroyElement();
			else Destroy(Instance.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Returns true as soon as one child element is not dead; an empty stage gives false.
	/// </summary>
	public static bool HasElementOnStage() {
		for(int i=0; i < Instance.transform.childCount; i++) {
			Element _el = Instance.transform.GetChild(i).GetComponent<Element>();
			if(_el.IsDead == false) return true;
		}
		return false;
	}

	#endregion

	#region Chameleon
	/// <summary>
	/// Collects the types of boxes among the children, including inactive ones, keeps one of each
	/// in first-seen order, and then drops ignored types. For example, Red, Blue, Red, Green with
	/// Green ignored gives [Red, Blue].
	/// </summary>
	public static void RefreshListBoxTypesOnStage() {
		List<ElementTypes> _localList = new List<ElementTypes>();
		foreach(Box _box in Instance.transform.GetComponentsInChildren<Box>(true)) {
			_localList.Add(_box.Type);
		}

		if(Instance != null && Instance.ChameleonList != null) {
			Instance.ChameleonList.Clear();
			Instance.ChameleonList = _localList.Distinct().ToList();
		}

		foreach(ElementTypes t in Instance.ChameleonIgnoreList) {
			Instance.ChameleonList.RemoveAll(i => i == t);
		}
	}

	/// <summary>
	/// Reports progress from 0 to 1 over ChameleonSpeed seconds, so at 1.3 of 2.6 seconds it
	/// reports 0.5. InverseLerp clamps to 1 once the target time has passed, which ends the loop.
	/// Advancing the index then starts a fresh routine, so the cycle repeats. Time.time is scaled,
	/// so the debug slow motion slows it too.
	/// </summary>
	private IEnumerator ChameleonRoutine() {
        float _start = Time.time;
        float _target = Time.time + ChameleonSpeed;
        float value = 0;
        while(value < 1f) {
            value = Mathf.InverseLerp(_start, _target, Time.time);
            ChameleonPercentEvent?.Invoke(value);
            yield return new WaitForEndOfFrame();
        }

        ChameleonIndex++;
    }
    #endregion

    #region Check Game
    /// <summary>
    /// Cleared by CheckWrong; if nothing sets it back to true within 0.2 seconds, the level resets.
    /// </summary>
    public static bool CanContinue = true;
    private static int delayCheckAlignID;
	private static int delayCreditID;
	private static int motionPlaySFXID;
	/// <summary>
	/// Does nothing in edit mode. Each call replaces the pending check, so only the last call in a
	/// burst fires, and the credit is withdrawn just before BoxAlignEvent.
	/// </summary>
	public static void CheckBoxAlign(float _delayTime = 0f) {
		if(EditMode) return;
		LeanTween.cancel(delayCheckAlignID);
		delayCheckAlignID = LeanTween.delayedCall(_delayTime, () => {
		Game.CancelCredit();
		BoxAlignEvent?.Invoke(); }).id;
	}

	/// <summary>
	/// Grants one credit after the delay, and a newer call replaces a pending one.
	/// </summary>
	public static void ResetCredit(float _delayTime) {
		LeanTween.cancel(delayCreditID);
		delayCreditID = LeanTween.delayedCall(_delayTime, () => {
		Game.MoveCredit = 1; }).id;
	}
	
	/// <summary>
	/// Also cancels any pending ResetCredit, so a credit withdrawn here is not restored by a timer
	/// scheduled earlier.
	/// </summary>
	public static void CancelCredit() {
        LeanTween.cancel(delayCreditID);
        Game.MoveCredit = 0;
	}
	#endregion

    #region UI / HUD
    public static void BeginTutorial(bool _flag) { ShowBeginTutorialEvent?.Invoke(_flag); }
    /// <summary>
    /// Places a new prefab instance under UIStage and moves it to the last sibling, so it is drawn
    /// above the UI already there. Integer data of 1 also turns the begin tutorial on.
    /// </summary>
    public static void ShowUI(UITypes _type, object _data = null, System.Action<object> _callback = null) {
		StorageUIClass _class = Storage.GetUI(_type);
		GameObject _go = Instantiate(_class.Prefab, Storage.Instance.UIStage, false);
		_go.GetComponent<UI>().SetAttributes(_data, _callback);
        _go.GetComponent<UI>().UIType = _type;
		_go.transform.SetAsLastSibling();

		ShowUIEvent?.Invoke(_type);
		if(_data is int) {if ((int)_data == 1) BeginTutorial(true); }
	}
	/// <summary>
	/// Only raises the event; closing the UI is left to the listeners.
	/// </summary>
	public static void CloseUI(UITypes _type) { CloseUIEvent?.Invoke(_type); }
    public static void ToggleHUD(bool _flag) { HUDEvent?.Invoke(_flag); }
	/// <summary>
	/// Calls made within 0.01 seconds of each other collapse into one quiet combination sound.
	/// </summary>
	public static void DelayPlaySFX() {
		LeanTween.cancel(motionPlaySFXID);
		motionPlaySFXID = LeanTween.delayedCall(0.01f, () => {
		AudioManager.PlaySFX(Storage.GetAudio(AudioTypes.SFX_Combination).Clip, 0.1f); }).id;
    }

	/// <summary>
	/// The box starts with zero size at the origin, so the origin is always inside the result. For
	/// example, elements at (2,0,0) and (4,1,0) give a minimum of (0,0,0) and a maximum of (4,1,0).
	/// </summary>
	public static Bounds GetGameBounds() {
		Bounds _bounds = new Bounds(Vector3.zero, Vector3.zero);
		for(int i=0; i < Instance.transform.childCount; i++) {
			Element _el = Instance.transform.GetChild(i).GetComponent<Element>();
			_bounds.Encapsulate(_el.transform.position);
		}
		return _bounds;
	}
    #endregion

    #region Check Win/Lose
    private static int delayCheckWrong;
	public static void CheckWrong() { 
		CanContinue = false;
		LeanTween.cancel(delayCheckWrong);
		delayCheckWrong = LeanTween.delayedCall(0.2f, () => {
		if(!CanContinue) { AudioManager.PlaySFX(Storage.GetAudio(AudioTypes.SFX_Error).Clip); ResetLevel(); }}).id;
	}
    private static int delayLevelComplete = 0;
    /// <summary>
    /// Returns while any element is still alive, and the 0.5 second delay merges repeated calls.
    /// With the demo flag on, level 10 and above show the demo screen instead.
    /// </summary>
    public static void LevelComplete() {
        if (HasElementOnStage()) return;
        LeanTween.cancel(delayLevelComplete);
        delayLevelComplete = LeanTween.delayedCall(0.5f, () => {
        if (DEBUG_DEMOVERSION && Game.CurrentLevel >= 10) 
			Game.ShowUI(UITypes.DEMO);
		else {
            if (Game.CurrentLevel >= Database.Data.LevelList.Count)
            {
                Game.ShowUI(UITypes.GameOver);
                SDK.ShowAchievement("Master");
            }
            else
            {
				Game.ShowUI(UITypes.LevelComplete);
				// Unlocks only forward. For example, at level 2 with LevelAvailable 2 it becomes
				// 3, while with 5 unlocked it stays 5.
				if (Game.LevelAvailable <= Game.CurrentLevel) Game.LevelAvailable = Game.CurrentLevel + 1;
                SDK.ShowAchievement("Level" + (Game.CurrentLevel + 1));
                Database.SaveSettings();
				LevelCompleteEvent?.Invoke(Game.CurrentLevel);
                // This call's id is not stored, so nothing cancels it, and the level advances
                // three seconds later.
                LeanTween.delayedCall(3f, ()=>{ Game.CurrentLevel++; });
            }            
        }
        }).id;
	}
    #endregion

    #region Utils
    /// <summary>
    /// For example, the filename "7" gives Resources/Level_7.png inside Application.dataPath.
    /// </summary>
    public static string PathLevelImage(string _filename) { return Application.dataPath + "/Resources/Level_" + _filename + ".png"; }
	#endregion

	#region Reset / Next
	private static int delayResetID;
	/// <summary>
	/// Fires ChangeLevelEvent directly instead of going through the CurrentLevel setter, so the
	/// level UI and tutorial are not shown again. The credit returns half a second after the
	/// rebuild.
	/// </summary>
	public static void ResetLevel() { 
		Game.ClearGame();
		LeanTween.cancel(delayResetID);
		delayResetID = LeanTween.delayedCall(0.5f, () => {
		Game.ResetCredit(0.5f);
		Game.ChangeLevelEvent?.Invoke(Instance.currentLevel); }).id;
	}

	/// <summary>
	/// Both go through the clamping setter, so PrevLevel at level 1 stays at 1 but still rebuilds
	/// the stage.
	/// </summary>
	public static void NextLevel() { Game.CurrentLevel++; }
	public static void PrevLevel() { Game.CurrentLevel--; }
	#endregion
}
