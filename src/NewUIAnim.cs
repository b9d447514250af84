/*
 * Cycles an Image through sprites, advancing one frame whenever accumulated frame time reaches
 * 1/fps.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewUIAnim : MonoBehaviour
{
    public int fps = 60;
    public UnityEngine.UI.Image img;
    public Sprite[] sprites;


    private float curDelta;
    private float delta;
    private int curImg;

    public void Start()
    {
        delta = 1f / this.fps;
        curDelta = 0;
    }

    public void Update()
    {
        curDelta += Time.deltaTime;
        if (curDelta >= delta) {
            curImg = (curImg + 1) % sprites.Length;
            img.sprite = sprites[curImg];
            // Resetting drops leftover time: at fps 60 with 0.02 s frames, sprites advance once
            // per frame, 50 per second.
            curDelta = 0;
        }
    }
}
