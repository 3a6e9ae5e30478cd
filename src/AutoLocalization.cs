using UnityEngine;
using TMPro;

public class AutoLocalization : MonoBehaviour {
	public string XML_Key;
	private TMP_Text Field_Label;

	void OnEnable() {
		Localization.OnLanguageChanged += this.OnChangeLanguage;
		// The subscription only catches later changes, and one made while disabled was missed, so the
		// current language is applied here, on the first enable and on each one after.
		OnChangeLanguage();
	}
	
	void OnDisable() {
		Localization.OnLanguageChanged -= this.OnChangeLanguage;
	}

	void Awake() {
		// Needs a TMP_Text on the same GameObject.
		Field_Label = this.GetComponent<TMP_Text>();
	}

	private void OnChangeLanguage() {
		Field_Label.text = Localization.GetText(XML_Key);
	}
}
