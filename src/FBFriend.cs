/*
 * Holds one friend's name, id, picture URL and silhouette flag, built either from plain values or
 * from a parsed JSON object.
 */
using SimpleJSON;

public class FBFriend
{
    private const string NAME = "name";
    private const string ID = "id";
    private const string PICTURE = "picture";
    private const string DATA = "data";
    private const string URL = "url";
    private const string IS_SILHOUETTE = "is_silhouette";

    public string Name { get; private set; }
    public string Id { get; private set; }
    public string Picture { get; private set; }
    public bool IsSilhouette { get; private set; }

    public FBFriend (string name, string id, string picture, bool isSilhouette = false)
    {
        Name = name;
        Id = id;
        Picture = picture;
        IsSilhouette = isSilhouette;
    }

    /// <summary>
    /// The picture fields are read from the nested path picture, then data, then url or
    /// is_silhouette.
    /// </summary>
    public FBFriend (JSONNode root) : this (
        root[NAME].Value,
        root[ID].Value,
        root[PICTURE][DATA][URL].Value,
        root[PICTURE][DATA][IS_SILHOUETTE].AsBool) {}

    /// <summary>
    /// Gives one tab-separated label and value per line, for logging.
    /// </summary>
    public override string ToString()
    {
        return
            "name:\t" + Name + "\n" +
            "id:\t" + Id + "\n" +
            "picture:\t" + Picture + "\n" +
            "is silhouette:\t" + IsSilhouette;
    }
}
