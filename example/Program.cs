// The start: registers the scenes, loads scene 0 and runs the user's typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public static void Main()
    {
        Start();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
    }

    /// <summary>
    /// Registers the scenes and loads the menu, as the engine does at launch.
    /// </summary>
    public static void Start()
    {
        Engine.RegisterScene(0, "Menu", MenuScene.Build);
        Engine.RegisterScene(1, "Game", GameScene.Build);
        Engine.RegisterScene(2, "Editor", EditorScene.Build);
        SceneManager.LoadScene(0);
        Engine.Step();
        Engine.Step();
    }

    public static void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        switch (words[0])
        {
            case "wait":
                Engine.Run(Number(words[1]));
                break;
            case "click":
                Engine.SetMousePosition(ToScreen(Number(words[1]), Number(words[2])));
                Engine.SetMouseButton(true);
                Engine.Step();
                Engine.SetMouseButton(false);
                Engine.Step();
                break;
            case "press":
                Press(string.Join(" ", words.Skip(1)));
                break;
            case "drag":
                Drag(words[1], Number(words[2]), Number(words[3]));
                break;
            case "swipe":
                Vector3 from = ToScreen(Number(words[1]), Number(words[2]));
                Engine.SetMousePosition(from);
                Engine.SetMouseButton(true);
                Engine.Step();
                Glide(from, ToScreen(Number(words[3]), Number(words[4])));
                Engine.SetMouseButton(false);
                Engine.Step();
                break;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1], true), words.Length > 2 && words[2] == "shift");
                Engine.Step();
                // What the key opened starts in the next frame.
                Engine.Step();
                break;
            case "buildmode":
                GameScene.DragMode = words[1] == "drag";
                break;
            case "scene":
                int level = words.Length > 2 ? int.Parse(words[2]) : 0;
                GameController.SelectedLevel = level > 0 ? level : GameController.SelectedLevel;
                EditorScene.Level = level;
                if (int.TryParse(words[1], out int index))
                {
                    SceneManager.LoadScene(index);
                }
                else
                {
                    SceneManager.LoadScene(words[1]);
                }
                // The load, the scene's first frame and what that frame opened.
                Engine.Step();
                Engine.Step();
                Engine.Step();
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    public static void Show()
    {
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine(text.gameObject.name + ": " + text.text.Replace("\n", " "));
        }
        // Animations stand for art the renderer would show (the win screen's stars, the tutorial hand).
        foreach (Animator animator in UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.calls.Any(c => c.StartsWith("Play "))))
        {
            Console.WriteLine(animator.transform.parent?.name + "/" + animator.name + ": " + animator.calls.Last(c => c.StartsWith("Play ")));
        }
        FieldInfo health = typeof(EnemyController).GetField("_health", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (EnemyController enemy in UnityEngine.Object.FindObjectsOfType<EnemyController>())
        {
            Console.WriteLine("enemy " + enemy.name + " at " + (Vector2)enemy.transform.position + " health " + health.GetValue(enemy));
        }
        foreach (TowerController tower in UnityEngine.Object.FindObjectsOfType<TowerController>())
        {
            Console.WriteLine("tower " + tower.GetTowerType() + " " + tower.GetLevel() + " at " + (Vector2)tower.transform.position);
        }
        foreach (DropItem crystal in UnityEngine.Object.FindObjectsOfType<DropItem>())
        {
            Console.WriteLine("crystal at " + (Vector2)crystal.transform.position);
        }
        foreach (Cloud cloud in UnityEngine.Object.FindObjectsOfType<Cloud>())
        {
            Console.WriteLine("cloud at " + (Vector2)cloud.transform.position);
        }
        AudioSource music = UnityEngine.Object.FindObjectOfType<MusicPlayer>()?.GetComponent<AudioSource>();
        if (music != null && music.isPlaying)
        {
            Console.WriteLine("music " + music.clip.name);
        }
        Console.WriteLine("timeScale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
        Console.WriteLine("camera " + (Vector2)Camera.main.transform.position);
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The active UI button whose object name, or label, is the given name.
    /// </summary>
    public static Button FindButton(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name)
            ?? UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.GetComponentInChildren<Text>() != null && b.GetComponentInChildren<Text>().text == name);
    }

    static void Press(string name)
    {
        Button button = FindButton(name);
        if (button == null)
        {
            Console.WriteLine("no button " + name);
        }
        else if (!button.interactable)
        {
            Console.WriteLine("not interactable: " + name);
        }
        else
        {
            button.onClick.Invoke();
            Engine.Step();
            // The press loaded a scene (its button is gone): run the new scene's first frame, as
            // `scene` does, so a click that follows lands on the shown scene.
            if (!button)
            {
                Engine.Step();
            }
        }
    }

    /// <summary>
    /// Presses a UI drag control (the pointer over the UI) and moves the finger to the world point
    /// over the field as a finger would: it stays on the screen and, while the camera scrolls at the
    /// screen's edges, follows the point until it rests under the finger; then releases there.
    /// </summary>
    static void Drag(string name, float x, float y)
    {
        GameObject control = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        if (control == null)
        {
            Console.WriteLine("no control " + name);
            return;
        }
        Vector3 start = new Vector3(Screen.width / 2f, 40, 0);
        Engine.SetMousePosition(start);
        Engine.PointerOverUI = true;
        Engine.SetMouseButton(true);
        var data = new PointerEventData(EventSystem.current) { position = start };
        foreach (var handler in control.GetComponents<IPointerDownHandler>())
        {
            handler.OnPointerDown(data);
        }
        Engine.Step();
        Engine.PointerOverUI = false;
        // The finger lifts the button out of the bottom panel onto the field, then goes for the point.
        MoveFinger(control, data, () => new Vector3(start.x, Screen.height / 2f, 0));
        MoveFinger(control, data, () => OnScreen(x, y));
        Engine.SetMouseButton(false);
        foreach (var handler in control.GetComponents<IPointerUpHandler>())
        {
            handler.OnPointerUp(data);
        }
        Engine.Step();
    }

    /// <summary>
    /// Moves the finger dragging the control to the aim, a frame at a time, until it rests there and
    /// the camera no longer scrolls.
    /// </summary>
    static void MoveFinger(GameObject control, PointerEventData data, Func<Vector3> aim)
    {
        Vector3 camera;
        do
        {
            camera = Camera.main.transform.position;
            Vector3 move = aim() - Input.mousePosition;
            Engine.SetMousePosition(Input.mousePosition + (move.magnitude > 200 ? move.normalized * 200 : move));
            data.position = Input.mousePosition;
            foreach (var handler in control.GetComponents<IDragHandler>())
            {
                handler.OnDrag(data);
            }
            Engine.Step();
        }
        while (Input.mousePosition != aim() || Camera.main.transform.position != camera);
    }

    /// <summary>
    /// The screen point of the world point, kept on the screen.
    /// </summary>
    static Vector3 OnScreen(float x, float y)
    {
        Vector3 point = ToScreen(x, y);
        return new Vector3(Math.Clamp(point.x, 0, Screen.width), Math.Clamp(point.y, 0, Screen.height), 0);
    }

    /// <summary>
    /// Moves the pointer in a few frames from one screen point to another.
    /// </summary>
    static void Glide(Vector3 from, Vector3 to)
    {
        const int steps = 5;
        for (int i = 1; i <= steps; i++)
        {
            Engine.SetMousePosition(from + (to - from) * ((float)i / steps));
            Engine.Step();
        }
    }

    static Vector3 ToScreen(float x, float y)
    {
        return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
