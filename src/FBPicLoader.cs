using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads profile pictures one at a time. Each is cached as &lt;userId&gt;.png, and a cached file
/// less than three days old is used instead of downloading again.
/// </summary>
public class FBPicLoader : MonoBehaviour
{
    private const double CASH_PIC_FOR_MAX_DAYS = 3;
    private const string IMAGE_FILE_EXT = ".png";
    private Dictionary<string, Sprite> pics = new Dictionary<string, Sprite>();
    private Queue<string[]> picQueue = new Queue<string[]>();
    private WWW imagewww;
    private string userId;
    private string url;
    /// <summary>
    /// False from the moment a request is dequeued until its sprite is ready or it is given up.
    /// Update starts the next request only when this is true.
    /// </summary>
    private bool isNotLoading = true;
    /// <summary>
    /// True once this request's picture has been downloaded: if it is still rejected, it is given
    /// up instead of being downloaded again, so that the queue goes on.
    /// </summary>
    private bool isDownloaded;

    public delegate void PictureLoadedDelegate(string userId);
    public PictureLoadedDelegate pld;

    public void Update()
    {
        if (isNotLoading)
        {
            if (0 < picQueue.Count)
            {
                isNotLoading = false;
                LoadPic(picQueue.Dequeue());
            }
        }
        else
        {
            // A finished download is written to disk and then read back through the cached-file
            // path.
            if (imagewww.isDone)
            {
                LoadImage();
            }
        }
    }

    public Sprite GetPic (string userId)
    {
        // Throws KeyNotFoundException until this id's picture has loaded; pld reports when it has.
        return pics[userId];
    }

    private void LoadPic(string[] userData)
    {
        userId = userData[0];
        url = userData[1];
        isDownloaded = false;
        LoadImageFromFileOrStartDownloadingFromServer();
    }

    public void LoadPicForUser(string userId, string url)
    {
        picQueue.Enqueue(new string[] { userId, url });
    }

    private string GetFilePath ()
    {
        // There is one file per user id, whatever the url.
        return Application.persistentDataPath + "/" + userId + IMAGE_FILE_EXT;
    }

    private void LoadImageFromFileOrStartDownloadingFromServer()
    {
        string filePath = GetFilePath();

        Debug.Log("file: " + filePath);
        if (File.Exists(filePath) && ShouldNotDownloadAgain(filePath))
        {
            byte[] bytes = File.ReadAllBytes(filePath);
            // A file under 600 bytes is not treated as a picture; it is fetched again, once.
            if (bytes.Length < 600)
            {
                Debug.Log("file too samll, load from internet...");
                imagewww = isDownloaded ? null : new WWW(url);
                isNotLoading = isDownloaded;
                return;
            }
            // LoadImage replaces the 2x2 size with the image's own size.
            Texture2D picture = new Texture2D(2,2);
            if (picture.LoadImage(bytes))
            {
                Debug.Log("file loaded!");
                pics[userId] = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
                isNotLoading = true;
                if (null != pld) pld(userId);
            } else
            {
                Debug.Log("file corrupted, delete now and try to load from internet again!");
                File.Delete(filePath);
                imagewww = isDownloaded ? null : new WWW(url);
                isNotLoading = isDownloaded;
            }
        }
        else
        {
            Debug.Log("Load from internet: " + url);
            imagewww = new WWW(url);
        }
    }

    private void LoadImage()
    {
        string filePath = GetFilePath();
        if (File.Exists(filePath))
        {
            // Deleting first gives the rewritten file a fresh creation time, which is what the
            // cache age is measured from.
            File.Delete(filePath);
        }
        File.WriteAllBytes(filePath, imagewww.bytes);
        imagewww.Dispose();
        isDownloaded = true;
        LoadImageFromFileOrStartDownloadingFromServer();
    }

    /// <summary>
    /// Returns true while the file is younger than the limit. For example, 2.9 days reuses it and
    /// 3.0 days downloads it again.
    /// </summary>
    private bool ShouldNotDownloadAgain(string path)
    {
        DateTime creationTime = File.GetCreationTimeUtc(path);
        DateTime now = DateTime.UtcNow;
        TimeSpan diff = now.Subtract(creationTime);
        return (CASH_PIC_FOR_MAX_DAYS > diff.TotalDays);
    }
}
