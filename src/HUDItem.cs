/*
 * IMGUI HUD entry: an icon, a text label and a background strip with a rounded cap, anchored to
 * the left or right screen edge at vertical offset YOffs. DrawGUI uses GUI.Label and GUI.skin, so
 * it must run inside an OnGUI pass. It rebuilds the layout when YOffs has changed or the
 * controller is in scalable mode, re-measures when NewText differs from the shown text, and then
 * draws the label. Layout is worked out in screen pixels as Rects. It is then copied onto the
 * icon, BGRound and BG sprite objects by converting those rects into world scale and position
 * through the main orthographic camera.
 */
using UnityEngine;
using System.Text;

public class HUDItem : MonoBehaviour
{
    public Font itemFont;
    public GameObject BGRound;
    public GameObject BG;
    public GameObject icon;
    public float iconHeight = 128;

    /// <summary>
    /// Captured when the component is created: 1/60 of the screen width, which is 32 px at 1920.
    /// </summary>
    private float sideOffset = Screen.width / 60f;
    private const float guiBgRoundLeftHeight = 128;
    private const float guiBgRoundLeftWidth = 16;
    private const float guiBgHeight = 1;
    private const float guiBgWidth = 1;
    private float yoffs;
    public bool isTextMonospaced;
    public bool isLeft;
    private Controller gameController;
    private string CurrentText = string.Empty;
    private Rect textRect;
    private Rect iconRect;
    private Rect guiBgRoundRect;
    private Rect guiBgRect;
    private float fheight;
    private GUIStyle itemStyle;
    /// <summary>
    /// True until the first draw; setting YOffs sets it again so the next draw rebuilds the layout.
    /// </summary>
    private bool isNotInit = true;

    public float YOffs {
        get { return yoffs; }
        set {
            yoffs = value;
            isNotInit = true;
        }
    }

    public string NewText { get; set; }

    public void Awake ()
    {
        NewText = string.Empty;
        gameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<Controller> ();
    }

    public void DrawGUI ()
    {
        if (isNotInit || gameController.isScalableMode) {
            Init ();
        }
        if (!CurrentText.Equals (NewText) || gameController.isScalableMode) {
            UpdateItemText ();
        }
        GUI.Label (textRect, CurrentText, itemStyle);
    }

    private void Init ()
    {
        InitStyle ();
        // The rects must exist before RecalcAnim, which sizes sprites from iconRect and the
        // background rects.
        InitRects ();
        RecalcBGRect ();
        RecalcAnim ();
    }

    private void InitStyle ()
    {
        itemStyle = new GUIStyle (GUI.skin.label);
        itemStyle.fontSize = 100;
        itemStyle.font = itemFont;
        itemStyle.normal.textColor = Color.yellow;

        // A 20-digit sample measured at size 100 sets the font so that this sample spans the full
        // screen width. If it measures 1000 px on a 1920 px screen, the size becomes 192. fheight,
        // the line height at that size, then sizes the icon.
        float scaleFactor = Screen.width / itemStyle.CalcSize (new GUIContent ("01234567890123456789")).x;
        itemStyle.fontSize = Mathf.RoundToInt (itemStyle.fontSize * scaleFactor);
        fheight = itemStyle.CalcSize (new GUIContent ("01234567890123456789")).y;
    }

    private void InitRects ()
    {
        // The icon is a square, fheight on each side, at y = YOffs. The text starts 10% of fheight
        // lower, spans the full width and is two lines high.
        iconRect = new Rect (0, YOffs, fheight, fheight);
        textRect = new Rect (0, iconRect.y + fheight * 0.1f, Screen.width, fheight * 2);
        UpdateRects ();
    }

    private void UpdateItemText ()
    {
        CurrentText = NewText;
        UpdateRects ();
        RecalcBGRect ();
        RecalcAnim ();
    }

    private void UpdateRects ()
    {
        float w = itemStyle.CalcSize (new GUIContent (GetTextForRect ())).x;
        // A right-anchored item is placed so its text ends one sideOffset before the right edge.
        // With width 1920, sideOffset 32, fheight 100 and text 300 wide, offs = 1456, the text
        // starts at 1588 and ends at 1888.
        float offs = (isLeft) ? sideOffset : Screen.width - 2 * sideOffset - fheight - w;
        iconRect.x = offs;
        textRect.x = iconRect.x + iconRect.width + sideOffset;
    }

    private string GetTextForRect ()
    {
        // Measuring a run of '8's of equal length makes the width depend only on the character
        // count, not on which digits are shown.
        if (isTextMonospaced) {
            return GetMonospacedText ();
        }
        return CurrentText;
    }

    private string GetMonospacedText ()
    {
        StringBuilder strBuilder = new StringBuilder (CurrentText.Length);
        for (int i = 0; i < CurrentText.Length; i++) {
            strBuilder.Append ('8');
        }
        return strBuilder.ToString ();
    }

    private void RecalcAnim ()
    {
        // icon
        float pixRatio = iconRect.height / Screen.height;
        // Icon scale is the icon's share of screen height divided by the sprite's share of the
        // view height, taking iconHeight pixels at 100 per unit. A 100 px icon on a 1000 px screen
        // (0.1) with iconHeight 128 and orthographic size 5 (0.128) gives about 0.773 after the
        // 0.99 factor.
        float unitsOnScreen = iconHeight / 100f / (Camera.main.orthographicSize * 2f);
        float scale = pixRatio / unitsOnScreen * 0.99f;
        icon.transform.localScale = new Vector3 (scale, scale, 1);

        // GUI rects count y from the top and ScreenToWorldPoint counts from the bottom, hence the
        // flip.
        Vector2 pos = Camera.main.ScreenToWorldPoint (new Vector2 (iconRect.x + iconRect.width / 2, Screen.height - (iconRect.y + iconRect.height / 2)));
        icon.transform.localPosition = pos;
            
        // round BG
        float screenWorldWidth = Camera.main.orthographicSize * (Screen.width / (float)Screen.height);

        // screenWorldWidth is half the visible world width, like orthographicSize for height,
        // hence the factor 2. The cap sprite is treated as 0.64 by 5.12 units, and each scale is
        // the rect's share of the screen over the sprite's share of the view.
        float iGameWidthR1 = guiBgRoundRect.width / Screen.width;
        float iGameWidthR2 = 0.64f / (screenWorldWidth * 2);
        float iGameHeightR = guiBgRoundRect.height / Screen.height;
        float iGameHeightR2 = 5.12f / (Camera.main.orthographicSize * 2);
        float iGameScaleXR = iGameWidthR1 / iGameWidthR2;
        float iGameScaleYR = iGameHeightR / iGameHeightR2;

        BGRound.transform.localScale = new Vector3 (iGameScaleXR, iGameScaleYR, 1);
        pos = Camera.main.ScreenToWorldPoint (new Vector2 (guiBgRoundRect.x + guiBgRoundRect.width / 2, Screen.height - (guiBgRoundRect.y + guiBgRoundRect.height / 2)));
        BGRound.transform.position = pos;
            
        // BG
        float iGameWidth = guiBgRect.width / Screen.width;
        // The strip sprite is treated as 0.01 units square and is scaled by the same rule.
        float iGameWidth2 = 0.01f / (screenWorldWidth * 2);
        float iGameScaleX = iGameWidth / iGameWidth2;
        float iGameHeight = guiBgRect.height / Screen.height;
        float iGameHeight2 = 0.01f / (Camera.main.orthographicSize * 2);
        float iGameScaleY = iGameHeight / iGameHeight2;
        
        BG.transform.localScale = new Vector3 (iGameScaleX, iGameScaleY, 1);
        pos = Camera.main.ScreenToWorldPoint (new Vector2 (guiBgRect.x + guiBgRect.width / 2, Screen.height - (guiBgRect.y + guiBgRect.height / 2)));
        BG.transform.position = pos;
    }

    private void RecalcBGRect ()
    {
        // The background is 1.1 times the icon height, and the cap is one eighth of that height
        // wide.
        var h = iconRect.height * 1.1f;
        var w = h / 8;
        if (isLeft) {
            var text = GetTextForRect ();
            float textWidth = itemStyle.CalcSize (new GUIContent (text)).x;
            // A full rebuild happens on the first call, while the cap width is still 0, or in
            // scalable mode. Otherwise only the x and width values move, so the strip follows a
            // changed text width.
            if (0 == guiBgRoundRect.width || gameController.isScalableMode) {
                // Left side: the cap sits just past the end of the text. The strip runs from 10 px
                // off the left edge up to the cap.
                guiBgRoundRect = new Rect (textRect.x + textWidth + 0.4f * sideOffset, iconRect.y - (h - iconRect.height) / 2, w, h);
                guiBgRect = new Rect (-10, guiBgRoundRect.y, guiBgRoundRect.x + 10, guiBgRoundRect.height);
            } else {
                // no reinit - need update BGs
                guiBgRoundRect.x = textRect.x + textWidth + 0.4f * sideOffset;
                guiBgRect.width = guiBgRoundRect.x + 10;
            }
        } else {
            if (0 == guiBgRoundRect.width || gameController.isScalableMode) {
                // Right side: the cap sits left of the icon. The strip runs from the cap to 10 px
                // past the right edge.
                guiBgRoundRect = new Rect (iconRect.x - 1.4f * sideOffset, textRect.y - (h - iconRect.height) * 1.2f, w, h);
                guiBgRect = new Rect (guiBgRoundRect.x + guiBgRoundRect.width, guiBgRoundRect.y, Screen.width - guiBgRoundRect.x - guiBgRoundRect.width + 10, h);
            } else {
                // no reinit - need update BGs
                guiBgRoundRect.x = iconRect.x - 1.4f * sideOffset;
                guiBgRect.x = guiBgRoundRect.x + guiBgRoundRect.width;
                guiBgRect.width = Screen.width - guiBgRoundRect.x - guiBgRoundRect.width + 10;
            }
        }
    }
}
