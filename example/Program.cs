// Plays the Unity engine's part for the game in src/, on the stand-in in stubs/UnityEngine: lays out the scene
// the scripts expect, sets their [SerializeField] fields by name as the inspector would, runs frames (Start,
// then Update) and turns each line read on standard input into input and contacts, then prints a status line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Dalmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static System.FormattableString;
using Object = UnityEngine.Object;

public class Game
{
    /// <summary>
    /// HashSet.Add returns true only the first time an object is added, so filtering the scene with
    /// it both picks out objects new to this Game and records them as started.
    /// </summary>
    private readonly HashSet<GameObject> m_started = new HashSet<GameObject>();
    private readonly Camera m_camera;
    /// <summary>
    /// This material is the only entry of m_foregroundMaterials, and Status reads its _MainColor
    /// for the light part.
    /// </summary>
    private readonly Material m_foreground = new Material();
    private readonly TextMeshProUGUI m_timerText, m_scoreText;

    /// <summary>
    /// Reads standard input to its end and writes one status or error line for each input line.
    /// </summary>
    public static void Main()
    {
        Game game = new Game();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(game.Play(line));
        }
    }

    public Game()
    {
        // Scene is static, so clearing it lets a later Game in the same process, as in the tests,
        // start without an earlier Game's objects.
        GameObject.Scene.Clear();
        // Each frame counts as a tenth of a second, so ten frames make one second.
        Time.deltaTime = 0.1f;
        GameManager manager = new GameObject().AddComponent<GameManager>();
        m_camera = manager.gameObject.AddComponent<Camera>();
        UiManager ui = new GameObject().AddComponent<UiManager>();
        Set(ui, "m_timerText", m_timerText = ui.gameObject.AddComponent<TextMeshProUGUI>());
        Set(ui, "m_scoreText", m_scoreText = ui.gameObject.AddComponent<TextMeshProUGUI>());

        // Radius 0 gives the button no collider, and it stays inactive, so it is a prefab; its own
        // TextMeshProUGUI is the label that Status finds through GetComponentInChildren.
        GameObject button = Body(0, 0, 0, false, false);
        button.AddComponent<TextMeshProUGUI>();

        // Every component must be on the ball before Wire runs, because Wire can only point fields
        // at components that already exist.
        GameObject ball = Body(0, 0, 1, false, true);
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<AudioSource>();
        ball.AddComponent<TrailRenderer>();
        ball.AddComponent<ParticleSystem>();
        Wire(ball.AddComponent<Ball>());

        Material pegMaterial = new Material();
        pegMaterial.SetFloat("_Thickness", 0.5f);
        // The three live pegs sit at x -10, 0 and 10; the fourth is inactive with its collider off
        // and is the Peg purchase's prefab, as the inactive spinner is the Paddle's.
        MakePeg(-10, true, pegMaterial);
        MakePeg(0, true, pegMaterial);
        MakePeg(10, true, pegMaterial);
        Peg peg = MakePeg(0, false, pegMaterial);
        Spinner paddle = MakeSpinner(false);
        MakeSpinner(true);
        // The walls are circles of radius 2 at x -40 and 40, marked only by the OuterWalls tag.
        Body(-40, 0, 2, true, true).tag = "OuterWalls";
        Body(40, 0, 2, true, true).tag = "OuterWalls";
        // This is the only active zone at start; the outer and inner zones below are made
        // inactive, so OverlapPointAll skips them.
        Zone(0, -30, true);

        Set(manager, "m_uiManager", ui);
        Set(manager, "m_purchaseButtonsParent", new GameObject().transform);
        Set(manager, "m_purchaseButtonPrefab", button.AddComponent<Button>());
        Set(manager, "m_camera", m_camera);
        // The three levels have backgrounds black, red and blue with lights white, cyan and
        // yellow.
        Set(manager, "m_levelData", new[] { Level(0, 0, 0, 1, 1, 1), Level(1, 0, 0, 0, 1, 1), Level(0, 0, 1, 1, 1, 0) });
        Set(manager, "m_foregroundMaterials", new[] { m_foreground });
        Set(manager, "m_ballPrefab", ball.GetComponent<Ball>());
        Set(manager, "m_ballStartPosition", new Vector3(0, 20, 0));
        Set(manager, "m_outerCollectZones", new[] { Zone(-20, -30, false), Zone(20, -30, false) });
        Set(manager, "m_innerCollectZones", new[] { Zone(0, -15, false) });
        Set(manager, "m_colourChangeSpeed", 0.5f);
        // The arguments run name, cost, unlock score, whether it is an object, prefab transform
        // and whether it is placed; only Peg and Paddle pass a prefab.
        Set(manager, "m_purchasableData", new[]
        {
            Buy("Ball", 10, 10, true, null, false),
            Buy("Peg", 5, 15, true, peg.transform, true),
            Buy("Paddle", 20, 25, true, paddle.transform, true),
            Buy("Peg Health", 15, 30, false, null, false),
            Buy("Spinner Speed", 15, 30, false, null, false),
            Buy("Outer Collect", 25, 40, false, null, false),
            Buy("Inner Collect", 25, 50, false, null, false),
        });
    }

    // Runs one input line: its frame or frames, and the status line after them.
    public string Play(string line)
    {
        // Repeated spaces are dropped, and a blank line has no words, so it runs as one frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        try
        {
            // Every command but frame leaves frames at 1, so the scripts see its input during the
            // single frame that follows.
            switch (words.Length == 0 ? "frame" : words[0])
            {
                case "frame":
                    frames = words.Length > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1;
                    break;
                case "key":
                    // An unknown key name throws ArgumentException and a missing word throws
                    // IndexOutOfRangeException; the catch below handles both.
                    Input.KeyDown = Enum.Parse<KeyCode>(words[1]);
                    break;
                case "click":
                case "move":
                    // ScreenToWorldPoint passes the point through unchanged, so these are world
                    // coordinates; move also clears MouseDown.
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                    Input.MouseDown = words[0] == "click";
                    break;
                case "press":
                    // The index runs over the active Buttons in creation order, and the inactive
                    // prefab is not counted, so at start only press 0 is valid.
                    Object.FindObjectsOfType<Button>()[int.Parse(words[1])].onClick.Invoke();
                    break;
                case "ball":
                    Contact(Object.FindObjectsOfType<Ball>()[int.Parse(words[1])], Number(words[2]), Number(words[3]));
                    break;
                default:
                    throw new FormatException();
            }
            // frame 0 and negative counts are turned into errors instead of running nothing.
            if (frames < 1)
            {
                throw new FormatException();
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
        {
            // A rejected line runs no frame, and the 0 here also selects the error text on return.
            frames = 0;
            line = "error: " + line;
        }
        for (int i = 0; i < frames; i++)
        {
            // The snapshot is taken at the start of the frame, so objects created during it get
            // Start and Update only on the next frame.
            GameObject[] scene = Object.FindObjectsOfType<GameObject>();
            // Every new object gets Start before any object gets Update.
            foreach (GameObject gameObject in scene.Where(m_started.Add))
            {
                gameObject.SendMessage("Start");
            }
            // Objects destroyed earlier in the same frame convert to false and miss their Update.
            foreach (GameObject gameObject in scene.Where(g => g))
            {
                gameObject.SendMessage("Update");
            }
        }
        // Input lasts for one Play call only, so the next line starts with no key, no click and
        // the mouse at the origin.
        Input.KeyDown = KeyCode.None;
        Input.MouseDown = false;
        Input.mousePosition = new Vector3(0, 0, 0);
        // frames is 0 only on the error path, because a valid count below 1 is rejected.
        return frames == 0 ? line : Status();
    }

    private string Status()
    {
        IEnumerable<string> balls = Object.FindObjectsOfType<Ball>().Select(b => Invariant($"{b.transform.position.x},{b.transform.position.y}"));
        IEnumerable<string> spins = Object.FindObjectsOfType<Spinner>().Select(s => Invariant($"{s.GetComponent<Rigidbody2D>().angularVelocity}"));
        // Each button's label is its own TextMeshProUGUI or a child's, whichever is found first.
        IEnumerable<string> buttons = Object.FindObjectsOfType<Button>().Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text);
        return Invariant($"score {m_scoreText.text} | time {m_timerText.text} | balls {string.Join(" ", balls)} | pegs {Object.FindObjectsOfType<Peg>().Length}")
            + $" | spin {string.Join(" ", spins)} | bg {Rgb(m_camera.backgroundColor)} | light {Rgb(m_foreground.GetColor("_MainColor"))} | buttons {string.Join(", ", buttons)}";
    }

    // The ball moves to (x, y) and every other collider there reports contact with it.
    private static void Contact(Ball ball, float x, float y)
    {
        ball.transform.position = new Vector3(x, y, 0);
        // The ball's own collider also holds the point, so it is filtered out by GameObject; for
        // example (0, 10) reaches the middle peg, (0, 0) the spinner and (0, -30) the active zone.
        foreach (Collider2D other in Physics2D.OverlapPointAll(new Vector2(x, y)).Where(c => c.gameObject != ball.gameObject))
        {
            // A trigger is reported to the ball alone, while a solid collider is reported to both
            // sides, each given a Collision2D naming the other.
            if (other.isTrigger)
            {
                ball.gameObject.SendMessage("OnTriggerEnter2D", other);
                continue;
            }
            ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(other.gameObject));
            other.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(ball.gameObject));
        }
    }

    private static Peg MakePeg(float x, bool inScene, Material material)
    {
        // inScene sets both activity and the collider, so the prefab peg is neither active nor
        // hit.
        GameObject body = Body(x, 10, 0.5f, inScene, inScene);
        body.AddComponent<Renderer>().sharedMaterial = material;
        return Wire(body.AddComponent<Peg>());
    }

    private static Spinner MakeSpinner(bool inScene)
    {
        GameObject body = Body(0, 0, 3, inScene, inScene);
        body.AddComponent<Rigidbody2D>();
        Spinner spinner = Wire(body.AddComponent<Spinner>());
        Set(spinner, "m_spinSpeed", 90f);
        Set(spinner, "m_randomiseDirection", true);
        return spinner;
    }

    private static GameObject Zone(float x, float y, bool active)
    {
        // The zone's collider is always on; the active flag alone decides whether OverlapPointAll
        // can find it.
        GameObject zone = Body(x, y, 5, active, true);
        zone.GetComponent<Collider2D>().isTrigger = true;
        Set(zone.AddComponent<PointZone>(), "m_points", 1);
        return zone;
    }

    // A GameObject at (x, y), with a circle collider when radius is above 0; prefabs are inactive.
    private static GameObject Body(float x, float y, float radius, bool active, bool colliderOn)
    {
        GameObject body = new GameObject();
        body.transform.position = new Vector3(x, y, 0);
        if (radius > 0)
        {
            CircleCollider2D collider = body.AddComponent<CircleCollider2D>();
            collider.radius = radius;
            // OverlapPointAll ignores a disabled collider.
            collider.enabled = colliderOn;
        }
        body.SetActive(active);
        return body;
    }

    // Points each empty serialized component field at its own GameObject's component of that type.
    private static T Wire<T>(T script) where T : Component
    {
        // Reflection on T does not return private fields declared on base classes; a field that is
        // already set keeps its value, and one with no matching component stays null.
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (typeof(Component).IsAssignableFrom(field.FieldType) && field.GetValue(script) == null)
            {
                field.SetValue(script, script.gameObject.Components.FirstOrDefault(field.FieldType.IsInstanceOfType));
            }
        }
        return script;
    }

    private static void Set(object target, string field, object value)
    {
        // The field is looked up on the runtime type, so a misspelt name makes GetField return
        // null and the call throw NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static LevelData Level(float r, float g, float b, float lightR, float lightG, float lightB)
    {
        return new LevelData { BackgroundColor = new Color(r, g, b), LightColor = new Color(lightR, lightG, lightB) };
    }

    private static PurchasableData Buy(string name, int cost, int unlockScore, bool isObject, Transform obj, bool isPlaced)
    {
        return new PurchasableData { Name = name, Cost = cost, UnlockScore = unlockScore, IsObject = isObject, Object = obj, IsPlaced = isPlaced };
    }

    /// <summary>
    /// Parsing uses the invariant culture, so 1.5 reads the same everywhere; text that is not a
    /// number throws FormatException, which Play catches.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Each channel gets two decimals and alpha is left out, so a red of 0.5 prints as 0.50.
    /// </summary>
    private static string Rgb(Color c) => Invariant($"{c.r:0.00},{c.g:0.00},{c.b:0.00}");
}
