// The start: World plays the engine's part; this reads one input per line (see World.Input) and
// prints what changed on screen after each. "--platform NAME" picks the runtime device (a
// RuntimePlatform name; WindowsPlayer by default).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.RuntimeData;
using Seldalia.AppCommon.System;
using Seldalia.FS04.Top;
using Seldalia.FS04Common.RuntimeData;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Starts the play, then reads one line at a time until input runs out (ReadLine gives
        /// null) or something requests quit. The platform argument is parsed before the loop's try
        /// block, so its errors end the program. If "--platform" is the last argument,
        /// args[platformAt + 1] throws IndexOutOfRangeException. An unknown name makes Enum.Parse
        /// throw ArgumentException.
        /// </summary>
        public static void Main(string[] args)
        {
            var platformAt = Array.IndexOf(args, "--platform");
            World.Start(platformAt >= 0 ? Enum.Parse<RuntimePlatform>(args[platformAt + 1]) : RuntimePlatform.WindowsPlayer);
            // Holds the value last printed for each key. It starts empty, so the first
            // PrintChanges prints every key on the title screen.
            var shown = new Dictionary<string, string>();
            PrintChanges(shown);
            while (!Application.isQuitRequested && Console.ReadLine() is { } line)
            {
                // Only the exception types a badly typed line produces are caught here. A missing
                // word (IndexOutOfRange), a non-number (FormatException) and an object not on
                // screen (ArgumentException from World.Shown) each print "? message". Any other
                // exception still ends the program.
                try
                {
                    World.Input(line);
                }
                catch (Exception e) when (e is ArgumentException or FormatException or IndexOutOfRangeException)
                {
                    Console.WriteLine($"? {e.Message}");
                }
                // Changes are printed after every line, including one that failed part way: a
                // "hold" may already have pressed its action before a later word fails to parse.
                PrintChanges(shown);
            }
        }

        /// <summary>
        /// Prints only the keys whose value differs from the last print, and a missing key counts
        /// as "-". The keys of both dictionaries are joined so a key that disappears is still
        /// printed. For example, "page" vanishes when leaving the art scene, so it prints "  page:
        /// -" and stores "-". After that it stays silent while absent. ToList snapshots the keys
        /// first, because writing new keys into shown while enumerating shown.Keys would invalidate
        /// the enumeration.
        /// </summary>
        private static void PrintChanges(Dictionary<string, string> shown)
        {
            var now = OnScreen();
            foreach (var key in shown.Keys.Union(now.Keys).ToList())
            {
                var value = now.GetValueOrDefault(key, "-");
                if (shown.GetValueOrDefault(key, "-") != value) Console.WriteLine($"  {key}: {value}");
                shown[key] = value;
            }
        }

        private static Dictionary<string, string> OnScreen()
        {
            // An object that does not exist also reads as "hidden", so a key built with this never
            // tells absent from inactive.
            string Shown(string name) => World.Find(name)?.activeInHierarchy == true ? "shown" : "hidden";
            // "none" covers both a missing object and an Image with no sprite.
            string SpriteOf(string name) => World.Find(name)?.GetComponent<Image>().sprite?.name ?? "none";

            var screen = new Dictionary<string, string>
            {
                ["scene"] = World.SceneName,
                ["screen mode"] = Screen.fullScreenMode.ToString(),
                ["guide alpha"] = World.GuideAlpha.ToString("0.00"),
                ["dialog"] = SingletonMonoBehaviour<CommonDialogManager>.Instance.OpenDialogType?.ToString() ?? "none",
                ["back-to-top button"] = Shown("BackToTopButton"),
                ["pagination mouse UI"] = Shown("PaginationMouseUI"),
                ["app"] = Application.isQuitRequested ? "quit" : "running",
            };
            // The title keys are only added while TopButtonListCellViewer components are found,
            // that is, while the title scene's objects exist. In other scenes these keys drop out
            // and print as "-".
            var cells = Object.FindObjectsOfType<TopButtonListCellViewer>();
            if (cells.Length > 0)
            {
                // A null is appended when ScreenMode is hidden, and OfType<string> then drops it.
                // This gives "ArtWork, Soundtrack, Language, Credit, Quit, ScreenMode" with the
                // button, and the list without ScreenMode otherwise.
                screen["title buttons"] = string.Join(", ", cells.Select(cell => cell.name).Append(Shown("ScreenMode") == "shown" ? "ScreenMode" : null).OfType<string>());
                // A cell counts as under the cursor when its own "<name>Cursor" child is active in
                // itself (activeSelf), whatever its parents' state.
                screen["title cursor"] = string.Join(", ", cells.Where(cell => World.Find(cell.name + "Cursor").activeSelf).Select(cell => cell.name));
                screen["screen mode button"] = SpriteOf("ScreenMode");
                screen["language view"] = Shown("LanguageView");
                screen["UI image"] = SpriteOf("UIImage");
                screen["title image"] = SpriteOf("TitleImage");
            }
            // ArtImage is only built by the art work scene. The page is shown with its sprite,
            // e.g. "0 (Art1_en)".
            if (World.Find("ArtImage") != null)
            {
                screen["page"] = $"{Singleton<RuntimeDataManager>.Instance.CurrntSelectedPage} ({SpriteOf("ArtImage")})";
                screen["background"] = World.Find("PaginationBackground").GetComponent<Image>().color.ToString();
            }
            // SoundtrackListCursor is only built by the soundtrack scene, so these three keys mark
            // that scene.
            if (World.Find("SoundtrackListCursor") != null)
            {
                screen["soundtrack list"] = Shown("SoundtrackList");
                screen["selected soundtrack"] = Singleton<FS04RuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex.ToString();
                screen["cursor position"] = World.Find("SoundtrackListCursor").GetComponent<Image>().rectTransform.anchoredPosition.ToString();
            }
            return screen;
        }
    }
}
