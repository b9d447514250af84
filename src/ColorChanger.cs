using UnityEngine;

public class ColorChanger : MonoBehaviour
{
    private float changeColorInSeconds = 15;

	private static Color lightOrange = new Color(0.99F,0.64F,0.3F);
	private static Color lightBlue = new Color(0F,0.8F,1F);
	private static Color lightGreen = new Color(0.82F,0.93F,0.35F);
	private static Color lightMagenta = new Color(1F,0.35F,0.81F);

	public static Color DEFAULT_COLOR = lightMagenta;

    /// <summary>
    /// This colour is static, so it carries on across instances and scene reloads until ResetColor
    /// is called.
    /// </summary>
    public static Color c = DEFAULT_COLOR;

    private static Color[] colors = new Color[] { lightMagenta, lightOrange, lightGreen, lightBlue };

    /// <summary>
    /// The cycle starts at index 1 because the start colour is already colors[0].
    /// </summary>
    private int tc = 1;

    private void SetRandomColor()
    {
        tc++;

        if (tc >= colors.Length)
        {
            tc = 0;
        }
    }

    public void ResetColor()
    {
        tc = 1;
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
        // Lerping by deltaTime/15 each frame only approaches the target, so the 0.1 per-channel
        // tolerance is what moves the cycle on.
        c = Color.Lerp(c, colors[tc], Time.deltaTime / changeColorInSeconds);

        float acceptableDelta = 0.1F;

        if (Mathf.Abs(c.r - colors[tc].r) < acceptableDelta && Mathf.Abs(c.g - colors[tc].g) < acceptableDelta && Mathf.Abs(c.b - colors[tc].b) < acceptableDelta)
        {
            SetRandomColor();
        }

        GetComponent<SpriteRenderer>().color = c;
    }
}
