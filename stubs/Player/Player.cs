// The start: does the Unity player's part (scene table, frame loop, typed commands standing in for the
// touch screen) and stands in for the native Android app that the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
    public string Root, DataDir;
    readonly TextWriter output;
    readonly Dictionary<string, string> options = new Dictionary<string, string>();

    public static int Main(string[] args)
    {
        Player player = new Player(args, Console.Out);
        player.Boot();
        string line;
        while ((line = Console.ReadLine()) != null && player.Execute(line))
        {
        }
        return 0;
    }

    public Player(string[] args, TextWriter output)
    {
        this.output = output;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            options[args[i].TrimStart('-')] = args[i + 1];
        }
        Root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? FindRoot(SourceDir());
        DataDir = Option("data", null) ?? Directory.CreateTempSubdirectory("player-").FullName;
    }

    string Option(string name, string fallback)
    {
        string value;
        return options.TryGetValue(name, out value) ? value : fallback;
    }

    static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string path = "")
    {
        return Path.GetDirectoryName(path);
    }

    static string FindRoot(string dir)
    {
        for (; dir != null; dir = Path.GetDirectoryName(dir))
        {
            if (Directory.Exists(Path.Combine(dir, "src", "Resources"))) return dir;
        }
        return null;
    }

    /// <summary>
    /// Registers the scenes and the native app, loads the start scene and lets it settle.
    /// </summary>
    public void Boot()
    {
        string webRoot = Path.Combine(Root, "stubs", "server");
        EngineHost.Init(Path.Combine(Root, "src"), DataDir, webRoot);
        EngineHost.OnException = e => output.WriteLine("exception: " + e);
        EngineHost.NativeCall = NativeCall;
        HttpClientProxy.Start(webRoot);
        // Unity builds a scene from its saved asset; here each scene name maps to code that
        // creates its root objects, and Main's AppManager takes its test settings from the
        // command-line options.
        EngineHost.AddScene("Main", () =>
        {
            GameObject app = new GameObject("AppManager");
            app.AddComponent<StartMain>();
            app.AddComponent<AppManager>();
            StartTest test = app.AddComponent<StartTest>();
            test.Scene = Enum.Parse<StartTest.TestScene>(Option("scene", "PanoramaView"));
            test.TestType = Enum.Parse<PanorDataType>(Option("type", "Street"));
            test.StartStreetId = int.Parse(Option("street", "0"));
            test.StoreId = int.Parse(Option("store", "3"));
            test.productId = int.Parse(Option("product", "61"));
            AddEventSystem();
        });
        EngineHost.AddScene(AppConst.EnterScene, () => Scene<EnterSceneGameCtrl>("EnterSceneGameCtrl"));
        EngineHost.AddScene(AppConst.ExitScene, () => Scene<ExitSceneGameCtrl>("ExitSceneGameCtrl"));
        EngineHost.AddScene("PanoramaView", () => Scene<PanoramaViewGameCtrl>("PanoramaViewGameCtrl"));
        EngineHost.AddScene("ProductView", () =>
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.transform.localPosition = new Vector3(0, 0, -5);
            Scene<ProductViewCtrl>("ProductViewCtrl");
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        EngineHost.Run(3);
    }

    static void Scene<T>(string name) where T : Component
    {
        new GameObject(name).AddComponent<T>();
        AddEventSystem();
    }

    static void AddEventSystem()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    /// <summary>
    /// Runs one typed command; false when the input should end.
    /// </summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "quit":
                return false;
            case "dump":
                foreach (GameObject go in EngineHost.Roots()) Dump(go.transform, 0);
                return true;
            case "wait":
                EngineHost.Run(Number(words[1]));
                return true;
            case "tap":
                Tap(line.Trim().Substring(4).Trim());
                break;
            case "send":
                string[] parts = line.Trim().Split(' ', 3);
                EngineHost.UnitySendMessage("AppManager", parts[1], parts.Length > 2 ? parts[2] : "");
                break;
            case "drag":
                Drag(Number(words[1]), Number(words[2]));
                break;
            case "pinch":
                Pinch(Number(words[1]));
                break;
            case "key":
                // Unity's Input cannot be driven from code; here keys and touches are pushed in,
                // and each such command then runs one more frame.
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "net":
                // In Unity internetReachability and supportsGyroscope are read-only and follow the
                // device; here the net and gyro commands assign them.
                Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable
                    : words[1] == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "gyro":
                SystemInfo.supportsGyroscope = words[1] == "on";
                break;
            default:
                output.WriteLine("unknown command: " + line);
                return true;
        }
        EngineHost.Run(1);
        return true;
    }

    static float Number(string text)
    {
        return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Presses the Button of the active GameObject with that name, as a finger would.
    /// </summary>
    void Tap(string name)
    {
        // A finger presses whatever is on top at its screen point; this picks the first Button
        // with the name in hierarchy order, wherever it sits or whatever covers it.
        Button button = null;
        foreach (GameObject go in EngineHost.Roots())
        {
            foreach (Button b in go.GetComponentsInChildren<Button>())
            {
                if (b.gameObject.name == name && button == null) button = b;
            }
        }
        if (button == null || !button.Press())
        {
            output.WriteLine("tap: nothing to press named " + name);
        }
    }

    static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = position, deltaPosition = delta, phase = phase };
    }

    static void Drag(float dx, float dy)
    {
        Vector2 start = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        Vector2 delta = new Vector2(dx, dy);
        // A moving finger is reported over many frames; this drag moves the whole offset from the
        // screen centre in one Moved frame.
        Input.SetTouches(Finger(0, start, Vector2.zero, TouchPhase.Began));
        EngineHost.Frame();
        Input.SetTouches(Finger(0, start + delta, delta, TouchPhase.Moved));
        EngineHost.Frame();
        Input.SetTouches(Finger(0, start + delta, Vector2.zero, TouchPhase.Ended));
        EngineHost.Frame();
    }

    /// <summary>
    /// Two fingers about the centre spread apart by d pixels (together when negative), a step a frame.
    /// </summary>
    static void Pinch(float d)
    {
        Vector2 center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        float from = 200 + Math.Max(0, -d);
        int steps = Math.Max(1, (int)(Math.Abs(d) / 20));
        for (int i = 0; i <= steps + 1; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
            Vector2 half = new Vector2((from + d * Math.Min(i, steps) / steps) * 0.5f, 0);
            Vector2 step = i == 0 || i > steps ? Vector2.zero : new Vector2(d * 0.5f / steps, 0);
            Input.SetTouches(Finger(0, center - half, -step, phase), Finger(1, center + half, step, phase));
            EngineHost.Frame();
        }
    }

    /// <summary>
    /// The active hierarchy: names, texts, pictures with their sizes, cameras.
    /// </summary>
    void Dump(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf) return;
        StringBuilder line = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
        Text text = t.GetComponent<Text>();
        if (text != null) line.Append(" text=\"").Append(text.text).Append('"');
        Image image = t.GetComponent<Image>();
        if (image != null && image.sprite != null) line.Append(" sprite=").Append(Picture(image.sprite.texture, image.sprite.name));
        Renderer renderer = t.GetComponent<Renderer>();
        if (renderer != null && renderer.sharedMaterial.mainTexture != null) line.Append(" texture=").Append(Picture(renderer.sharedMaterial.mainTexture, renderer.sharedMaterial.mainTexture.name));
        Camera camera = t.GetComponent<Camera>();
        if (camera != null || renderer != null) line.Append(" angles=").Append(t.eulerAngles);
        if (camera != null) line.Append(" fov=").Append(camera.fieldOfView.ToString("0.##"));
        if (t.localScale != Vector3.one) line.Append(" scale=").Append(t.localScale);
        output.WriteLine(line);
        for (int i = 0; i < t.childCount; i++) Dump(t.GetChild(i), depth + 1);
    }

    static string Picture(Texture texture, string name)
    {
        return texture == null ? name : name + " " + texture.width + "x" + texture.height;
    }

    /// <summary>
    /// The native Android app: fetches pictures for the scripts and prints every call it receives.
    /// </summary>
    object NativeCall(string method, object[] args)
    {
        output.WriteLine("native: " + method + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
        // Only RequestPicture is answered: the file the URL stands for is copied into a cache
        // folder named by the URL's MD5 and its path is sent to AppManager, or "false" when there
        // is no such file; other calls are only printed.
        if (method == "RequestPicture")
        {
            string url = args[0].ToString();
            string result = "false";
            string file = HttpClientProxy.FileOf(url);
            if (file != null && File.Exists(file))
            {
                string cache = Path.Combine(DataDir, "native-cache", Util.md5(url));
                Directory.CreateDirectory(cache);
                result = Path.Combine(cache, Path.GetFileName(file));
                File.Copy(file, result, true);
            }
            RequestPic_Date reply = new RequestPic_Date { key_url = url, result_url = result };
            EngineHost.UnitySendMessage("AppManager", "RequestPicCallback", JsonUtility.ToJson(reply));
        }
        return null;
    }
}
