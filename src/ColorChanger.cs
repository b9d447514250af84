/*
 * Cycles a sprite's tint through four preset colors, easing one shared static color toward the
 * current target each frame and moving to the next target once it is close. Because c is static,
 * every instance reads and writes the same color.
 */
using UnityEngine;

public class ColorChanger : MonoBehaviour
{
    private float changeColorInSeconds = 15;

	private static Color lightOrange = new Color(0.99F,0.64F,0.3F);
	private static Color lightBlue = new Color(0F,0.8F,1F);
	private static Color lightGreen = new Color(0.82F,0.93F,0.35F);
	private static Color lightMagenta = new Color(1F,0.35F,0.81F);

	public static Color DEFAULT_COLOR = lightMagenta;

    public static Color c = DEFAULT_COLOR;

    private static Color[] colors = new Color[] { lightMagenta, lightOrange, lightGreen, lightBlue };

    /// <summary>
    /// This starts at 1 because c begins at the color in slot 0, so the first fade heads for slot
    /// 1.
    /// </summary>
    private int targetColorIndex = 1;

    private void SetNextColor()
    {
        targetColorIndex++;

        if (targetColorIndex >= colors.Length)
        {
            targetColorIndex = 0;
        }
    }

    public void ResetColor()
    {
        targetColorIndex = 1;
        c = DEFAULT_COLOR;

        GetComponent<SpriteRenderer>().color = c;
    }

    public void Awake()
    {
        GetComponent<SpriteRenderer>().color = c;
    }

    // Update is called once per frame
    public void Update()
    {
        // Each frame moves deltaTime/15 of the remaining gap, about 0.0011 at 60 fps, so the
        // change slows as it nears the target.
        c = Color.Lerp(c, colors[targetColorIndex], Time.deltaTime / changeColorInSeconds);

        float acceptableDelta = 0.1F;

        // The easing never lands exactly on the target, so the next one is chosen once r, g and b
        // are each within 0.1 of it.
        if (Mathf.Abs(c.r - colors[targetColorIndex].r) < acceptableDelta && Mathf.Abs(c.g - colors[targetColorIndex].g) < acceptableDelta && Mathf.Abs(c.b - colors[targetColorIndex].b) < acceptableDelta)
        {
            SetNextColor();
        }

        GetComponent<SpriteRenderer>().color = c;
    }
}
