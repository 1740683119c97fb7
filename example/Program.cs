// The start: registers the two scenes as objects holding the game's components, loads scene 0,
// runs frames and turns each typed line into a user action. It decides no game rule.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Scenes are registered before scene 0 loads. Two seconds of frames let startup finish before
    /// the first command, and three frames after each command let its effects show before the next
    /// line is read.
    /// </summary>
    static void Main()
    {
        Engine.RegisterScene(0, "Menu", Scenes.Menu);
        Engine.RegisterScene(1, "Match", Scenes.Match);
        SceneManager.LoadScene(0);
        Engine.RunSeconds(2f);
        Console.WriteLine("ready: tap <Component|object> <Method> [args], type <Component|object> <text>, pointer down|drag|up <x> <y> [object], rival <name> [from <lobby>] | rival <key> <value>, "
            + "token <t>, push <json>, visible <object>, online, offline, camera allow|deny, rotate, pause, resume, wait <seconds>, screen, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so repeated spaces do not shift word positions; a line
            // starting with # is skipped.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            if (w[0] == "quit") break;
            // A failing command prints its message after ! and the loop goes on. An error thrown
            // inside a reflected call arrives wrapped, so the inner one is shown.
            try { Do(w); } catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
            Engine.Run(3);
        }
        Engine.Shutdown();
    }

    static void Do(string[] w)
    {
        switch (w[0])
        {
            case "wait": Engine.RunSeconds(float.Parse(w[1])); break;
            case "screen": Print(); break;
            case "rival":
                // A name alone, or a name with a from clause, adds a player. Any other form sets
                // key w[1] on the last added player to the rest of the line, so rival level 3 2
                // stores "3 2".
                if (w.Length == 2 || w[2] == "from") rival = Photon.Pun.PhotonNetwork.SimulatePlayerEntered(w[1], w.Length > 3 ? w[3] : null);
                else rival.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { w[1], string.Join(" ", w.Skip(2)) } });
                break;
            case "pause": Engine.SendApplicationPause(true); break;
            case "resume": Engine.SendApplicationPause(false); break;
            case "tap": Tap(Find(w[1]), w[2], w.Skip(3).ToArray()); break;
            case "type":
                object o = Find(w[1]);
                // Find returns either a component or an object; either way the InputField is
                // looked up on that same object.
                var field = (o as Component ?? ((GameObject)o).transform).GetComponent<InputField>();
                field.text = string.Join(" ", w.Skip(2));
                field.onValueChanged.Invoke(field.text);
                field.onEndEdit.Invoke(field.text);
                break;
            // The optional fifth word names the object under the pointer; without it a press
            // reaches no handler.
            case "pointer": Pointer(w[1], new Vector2(float.Parse(w[2]), float.Parse(w[3])), w.Length > 4 ? GameObject.Find(w[4]) : null); break;
            // The device and the OS: a push token or message, a renderer coming into view, the network, the camera permission, the device turned.
            case "token": Firebase.Messaging.FirebaseMessaging.RaiseTokenReceived(w[1]); break;
            case "push": Firebase.Messaging.FirebaseMessaging.RaiseMessageReceived(new Dictionary<string, string> { { "data", string.Join(" ", w.Skip(1)) } }); break;
            case "visible":
                // OnBecameVisible is called by reflection, private ones included, on each
                // component that has it; the others are passed over.
                foreach (var m in GameObject.Find(w[1]).GetComponents<MonoBehaviour>())
                    m.GetType().GetMethod("OnBecameVisible", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(m, null);
                break;
            case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
            case "offline": Application.internetReachability = NetworkReachability.NotReachable; break;
            case "camera": NativeCamera.answer = w[1] == "allow" ? NativeCamera.Permission.Granted : NativeCamera.Permission.Denied; break;
            case "rotate": (Screen.width, Screen.height) = (Screen.height, Screen.width); break;
            default: Console.WriteLine("? " + w[0]); break;
        }
    }

    // One touch as the EventSystem delivers it: each event goes to the nearest object up from the
    // touched one that handles it; a drag begins on the first move after the press.
    static PointerEventData touch;
    /// <summary>
    /// The last player added by a rival command; later property commands go to it.
    /// </summary>
    static Photon.Realtime.Player rival;

    static void Pointer(string phase, Vector2 at, GameObject over)
    {
        Input.mousePosition = at;
        // Only down makes new event data, so a drag or up uses the touch of the last down, and
        // dragging starts false again.
        if (phase == "down") touch = new PointerEventData(EventSystem.current) { position = at, pressPosition = at };
        // Delta is taken before the position moves: down 100 200 then drag 130 200 gives (30, 0).
        touch.delta = at - touch.position;
        touch.position = at;
        touch.pointerCurrentRaycast.gameObject = over;
        if (phase == "down")
        {
            // The pressed object is kept, and drag, end drag and up go to it rather than to the
            // object now under the pointer.
            touch.pointerPressRaycast.gameObject = over;
            Send<IPointerDownHandler>(over, h => h.OnPointerDown(touch));
        }
        else if (phase == "drag")
        {
            if (!touch.dragging) Send<IBeginDragHandler>(touch.pointerPressRaycast.gameObject, h => h.OnBeginDrag(touch));
            touch.dragging = true;
            Send<IDragHandler>(touch.pointerPressRaycast.gameObject, h => h.OnDrag(touch));
        }
        else
        {
            Send<IPointerUpHandler>(touch.pointerPressRaycast.gameObject, h => h.OnPointerUp(touch));
            // A release after a drag ends the drag; otherwise a click is sent only when the
            // pointer is released over the pressed object.
            if (touch.dragging) Send<IEndDragHandler>(touch.pointerPressRaycast.gameObject, h => h.OnEndDrag(touch));
            else if (over == touch.pointerPressRaycast.gameObject) Send<IPointerClickHandler>(over, h => h.OnPointerClick(touch));
        }
    }

    /// <summary>
    /// Climbs from the target toward the root. The first level holding any active, enabled T
    /// handler calls each of them and stops the climb. A null target sends nothing.
    /// </summary>
    static void Send<T>(GameObject target, Action<T> call)
    {
        for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
        {
            T[] handlers = t.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled).OfType<T>().ToArray();
            foreach (T h in handlers) call(h);
            if (handlers.Length > 0) return;
        }
    }

    // The active component of that type, else the object of that name (a button may call SetActive on a hidden one).
    static object Find(string name)
    {
        // Component types are matched by short name on active objects first, and the first in
        // AllObjects order wins. Object names, inactive ones too, come second, and no match
        // throws.
        return (object)Engine.AllObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Component>()).FirstOrDefault(c => c.GetType().Name == name)
            ?? Engine.AllObjects.FirstOrDefault(o => o.name == name) ?? throw new Exception("no " + name);
    }

    static void Tap(object target, string name, string[] args)
    {
        // Takes the first method of that name whose required parameters fit the words given, so
        // Foo(int a, string b = "x") takes one or two words.
        var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .First(x => x.Name == name && x.GetParameters().Count(q => !q.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
        var p = m.GetParameters();
        // Parameters left unfilled take their declared default, else null.
        object[] values = p.Select(q => q.HasDefaultValue ? q.DefaultValue : null).ToArray();
        for (int i = 0; i < args.Length; i++)
        {
            Type t = p[i].ParameterType;
            // Two quote marks give an empty string, which a split word cannot be. Other words
            // become enum names, scene objects, components on them, or values parsed alike in
            // every locale.
            if (args[i] == "\"\"") values[i] = "";
            else if (t.IsEnum) values[i] = Enum.Parse(t, args[i]);
            else if (t == typeof(GameObject)) values[i] = GameObject.Find(args[i]);
            else if (typeof(Component).IsAssignableFrom(t)) values[i] = GameObject.Find(args[i]).GetComponent(t);
            else values[i] = Convert.ChangeType(args[i], t, System.Globalization.CultureInfo.InvariantCulture);
        }
        var r = m.Invoke(target, values);
        // A returned IEnumerator is started as a coroutine on the target, so its work runs over
        // the next frames.
        if (r is System.Collections.IEnumerator e) ((MonoBehaviour)target).StartCoroutine(e);
    }

    static void Print()
    {
        foreach (var o in Engine.AllObjects.Where(o => o.activeInHierarchy && o.transform.parent == null)) Print(o.transform, 0);
    }

    static void Print(Transform t, int depth)
    {
        // An inactive object hides its whole subtree from the listing.
        if (!t.gameObject.activeSelf) return;
        var text = t.GetComponent<Text>();
        var image = t.GetComponent<Image>();
        string shown = text != null ? text.text : t.GetComponent<TextMesh>()?.text;
        string what = !string.IsNullOrEmpty(shown) ? " \"" + shown + "\"" : "";
        // Where a touch reaches it: objects under a pointer handler show their screen point.
        for (Transform p = t; p != null; p = p.parent)
        {
            if (!p.GetComponents<MonoBehaviour>().Any(m => m is IEventSystemHandler)) continue;
            // The printed position is this object's own, rounded with halves to even (2.5 prints
            // 2), plus its z turn when that is not zero.
            what += " @" + Math.Round(t.position.x) + "," + Math.Round(t.position.y) + (t.localEulerAngles.z != 0 ? " turned " + t.localEulerAngles.z : "");
            break;
        }
        if (image != null && image.sprite != null) what += " [" + image.sprite.name + "]";
        if (image != null && !image.enabled) what += " (image off)";
        var names = t.GetComponents<MonoBehaviour>().Select(c => c.GetType().Name).Where(n => n != "Text" && n != "Image").ToArray();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (names.Length > 0 ? " (" + string.Join(", ", names) + ")" : "") + what);
        foreach (Transform c in t) Print(c, depth + 1);
    }
}
