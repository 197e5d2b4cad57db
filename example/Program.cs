// The host's part: runs the player loop, takes the user's input one line at a time and prints
// what the screen shows after each line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Feeds text commands to the scene as clicks, typing, keys and drags, and advances the engine by
/// fixed frames so each command's effects show in the next printed screen.
/// </summary>
public class Host
{
    /// <summary>
    /// 1/64 is exact in binary floating point, so adding it up in the wait loop gives exact
    /// multiples with no drift.
    /// </summary>
    public const float FrameTime = 1f / 64;
    public readonly AppManager app;
    /// <summary>
    /// While set, Run advances no frames, so Updates and pending Invoke calls wait until resume.
    /// </summary>
    bool paused;

    public Host()
    {
        app = Scene.Build();
        // One frame runs every Start before the first screen is printed.
        EngineLoop.RunFrame(FrameTime);
    }

    public static void Main()
    {
        var host = new Host();
        Console.WriteLine(host.Screen());
        string line;
        // Stops at end of input, or once Application.Quit has set QuitRequested during the frames
        // of the previous command.
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            host.Run(line);
            Console.WriteLine(host.Screen());
        }
    }

    // click NAME [N] | type NAME TEXT | paste NAME | key KEY | drag N M | wait SECONDS | pause | resume
    public void Run(string line)
    {
        // At most three parts, so the text after a name keeps its spaces: "type nameInput Unit 2"
        // gives type, nameInput and "Unit 2".
        string[] words = line.Trim().Split(' ', 3);
        // Stays empty unless the command is key; the pressed key reaches only the first of the two
        // closing frames.
        KeyCode[] keys = new KeyCode[0];
        // A missing word, a bad number or a name that finds nothing throws here; the error is
        // logged and the closing frames still run.
        try
        {
            switch (words[0])
            {
                case "click":
                    // The optional number is 1-based and counts matches among active objects in
                    // depth-first order from the canvas, so "click Cancel 2" takes the second
                    // visible Cancel.
                    Button button = Find<Button>(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                    if (button != null && button.interactable) button.onClick.Invoke();
                    break;
                case "type":
                case "paste":
                    InputField field = Find<InputField>(words[1], 1);
                    // paste types the clipboard's characters exactly as type would.
                    foreach (char c in words[0] == "type" ? (words.Length > 2 ? words[2] : "") : GUIUtility.systemCopyBuffer)
                    {
                        // Each character goes in at the caret, and the caret moves past it before
                        // onValueChanged fires, so a listener sees the text and caret of that
                        // keystroke; typing "AB" into an empty field fires with "A" then "AB".
                        int caret = field.caretPosition;
                        field.SetTextWithoutNotify(field.text.Insert(caret, c.ToString()));
                        field.caretPosition = caret + 1;
                        field.onValueChanged.Invoke(field.text);
                    }
                    break;
                case "key":
                    keys = new[] { Enum.Parse<KeyCode>(words[1]) };
                    break;
                case "drag":
                    Drag(int.Parse(words[1]), int.Parse(words[2]));
                    break;
                case "wait":
                    float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
                    // While paused, waiting passes real time only and the engine clock stays put.
                    if (paused) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    else for (float t = FrameTime; t < seconds; t += FrameTime) EngineLoop.RunFrame(FrameTime);
                    break;
                case "pause":
                case "resume":
                    paused = words[0] == "pause";
                    EngineLoop.SendPause(paused);
                    break;
                default:
                    Console.Error.WriteLine("unknown input: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        if (paused) return;
        // RunFrame clears the keys at its end, so GetKeyDown sees the key in this frame only.
        EngineLoop.RunFrame(FrameTime, keys);
        EngineLoop.RunFrame(FrameTime); // a second frame, so the screen shows what settled after destroys
    }

    // Presses the N-th row, moves it in small steps onto the M-th row's place, and releases it.
    void Drag(int from, int to)
    {
        // Rows are the active children of the list that carry a DragController, so the add button
        // and export group are skipped; from and to count these rows from 1.
        List<Transform> rows = Active(app.listContent).Where(t => t.GetComponent<DragController>() != null).ToList();
        DragController row = rows[from - 1].GetComponent<DragController>();
        // Both are world y positions read once before the press, so the target stays fixed even if
        // rows move during the drag.
        float y = rows[from - 1].position.y, target = rows[to - 1].position.y;
        row.OnPointerDown(new PointerEventData { position = new Vector2(0, y) });
        while (y != target)
        {
            // Steps of 10 clamped to the target, so the loop ends exactly on it: from 0 to -25 the
            // pointer goes -10, -20, -25; no frame runs between steps.
            y = target > y ? Math.Min(y + 10, target) : Math.Max(y - 10, target);
            row.OnDrag(new PointerEventData { position = new Vector2(0, y) });
        }
        row.OnPointerUp(new PointerEventData { position = new Vector2(0, y) });
    }

    /// <summary>
    /// Walks active objects only, so anything under an inactive parent is hidden; gives null when
    /// fewer than nth objects of that name carry a T.
    /// </summary>
    T Find<T>(string name, int nth) where T : Component =>
        Active(app.transform, true).Where(t => t.name == name).Select(t => t.GetComponent<T>()).Where(c => c != null).ElementAtOrDefault(nth - 1);

    /// <summary>
    /// Checks only activeSelf, but since it never descends into an inactive child, the deep walk
    /// yields exactly the active objects below parent, parents before children, in sibling order.
    /// </summary>
    static IEnumerable<Transform> Active(Transform parent, bool deep = false)
    {
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeSelf) continue;
            yield return child;
            if (deep) foreach (Transform t in Active(child, true)) yield return t;
        }
    }

    // Every active object, indented by depth, with its text, input, button, image and scroll state.
    public string Screen()
    {
        var screen = new StringBuilder();
        // Objects outside the canvas, such as the inactive prefab holder, never appear.
        foreach (Transform t in new[] { app.transform }.Concat(Active(app.transform, true)))
        {
            int depth = 0;
            // Depth counts parents up to the scene root, so the canvas sits at 0 and its panels
            // are indented by 2 spaces.
            for (Transform p = t.parent; p != null; p = p.parent) depth++;
            screen.Append(new string(' ', depth * 2)).Append(t.name);
            // Text colour is printed only when it differs from Text.defaultColor, and newlines
            // print as \n so each object stays on one line.
            if (t.TryGetComponent(out Text text))
                screen.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"')
                    .Append(text.color.Equals(Text.defaultColor) ? "" : " " + Hex(text.color));
            if (t.TryGetComponent(out InputField input)) screen.Append($" [input \"{input.text}\" caret {input.caretPosition}]");
            if (t.TryGetComponent(out Button button)) screen.Append(button.interactable ? " [button]" : " [button greyed]");
            // Printed only with a sprite or a colour other than white; the green block prints
            // [image none #00FF00FF].
            if (t.TryGetComponent(out Image image) && (image.sprite != null || !image.color.Equals(Color.white)))
                screen.Append($" [image {image.sprite?.name ?? "none"} {Hex(image.color)}]");
            if (t.TryGetComponent(out ScrollRect scroll)) screen.Append(scroll.vertical ? " [scroll on]" : " [scroll off]");
            // Only the list content has a layout group; 0.# keeps at most one decimal, so 1234.56
            // prints 1234.6.
            if (t.TryGetComponent(out VerticalLayoutGroup _))
                screen.Append($" [content y {((RectTransform)t).anchoredPosition.y:0.#} height {((RectTransform)t).rect.height:0.#}]");
            screen.AppendLine();
        }
        // The clipboard line appears only when the clipboard is not empty.
        if (GUIUtility.systemCopyBuffer != "") screen.AppendLine("clipboard: " + GUIUtility.systemCopyBuffer);
        return screen.ToString();
    }

    /// <summary>
    /// Each channel is scaled to 0-255, rounded and written as two hex digits in RGBA order:
    /// Color.green gives #00FF00FF.
    /// </summary>
    static string Hex(Color c) =>
        "#" + string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
}
