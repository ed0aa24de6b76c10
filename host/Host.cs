using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays Unity's part for the game's scripts: it opens _Menu, takes one typed line at a time as
/// the player's input, runs the frames and tells what the screen shows, as text.
/// </summary>
public static class Host
{
    static int sounds, messages, urls, interstitials, errors, received;
    static SecondUser secondUser;

    public static void Start()
    {
        Scenes.Register();
        sounds = errors = received = 0;
        secondUser = new GameObject("SecondUser").AddComponent<SecondUser>();
        Object.DontDestroyOnLoad(secondUser);
        SceneManager.LoadScene("_Menu");
        EngineLoop.Frame();
    }

    /// <summary>
    /// One line of input, then what the screen shows:
    /// "object method [argument]" sends the message to the named object as a button, slider or
    /// text field would (a method, or else a field or property to set);
    /// "tap N" taps board square N (0 = a8 … 63 = h1); "key Escape" presses the back key for one
    /// frame; "wait S" runs S seconds of game time.
    /// </summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string problem = null;
        switch (words[0])
        {
            case "tap":
                Tap(int.Parse(words[1]));
                break;
            case "key":
                EngineLoop.PressKey(Enum.Parse<KeyCode>(words[1]));
                EngineLoop.Frame();
                break;
            case "wait":
                EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            default:
                problem = words.Length < 2 ? "say: object method [argument]" : Send(words[0], words[1], words.Length > 2 ? words[2] : null);
                EngineLoop.Frame();
                break;
        }
        return (problem == null ? "" : problem + "\n") + Screen();
    }

    static void Tap(int square)
    {
        PieceMover mover = ChessMap3D.instance.squaresObj[square].GetComponent<PieceMover>();
        EngineLoop.Send(mover, "OnMouseDown");
        EngineLoop.Send(mover, "OnMouseUp");
        EngineLoop.Frame();
    }

    static string Send(string objectName, string member, string argument)
    {
        GameObject target = GameObject.Find(objectName);
        if (target == null) return "no object " + objectName + " on the screen";
        int parameters = argument == null ? 0 : 1;
        foreach (Component c in target.GetComponents<Component>())
        {
            MethodInfo method = c.GetType().GetMethods().FirstOrDefault(m => m.Name == member && m.GetParameters().Length == parameters);
            if (method != null)
            {
                object[] args = parameters == 0 ? new object[0] : new[] { Value(argument, method.GetParameters()[0].ParameterType) };
                EngineLoop.Send(c, member, args);
                return null;
            }
            PropertyInfo property = c.GetType().GetProperty(member);
            FieldInfo field = c.GetType().GetField(member);
            if (argument != null && (property?.CanWrite == true || field != null))
            {
                try
                {
                    if (property != null) property.SetValue(c, Value(argument, property.PropertyType));
                    else field.SetValue(c, Value(argument, field.FieldType));
                }
                catch (TargetInvocationException e)
                {
                    EngineLoop.Errors.Add(e.InnerException);
                }
                return null;
            }
        }
        return objectName + " has no " + member;
    }

    static object Value(string text, Type type) => Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

    /// <summary>
    /// What the screen shows: the scene, the board with a letter for the model on each square
    /// (white upper case), the capture tables, the panels shown, the labels and sprites, the puzzle
    /// list, the device's pop-ups and ads, and the sounds and errors since the last screen.
    /// </summary>
    public static string Screen()
    {
        var text = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        ChessMap3D board = ChessMap3D.instance;
        if (board != null && board.squaresObj != null)
        {
            for (int rank = 0; rank < 8; rank++)
            {
                text.Append("  " + (8 - rank) + " ");
                for (int file = 0; file < 8; file++)
                {
                    Transform square = board.squaresObj[rank * 8 + file];
                    text.Append(square.childCount > 0 ? square.GetChild(0).name[0] : '.').Append(file < 7 ? " " : "\n");
                }
            }
            text.Append("    a b c d e f g h\n");
            text.Append("table 1: " + Table(board.p1TablePiece) + "\ntable 2: " + Table(board.p2TablePiece) + "\n");
            Line(text, "markers", new[] { "HF from", "HT to", "HR check", "CE lifted" }
                .Select(m => m.Split(' ')).Select(m => (name: m[1], square: Square(board, GameObject.Find(m[0]))))
                .Where(m => m.square != null).Select(m => m.name + " " + m.square));
        }
        Line(text, "panels", Object.FindObjectsOfType<UIWidget>()
            .Where(w => w.GetType() == typeof(UIWidget) && w.name.Contains("Panel") && w.alpha > 0 && w.transform.localScale.x > 0)
            .Select(w => w.name));
        Line(text, "labels", Object.FindObjectsOfType<UILabel>()
            .Where(l => l.transform.parent == null || l.transform.parent.GetComponent<ScrollItem>() == null)
            .Select(l => l.name + " \"" + l.text + "\""));
        Line(text, "sprites", Object.FindObjectsOfType<UI2DSprite>().Where(s => s.sprite2D != null).Select(s => s.name + " " + s.sprite2D.name));
        foreach (ScrollItem item in Object.FindObjectsOfType<ScrollItem>())
        {
            text.Append("puzzle " + item.lbIndex.text + ": mate in " + item.lbMove.text + " "
                + new string('*', item.starRating.Count(s => s.color.r > 0)).PadRight(item.starRating.Length, '.')
                + (item.lbStatusSolved.activeSelf ? " solved" : "") + "\n");
        }
        Line(text, "shown", new[] { MNP.preloader == null ? null : "preloader " + MNP.preloader, MobileAds.instance.bannerShown ? "banner" : null }
            .Concat(Enumerable.Repeat("interstitial", MobileAds.instance.interstitials - interstitials))
            .Concat(MobileNativeMessage.shown.Skip(messages).Select(m => "message " + m))
            .Concat(Application.openedURLs.Skip(urls).Select(u => "opened " + u))
            .Where(s => s != null));
        interstitials = MobileAds.instance.interstitials;
        messages = MobileNativeMessage.shown.Count;
        urls = Application.openedURLs.Count;
        if (SoundManager.instance != null)
        {
            var played = SoundManager.instance.source.played;
            Line(text, "sounds", played.Skip(sounds).Select(clip => clip.name));
            sounds = played.Count;
        }
        Line(text, "second user got", secondUser.received.Skip(received));
        received = secondUser.received.Count;
        Line(text, "error", EngineLoop.Errors.Skip(errors).Select(e => e.GetType().Name + ": " + e.Message));
        errors = EngineLoop.Errors.Count;
        return text.ToString();
    }

    /// <summary>
    /// The square a marker stands over, or null while it is parked off the board.
    /// </summary>
    static string Square(ChessMap3D board, GameObject marker)
    {
        if (marker == null) return null;
        Vector3 at = marker.transform.position;
        int index = Array.FindIndex(board.squaresObj, s => s.position.x == at.x && s.position.z == at.z);
        return index < 0 ? null : ((Squares)index).ToString();
    }

    static string Table(GameObject[] slots)
    {
        return string.Join(" ", slots.Where(s => s.transform.childCount > 0).Select(s => s.transform.GetChild(0).name[0]));
    }

    static void Line(StringBuilder text, string title, System.Collections.Generic.IEnumerable<string> items)
    {
        string joined = string.Join(", ", items);
        if (joined != "") text.Append(title + ": " + joined + "\n");
    }
}
