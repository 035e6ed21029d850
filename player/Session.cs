/*
 * Start resets the engine, instantiates the start screen and tutorial overlay, runs the game's
 * load-time methods and then one frame. Run splits a line into words and dispatches it. Each
 * command finds its object through Visible, which walks active Canvas roots in screen order, and
 * Find, which matches names or shown text. Click, and the release of Drag, send EventSystem events
 * inside Engine.Frame. After any result that is not a usage text, Run calls Engine.Run(1f).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    // Does the host's part of Unity's player: loads the scene's objects, runs the start-up methods
    // and turns one command a line into UI events. The tests drive the game through it too.
    public static class Session
    {
        const string Usage = "commands: show | click NAME [N] | drag NAME TARGET | scroll NAME DY | key KEY | select NAME OPTION | wait S";

        public static void Start()
        {
            Engine.Reset();
            // The clones are renamed so they match by name without Unity's "(Clone)" suffix.
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Screens/StartScreen")).name = "StartScreen";
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Tutorial/TutorialOverlay")).name = "TutorialOverlay";
            // Placed after the two instantiations, so those objects already exist when the game
            // assembly's load-time methods run.
            Engine.RunInitializeOnLoadMethods(typeof(Repast.Controllers.ScenarioController).Assembly);
            Engine.Frame();
        }

        /// <summary>
        /// Returns "" for an empty line, a success, a wait, or a caught exception (which is
        /// logged). Bad arguments give a text starting with "usage:", and an unknown command gives
        /// the Usage list. Otherwise it returns the command's output or a "cannot ..." reason.
        /// </summary>
        public static string Run(string commandLine)
        {
            var args = Split(commandLine);
            if (args.Count == 0)
                return "";
            string command = args[0].ToLowerInvariant();
            args.RemoveAt(0);
            string result;
            try
            {
                // wait is handled before the switch and returns directly, so it runs only its own
                // seconds, without the extra second added at the end.
                if (command == "wait")
                {
                    if (args.Count != 1 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                        return "usage: wait S";
                    Engine.Run(seconds);
                    return "";
                }
                // Unknown words map to null, which becomes Usage below. select joins every word
                // after the name, so a multi-word option works without quotes.
                result = command switch
                {
                    "show" => Show(),
                    "click" => Click(args),
                    "drag" => args.Count == 2 ? Drag(args[0], args[1]) : "usage: drag NAME TARGET",
                    "scroll" => Scroll(args),
                    "key" => Key(args),
                    "select" => args.Count >= 2 ? Select(args[0], string.Join(" ", args.Skip(1))) : "usage: select NAME OPTION",
                    _ => null,
                };
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                result = "";
            }
            if (result == null)
                return Usage;
            // Every result except a usage text is followed by Engine.Run(1f), the call wait makes
            // with its seconds. This includes "cannot ..." failures and the "" from an exception.
            if (!result.StartsWith("usage:"))
                Engine.Run(1f);
            return result;
        }

        // Words split at spaces; "double quotes" keep spaces inside one word.
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            // Example: click "Start Game" 2 gives click, Start Game and 2. A quote only flips the
            // mode and is dropped, so "" gives one empty word, and an unclosed quote keeps the
            // rest of the line in one word.
            foreach (char c in line.Trim())
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(c); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }

        // ---- what is visible ----

        // Visible objects under the active Canvas roots, siblings in screen order, with their depth.
        static IEnumerable<(GameObject go, int depth)> Visible()
        {
            foreach (var root in Engine.RootObjects)
            {
                // Only active, unhidden roots that carry a Canvas are walked, and each is listed
                // at depth 0.
                if (root == null || !root.activeInHierarchy || root.GetComponent<Canvas>() == null || Hidden(root))
                    continue;
                foreach (var item in Walk(root.transform, 0))
                    yield return item;
            }
        }

        static IEnumerable<(GameObject, int)> Walk(Transform t, int depth)
        {
            // A branch scaled to nothing draws nothing and takes no clicks, as in Unity.
            if (t == null || !t.gameObject.activeInHierarchy || Hidden(t.gameObject) || t.localScale.x == 0f || t.localScale.y == 0f)
                yield break;
            yield return (t.gameObject, depth);
            // Positions are rounded to whole units, so siblings within half a unit fall in one
            // row. OrderByDescending is stable, so ties keep their hierarchy order.
            var children = new List<Transform>();
            for (int i = 0; i < t.childCount; i++)
                children.Add(t.GetChild(i));
            // Siblings in the order they stand on screen: top to bottom (y grows upwards), then left to right.
            foreach (var child in children.OrderByDescending(c => Math.Round(c.position.y)).ThenBy(c => Math.Round(c.position.x)))
                foreach (var item in Walk(child, depth + 1))
                    yield return item;
        }

        /// <summary>
        /// Hidden and Blocked apply the same group test to different properties: alpha above 0 for
        /// being drawn, and blocksRaycasts for taking pointer events.
        /// </summary>
        static bool Hidden(GameObject go) => !Selectable.GroupsAllow(go.transform, g => g.alpha > 0f);
        static bool Blocked(GameObject go) => !Selectable.GroupsAllow(go.transform, g => g.blocksRaycasts);

        static string TextOf(GameObject go)
        {
            var text = go.GetComponent<TMP_Text>();
            // A disabled or empty text counts as no text, so such an object can be found only by
            // its name.
            return text != null && text.enabled && !string.IsNullOrEmpty(text.text) ? text.text : null;
        }

        static bool TakesInput(GameObject go) =>
            go.GetComponent<Selectable>() != null || go.GetComponent<IPointerClickHandler>() != null
            || go.GetComponent<IBeginDragHandler>() != null || go.GetComponent<IDropHandler>() != null
            || go.GetComponent<IScrollHandler>() != null;

        static string Marks(GameObject go)
        {
            var marks = new List<string>();
            var selectable = go.GetComponent<Selectable>();
            // The specific Selectable kinds are tested first, so a toggle, dropdown or slider gets
            // its own mark and not also [button]. A dropdown value outside its options shows as
            // [dropdown: ], and a slider shows at most two decimals, so 0.333 becomes 0.33 and 1
            // stays 1.
            if (selectable is Toggle toggle) marks.Add(toggle.isOn ? "[toggle on]" : "[toggle off]");
            else if (selectable is TMP_Dropdown dropdown)
                marks.Add("[dropdown: " + (dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "") + "]");
            else if (selectable is Slider slider) marks.Add("[slider: " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            else if (selectable != null || go.GetComponent<IPointerClickHandler>() != null) marks.Add("[button]");
            if (go.GetComponent<IBeginDragHandler>() != null) marks.Add("[drag]");
            if (go.GetComponent<IDropHandler>() != null) marks.Add("[drop]");
            if (go.GetComponent<IScrollHandler>() != null) marks.Add("[scroll]");
            // "(not interactable)" is added only after at least one mark, and also when a group
            // blocks raycasts.
            if (marks.Count > 0 && ((selectable != null && !selectable.IsInteractable()) || Blocked(go)))
                marks.Add("(not interactable)");
            return string.Join(" ", marks);
        }

        static string Show()
        {
            var output = new StringBuilder();
            foreach (var (go, depth) in Visible())
            {
                string text = TextOf(go);
                var animator = go.GetComponent<Animator>();
                string state = animator != null ? animator.CurrentState : null;
                bool input = TakesInput(go);
                // Roots are always listed. A deeper object with no text, no input and no animator
                // state is left out, though its children still come through Visible at their own
                // depth.
                if (depth > 0 && text == null && !input && string.IsNullOrEmpty(state))
                    continue;
                var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
                if (text != null)
                    line.Append(": \"").Append(text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
                if (input)
                    line.Append(' ').Append(Marks(go));
                if (!string.IsNullOrEmpty(state))
                    line.Append(" {state: ").Append(state).Append('}');
                output.Append(line).Append('\n');
            }
            return output.ToString().TrimEnd('\n');
        }

        // The Nth visible object named NAME or showing the text NAME. Those with a handler (found by
        // owner, which may be a parent: a label's button) are preferred, one per handler.
        static GameObject Find(string name, int n, Func<GameObject, GameObject> owner)
        {
            var matches = new List<GameObject>();
            foreach (var (go, _) in Visible())
                if (go.name == name || TextOf(go) == name)
                    matches.Add(go);
            // Example: a button named OK and its label reading OK both match, but they resolve to
            // the same handler. Only the first in screen order counts, so click OK 2 means the
            // second distinct OK button. When no match has a handler, all matches count; an n out
            // of range gives null.
            var preferred = matches.Where(m => owner(m) != null).GroupBy(owner).Select(g => g.First()).ToList();
            var list = preferred.Count > 0 ? preferred : matches;
            return n >= 1 && n <= list.Count ? list[n - 1] : null;
        }

        static PointerEventData Pointer(GameObject at)
        {
            // The object's world position, cut to x and y, serves as both the pointer position and
            // the press position.
            var position = (Vector2)at.transform.position;
            return new PointerEventData(EventSystem.current) { position = position, pressPosition = position, button = PointerEventData.InputButton.Left };
        }

        // ---- commands ----

        static string Click(List<string> args)
        {
            int n = 1;
            // A trailing number is an index only after a name, so click 3 looks for an object
            // named 3. The else resets n because a failed TryParse writes 0 into it.
            if (args.Count >= 2 && int.TryParse(args[^1], out n))
                args = args.Take(args.Count - 1).ToList();
            else n = 1;
            if (args.Count == 0)
                return "usage: click NAME [N]";
            string name = string.Join(" ", args);
            var target = Find(name, n, ExecuteEvents.GetEventHandler<IPointerClickHandler>);
            // Reasons are checked in order: not found, then blocked by a group, then the click
            // handler's Selectable not interactable.
            string why = target == null ? (n == 1 ? "no such visible object" : "no visible object number " + n) : Blocked(target) ? "blocked" : null;
            var handler = target == null ? null : ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            var selectable = handler != null ? handler.GetComponent<Selectable>() : null;
            if (why == null && selectable != null && !selectable.IsInteractable())
                why = "not interactable";
            // The events go out inside a frame, as Unity's event system sends them in its Update,
            // with the mouse-up seen by Input in that same frame.
            Engine.MouseUp(0);
            Engine.Frame(() =>
            {
                // A failed click still spends the mouse-up and the frame, but sends no events.
                if (why != null)
                    return;
                var data = Pointer(target);
                // The press goes up the hierarchy to the first pointer-down handler; if there is
                // none, the click handler stands in as the pressed object.
                var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? handler;
                data.pointerPress = pressed;
                data.clickCount = 1;
                if (pressed != null)
                    ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
                // The click goes only when the pressed object is the click handler itself. A press
                // taken by another object ends with pointer-up and no click.
                if (pressed != null && pressed == handler)
                    ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
            });
            return why == null ? "" : "cannot click " + name + ": " + why;
        }

        static string Drag(string name, string targetName)
        {
            var source = Find(name, 1, ExecuteEvents.GetEventHandler<IBeginDragHandler>);
            var target = Find(targetName, 1, ExecuteEvents.GetEventHandler<IDropHandler>);
            var drag = source == null ? null : ExecuteEvents.GetEventHandler<IBeginDragHandler>(source);
            // Both ends are searched before anything is sent. A missing source, a missing target,
            // a blocked source or a source with no begin-drag handler fails before any event goes
            // out.
            string why = source == null ? "no such visible object " + name
                : target == null ? "no such visible object " + targetName
                : Blocked(source) ? "blocked"
                : drag == null ? "nothing to drag" : null;
            if (why != null)
            {
                Engine.MouseUp(0);
                return "cannot drag " + name + ": " + why;
            }
            var data = Pointer(source);
            var pressed = ExecuteEvents.ExecuteHierarchy(source, data, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(source);
            data.pointerPress = pressed;
            // 0.3 seconds of Engine.Run pass between the press and the start of the drag.
            Engine.Run(0.3f);

            data.pointerDrag = drag;
            ExecuteEvents.Execute(drag, data, ExecuteEvents.initializePotentialDrag);
            ExecuteEvents.Execute(drag, data, ExecuteEvents.beginDragHandler);
            data.dragging = true;
            Vector2 from = data.position, to = target.transform.position;
            // Six equal steps, one frame each. From (0, 0) to (60, 0), each step moves 10 with
            // delta (10, 0); delta is taken before position is updated.
            const int steps = 6;
            for (int i = 1; i <= steps; i++)
            {
                var position = Vector2.Lerp(from, to, i / (float)steps);
                data.delta = position - data.position;
                data.position = position;
                ExecuteEvents.Execute(drag, data, ExecuteEvents.dragHandler);
                Engine.Frame();
            }

            Engine.MouseUp(0);
            // Release order inside the final frame: pointer-up on the pressed object, then drop up
            // the target's hierarchy, then end-drag on the dragged object.
            Engine.Frame(() =>
            {
                if (pressed != null)
                    ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
                ExecuteEvents.Execute(drag, data, ExecuteEvents.endDragHandler);
            });
            return "";
        }

        static string Scroll(List<string> args)
        {
            if (args.Count < 2 || !float.TryParse(args[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
                return "usage: scroll NAME DY";
            string name = string.Join(" ", args.Take(args.Count - 1));
            var target = Find(name, 1, ExecuteEvents.GetEventHandler<IScrollHandler>);
            if (target == null)
                return "cannot scroll " + name + ": no such visible object";
            if (Blocked(target))
                return "cannot scroll " + name + ": blocked";
            var data = Pointer(target);
            data.scrollDelta = new Vector2(0, dy);
            // Sent at once up the target's hierarchy, outside any frame; dy becomes the vertical
            // scroll delta and x stays 0.
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.scrollHandler);
            return "";
        }

        static string Key(List<string> args)
        {
            // Numeric text is refused because Enum.TryParse also accepts a number, so key 97 would
            // otherwise pick a KeyCode by its value. Names match case-insensitively.
            if (args.Count != 1 || !Enum.TryParse(args[0], true, out KeyCode key) || int.TryParse(args[0], out _))
                return "usage: key KEY (a KeyCode name, e.g. key A)";
            Engine.PressKey(key);
            return "";
        }

        static string Select(string name, string option)
        {
            // Lets a label or item inside a dropdown resolve to the dropdown, so matches within
            // one dropdown count once.
            static GameObject DropdownOf(GameObject go)
            {
                var found = go.GetComponentInParent<TMP_Dropdown>();
                return found != null ? found.gameObject : null;
            }
            var target = Find(name, 1, DropdownOf);
            var dropdown = target == null ? null : target.GetComponentInParent<TMP_Dropdown>();
            string why = target == null ? "no such visible object"
                : dropdown == null ? "not a dropdown"
                : Blocked(target) ? "blocked"
                : !dropdown.IsInteractable() ? "not interactable" : null;
            // The option must match its text exactly. index is -1 when there is no dropdown, but
            // why is already set in that case.
            int index = dropdown == null ? -1 : dropdown.options.FindIndex(o => o.text == option);
            if (why == null && index < 0)
                why = "no option " + option + " (options: " + string.Join(", ", dropdown.options.Select(o => o.text)) + ")";
            if (why != null)
                return "cannot select " + name + ": " + why;
            dropdown.value = index;
            return "";
        }
    }
}
