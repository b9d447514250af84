/*
 * Shows a single character or a text on a yes label and an optional no label, and switches between
 * the yes and no objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectibleCharactersController: MonoBehaviour {
  public Text fgTextYes;
  public Text fgTextNo;
  public GameObject yes;
  public GameObject no;

	private char c;

	public CollectibleCharactersController() {
	}

	public void SetChar(char c) {
		this.c = c;
		string s = c.ToString();
		fgTextYes.text = s;
		if (null != fgTextNo) {
			fgTextNo.text = s;
		}
	}

	public char GetChar() {
		return c;
	}

	public void SetText(string text) {
		fgTextYes.text = text;
		if (null != fgTextNo) {
			fgTextNo.text = text;
		}
	}

	/// <summary>
	/// Expects the first child to hold the pickup detector, which CollectibleController wires to
	/// itself.
	/// </summary>
	public CollectibleColorPerPixelDetection GetCCPPD() {
		return transform.GetChild(0).GetComponent<CollectibleColorPerPixelDetection>();
	}

	public void SetYesOrNo(bool isYes) {
		yes.SetActive(isYes);
		no.SetActive(!isYes);
	}
}
