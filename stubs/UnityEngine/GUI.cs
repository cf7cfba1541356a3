// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUISkin, GUIStyle), written for this
// project from the way the game's scripts call it. It is not Unity's code. GUI space is y down
// from the top of the screen and GUI.matrix maps it to screen space; Button and Toolbar answer a
// mouse release inside their rect; TextField returns the text the host typed. Every control drawn
// in a frame is recorded for the player's printout.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void BeginGUI()
        {
            GUI.Begin();
        }
    }

    /// <summary>One control drawn this frame, for the printout.</summary>
    public sealed class GUIRecord
    {
        /// <summary>"Button", "Toolbar", "Box", "Label", "Texture" or "TextField".</summary>
        public string Kind { get; }

        /// <summary>The control's text, or the name of its texture ("" when none).</summary>
        public string Text { get; }

        /// <summary>The name of the GUIStyle given to the control, or null.</summary>
        public string Style { get; }

        /// <summary>The screen point to tap (pixels, y up from the bottom): the rect's centre.</summary>
        public Vector2 Point { get; }

        /// <summary>For a toolbar cell: whether it is the selected one.</summary>
        public bool Selected { get; }

        public GUIRecord(string kind, string text, string style, Vector2 point, bool selected)
        {
            Kind = kind;
            Text = text;
            Style = style;
            Point = point;
            Selected = selected;
        }

    }

    public class GUISkin : Object
    {
    }

    public class GUIStyle
    {
        public string name = string.Empty;
    }

    public static class GUI
    {
        static readonly GUISkin defaultSkin = new GUISkin { name = "default" };
        static readonly List<GUIRecord> drawn = new List<GUIRecord>();
        static string pendingText;

        public static GUISkin skin { get; set; } = defaultSkin;

        /// <summary>Maps GUI space to screen space (y down); identity at the start of each frame.</summary>
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>Controls drawn in the last frame's OnGUI, in drawing order.</summary>
        public static IReadOnlyList<GUIRecord> Drawn
        {
            get { return drawn; }
        }

        /// <summary>Host: the next TextField drawn takes this as its whole new value.</summary>
        public static void HostType(string text)
        {
            pendingText = text ?? string.Empty;
        }

        internal static void Begin()
        {
            drawn.Clear();
            skin = defaultSkin;
            matrix = Matrix4x4.identity;
        }

        static Vector2 ToScreen(Vector2 guiPoint)
        {
            Vector3 p = matrix.MultiplyPoint(new Vector3(guiPoint.x, guiPoint.y, 0f));
            return new Vector2(p.x, Screen.height - p.y);
        }

        static bool ReleasedIn(Rect rect)
        {
            if (!Input.GetMouseButtonUp(0))
                return false;
            Vector3 m = Input.mousePosition;
            Vector3 p = matrix.inverse.MultiplyPoint(new Vector3(m.x, Screen.height - m.y, 0f));
            return rect.Contains(new Vector2(p.x, p.y));
        }

        static void Record(string kind, string text, GUIStyle style, Rect rect, bool selected = false)
        {
            drawn.Add(new GUIRecord(kind, text ?? string.Empty, style == null ? null : style.name, ToScreen(rect.center), selected));
        }

        static string NameOf(Texture texture)
        {
            return texture == null ? string.Empty : texture.name;
        }

        public static bool Button(Rect position, string text)
        {
            return Button(position, text, null);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record("Button", text, style, position);
            return ReleasedIn(position);
        }

        // The rect is split into equal cells side by side.
        public static int Toolbar(Rect position, int selected, Texture[] images)
        {
            string[] cells = images.Select(NameOf).ToArray();
            int result = selected;
            float w = position.width / cells.Length;
            var rects = new Rect[cells.Length];
            for (int i = 0; i < cells.Length; i++)
            {
                rects[i] = new Rect(position.x + w * i, position.y, w, position.height);
                if (ReleasedIn(rects[i]))
                    result = i;
            }
            for (int i = 0; i < cells.Length; i++)
                Record("Toolbar", cells[i], null, rects[i], i == result);
            return result;
        }

        public static void Box(Rect position, Texture image)
        {
            Record("Box", NameOf(image), null, position);
        }

        public static void Box(Rect position, string text)
        {
            Record("Box", text, null, position);
        }

        public static void Label(Rect position, string text)
        {
            Record("Label", text, null, position);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("Texture", NameOf(image), null, position);
        }

        /// <summary>Returns the text the host typed (cut to maxLength), else the text given.</summary>
        public static string TextField(Rect position, string text, int maxLength)
        {
            string result = text ?? string.Empty;
            if (pendingText != null)
            {
                result = pendingText.Length > maxLength ? pendingText.Substring(0, maxLength) : pendingText;
                pendingText = null;
            }
            Record("TextField", result, null, position);
            return result;
        }

        /// <summary>The typed text goes to the next TextField drawn, focused or not.</summary>
        public static void FocusControl(string name)
        {
        }

        /// <summary>Names the next control for FocusControl; the one text field needs no name.</summary>
        public static void SetNextControlName(string name)
        {
        }
    }
}
