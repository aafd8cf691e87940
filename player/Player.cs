/*
 * Drives the game from typed commands and reports what is on screen as lines of text. Start
 * registers the scenes, loads Splash and steps frames until the Game scene is loaded, printing
 * whenever the screen changes. Do turns one command into a key press, a button click, a drag or a
 * wait, then prints. Screen builds the lines from the active UI components, the toxic fumes, the
 * digger and up to four rows of steps below it. Print compares that list with the previous
 * printout kept in _lastScreen, so each printout shows what was removed, added or kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IxveRio.DigDig.Assets.Code.CharCustomization;
using IxveRio.DigDig.Assets.Code.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace IxveRio.DigDig.Player
{
    public class Player
    {
        /// <summary>
        /// Command words that become key presses. The first word is lower-cased before lookup, so
        /// "Space" also works.
        /// </summary>
        private static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode>
        {
            { "space", KeyCode.Space },
            { "left", KeyCode.LeftArrow },
            { "right", KeyCode.RightArrow },
            { "escape", KeyCode.Escape }
        };

        private TextWriter _output;
        /// <summary>
        /// Lines from the previous Print. It starts empty, so the first printout marks every line
        /// as new.
        /// </summary>
        private List<string> _lastScreen = new List<string>();

        public Player(TextWriter output)
        {
            _output = output;
        }

        public void Start()
        {
            Scenes.Register();
            Host.LoadScene("Splash");
            Print();
            // Steps frames until the Game scene is loaded. Within the loop, Print runs only when
            // the screen differs from the last printout, so frames that change nothing print
            // nothing.
            while (Host.SceneName != "Game")
            {
                Host.Frame();
                if (Host.SceneName != "Game" && !Screen().SequenceEqual(_lastScreen))
                {
                    Print();
                }
            }
            Host.Frame();
            Print();
        }

        /// <summary>
        /// Returns false only for quit, which tells the caller to stop. An empty command does
        /// nothing and an unknown one prints a help line; both return true. Every other command
        /// prints the screen after it runs.
        /// </summary>
        public bool Do(string command)
        {
            var words = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float amount = 0;
            if (words.Length == 0)
            {
                return true;
            }
            var name = words[0].ToLowerInvariant();
            // The button is looked up before the command is known. It matches any active button
            // whose lower-cased name equals the first word, so "retrybutton" clicks RetryButton.
            var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name.ToLowerInvariant() == name);
            // A number counts only when there are exactly two words and the second parses in
            // invariant culture. "wait 1.5" works, but "wait 1,5" or "wait 1 2" falls through to
            // the later cases.
            var number = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out amount);
            if (name == "quit")
            {
                return false;
            }
            else if (name == "wait" && number)
            {
                Host.Run(amount);
            }
            else if (name == "drag" && number)
            {
                Drag(amount);
            }
            else if (Keys.ContainsKey(name))
            {
                // The key is held for exactly one frame, then 0.3 s of game time runs before the
                // printout.
                Host.PressKey(Keys[name]);
                Host.Frame();
                Host.ReleaseKey(Keys[name]);
                Host.Run(0.3f);
            }
            else if (button != null)
            {
                button.onClick.Invoke();
                Host.Run(0.3f);
            }
            else
            {
                _output.WriteLine("? " + command + " (keys: space, left, right, escape; a button's name; drag N; wait S; quit)");
                return true;
            }
            Print();
            return true;
        }

        /// <summary>
        /// Sees only objects active in the hierarchy, since FindObjectsOfType returns only those.
        /// Text needs some alpha and non-empty text. Buttons are always listed, with their image's
        /// sprite name. Other images need a sprite, some alpha, no Button on the same object, and a
        /// CanvasGroup alpha above zero if the object has a CanvasGroup.
        /// </summary>
        public static List<string> Screen()
        {
            var lines = new List<string>();
            foreach (Component component in Object.FindObjectsOfType<Component>())
            {
                var text = component as Text;
                var image = component as Image;
                var button = component as Button;
                var input = component as InputField;
                var group = component.GetComponent<CanvasGroup>();
                if (text != null && text.color.a > 0 && !string.IsNullOrEmpty(text.text))
                {
                    lines.Add("text   " + Name(component) + ": " + text.text);
                }
                else if (button != null)
                {
                    lines.Add("button " + Name(component) + " [" + button.image.sprite.name + "]");
                }
                else if (image != null && image.sprite != null && image.color.a > 0 && component.GetComponent<Button>() == null && (group == null || group.alpha > 0))
                {
                    // Fill is shown only for Filled images below full. A loading bar at 0.25 adds
                    // " fill 0.25".
                    lines.Add("image  " + Name(component) + ": " + (image.sprite.name ?? image.sprite.texture.width + "x" + image.sprite.texture.height) + (image.type == Image.Type.Filled && image.fillAmount < 1 ? string.Format(CultureInfo.InvariantCulture, " fill {0:0.00}", image.fillAmount) : ""));
                }
                else if (input != null)
                {
                    lines.Add("input  " + Name(component) + ": " + input.text);
                }
            }
            var fumes = Object.FindObjectOfType<ToxicFumes>();
            if (fumes != null)
            {
                // Alpha of the first active SpriteRenderer under the fumes.
                lines.Add(string.Format(CultureInfo.InvariantCulture, "toxic fumes, alpha {0:0.0}", fumes.GetComponentsInChildren<SpriteRenderer>(false).First().color.a));
            }
            var digger = Object.FindObjectOfType<GameplayCharacter>();
            if (digger != null)
            {
                var look = digger.GetComponent<SpriteRenderer>();
                var x = digger.transform.position.x;
                // Side comes only from the sign of x: -0.5 is left, and only exactly 0 is middle.
                // A green channel of 0 is reported as red.
                lines.Add("digger " + (x < 0 ? "left" : x > 0 ? "right" : "middle") + ": " + (look.sprite == null ? "" : look.sprite.name)
                    + (digger.Skull.activeSelf ? " skull" : "") + (look.color.g == 0 ? " (red)" : ""));
                // Steps lying more than 0.25 below the digger, nearest first, at most four. With
                // the digger at y 4.5 and steps at 3.5, 2.5 and so on downward, the rows from 3.5
                // to 0.5 are listed.
                var rows = Object.FindObjectsOfType<Step>().Where(s => s.transform.position.y < digger.transform.position.y - 0.25f);
                foreach (Step step in rows.OrderByDescending(s => s.transform.position.y).Take(4))
                {
                    lines.Add("row    " + Cell(step.Left).PadRight(12) + Cell(step.Right));
                }
            }
            return lines;
        }

        /// <summary>
        /// A missing, inactive or hidden block prints as "-", otherwise as its BlockType name.
        /// </summary>
        private static string Cell(Block block)
        {
            if (block == null || !block.gameObject.activeSelf || !block.GetComponent<SpriteRenderer>().enabled)
            {
                return "-";
            }
            return block.BlockType.ToString();
        }

        /// <summary>
        /// Objects named Image get their parent's name as a prefix, so the image under CurrentImage
        /// prints as "CurrentImage/Image".
        /// </summary>
        private static string Name(Component component)
        {
            var parent = component.transform.parent;
            return component.name == "Image" && parent != null ? parent.name + "/Image" : component.name;
        }

        /// <summary>
        /// Simulates a horizontal swipe on the customization panel, and only while that panel is
        /// active in the hierarchy. It begins at the bottom middle of the screen. It then makes ten
        /// OnDrag calls, each a tenth further and each followed by a frame, and ends at the full
        /// distance. "drag 200" passes x offsets 20, 40 and so on up to 200.
        /// </summary>
        private void Drag(float distance)
        {
            var manager = Object.FindObjectOfType<CharCustomizationManager>();
            if (manager == null || !manager.Panel.gameObject.activeInHierarchy)
            {
                _output.WriteLine("? nothing to drag");
                return;
            }
            var start = new Vector2(UnityEngine.Screen.width / 2f, 0);
            manager.OnBeginDrag(Pointer(start));
            for (int i = 1; i <= 10; i++)
            {
                manager.OnDrag(Pointer(start + new Vector2(distance * i / 10, 0)));
                Host.Frame();
            }
            manager.OnDragEnd(Pointer(start + new Vector2(distance, 0)));
            Host.Run(0.3f);
        }

        private static PointerEventData Pointer(Vector2 position)
        {
            return new PointerEventData(null) { position = position };
        }

        /// <summary>
        /// Lines gone since last time print with "- ", new ones with "* " and unchanged ones with
        /// two spaces, followed by the game time. Lines are compared by their text, so duplicate
        /// lines are not told apart.
        /// </summary>
        private void Print()
        {
            var screen = Screen();
            foreach (string line in _lastScreen.Where(l => !screen.Contains(l)))
            {
                _output.WriteLine("- " + line);
            }
            foreach (string line in screen)
            {
                _output.WriteLine((_lastScreen.Contains(line) ? "  " : "* ") + line);
            }
            _output.WriteLine(string.Format(CultureInfo.InvariantCulture, "--- {0:0.0} s", Time.time));
            _lastScreen = screen;
        }
    }
}
