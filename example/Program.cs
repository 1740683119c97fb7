// The start: registers the two scenes as objects holding the game's components, loads scene 0,
// runs frames and turns each typed line into a user action. It decides no game rule.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        Engine.RegisterScene(0, "Menu", Scenes.Menu);
        Engine.RegisterScene(1, "Match", Scenes.Match);
        SceneManager.LoadScene(0);
        Engine.RunSeconds(2f);
        Console.WriteLine("ready: tap <Component> <Method> [args], type <Component> <text>, pointer down|drag|up <x> <y> [object], rival <name>, pause, resume, wait <seconds>, screen, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            if (w[0] == "quit") break;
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
            case "rival": Photon.Pun.PhotonNetwork.SimulatePlayerEntered(w[1]); break;
            case "pause": Engine.SendApplicationPause(true); break;
            case "resume": Engine.SendApplicationPause(false); break;
            case "tap": Tap(Find(w[1]), w[2], w.Skip(3).ToArray()); break;
            case "type":
                var c = Find(w[1]);
                var field = c.GetComponent<InputField>();
                field.text = string.Join(" ", w.Skip(2));
                field.onValueChanged.Invoke(field.text);
                field.onEndEdit.Invoke(field.text);
                break;
            case "pointer": Pointer(w[1], new Vector2(float.Parse(w[2]), float.Parse(w[3])), w.Length > 4 ? GameObject.Find(w[4]) : null); break;
            default: Console.WriteLine("? " + w[0]); break;
        }
    }

    // One touch as the EventSystem delivers it: each event goes to the nearest object up from the
    // touched one that handles it; a drag begins on the first move after the press.
    static PointerEventData touch;

    static void Pointer(string phase, Vector2 at, GameObject over)
    {
        Input.mousePosition = at;
        if (phase == "down") touch = new PointerEventData(EventSystem.current) { position = at, pressPosition = at };
        touch.delta = at - touch.position;
        touch.position = at;
        touch.pointerCurrentRaycast.gameObject = over;
        if (phase == "down")
        {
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
            if (touch.dragging) Send<IEndDragHandler>(touch.pointerPressRaycast.gameObject, h => h.OnEndDrag(touch));
        }
    }

    static void Send<T>(GameObject target, Action<T> call)
    {
        for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
        {
            T[] handlers = t.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled).OfType<T>().ToArray();
            foreach (T h in handlers) call(h);
            if (handlers.Length > 0) return;
        }
    }

    static Component Find(string type)
    {
        return Engine.AllObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Component>())
            .FirstOrDefault(c => c.GetType().Name == type) ?? throw new Exception("no active " + type);
    }

    static void Tap(Component target, string name, string[] args)
    {
        var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .First(x => x.Name == name && x.GetParameters().Length == args.Length);
        var p = m.GetParameters();
        object[] values = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type t = p[i].ParameterType;
            if (t.IsEnum) values[i] = Enum.Parse(t, args[i]);
            else if (t == typeof(GameObject)) values[i] = GameObject.Find(args[i]);
            else if (typeof(Component).IsAssignableFrom(t)) values[i] = GameObject.Find(args[i]).GetComponent(t);
            else values[i] = Convert.ChangeType(args[i], t, System.Globalization.CultureInfo.InvariantCulture);
        }
        var r = m.Invoke(target, values);
        if (r is System.Collections.IEnumerator e) ((MonoBehaviour)target).StartCoroutine(e);
    }

    static void Print()
    {
        foreach (var o in Engine.AllObjects.Where(o => o.activeInHierarchy && o.transform.parent == null)) Print(o.transform, 0);
    }

    static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf) return;
        var text = t.GetComponent<Text>();
        var image = t.GetComponent<Image>();
        string what = text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text + "\"" : "";
        if (image != null && image.sprite != null) what += " [" + image.sprite.name + "]";
        var names = t.GetComponents<MonoBehaviour>().Select(c => c.GetType().Name).Where(n => n != "Text" && n != "Image").ToArray();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (names.Length > 0 ? " (" + string.Join(", ", names) + ")" : "") + what);
        foreach (Transform c in t) Print(c, depth + 1);
    }
}
