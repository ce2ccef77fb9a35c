using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DigitalColoring;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Acts as the Unity player and the device around the game: loads the scene, runs frames, and turns typed
// commands into the touches, clicks, key presses, ad rewards and dialog presses the player and Android would send.
//   frames N | click PATH | drag PATH DX DY [STEPS] | tap X Y | pan X Y DX DY | pinch X Y D | back
//   reward unlock|fake|prompt | dialog accept|cancel | print [PATH] | quit
// A PATH names active objects from a root, "name[n]" being the n-th of that name: Canvas/a/b[2]/c; it may be
// written in quotes when a name holds a space.
public static class Host
{
    public static void Start()
    {
        Engine.Reset();
        SceneManager.LoadScene("DigitalColoring");
        Engine.RunFrames(1);
    }

    public static string Execute(string line)
    {
        string[] words = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        if (words.Length == 0) return string.Empty;
        float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
        try
        {
            switch (words[0])
            {
                case "frames": Engine.RunFrames((int)n[0]); break;
                case "click": Click(words[1]); break;
                case "drag": Drag(words[1], n[1], n[2], n.Length > 3 ? (int)n[3] : 10); break;
                case "tap": Tap(n[0], n[1]); break;
                case "pan": Pan(n[0], n[1], n[2], n[3]); break;
                case "pinch": Pinch(n[0], n[1], n[2]); break;
                case "back": Input.PressKey(KeyCode.Escape); Engine.RunFrames(1); break;
                case "reward": Reward(words[1]); break;
                case "dialog": MobileNativePopups.Press(words[1] == "accept"); break;
                case "print": return Print(words.Length > 1 ? words[1] : null);
                case "quit": Application.Quit(); break;
                default: return "unknown command: " + words[0] + "\n";
            }
        }
        catch (Exception e)
        {
            return "error: " + e.Message + "\n";
        }
        return string.Empty;
    }

    // A button takes the click only when it is shown and no CanvasGroup above it blocks input.
    public static void Click(string path)
    {
        GameObject go = Find(path);
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && !group.blocksRaycasts) throw new InvalidOperationException(path + " does not take input");
        }
        go.GetComponent<Button>().onClick.Invoke();
    }

    public static void Drag(string path, float dx, float dy, int steps)
    {
        ScrollRect scroll = Find(path).GetComponent<ScrollRect>();
        var step = new Vector2(dx / steps, dy / steps);
        var data = new PointerEventData { position = scroll.transform.position, delta = step };
        scroll.OnBeginDrag(data);
        for (int i = 0; i < steps; i++)
        {
            Engine.RunFrames(1);
            data.position += step;
            scroll.OnDrag(data);
        }
        scroll.OnEndDrag(data);
        Engine.RunFrames(1);
    }

    public static void Tap(float x, float y)
    {
        PointerEventData data = Pointer(new Vector2(x, y), 0);
        Send<IPointerDownHandler>(data, h => h.OnPointerDown(data));
        Send<IPointerUpHandler>(data, h => h.OnPointerUp(data));
    }

    public static void Pan(float x, float y, float dx, float dy)
    {
        const int steps = 10;
        PointerEventData data = Pointer(new Vector2(x, y), 0);
        Send<IPointerDownHandler>(data, h => h.OnPointerDown(data));
        for (int i = 0; i < steps; i++)
        {
            data.delta = new Vector2(dx / steps, dy / steps);
            data.position += data.delta;
            Input.mousePosition = data.position;
            Send<IDragHandler>(data, h => h.OnDrag(data));
            Engine.RunFrames(1);
        }
        Send<IPointerUpHandler>(data, h => h.OnPointerUp(data));
    }

    // Two fingers either side of (x, y) move d pixels further apart over ten frames.
    public static void Pinch(float x, float y, float d)
    {
        const int steps = 10;
        var first = new Touch { position = new Vector2(x - 100, y) };
        var second = new Touch { position = new Vector2(x + 100, y) };
        Input.SetTouches(first);
        PointerEventData down0 = Pointer(first.position, 0);
        Send<IPointerDownHandler>(down0, h => h.OnPointerDown(down0));
        Input.SetTouches(first, second);
        PointerEventData down1 = Pointer(second.position, 1);
        Send<IPointerDownHandler>(down1, h => h.OnPointerDown(down1));
        var move = new Vector2(d / steps / 2, 0);
        for (int i = 0; i < steps; i++)
        {
            first = new Touch { position = first.position - move, deltaPosition = -move };
            second = new Touch { position = second.position + move, deltaPosition = move };
            Input.SetTouches(first, second);
            Engine.RunFrames(1);
        }
        PointerEventData up0 = Pointer(first.position, 0), up1 = Pointer(second.position, 1);
        Send<IPointerUpHandler>(up1, h => h.OnPointerUp(up1));
        Send<IPointerUpHandler>(up0, h => h.OnPointerUp(up0));
        Input.SetTouches();
    }

    // The Android host's answer to a rewarded video.
    public static void Reward(string kind)
    {
        switch (kind)
        {
            case "unlock": GlobalControl.Instance.UnlockItem(); break;
            case "fake": GlobalControl.Instance.FakeUnlock(); break;
            case "prompt": GlobalControl.Instance.AddPromptProps(); break;
            default: throw new ArgumentException("reward unlock|fake|prompt");
        }
    }

    // The pointer lands on what a physics raycast from the camera hits.
    private static PointerEventData Pointer(Vector2 position, int pointerId)
    {
        Input.mousePosition = position;
        RaycastHit hit;
        bool isHit = Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit, float.PositiveInfinity);
        return new PointerEventData { position = position, pointerId = pointerId, pointerCurrentRaycast = new RaycastResult { gameObject = isHit ? hit.collider.gameObject : null } };
    }

    // As Unity's event system does, the event goes to the first handler on the hit object or above it.
    private static void Send<T>(PointerEventData data, Action<T> handle) where T : class
    {
        GameObject target = data.pointerCurrentRaycast.gameObject;
        for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
        {
            T handler = t.GetComponent<T>();
            if (handler == null) continue;
            handle(handler);
            return;
        }
    }

    // A path of active objects from a root; "name[n]" is the n-th active child of that name, counted from 1.
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        GameObject go = GameObject.Find(names[0]);
        for (int i = 1; go != null && i < names.Length; i++)
        {
            string name = names[i];
            int n = 1, open = name.LastIndexOf('[');
            if (open > 0 && name.EndsWith("]"))
            {
                n = int.Parse(name.Substring(open + 1, name.Length - open - 2));
                name = name.Substring(0, open);
            }
            Transform[] matches = Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).Where(c => c.name == name && c.gameObject.activeSelf).ToArray();
            go = matches.Length >= n ? matches[n - 1].gameObject : null;
        }
        if (go == null) throw new ArgumentException("no active object " + path);
        return go;
    }

    // The screen: each active object under the path, with what it shows, and its scale and place where it is scaled.
    public static string Print(string path)
    {
        var text = new StringBuilder();
        if (path != null) Print(Find(path).transform, 0, text);
        else
        {
            foreach (string root in new[] { "Canvas", "GamePanelCanvas" })
            {
                GameObject go = GameObject.Find(root);
                if (go != null) Print(go.transform, 0, text);
            }
        }
        return text.ToString();
    }

    private static void Print(Transform t, int depth, StringBuilder text)
    {
        if (!t.gameObject.activeSelf) return;
        text.Append(new string(' ', depth * 2)).Append(t.name);
        if (t.localScale.x != 1) text.Append(string.Format(CultureInfo.InvariantCulture, "  scale={0:0.##} position={1}", t.localScale.x, ((RectTransform)t).anchoredPosition));
        foreach (Component c in new Component[] { t.GetComponent<CanvasGroup>(), t.GetComponent<ScrollRect>(), t.GetComponent<Text>(), t.GetComponent<Image>(), t.GetComponent<RawImage>(), t.GetComponent<Mask>(), t.GetComponent<MeshFilter>(), t.GetComponent<ParticleSystem>(), t.GetComponent<Animator>() })
        {
            string shown = Describe(c);
            if (!string.IsNullOrEmpty(shown)) text.Append("  ").Append(shown);
        }
        text.Append('\n');
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1, text);
    }

    private static string Describe(Component c)
    {
        if (c is ScrollRect scroll) return string.Format(CultureInfo.InvariantCulture, "scroll={0:0.##},{1:0.##}", scroll.horizontalNormalizedPosition, scroll.verticalNormalizedPosition);
        if (c is CanvasGroup group) return string.Format("alpha={0} input={1}", group.alpha, group.blocksRaycasts);
        if (c is Text label) return string.Format("\"{0}\"{1}", label.text, label.color != Color.white ? " " + label.color : "");
        if (c is Image image) return string.Format("sprite={0}{1}{2}", image.sprite != null ? image.sprite.name : "none", image.color != Color.white ? " color=" + image.color : "", image.fillAmount != 1 ? " fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : "");
        if (c is RawImage raw) return raw.texture == null ? "texture=none" : string.Format("texture={0}x{1} painted={2}", raw.texture.width, raw.texture.height, raw.texture is Texture2D t2 ? t2.GetPixels32().Count(p => p.a > 0) : 0);
        if (c is Mask mask) return "mask=" + (mask.enabled ? "on" : "off");
        if (c is MeshFilter filter && filter.mesh.colors.Length > 0) return "mesh=" + string.Join(",", filter.mesh.colors.Select(color => color.ToString()));
        if (c is ParticleSystem particles) return particles.isPlaying ? "playing" : "stopped";
        if (c is Animator animator && animator.stateName != null) return "state=" + animator.stateName;
        return null;
    }
}
