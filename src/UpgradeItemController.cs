using UnityEngine;
using UnityEngine.UI;

public class UpgradeItemController : MonoBehaviour {

	public BoostsController bc;

	public Image[] images;

	public int[] prices;

	public GameObject upgradeButton;

	public GameObject maxPanel;

	public Text priceText;

	public Text maxText;

	public Text ItemNameText;

	public Text ItemDescText;

	private int level;

	public void Start() {
		maxText.text = Texts.BoostBuyMax;
	}

	/// <summary>
	/// Gets or sets the level of the upgrade item. 0 == all off, 1 = only first is on, etc...
	/// </summary>
	/// <value>The level.</value>
	public int Level {
		get {
			return level;
		}
		set {
			level = value;
			UpdateLevel ();
		}
	}

	/// <summary>
	/// Requires prices to have at least images.Length entries. At level == images.Length the price
	/// is not read.
	/// </summary>
	public void UpdateLevel() {
		for (int i = 0; i < images.Length; ++i) {
			// Example: level 2 lights images 0 and 1.
			images [i].color = i < level ? bc.onColor : bc.offColor;
		}

		// Max level reached?
		if (level == images.Length) {
			upgradeButton.SetActive (false);
			maxPanel.SetActive (true);
		} else {	
			priceText.text = prices[level].ToString();
			upgradeButton.SetActive (true);
			maxPanel.SetActive (false);
		}	
	}
}
