/*
 * Shows or hides a tutorial sprite when ShowBeginTutorialEvent fires. Awake hides it at the start,
 * because isActive begins as true.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {

	public SpriteRenderer GraphicElement;
	private bool isActive = true;

	void Awake() {
		OnTutorial(false);
	}
	
	void OnEnable() {
		Game.ShowBeginTutorialEvent += this.OnTutorial;
	}
	
	void OnDisable() {
		Game.ShowBeginTutorialEvent -= this.OnTutorial;
	}

	/// <summary>
	/// The colour changes only when the state actually flips.
	/// </summary>
	private void OnTutorial(bool _flag) {
		if(isActive != _flag) {
			isActive = _flag;
			GraphicElement.color = isActive? Color.white: Color.clear;
		}
	}
}
