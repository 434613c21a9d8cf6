// Does Unity's part for the game: builds each scene's objects and sets their fields as the scene files would,
// runs the frames, turns typed commands into the input and button calls a scene wires, and prints the screen.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene objects are made fresh by Build whenever the engine opens a scene, and every command and
/// the screen find their components by type among the active objects, so a command only works in a
/// scene that built the component it needs.
/// </summary>
public class Host
{
    /// <summary>
    /// One font asset is shared by both talk box templates; Screen prints each text's font name, so
    /// boxes that take this font show as king's font.
    /// </summary>
    static TMP_FontAsset kingFont = new TMP_FontAsset { name = "king's font" };
    public bool ended;
    /// <summary>
    /// realTime is set only by Main, so tests run frames back to back without sleeping; loaded is
    /// raised by Build and read by Run to learn that a scene has just opened.
    /// </summary>
    bool realTime, loaded;
    /// <summary>
    /// This is the due time of the next frame. Frame advances it by a fixed step instead of
    /// resetting it from the clock, so a late frame is followed by shorter sleeps and the pace
    /// averages 50 frames a second.
    /// </summary>
    DateTime nextFrame = DateTime.Now;

    public Host()
    {
        // Empties the engine's static object, coroutine and scene lists, so each new Host, as the
        // tests make, starts from an empty world.
        Engine.Clear();
        // Build then runs for every scene the engine opens, at the end of the frame that asked for
        // it.
        SceneManager.sceneLoaded = Build;
        Application.quitting = () => ended = true;
        // This object is made outside Build and before any scene exists, so it is the only object
        // present when the first frame runs.
        Make("SceneController", null, "SceneController").AddComponent<SceneController>();
    }

    static void Main()
    {
        var host = new Host { realTime = true };
        // Console lines are read on a background thread and queued, so frames keep running while
        // nobody types; CompleteAdding at end of input lets the loop below stop once the queue is
        // drained.
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        Console.WriteLine("commands: play, scene N, quit, click N, flip, sleeve V, dayover, lunge, death, menu, wait S, or an empty line");
        // An empty command only lets frames pass, so this prints the first scene the game loads.
        Console.WriteLine(host.Run(""));
        while (!host.ended && !lines.IsCompleted)
        {
            // With no line waiting, one idle frame runs, paced by Frame, so timers and coroutines
            // go on in real time.
            if (lines.TryTake(out string line))
                Console.WriteLine(host.Run(line));
            else
                host.Frame();
        }
    }

    // Runs one command, lets a frame pass so that it shows (two where a scene loads, so that it starts), and
    // returns the screen.
    public string Run(string command)
    {
        // An empty or blank line gives no words, FirstOrDefault yields null, and the null case
        // only lets frames pass.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "play":
                    One<StartGame>().Play();
                    break;
                case "scene":
                    One<SceneSwitcher>().Play(int.Parse(words[1]));
                    break;
                case "quit":
                    // The menu scene has a SceneSwitcher; the other scenes only have the camera's
                    // LungeDeath to quit with.
                    if (One<SceneSwitcher>() != null)
                        One<SceneSwitcher>().Quit();
                    else
                        One<LungeDeath>().quit();
                    break;
                case "click":
                    // Answers are numbered from 1 on the screen. The mouse is put on the answer's
                    // screen point and one frame passes before the press, so the hand sees the new
                    // position; with the camera at the origin, an answer at world (0, -5.5) lands
                    // at screen (960, 265).
                    GameObject answer = One<JokeDisplay>().displayedAnswers[int.Parse(words[1]) - 1];
                    Mouse.current.position.value = Camera.main.WorldToScreenPoint(answer.transform.position);
                    Frame();
                    Press(hand => hand.OnSelectJoke);
                    break;
                case "flip":
                    Press(hand => hand.OnFlipHand);
                    break;
                case "sleeve":
                    // The sleeve gets one Performed callback whose value is V, read back as a
                    // float.
                    One<SleeveController>().MoveSleeveForHint(new InputAction.CallbackContext(InputActionPhase.Performed, float.Parse(words[1])));
                    break;
                case "dayover":
                    One<LoadNextDay>().DayOver();
                    break;
                case "lunge":
                    One<SceneController>().LoadLunge();
                    break;
                case "death":
                    One<LungeDeath>().Deatth();
                    break;
                case "menu":
                    One<LungeDeath>().BacktoMenu();
                    break;
                case "wait":
                    // Time.deltaTime is a fixed 0.02, so wait 1 runs about 50 frames and wait 0.9
                    // about 45, before the usual frames that follow any command.
                    for (int i = 0; i < float.Parse(words[1]) / Time.deltaTime; i++)
                        Frame();
                    break;
                default:
                    return "unknown command: " + command;
            }
        }
        catch (Exception e) when (e is NullReferenceException || e is IndexOutOfRangeException || e is ArgumentException || e is FormatException)
        {
            return "cannot '" + command + "' here";
        }
        // A scene asked for during a frame opens only at that frame's end, and Build then sets
        // loaded, so one more frame runs to start the new scene's objects; a command that loads
        // nothing runs a single frame.
        do
        {
            loaded = false;
            Frame();
        }
        while (loaded);
        return Screen();
    }

    void Frame()
    {
        Engine.Frame();
        if (!realTime)
            return;
        nextFrame = nextFrame.AddSeconds(Time.deltaTime);
        TimeSpan left = nextFrame - DateTime.Now;
        if (left > TimeSpan.Zero)
            Thread.Sleep(left);
    }

    /// <summary>
    /// This returns the first active component of type T, or null when there is none, which Run's
    /// catch turns into a message.
    /// </summary>
    static T One<T>() => GameObject.FindObjectsOfType<T>().FirstOrDefault();

    // A button press reaches whichever hand is up at each of its phases, as the Input System sends it.
    static void Press(Func<HandMovement, Action<InputAction.CallbackContext>> action)
    {
        // Started, Performed and Canceled go out in that order, each carrying a zero float.
        foreach (InputActionPhase phase in new[] { InputActionPhase.Started, InputActionPhase.Performed, InputActionPhase.Canceled })
            action(One<HandMovement>())(new InputAction.CallbackContext(phase, 0f));
    }

    public string Screen()
    {
        var s = new StringBuilder("== " + SceneManager.GetActiveScene().name + "\n");
        foreach (MoodMeter king in GameObject.FindObjectsOfType<MoodMeter>())
        {
            float width = king.bar.GetComponent<RectTransform>().sizeDelta.x;
            // The bar shows one # per 5 units of width, padded to 20 characters: a bar 100 wide
            // gives 20 marks and one 50 wide gives 10. Math.Max keeps a negative width from
            // throwing in the string constructor.
            s.AppendLine($"mood {king.Mood:0.00} [{new string('#', Math.Max(0, (int)Math.Round(width / 5))),-20}]");
        }
        foreach (JokeDisplay display in GameObject.FindObjectsOfType<JokeDisplay>())
        {
            foreach (TextMeshProUGUI text in display.dialogueBoxes.Select(box => box.GetComponent<TextMeshProUGUI>()))
                s.AppendLine($"{(text.transform.position.x < 0 ? "left " : "right")} {text.color.a:0.00} {text.font?.name}: {text.text}");
            // Answers are listed only while the Answers object is active, so flipping to the other
            // hand hides them from the screen as well.
            if (GameObject.Find("Answers") != null)
                s.AppendLine(string.Concat(display.displayedAnswers.Select((answer, i) => $"  {i + 1}) {answer.GetComponent<Answer>().text}")));
        }
        foreach (HandMovement hand in GameObject.FindObjectsOfType<HandMovement>())
            s.AppendLine($"up: {hand.gameObject.name}, sleeve {One<SleeveController>().sleeveProgress:0.00}");
        string[] sounds = GameObject.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => $"{a.gameObject.name} x{a.pitch:0.00}").ToArray();
        if (sounds.Length > 0)
            s.AppendLine("sounds: " + string.Join(", ", sounds));
        // Only the presence of the Death key is checked, and the stub Animator keeps a key once it
        // is set.
        if (Camera.main?.GetComponent<Animator>().values.ContainsKey("Death") == true)
            s.AppendLine("The king lunges!");
        if (One<LungeDeath>()?.deathBox.activeSelf == true)
            s.AppendLine("DEATH PANEL: menu or quit");
        return s.ToString();
    }

    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        if (parent != null)
            o.transform.parent = parent.transform;
        return o;
    }

    // Sets a private serialized field, as the scene loader does.
    static void Set(object target, string field, object value)
    {
        // GetField finds only non-public instance fields reachable from the runtime type; a name
        // it cannot find gives null and a NullReferenceException on this line.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    void Build(Scene scene)
    {
        // Tells Run that a scene has just opened, so it runs one more frame.
        loaded = true;
        if (scene.name == "main menu")
        {
            GameObject menu = Make("Menu");
            menu.AddComponent<StartGame>();
            menu.AddComponent<SceneSwitcher>();
            return;
        }
        // Every scene but the menu gets a camera with an Animator and a hidden death panel with
        // its own sound; the Lunge scene gets nothing more.
        GameObject camera = Make("Main Camera", null, "MainCamera");
        camera.AddComponent<Camera>();
        Animator cameraAni = camera.AddComponent<Animator>();
        GameObject panel = Make("Death panel", camera);
        panel.AddComponent<AudioSource>();
        panel.SetActive(false);
        camera.AddComponent<LungeDeath>().deathBox = panel;
        if (scene.name == "Lunge")
            return;

        GameObject music = Make("Music");
        music.AddComponent<AudioSource>().Play();
        GameObject king = Make("King", null, "King");
        MoodMeter mood = king.AddComponent<MoodMeter>();
        king.AddComponent<Animator>();
        king.AddComponent<AudioSource>();
        // The tests pick these clips by index in this order: Groan 0, Cheer 1, Chuckle 2, Laugh 3.
        mood.clips = new[] { "Groan", "Cheer", "Chuckle", "Laugh" }.Select(clip => Make(clip, king).AddComponent<AudioSource>()).ToList();
        mood.BarHolder = Make("BarHolder", king);
        // The holder is 100 wide, and the tests expect the bar to be 100 times the mood, so a full
        // mood fills it.
        mood.BarHolder.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 10);
        mood.bar = Make("Bar", mood.BarHolder);
        mood.bar.AddComponent<RectTransform>();
        mood.Mood = 1;
        mood.BaseMoodLoss = 0.004f;
        mood.TimeSinceLastJokeScaler = 1000000;
        mood.CameraAni = cameraAni;
        Set(mood, "Background", music.AddComponent<SoundSpeedBasedOnAnger>());

        GameObject answers = Make("Answers");
        GameObject prefabs = Make("Prefabs");
        // Templates sit under an inactive holder, so FindObjectsOfType and the frames skip them;
        // Instantiate detaches each copy from its parent, so the copies do show.
        prefabs.SetActive(false);
        JokeDisplay display = Make("JokeDisplay").AddComponent<JokeDisplay>();
        // Each day reads its jokes from a file named after the scene beside the program, for
        // instance Jokes/Day1.json; a missing file throws out of the frame.
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Jokes", scene.name + ".json"));
        // IncludeFields lets the serializer fill Joke's public fields as well as its properties.
        display.jokes = JsonSerializer.Deserialize<Joke[]>(json, new JsonSerializerOptions { IncludeFields = true });
        Set(display, "textBoxPrefab", Box<TalkBox>("Talk box", prefabs));
        Set(display, "answerPrefab", Box<Answer>("Answer", prefabs));

        GameObject hand = Make("Hand"), otherHand = Make("Other hand");
        // Each hand is wired to the answers, the mood and its partner, so either one can hand over
        // to the other.
        foreach (var (one, other) in new[] { (hand, otherHand), (otherHand, hand) })
        {
            one.AddComponent<AudioSource>();
            HandMovement movement = one.AddComponent<HandMovement>();
            Set(movement, "answers", answers);
            Set(movement, "_kingsMood", mood);
            Set(movement, "_otherHand", other);
        }
        // Only Hand starts up; Other hand stays hidden until a flip.
        otherHand.SetActive(false);
        GameObject sleeve = Make("Sleeve", null, "Sleeve");
        Set(sleeve.AddComponent<SleeveController>(), "sr", sleeve.AddComponent<SpriteRenderer>());
        Make("Day over").AddComponent<LoadNextDay>();
    }

    static GameObject Box<T>(string name, GameObject holder) where T : TalkBox, new()
    {
        // Answer templates carry the Answer tag; talk boxes stay untagged.
        GameObject box = Make(name, holder, typeof(T) == typeof(Answer) ? "Answer" : "Untagged");
        TalkBox talk = box.AddComponent<T>();
        Set(talk, "textBox", box.AddComponent<RectTransform>());
        Set(talk, "textBoxText", box.AddComponent<TextMeshProUGUI>());
        Set(talk, "background", box.AddComponent<SpriteRenderer>());
        // The collider keeps a zero size, so a point hits it only within the overlap radius of its
        // centre.
        box.AddComponent<BoxCollider2D>();
        talk.kingFont = kingFont;
        return box;
    }
}
