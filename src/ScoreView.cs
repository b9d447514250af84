/*
 * Draws a four-pane HUD of gem and coin counts, score and elapsed game time, read from
 * Controller.c and GameTime. Awake publishes the instance through the static sv. Each OnGUI pass
 * first lays out vertical pane offsets through Init, either once or on every pass while
 * Controller.c.isScalableMode is set, then sets each HUDItem's text and draws it.
 */
using UnityEngine;

public class ScoreView : MonoBehaviour {

	public HUDItem coinsItemPane;
	public HUDItem gemsItemPane;
	
	public HUDItem scoreItemPane;
	public HUDItem timeItemPane;
	
	public Font scoreFont;
	
	public static ScoreView sv {
		get;
		private set;
	}
	
	/// <summary>
	/// Starting at -1 makes the first comparison differ, so text is set on the first pass, unless
	/// the count itself is -1.
	/// </summary>
	private int lastDiamondsCount = -1;
	private int lastCoinsCount = -1;
    	
	private bool isNotInit = true;
	
	// Use this for initialization
	public void Awake () {
		sv = this;
	}
	public void Hide () {
		gameObject.SetActive(false);
	}
	public void Show () {
		gameObject.SetActive(true);
	}
	
	public void OnGUI () {
		if (isNotInit || Controller.c.isScalableMode)	Init();
		
		UpdateDiamonds();
		UpdateCoins();
		UpdateScore();
		UpdateTime();
	}
	
	private void Init () {
		isNotInit = false;
		
		
		// A 1200-pixel-wide screen gives 20, so the gems and score panes sit 20 down, and the
		// coins and time panes sit one font height plus 50 down.
		float scaleFactor = Screen.width / 60f;
		gemsItemPane.YOffs = scaleFactor;
		
		coinsItemPane.YOffs = CalcFontHeight() + 2.5f*scaleFactor;
		scoreItemPane.YOffs = gemsItemPane.YOffs;
		
		timeItemPane.YOffs = coinsItemPane.YOffs;
	}
	
	private float CalcFontHeight () {
		GUIStyle testStyle = new GUIStyle(GUI.skin.label);
        testStyle.fontSize = 100;
        testStyle.font = scoreFont;
        testStyle.normal.textColor = Color.yellow;
		
        // Ratio that would make twenty digits span the screen: a 2000-wide string on a 1000-wide
        // screen gives 0.5.
        float scaleFactor =  Screen.width / testStyle.CalcSize(new GUIContent("01234567890123456789")).x;
		
		// With that ratio, size 100 becomes 50, and the returned height is one line at that size.
		testStyle.fontSize = Mathf.RoundToInt(testStyle.fontSize * scaleFactor);
		
		return testStyle.CalcSize(new GUIContent("01234567890123456789")).y;
	}
	
	private void UpdateDiamonds () {
		if (lastDiamondsCount != Controller.c.GetCurrentGems ()) {
			gemsItemPane.NewText = Controller.c.GetCurrentGems ().ToString ();
			
			lastDiamondsCount = Controller.c.GetCurrentGems ();
		}
    	gemsItemPane.DrawGUI ();
	}
	
	private void UpdateCoins () {
		if (lastCoinsCount != Controller.c.GetCurrentCoins ()) {
			lastCoinsCount = Controller.c.GetCurrentCoins ();
			
			coinsItemPane.NewText = lastCoinsCount.ToString ();
		}
    	coinsItemPane.DrawGUI ();
	}
	
	private void UpdateScore () {
		// Score and time are not checked for changes; their text is set on every pass.
		scoreItemPane.NewText = Controller.c.GetScore ().ToString ();
	    scoreItemPane.DrawGUI ();
	}
	private void UpdateTime () {
		timeItemPane.NewText = GenerateGameTimeString ();
    	timeItemPane.DrawGUI ();
	}
	
	private string GenerateGameTimeString () {
		float currentGameTime	= GameTime.CurrentGameTime;
		
		// One decimal place, so 12.34 becomes "12.3s".
		return string.Format("{0:F1}s", currentGameTime);
	}
}
