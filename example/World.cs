// The host's part: plays Unity. It builds what the boot scene and each scene file would hold
// (GameObjects, serialized fields set through reflection as Unity's loader sets them, blank placeholder
// sprites and atlases, the input action asset), and turns input lines into input actions, clicks,
// hovers and frames. Scene 3 is the soundtrack list input viewer's caller; scene 4 (credits) holds
// nothing in this project. The tests build their world with this same code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.LanguageSetting;
using Seldalia.AppCommon.Localize;
using Seldalia.AppCommon.MouseUI;
using Seldalia.AppCommon.Pagination;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.System;
using Seldalia.AppCommon.UserInput;
using Seldalia.FS04.ArtWork;
using Seldalia.FS04.System;
using Seldalia.FS04.Top;
using Seldalia.FS04Common.RuntimeData;
using Seldalia.FS04Common.System;
using Seldalia.FS04Common.Soundtrack;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The state is static and shared by Program and the tests. Start must run before Input, Wait
    /// or the guide lookups: inputActionAsset is only set in Boot, and the objects they search for
    /// only exist after the scenes are built.
    /// </summary>
    public static class World
    {
        /// <summary>
        /// The length of one simulated frame in seconds. Wait(1) steps 20 frames of 0.05 s each.
        /// </summary>
        public const float FrameTime = 0.05f;
        /// <summary>
        /// Used by the soundtrack list's scroll check. Six tracks exceed four rows, so the list
        /// counts as scrollable whenever it is shown.
        /// </summary>
        public const int VisibleSoundtrackRows = 4;

        /// <summary>
        /// Rebuilt by every Boot from the UserInputActionMap names. Input looks actions up in it by
        /// the word typed.
        /// </summary>
        private static InputActionAsset inputActionAsset;

        /// <summary>The scene built last.</summary>
        public static string SceneName { get; private set; }

        /// <summary>What the soundtrack list's caller did, in order.</summary>
        public static List<string> SoundtrackLog { get; } = new();

        /// <summary>A new play: assets, boot objects and scenes as the build holds them, then the title scene.</summary>
        public static void Start(RuntimePlatform platform)
        {
            EngineHost.EndPlay();
            Application.platform = platform;
            // The log is static and outlives a play, so each Start empties it. Only entries from
            // this play then remain.
            SoundtrackLog.Clear();

            // One title atlas holds both languages' UI and Title sprites. The art atlases are one
            // per language folder with three pages each, e.g. "ArtWork/Atlas/en/ArtAtlas" holds
            // Art1_en, Art2_en and Art3_en. These must be added before Boot, which loads them by
            // path.
            Resources.Add("LocalizedUI/TitleAtlas", new SpriteAtlas("TitleAtlas", Blanks("UI_ja", "UI_en", "Title_ja", "Title_en")));
            foreach (var language in new[] { "ja", "en" })
            {
                Resources.Add($"ArtWork/Atlas/{language}/ArtAtlas", new SpriteAtlas("ArtAtlas", Blanks($"Art1_{language}", $"Art2_{language}", $"Art3_{language}")));
            }

            // Scene builders are keyed by build index: 2 title, 3 soundtrack, 4 credit, 5 art
            // work. The boot objects are not a registered scene; Boot creates them directly.
            SceneManager.Register(2, BuildTopScene);
            SceneManager.Register(3, BuildSoundtrackScene);
            // The credit scene is only a named root, activated at once, with no components.
            // Entering it changes "scene" to "Credit" and nothing else.
            SceneManager.Register(4, () => Root("CreditScene", "Credit").SetActive(true));
            SceneManager.Register(5, BuildArtWorkScene);

            Boot();
            // Blocks on the load task, so Start returns only after the title scene's post-load
            // step has finished. An exception thrown inside it surfaces from here.
            SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadScene(2).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Each root is built inactive and all its serialized fields are set first. Only then are
        /// the roots activated, together, at the end. This way no component wakes with an empty
        /// field. Activation follows the array below, not the order of building: the data manager
        /// wakes before the asset path manager. Only the camera is marked DontDestroyOnLoad here.
        /// </summary>
        private static void Boot()
        {
            inputActionAsset = new InputActionAsset(Enum.GetNames<UserInputActionMap>());
            var camera = Root("MainCamera");
            Add<Camera>(camera);
            Object.DontDestroyOnLoad(camera);

            var assetPathManager = Root("FS04AssetPathManager");
            // Resources.Load runs here, after Start has added the atlases. The English art atlas
            // is the one given, and the layout data is a bare ScriptableObject named
            // ArtPageLayout.
            Add<FS04AssetPathManager>(assetPathManager,
                "targetTitleSpriteAtlas", Resources.Load<SpriteAtlas>("LocalizedUI/TitleAtlas"),
                "targetArtSpriteAtlas", Resources.Load<SpriteAtlas>("ArtWork/Atlas/en/ArtAtlas"),
                "targetArtPageLayoutData", new ScriptableObject { name = "ArtPageLayout" });

            var userInputManager = Root("UserInputManager");
            // The guide's CanvasGroup is the one GuideAlpha reads, so "guide alpha" in Program
            // follows its fade.
            Add<UserInputManager>(userInputManager,
                "inputActionAsset", inputActionAsset,
                "userInputGuideView", Add<CanvasGroup>(Child("InputGuide", userInputManager)));

            var dialogManager = Root("CommonDialogManager");
            var dialog = Child("Dialog", dialogManager);
            // The dialog buttons are yes then no. A CommonDialogModel's actions are invoked by the
            // same index, so action 0 runs on DialogYes.
            Add<CommonDialogManager>(dialogManager,
                "dialogView", dialog,
                "dialogButtons", new[] { Add<Button>(Child("DialogYes", dialog)), Add<Button>(Child("DialogNo", dialog)) });

            var mouseUIManager = Root("MouseUIManager");
            // These are the two objects MouseUIManager switches on and off. Program reports them
            // under their names BackToTopButton and PaginationMouseUI.
            Add<MouseUIManager>(mouseUIManager,
                "backToTopSceneButton", Child("BackToTopButton", mouseUIManager),
                "paginationMouseUI", Child("PaginationMouseUI", mouseUIManager));

            var dataManager = Root("FS04DataManager");
            Add<FS04DataManager>(dataManager);
            var sceneLoadManager = Root("SceneLoadManager");
            Add<SceneLoadManager>(sceneLoadManager);
            foreach (var root in new[] { camera, dataManager, assetPathManager, userInputManager, dialogManager, mouseUIManager, sceneLoadManager })
            {
                root.SetActive(true);
            }
        }

        private static void BuildTopScene()
        {
            var root = Root("TopScene", "Top");
            var buttonList = Child("TopButtonList", root);
            // Each cell gets a Button on itself, so "click ArtWork" invokes it. It also gets a
            // child "<name>Cursor" with an Image, which Program reads for the title cursor. The
            // array order is relied on below: cells[0] is ArtWork and cells[4] is Quit.
            var cells = new[] { "ArtWork", "Soundtrack", "Language", "Credit", "Quit" }.Select(name =>
            {
                var cell = Child(name, buttonList);
                return Add<TopButtonListCellViewer>(cell,
                    "cursorImage", Add<Image>(Child(name + "Cursor", cell)),
                    "targetButton", Add<Button>(cell));
            }).ToArray();

            // The ScreenMode object carries both the Button and the Image. The Image's sprite
            // switches between the two named sprites, and Program prints that sprite's name.
            var screenMode = Child("ScreenMode", root);
            var languageSetting = Child("LanguageSetting", root);
            var languageView = Child("LanguageView", languageSetting);
            var uiImage = Child("UIImage", root);
            var titleImage = Child("TitleImage", root);
            var titleAtlas = Resources.Load<SpriteAtlas>("LocalizedUI/TitleAtlas");

            // The whole title scene is wired into TopSceneController through nested Add calls,
            // each returning its component. The images start on the English sprites, matching the
            // default language "en". spriteName "UI" plus "_" and the language gives "UI_en" or
            // "UI_ja", the names in the title atlas.
            Add<TopSceneController>(root,
                "sceneCanvas", Add<Canvas>(Child("TopCanvas", root)),
                "topButtonListViewer", Add<TopButtonListViewer>(buttonList,
                    "artWorkButton", cells[0], "soundtrackButton", cells[1], "languageSettingButton", cells[2],
                    "creditButton", cells[3], "quitButton", cells[4]),
                "topButtonListInputViewer", Add<TopButtonListInputViewer>(buttonList),
                "languageSettingController", Add<LanguageSettingController>(languageSetting,
                    "languageSettingView", languageView,
                    "languageButtons", new[] { Add<Button>(Child("Japanese", languageView)), Add<Button>(Child("English", languageView)) },
                    "languages", new[] { "ja", "en" }),
                "screenModeChangeViewer", Add<ScreenModeChangeViewer>(screenMode,
                    "screenModeChangeButton", Add<Button>(screenMode),
                    "buttonImage", Add<Image>(screenMode),
                    "windowModeButtonSprite", new Sprite { name = "WindowModeButton" },
                    "fullScreenModeButtonSprite", new Sprite { name = "FullScreenModeButton" }),
                "localizedUIImage", Add<LocalizedUIImage>(uiImage,
                    "targetImage", Add<Image>(uiImage, "sprite", titleAtlas.GetSprite("UI_en")), "spriteName", "UI"),
                "localizedTitleImage", Add<LocalizedTitleImage>(titleImage,
                    "targetImage", Add<Image>(titleImage, "sprite", titleAtlas.GetSprite("Title_en")), "spriteName", "Title"));
            // Activated only after every nested Add above has set its fields.
            root.SetActive(true);
        }

        private static void BuildArtWorkScene()
        {
            var root = Root("ArtWorkScene", "ArtWork");
            var pagination = Child("Pagination", root);
            // The guide fades in over 1 s and out over 2 s, which is 20 and 40 frames of Wait. The
            // dark grey colour is what the background is reset to when its default is restored.
            Add<ArtWorkSceneController>(root,
                "sceneCanvas", Add<Canvas>(Child("ArtWorkCanvas", root)),
                "paginationController", Add<PaginationController>(pagination,
                    "artImage", Add<Image>(Child("ArtImage", pagination)),
                    "paginationBackgroundImage", Add<Image>(Child("PaginationBackground", pagination)),
                    "paginationBackgroundDefaultColor", new Color(0.1f, 0.1f, 0.1f),
                    "artImageInputViewer", Add<ArtImageInputViewer>(pagination)),
                "guideFadeInTime", 1f,
                "guideFadeOutTime", 2f);
            root.SetActive(true);
        }

        /// <summary>The soundtrack list input viewer's caller: a short list whose delegates say what they do.</summary>
        private static void BuildSoundtrackScene()
        {
            // The soundtrack scene has no controller: the input viewer is wired directly below,
            // with delegates that log what they stand for.
            var root = Root("SoundtrackScene", "Soundtrack");
            var list = Child("SoundtrackList", root);
            // Six tracks, Track1 to Track6, are anchored to the list's top edge. They are 50 units
            // high and spaced 60 apart, 20 narrower than the list. Track1 sits at y -30, Track2 at
            // -90 and so on down to Track6 at -330.
            var entries = Enumerable.Range(0, 6).Select(i => Add<RectTransform>(Child($"Track{i + 1}", list),
                "anchorMin", new Vector2(0, 1), "anchorMax", new Vector2(1, 1),
                "anchoredPosition", new Vector2(0, -60 * i - 30), "sizeDelta", new Vector2(-20, 50))).ToArray();
            // The cursor is a child of the list. Hiding the list therefore also takes the cursor
            // out of the hierarchy.
            var viewer = Add<SoundtrackListInputViewer>(root, "cursorImage", Add<Image>(Child("SoundtrackListCursor", list)));
            // The root is activated before Init and Active, so the viewer is awake before its
            // delegates arrive.
            root.SetActive(true);

            var data = Singleton<FS04RuntimeDataManager>.Instance;
            // These locals are captured by the delegates below. They start over each time the
            // scene is built: volume 5 of 0 to 10, playing -1 meaning nothing played yet, and not
            // muted.
            var volume = 5;
            var playing = -1;
            var muted = false;
            string Selected() => entries[data.CurrentSelectedSoundtrackIndex].name;
            void Select(int index)
            {
                // The clamp keeps the selection on the list. Moving up from Track1 stays at index
                // 0 and moving down from Track6 stays at 5, and both still log "select".
                data.CurrentSelectedSoundtrackIndex = Math.Clamp(index, 0, entries.Length - 1);
                Say($"select {Selected()}");
            }

            // Init takes its delegates by position, and each one's log line names what it stands
            // for. The first hands back the selected entry's RectTransform. Volume steps are
            // capped: from 9, two presses give "volume 10" twice.
            viewer.Init(
                () => entries[data.CurrentSelectedSoundtrackIndex],
                () => Select(data.CurrentSelectedSoundtrackIndex - 1),
                () => Select(data.CurrentSelectedSoundtrackIndex + 1),
                () => Say($"volume {volume = Math.Min(volume + 1, 10)}"),
                () => Say($"volume {volume = Math.Max(volume - 1, 0)}"),
                () => Say($"play {entries[playing = data.CurrentSelectedSoundtrackIndex].name}"),
                () =>
                {
                    // Cue moves the selection onto the playing track and then moves the cursor to
                    // it. With nothing played yet, only the message is logged and the selection
                    // stays.
                    Say(playing < 0 ? "cue: nothing playing" : $"cue {entries[data.CurrentSelectedSoundtrackIndex = playing].name}");
                    viewer.MoveCursorUI();
                },
                () => Say($"play next {entries[playing = (playing + 1) % entries.Length].name}"),
                () => Say((muted = !muted) ? "mute" : "unmute"),
                wheel => Say($"scroll {wheel}"),
                () => { list.SetActive(!list.activeSelf); Say(list.activeSelf ? "list shown" : "list hidden"); },
                () => Say($"export {Selected()} to {Singleton<FS04CommonDataManager>.Instance.SoundtrackExportDirectoryName}"),
                () => Say("skip to previous page"),
                () => Say("skip to next page"),
                () => Say(playing < 0 ? "playing cursor: none" : $"playing cursor on {entries[playing].name}"),
                () => Say($"selected image on {Selected()}"),
                () =>
                {
                    // The viewer is made inactive before the title scene loads, so it takes no
                    // further input. The load task is not awaited here.
                    viewer.Inactive();
                    SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadScene(2);
                },
                () => Say("play info shown"),
                () => data.CurrentSelectedSoundtrackIndex == entries.Length - 1,
                () => list.activeSelf && entries.Length > VisibleSoundtrackRows);
            // Activated only after Init, so every delegate is set before input can reach it.
            viewer.Active();
        }

        /// <summary>
        /// Each action goes to both SoundtrackLog, for the tests, and the console, for the person
        /// typing.
        /// </summary>
        private static void Say(string done)
        {
            SoundtrackLog.Add(done);
            Console.WriteLine(done);
        }

        /// <summary>
        /// One input line: "ACTION [x y]" presses and releases an action, "hold ACTION x y SECONDS" holds it,
        /// "click NAME" and "hover NAME" use the mouse on a shown object, "wait SECONDS" lets frames pass.
        /// </summary>
        public static void Input(string line)
        {
            // Empty entries are dropped, so runs of spaces are harmless. A blank line gives no
            // words, FirstOrDefault returns null, and nothing happens.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    return;
                case "wait":
                    Wait(Number(words[1]));
                    return;
                case "click":
                    // Invokes the Button's onClick directly rather than sending pointer events. An
                    // object that is hidden or missing makes Shown throw ArgumentException first.
                    Shown(words[1]).GetComponent<Button>().onClick.Invoke();
                    return;
                case "hover":
                    Shown(words[1]).GetComponent<IPointerEnterHandler>().OnPointerEnter(new PointerEventData());
                    return;
                case "hold":
                    // The action is held for the given time. "hold ACTION 0 -1 0.5" presses with
                    // (0, -1), steps 10 frames, then releases.
                    var held = inputActionAsset.FindAction(words[1], true);
                    held.Press(new Vector2(Number(words[2]), Number(words[3])));
                    Wait(Number(words[4]));
                    held.Release();
                    return;
                default:
                    var action = inputActionAsset.FindAction(words[0], true);
                    // A value is only passed when two numbers follow. "ACTION 1 0" presses with
                    // (1, 0), but "ACTION 1" has only two words, so the lone number is ignored and
                    // the value is null. No frame passes between press and release.
                    action.Press(words.Length > 2 ? new Vector2(Number(words[1]), Number(words[2])) : null);
                    action.Release();
                    return;
            }
        }

        public static void Wait(float seconds)
        {
            // Seconds are turned into whole frames by rounding. 1 s gives 20 frames and 0.07 s
            // gives 1 frame, while 0.02 s rounds to 0, so no frame is stepped.
            for (var frame = 0; frame < Math.Round(seconds / FrameTime); frame++) EngineHost.Step(FrameTime);
        }

        /// <summary>How far the input guide has faded in.</summary>
        public static float GuideAlpha => Find("InputGuide").GetComponent<CanvasGroup>().alpha;

        /// <summary>A GameObject by name, shown or hidden.</summary>
        public static GameObject Find(string name) => Object.FindObjectsOfType<GameObject>(true).FirstOrDefault(g => g.name == name);

        /// <summary>
        /// Used by click and hover. The ArgumentException reaches Program as "? 'NAME' is not on
        /// screen".
        /// </summary>
        private static GameObject Shown(string name)
        {
            var gameObject = Find(name);
            if (gameObject == null || !gameObject.activeInHierarchy) throw new ArgumentException($"'{name}' is not on screen");
            return gameObject;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same on any machine locale. Text that is not
        /// a number throws FormatException, which Program catches.
        /// </summary>
        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        /// <summary>
        /// The sprites carry only a name. That is enough for atlas lookup by name and for Program's
        /// output.
        /// </summary>
        private static Sprite[] Blanks(params string[] names) => names.Select(name => new Sprite { name = name }).ToArray();

        /// <summary>A scene's root, built inactive so that Awake runs once its fields are set.</summary>
        private static GameObject Root(string name, string sceneName = null)
        {
            // SceneName only changes when a scene name is given. Boot's roots therefore leave it
            // unchanged, and it first becomes "Top" when the title scene is built.
            SceneName = sceneName ?? SceneName;
            var gameObject = new GameObject(name);
            gameObject.SetActive(false);
            return gameObject;
        }

        private static GameObject Child(string name, GameObject parent)
        {
            // A child stays active itself. It is hidden only through its inactive root until that
            // root is activated.
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent.transform);
            return gameObject;
        }

        /// <summary>Adds a component (or takes the one there) and sets its serialized values from name, value pairs.</summary>
        private static T Add<T>(GameObject gameObject, params object[] values) where T : Component, new()
        {
            // DeclaredOnly is combined with the walk up the base types below so that private
            // fields declared on a base class are found. Searching from the derived type alone
            // does not return them. For example, LocalizedTitleImage's targetImage and spriteName
            // are private in LocalizedUIImage, so the walk steps up one type to reach them.
            const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // A second Add of the same type on one object sets values on the component already
            // there instead of adding another.
            var component = gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
            // Values come as name, value pairs. An odd count makes values[i + 1] throw
            // IndexOutOfRangeException.
            for (var i = 0; i < values.Length; i += 2)
            {
                var name = (string)values[i];
                var type = component.GetType();
                while (type != null && type.GetField(name, declared) == null) type = type.BaseType;
                if (type == null)
                {
                    // With no such field anywhere in the chain, a public property of that name on
                    // the runtime type is set instead, such as Image.sprite or
                    // RectTransform.anchoredPosition. If there is no such property either,
                    // GetProperty returns null and the call throws NullReferenceException.
                    component.GetType().GetProperty(name).SetValue(component, values[i + 1]);
                }
                else
                {
                    type.GetField(name, declared).SetValue(component, values[i + 1]);
                }
            }
            return component;
        }
    }
}
