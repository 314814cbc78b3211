// The start, doing the host's part: it builds the two scenes as the Unity scenes would hold them,
// with blank placeholder art, loads the menu and plays the commands typed one a line.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Program.submenus is static and keeps its entries across every Start, and MainMenuScene
/// overwrites them by name each time the menu scene is built.
/// </summary>
public static class Program
{
    const string Help = "commands: play | open Controls | back Controls | open Credits | back Credits | move X Y | "
        + "tickle | release | wait S | look | restart | quit";

    /// <summary>
    /// Execute looks up the second word of "open" and "back" here. An unknown name gives null, and
    /// the command then falls through to the help line.
    /// </summary>
    static readonly Dictionary<string, GameObject> submenus = new();

    public static void Main(string[] args)
    {
        // A first argument that is not an integer makes int.Parse throw. With no argument, the
        // seed stays null and Random keeps its unseeded generator.
        Start(args.Length > 0 ? int.Parse(args[0]) : null);
        // The loop ends at end of input or at a line that is "quit" once trimmed. So "quit" never
        // reaches Execute, although Help lists it.
        for (string line; (line = System.Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            Execute(line);
        }
    }

    /// <summary>Registers the scenes in build order and loads the main menu.</summary>
    public static void Start(int? seed)
    {
        // The invariant culture makes float.TryParse in Execute read "0.5" with a dot. It also
        // makes the {0.00} formats print dots, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (seed != null)
        {
            Random.InitState(seed.Value);
        }
        // Start is called again and again by the tests. Clearing first keeps exactly two scenes,
        // so build index 0 is the menu and 1 the classroom.
        Engine.scenes.Clear();
        Engine.scenes.AddRange([MainMenuScene, ClassroomScene]);
        SceneManager.LoadScene(0);
    }

    public static void Execute(string line)
    {
        // Empty entries are dropped, so "move  0   -1" still gives three words. An empty line
        // gives none, FirstOrDefault yields null, and the switch prints the help.
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // Each word after the first becomes a float or NaN. For example, "move a 1" gives [NaN,
        // 1], and the move guard rejects it because NaN plus anything is NaN.
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, out float n) ? n : float.NaN).ToArray();
        MainMenu menu = Object.FindObjectOfType<MainMenu>();
        // A submenu is looked up only when there are exactly two words, so "open Credits now"
        // prints the help.
        GameObject submenu = words.Length == 2 ? submenus.GetValueOrDefault(words[1]) : null;
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        // Each case's when-guard needs the object it drives. A command typed in the wrong scene,
        // such as "tickle" on the menu, falls to the default and prints Help.
        switch (words.FirstOrDefault())
        {
            case "play" when menu != null:
                menu.Play();
                break;
            case "open" when menu != null && submenu != null:
                menu.Open(submenu);
                break;
            case "back" when menu != null && submenu != null:
                menu.Back(submenu);
                break;
            case "move" when player != null && numbers.Length == 2 && !float.IsNaN(numbers[0] + numbers[1]):
                Vector2 direction = new Vector2(numbers[0], numbers[1]);
                // A zero vector is sent as not performed, which CallbackContext reports as
                // canceled. Any other vector is performed with that value: "move 0 -1" hands the
                // player (0, -1).
                player.Move(new InputAction.CallbackContext(direction != default, direction));
                break;
            case "tickle" when player != null:
                player.Tickle(new InputAction.CallbackContext(true, default));
                break;
            case "release" when player != null:
                player.Tickle(new InputAction.CallbackContext(false, default));
                break;
            // Negative or non-numeric waits print the help. "wait 0" passes the guard but runs no
            // frame, because Run rounds 0 / 0.02 to zero frames.
            case "wait" when numbers.Length == 1 && numbers[0] >= 0:
                Engine.Run(numbers[0]);
                break;
            case "look" when player != null:
                Look(player);
                break;
            case "restart" when player != null:
                // The guard checks for a player, which stands for the classroom being loaded. The
                // GameManager is then taken to be there too.
                Object.FindObjectOfType<GameManager>().Restart();
                break;
            default:
                Engine.output.WriteLine(Help);
                break;
        }
    }

    static void Look(PlayerController player)
    {
        MusicManager music = Object.FindObjectOfType<MusicManager>();
        Engine.output.WriteLine($"time {Engine.time:0.00}: player at {At(player)}, {(player.inPlace ? "in" : "out of")} its seat");
        foreach (Student student in Object.FindObjectsOfType<Student>())
        {
            // The slider sits on the student's child meter object, not on the student itself.
            // GetComponentInChildren reaches it through the Transform parent set in New.
            Engine.output.WriteLine($"{student.gameObject.name} at {At(student)}, meter "
                + student.GetComponentInChildren<Slider>().value + (student.isLaughing ? ", laughing" : ""));
        }
        Engine.output.WriteLine($"teacher {(Object.FindObjectOfType<Teacher>().isLooking ? "looks" : "does not look")}; "
            + $"music calm {music.calm.volume:0.00}, tense {music.tense.volume:0.00}");
    }

    /// <summary>
    /// Only x and y are printed, to two decimals, since the scenes place everything at z = 0.
    /// </summary>
    static string At(Component part) => $"({part.transform.position.x:0.00}, {part.transform.position.y:0.00})";

    static void MainMenuScene()
    {
        // Only the object named MainPanel is created for the menu's mainMenu field. The submenus
        // below are separate root objects with no parent.
        New<MainMenu>("MainMenu").mainMenu = new GameObject("MainPanel");
        foreach (string name in new[] { "Controls", "Credits" })
        {
            submenus[name] = new GameObject(name);
            // SetActive(false) here prints a "hidden" line for each submenu while the scene is
            // being built.
            submenus[name].SetActive(false);
        }
    }

    // Created in this order so that GameManager's Start runs first; the seat and the player are at (0, 0).
    static void ClassroomScene()
    {
        GameManager game = New<GameManager>("GameManager");
        game.timerText = New<TextMeshProUGUI>("Timer");
        game.finalTimerText = New<TextMeshProUGUI>("FinalTime");
        game.UIanim = New<Animator>("EndScreen");
        game.endAudio = New<AudioSource>("EndSound");
        game.winClip = Blank<AudioClip>("win");
        game.loseClip = Blank<AudioClip>("lose");
        game.teachingAudio = New<AudioSource>("TeachingVoice");

        MusicManager music = New<MusicManager>("MusicManager");
        music.calm = Music("CalmMusic", 0.8f);
        // Calm starts at 0.8 and tense at 0. The music tests expect these volumes again once the
        // player is back in the seat.
        music.tense = Music("TenseMusic", 0f);

        // The seat has a collider but no Rigidbody2D. It therefore gets trigger messages only when
        // paired with the player, who has one.
        New<Collider2D>("Seat").gameObject.tag = "Seat";
        GameObject player = New<PlayerController>("Player").gameObject;
        // The Rigidbody2D is what Physics moves by velocity. It is also what lets the player's
        // collider pair with the seat and the students, none of which have a body.
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        player.AddComponent<Collider2D>();

        Teacher teacher = New<Teacher>("Teacher");
        // The teacher gets no collider, so its position at (0, 8) takes no part in the trigger
        // checks.
        teacher.transform.position = new Vector2(0, 8);
        teacher.gameObject.AddComponent<Animator>();
        teacher.warningAnim = New<Animator>("Warning");
        teacher.warningAudio = teacher.warningAnim.gameObject.AddComponent<AudioSource>();
        teacher.warningAudio.clip = Blank<AudioClip>("warning");
        teacher.teachingAudio = game.teachingAudio;
        teacher.clips = [Blank<AudioClip>("lesson1"), Blank<AudioClip>("lesson2"), Blank<AudioClip>("lesson3")];

        // Left desks are at x = -3 and right desks at x = 3, each with y 0, 3 and 6. Every student
        // holds both arrays, and isRight chooses between them.
        Transform[] left = Desks(-3), right = Desks(3);
        for (int i = 1; i <= 4; i++)
        {
            Student student = New<Student>("Student" + i);
            student.gameObject.tag = "Student";
            // Students 2 and 4 go right and students 1 and 3 go left, so each side has two
            // students for three desks.
            student.isRight = i % 2 == 0;
            student.leftPositions = left;
            student.rightPositions = right;
            student.sprites = [Blank<Sprite>("kid-a"), Blank<Sprite>("kid-b"), Blank<Sprite>("kid-c")];
            student.laughs = [Blank<AudioClip>("giggle"), Blank<AudioClip>("laugh")];
            // The meter object is parented to the student. Its Slider is found from the student
            // with GetComponentInChildren, as Look and the tests do.
            student.meterAnim = New<Animator>("Meter" + i, student.transform);
            student.meterAnim.gameObject.AddComponent<Slider>();
            student.gameObject.AddComponent<SpriteRenderer>();
            student.gameObject.AddComponent<AudioSource>();
            student.gameObject.AddComponent<Collider2D>();
        }
    }

    // Three desks in a column, 3 units apart, beside the seat
    static Transform[] Desks(float x) => new[] { 0f, 3f, 6f }.Select(y =>
    {
        Transform desk = new GameObject("Desk").transform;
        desk.position = new Vector2(x, y);
        return desk;
    }).ToArray();

    static AudioSource Music(string name, float volume)
    {
        AudioSource source = New<AudioSource>(name);
        source.clip = Blank<AudioClip>(name);
        source.volume = volume;
        // Both tracks start playing when the scene is built, so only their volumes decide which
        // one is heard.
        source.Play();
        return source;
    }

    /// <summary>
    /// The parent is set before the component is added. Any MonoBehaviour is queued for Start in
    /// AddComponent, so the queue follows creation order.
    /// </summary>
    static T New<T>(string name, Transform parent = null) where T : Component, new()
    {
        GameObject obj = new GameObject(name);
        obj.transform.parent = parent;
        return obj.AddComponent<T>();
    }

    /// <summary>
    /// Only the name is set. That name is what the log lines print for clips and sprites, such as
    /// "plays once win" or "sprite kid-a".
    /// </summary>
    static T Blank<T>(string name) where T : Object, new() => new T { name = name };
}
