// The game world of the scene: camera, tile and collectible originals that Cache clones, the
// finish, the runner prefab and backgrounds (Scene.cs wires them to Controller and the menu).
// Geometry: 100 px a unit; a tile is 5.12 high; the line is an opaque band 0.64 wide at x 0;
// the orthographic camera, size 5.12, is centred at y 5.12 (sees y 0 .. 10.24). The runner starts
// at screen (540, 347). TILE_0 is the start, TILE_1 the finish.
using UnityEngine;
using UnityEngine.UI;
using static SceneUtil;

public static class TrackScene
{
    public const float PPU = 100f, TileH = 5.12f, CamSize = 5.12f, Band = 0.64f;

    public static GameObject MainCamera, PlayView, ToBeCached, Tiles, Originals, Runner;
    public static GamesBGElements MenuBackground;

    static Sprite line, startLine, block, dot;

    public static void Build()
    {
        MainCamera = Make("Main Camera", null, "MainCamera");
        MainCamera.transform.position = new Vector3(0f, CamSize, -10f);
        var cam = Add<Camera>(MainCamera);
        cam.orthographic = true;
        cam.orthographicSize = CamSize;
        Add<CameraShaker>(MainCamera);

        // Sprites shared by all originals and clones (assets).
        line = Paint(576, 512, (x, y) => Mathf.Abs(x + 0.5f - 288f) < Band * PPU / 2, new Vector2(0.5f, 0.5f));
        startLine = Paint(576, 512, (x, y) => Mathf.Abs(x + 0.5f - 288f) < (y < 320 ? 140f : Band * PPU / 2), new Vector2(0.5f, 0.5f));
        block = Blank(60, 60);
        dot = Blank(40, 40);

        // What the game shows while racing (toggled by Controller.StartNewGame/DestroyGame).
        PlayView = Make("PlayView");
        Add<ColorChanger>(Pic("Background", PlayView, Blank(8, 8), 0f, CamSize, 20f)).transform.localScale = new Vector3(72f, 128f, 1f);
        for (int i = 0; i < 6; i++)
            Add<BackgroundItemControl>(Pic("BGItem" + i, PlayView, dot, 0f, 0f, 5f)).runFactor = 0.3f + 0.1f * i;
        ToBeCached = Make("ToBeCached");
        Tiles = Make("TILES", ToBeCached, "TILES");

        // Originals: each tag once, active at load so that Cache.Awake finds and hides it.
        Originals = Make("Originals");
        foreach (var tag in new[] { "GEM", "GOLD_COIN", "SHIELD", "WINGS", "HASTE", "SCORE_X2" })
            Add<CollectibleColorPerPixelDetection>(Pic(tag, Originals, tag == "GOLD_COIN" ? dot : Blank(50, 50), 0f, 0f, -0.5f, tag));
        Letter("CHAR", true);
        Letter("PROG_CHAR", false);
        for (int i = 0; i < 30; i++) Tile("TILE_" + i, i < 2 ? -1 : 0);
        for (int i = 1; i <= 26; i++) Tile("MTILE_" + i, i % 5);
        Add<RelayPoint>("RelayPoint", null, "RELAY_POINT");

        Add<DummyPlayers>("DummyPlayers");

        // Main menu's moving background: three columns of shrunken random tracks.
        MenuBackground = Add<GamesBGElements>("GamesBGElements");
        MenuBackground.tiles = 5;
        MenuBackground.scale = 0.4f;
        for (int i = 0; i < 3; i++)
            Add<GameBGElement>("GameBGElement" + i, MenuBackground.gameObject).transform.position = new Vector3(0f, -4f * i, 1f);
        MenuBackground.gameObject.SetActive(false);

        BuildRunner();
        PlayView.SetActive(false); // as after a race: the main menu comes first
    }

    // kind: -1 for the start and the finish (no collectible slots); on an MTILE, its obstacle (0..4).
    static void Tile(string tag, int kind)
    {
        var tile = Make(tag, Originals, tag);
        var tp = Add<TileProp>(tile);
        var path = Pic("PATH", tile, tag == "TILE_0" ? startLine : line, 0f, TileH / 2, 0f, "PATH");
        Add<LineTileProp>(path).height = TileH;
        Add<LineColor>(path);
        Add<ColorPerPixelDetection>(path);
        if (tag == "TILE_1") { Finish(tile, tp); return; }
        if (kind < 0) return;
        tp.collectibles = new[] { Slot(tile, "Collectible", 1.5f), Slot(tile, "Collectible", 3.6f) };
        tp.commonCollectibles = new[] { Slot(tile, "Coin", 0.7f), Slot(tile, "Coin", 1.7f), Slot(tile, "Coin", 2.7f), Slot(tile, "Coin", 3.7f) };
        if (tag.StartsWith("MTILE")) Obstacle(tile, kind);
    }

    static CollectibleController Slot(GameObject tile, string name, float y)
    {
        var c = Add<CollectibleController>(name, tile);
        c.transform.localPosition = new Vector3(0f, y, -0.5f);
        return c;
    }

    // Moving obstacles, opaque blocks with the crash check, in the middle of the tile. Hammers sit
    // 0.1 right of the line so that, closed, the left one covers the line's centre.
    static void Obstacle(GameObject tile, int kind)
    {
        var o = Make("Obstacle", tile);
        o.transform.localPosition = new Vector3(kind == 0 || kind == 4 ? 0.1f : 0f, TileH / 2, -0.2f);
        switch (kind)
        {
            case 1: // slides across the line, -1.4 .. 1.4
                Add<LeftRightSlider>(o);
                Block(o, "Block", 0f, 0f, 0.6f, 0.6f);
                break;
            case 2: // a bob swinging from a pivot near the top
                o.transform.localPosition = new Vector3(0f, 4.6f, -0.2f);
                Add<Pendulum>(o);
                Block(o, "Bob", 0f, -2.2f, 0.6f, 0.6f);
                break;
            case 3: // two blocks turning about the line's centre
                Add<Rotator>(o).extraFactor = 2f;
                Block(o, "Arm1", 1.2f, 0f, 0.6f, 0.6f);
                Block(o, "Arm2", -1.2f, 0f, 0.6f, 0.6f);
                break;
            case 4: // five pairs of hammers, one after the other
                var hz = Add<HammerzControl>(o);
                for (int i = 1; i <= 5; i++)
                {
                    float y = (i - 3) * 0.8f;
                    Set(hz, "leftHammer_" + i, Block(o, "Left" + i, 0f, y, 0.5f, 0.3f));
                    Set(hz, "rightHammer_" + i, Block(o, "Right" + i, 0f, y, 0.5f, 0.3f));
                }
                break;
            default: // one pair of hammers
                var h = Add<HammerControl>(o);
                h.leftHammer = Block(o, "LeftHammer", 0f, 0f, 1.2f, 0.4f);
                h.rightHammer = Block(o, "RightHammer", 0f, 0f, 1.2f, 0.4f);
                break;
        }
    }

    static GameObject Block(GameObject parent, string name, float x, float y, float w, float h)
    {
        var b = Pic(name, parent, block, x, y, 0f);
        b.transform.localScale = new Vector3(w / 0.6f, h / 0.6f, 1f);
        Add<ColorPerPixelDetectionWithRotation>(b);
        Add<MovingObstacleColor>(b);
        return b;
    }

    // The finish line at TILE_1's start (Controller.RunToTheEnd puts an overdue runner 0.001 into
    // it): crossing its band hands the runner to the autopilot, which takes it through one relay
    // point to its finish slot.
    static void Finish(GameObject tile, TileProp tp)
    {
        var fl = Pic("FinishLine", tile, Paint(576, 32, (x, y) => true, new Vector2(0.5f, 0f)), 0f, 0f, -0.1f);
        var fla = Add<FinishLineAutopilot>(fl);
        Set(fla, "tileProp", tp);
        fla.relayPoints = new[] { Point(tile, "Relay", 0f, 2f, false) };
        fla.finishPositionPoints = new[] { Point(tile, "Finish1", 0f, 3.4f, true), Point(tile, "Finish2", -0.9f, 3.1f, true),
            Point(tile, "Finish3", 0.9f, 3.1f, true), Point(tile, "Finish4", 0f, 2.7f, true) };
    }

    static RelayPoint Point(GameObject parent, string name, float x, float y, bool final)
    {
        var p = Add<RelayPoint>(name, parent);
        p.transform.localPosition = new Vector3(x, y, 0f);
        p.isFinalDestination = final;
        return p;
    }

    // A daily-challenge letter; child 0 is the picked-up part (with the pickup check on CHAR only).
    static void Letter(string tag, bool pickup)
    {
        var go = Make(tag, Originals, tag);
        var ccc = Add<CollectibleCharactersController>(go);
        var s = Pic("Sprite", go, Blank(50, 50), 0f, 0f, -0.5f);
        if (pickup) Add<CollectibleColorPerPixelDetection>(s);
        ccc.yes = Make("Yes", go);
        ccc.no = Make("No", go, null, false);
        ccc.fgTextYes = Add<Text>("Text", ccc.yes);
        ccc.fgTextNo = Add<Text>("Text", ccc.no);
    }

    // The "Player" prefab that PhotonNetwork.Instantiate copies: kept inactive, outside the race.
    static void BuildRunner()
    {
        Runner = Make("Player", null, null, false);
        Add<PhotonView>(Runner);
        var pc = Add<PlayerController>(Runner);
        var tex = Pic("PlayerTexture", Runner, Blank(40, 40), 0f, 0f, 0f);
        var color = Add<PlayerColor>(tex);
        var trail = Add<ParticleSystem>("Trail", tex);
        color.trail = Add<TrailController>(trail.gameObject);
        color.aura = Add<PlayerAuraController>(Pic("Aura", tex, Blank(60, 60), 0f, 0f, 0.1f));
        pc.playerTextureObject = tex;
        pc.trail = trail.gameObject;
        pc.aura = color.aura.gameObject;
        pc.deadImage = Pic("DeadImage", Runner, Blank(50, 50), 0f, 0f, -0.1f);
        var mine = Pic("MyPlayer", Runner, Blank(30, 30), 0f, 0.5f, -0.1f);
        mine.SetActive(false);
        Set(pc, "myPlayer", mine);
        EngineHost.RegisterResource("Player", Runner);
    }

    static GameObject Pic(string name, GameObject parent, Sprite sprite, float x, float y, float z, string tag = null)
    {
        var go = Make(name, parent, tag);
        go.transform.localPosition = new Vector3(x, y, z);
        Add<SpriteRenderer>(go).sprite = sprite;
        return go;
    }

    static Sprite Paint(int w, int h, System.Func<int, int, bool> opaque, Vector2 pivot)
    {
        var tex = new Texture2D(w, h);
        var px = new Color[w * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                px[y * w + x] = opaque(x, y) ? Color.white : new Color(1f, 1f, 1f, 0f);
        tex.SetPixels(px);
        tex.Apply();
        return UnityEngine.Sprite.Create(tex, new Rect(0, 0, w, h), pivot, PPU);
    }
}
