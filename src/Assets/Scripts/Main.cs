/*
 * Runs a grid puzzle built in Unity in two modes. Play mode runs in builds or other scenes; editor
 * mode runs only inside the Unity editor on the scene named "Editor". ManualStart does platform,
 * ad and sprite setup, picks a mouse handler and reads level metadata, then hands off to the
 * platform save loading. OnLoadSave either wires the editor panel and builds a level, or opens the
 * title view. Load takes jsonLevel from the cached pack for loadPack/loadLevel, rebuilds gridSetup
 * through BuildGrid and fills its cells in puzzle, solution or resumed order. Update routes input
 * each frame to views and mouseHandler, and editor saves rewrite the pack and meta resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;
using Assets.Scripts.Analytics;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Platform;
using Assets.Scripts.Controllers.Test;
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using Assets.Scripts.VK;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using DG.Tweening;
using Gamelogic;
using Gamelogic.Grids;
using GoogleMobileAds.Api;
using JetBrains.Annotations;
using Kender.uGUI;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Vector3 = UnityEngine.Vector3;
using Text = UnityEngine.UI.Text;

namespace Assets.Scripts
{
    public class Main : Singleton<Main>
    {
        /// <summary>
        /// Current grid; BuildGrid replaces it on every rebuild, so any reference to an older
        /// gridSetup goes stale after a size, side, shape or level change.
        /// </summary>
        public IGridSetup gridSetup;

        public GameObject cellPrefab;
        public GameObject flatTriCellPrefab;
        public GameObject flatHexCellPrefab;
        /// <summary>
        /// Parent of the grid cells, created in OnLoadSave's paths; Update does nothing while it is
        /// still null, so no input is handled before loading finishes.
        /// </summary>
        [NonSerialized]
        public GameObject root;

        [NonSerialized]
        public ComboBox comboBox;
        [NonSerialized]
        public ComboBox sideComboBox;
        [NonSerialized]
        public ComboBox modeComboBox;
        [NonSerialized]
        public ComboBox saveComboBox;
        [NonSerialized]
        public InputField numberInputField;
        [NonSerialized]
        public GameObject colorPalete;
        /// <summary>
        /// Captions in "WxH" form; BuildGrid splits them on 'x', and sizeComboBox positions match
        /// this list, which BuildGrid relies on when it selects an item by IndexOf.
        /// </summary>
        private readonly List<string> SIZES = new List<string>
        {
            "2x1",
            "2x2",
            "2x3",
            "3x2",
            "3x3",
            "3x4",
            "3x5",
            "4x4",
            "4x5",
            "5x5",
        };
        /// <summary>
        /// Side-length choices; the sideDropdown position i maps to SIDES[i], e.g. position 2 gives
        /// side 3.
        /// </summary>
        private readonly List<int> SIDES = new List<int>
        {
            1,
            2,
            3,
            4,
            5,
            6,
        };
        /// <summary>
        /// One dropdown per color slot, read in this order by UpdateSelectedColors and written in
        /// this order by OpenConstructor.
        /// </summary>
        private Dropdown[] colorDropdowns;
        private Dropdown sideDropdown;
        private Dropdown gridFormDropdown;
        [NonSerialized]
        public Text levelText;
        public JsonLevel jsonLevel;
        [NonSerialized]
        public ComboBox sizeComboBox;
        [NonSerialized]
        public Toggle mirroredToggle;
        [NonSerialized]
        public Button saveButton;
        [NonSerialized]
        public tk2dSprite bg;
        [NonSerialized]
        public tk2dSprite arrow;
        /// <summary>
        /// 1-based pack and level numbers; Load turns loadLevel into a list index by subtracting
        /// one.
        /// </summary>
        public int loadPack = 1;
        public int loadLevel = 1;
        public float scale = 1f;
        /// <summary>
        /// Packs already deserialized, keyed by pack number, so each resource is read at most once
        /// per session.
        /// </summary>
        private Dictionary<int, JsonLevelsPack> packs = new Dictionary<int, JsonLevelsPack>();
        /// <summary>
        /// Loads the pack on first access; later calls return the cached instance, so edits to it
        /// persist until SavePack writes them out.
        /// </summary>
        public JsonLevelsPack pack
        {
            get
            {
                if (!packs.ContainsKey(loadPack))
                {
                    LoadPack(loadPack);
                }

                return packs[loadPack];
            }
        }

        /// <summary>
        /// Reads the count from the meta file, keyed by the pack number as a string, not from the
        /// loaded pack; Next uses it as the upper bound.
        /// </summary>
        public int CurrentPackLevelsCount
        {
            get
            {
                return jsonMeta.levelsInPackCounts[loadPack.ToString()];
            }
        }

        /// <summary>
        /// Double-click window in seconds; in the editor a left click within this time of the
        /// previous one opens the constructor instead of reaching the grid.
        /// </summary>
        private float catchTime = 0.25f;
        private ComboBox gridShapeComboBox;
        [NonSerialized]
        public GameObject editorBar;
        public Save save;
        /// <summary>
        /// Copy of the level's cells in solution order; OnHintSelected treats a cell's position in
        /// this list as its correct flat index on the grid.
        /// </summary>
        private List<JsonCell> solutionCells = new List<JsonCell>();
        /// <summary>
        /// Lazily loaded part definitions, filled on first access to Parts, TriParts and HexParts.
        /// </summary>
        private JsonPuzzleParts parts;
        private JsonPuzzleParts triParts;
        private JsonPuzzleParts hexParts;

        public GameObject shine2;
        public GameObject shine1;
        public Sprite[] triangles;

        public IMouseHandler mouseHandler = new InGameMouseHandler();

        public string playerId;
        public JsonMeta jsonMeta;
        public bool isEditorScene;
        /// <summary>
        /// When set, the editor opens the last level of the pack instead of loadLevel.
        /// </summary>
        public bool openLast;
        public bool asNew;

        public String LevelName
        {
            get
            {
                // Example: pack 2, level 7 gives "2-7"; this string is also the key used in
                // save.completed.
                return loadPack + "-" + loadLevel;
            }
        }

        private void Start()
        {
            ManualStart();
        }

        /// <summary>
        /// isEditorScene must be set before InitFileResources, because InitMouseHandler reads
        /// IsEditorMode to pick the handler.
        /// </summary>
        public void ManualStart()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            isEditorScene = Application.loadedLevelName.Equals("Editor");

            // Builds run at a low framerate by default; OnHintSelected raises it only while its
            // animation plays.
            if (!Application.isEditor)
            {
                Platf.Inst.SetLowFramerate();
            }

            Platf.Inst.InitChecks();
            Platf.Inst.SetLanguage();

            InitializeMobileAds();

            // Every click bound through this binding plays "click" at volume 0.3.
            UnityUIOnClickBinding.onClickOptional = () => Singleton<SoundController>.Instance.Play("click", 0.3f);

            // Both sprites are found by hierarchy path, so a renamed or moved object makes
            // GetComponent run on null and throw here.
            bg = GameObject.Find("tk2dRoot/Bg").GetComponent<tk2dSprite>();
            arrow = GameObject.Find("tk2dRoot").transform.Find("Arrow").GetComponent<tk2dSprite>();

            InitFileResources();
            Platf.Inst.LoadSaveInit();
        }

        /// <summary>
        /// Initializes Google Mobile Ads with the app id first, then reward-based ads.
        /// </summary>
        private void InitializeMobileAds()
        {
            var appId = "YOUR_ADMOB_APP_ID";

            MobileAds.Initialize(appId);

            AdMob.InitRewardBased();
        }

        /// <summary>
        /// Sound and views are initialized, and every view closed, before either branch, so both
        /// modes start from a blank UI.
        /// </summary>
        public void OnLoadSave()
        {
            Singleton<SoundController>.Instance.ManualAwake();

            #region Views Init

            Views.Init();
            Views.CloseAll();

            #endregion

            if (IsEditorMode)
            {
                EditorLoading();
                return;
            }

            InGameLoading();
        }

        /// <summary>
        /// root is created last; until then Update returns at once, so the title view opens before
        /// any grid input is possible.
        /// </summary>
        private void InGameLoading()
        {
            InitServices();

            Views.titleViewHandler.Open();

            root = new GameObject("Grid");
        }

        /// <summary>
        /// Wires the editor panel by fixed hierarchy paths, hooks every control to its handler,
        /// then builds the level so the panel reflects it.
        /// </summary>
        private void EditorLoading()
        {
            root = new GameObject("Grid");

            var scaler = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
            // Constant pixel size keeps the editor panel at native pixel size whatever the window
            // resolution.
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;

            // The constructor grid stays hidden until a double click opens it; Update skips editor
            // shortcuts while it is active.
            Singleton<ConstructorGrid>.Instance.gameObject.SetActive(false);

            editorBar = GameObject.Find("Canvas/Panel");
            editorBar.SetActive(IsEditorMode);
            levelText = GameObject.Find("Canvas/Panel/Text").GetComponent<Text>();
            levelText.text = string.Empty;
            comboBox = GameObject.Find("Canvas/Panel/ComboBox").GetComponent<ComboBox>();
            sideComboBox = GameObject.Find("Canvas/Panel/SideComboBox").GetComponent<ComboBox>();
            sizeComboBox = GameObject.Find("Canvas/Panel/SizeComboBox").GetComponent<ComboBox>();
            modeComboBox = GameObject.Find("Canvas/Panel/ModeComboBox").GetComponent<ComboBox>();
            saveComboBox = GameObject.Find("Canvas/Panel/SaveComboBox").GetComponent<ComboBox>();
            sideDropdown = GameObject.Find("Canvas/Panel/SideDropdown").GetComponent<Dropdown>();
            gridFormDropdown = GameObject.Find("Canvas/Panel/GridFormDropdown").GetComponent<Dropdown>();
            gridShapeComboBox = GameObject.Find("Canvas/Panel/GridShapeComboBox").GetComponent<ComboBox>();
            numberInputField = GameObject.Find("Canvas/Panel/InputField").GetComponent<InputField>();
            colorPalete = GameObject.Find("Canvas/Panel/ColorPalette");
            // The palette starts hidden; gridSetup opens and closes it together with the
            // constructor.
            colorPalete.SetActive(false);
            colorDropdowns = new[]
            {
                colorPalete.transform.Find("Color1Dropdown").GetComponent<Dropdown>(), 
                colorPalete.transform.Find("Color2Dropdown").GetComponent<Dropdown>(), 
                colorPalete.transform.Find("Color3Dropdown").GetComponent<Dropdown>(), 
                colorPalete.transform.Find("Color4Dropdown").GetComponent<Dropdown>(), 
                colorPalete.transform.Find("Color5Dropdown").GetComponent<Dropdown>(), 
                colorPalete.transform.Find("Color6Dropdown").GetComponent<Dropdown>(), 
            };

            mirroredToggle = GameObject.Find("Canvas/Panel/Toggle").GetComponent<Toggle>();
            mirroredToggle.onValueChanged.AddListener(arg0 =>
            {
                UpdateSelectedMirroredState();
            });

            saveButton = GameObject.Find("Canvas/Panel/SaveButton").GetComponent<Button>();

            // Each handler casts the selected position back to the enum, which matches the listed
            // value only while the enum's values run 0, 1, 2… in order.
            FillComboBox(typeof(Shape), comboBox, i => UpdateSelectedShape(((Shape)i).ToString()));
            FillComboBox(typeof(FlatHexSide), sideComboBox, i => UpdateSelectedSide((FlatHexSide)i));
            FillComboBox(typeof(Mode), modeComboBox, i => UpdateSelectedMode((Mode)i));
            FillComboBox(typeof(GridShape), gridShapeComboBox, i => UpdateGridShape((GridShape)i));
            FillComboBox(typeof(GridForm), gridFormDropdown, i => UpdateGridForm((GridForm)i));

            for (int count = 0; count < colorDropdowns.Length; count++)
            {
                // Copies the loop variable so each lambda keeps its own slot number; capturing
                // count directly would give every handler the final value, 6.
                var count1 = count;
                FillComboBox(typeof(ShapeColor), colorDropdowns[count], i => UpdateColor((ShapeColor)i, count1));    
            }

            FillSaveComboBox();
            FillSizeComboBox();
            FillSideDropdown();

            if (openLast)
            {
                // Level numbers are 1-based, so the count is the number of the last level, e.g. 14
                // levels gives level 14.
                loadLevel = pack.levels.Count;
            }
            Build();

            EasySingleton<EasyBinding>.Instance.SetOnClick(() => EditorPanelView.Load, () => Load());
            EasySingleton<EasyBinding>.Instance.SetOnClick(() => EditorPanelView.SaveNew, Save);

            EasySingleton<EasyBinding>.Instance.SetOnClick(() => EditorPanelView.ApplyColor, UpdateSelectedColors);
            EasySingleton<EasyBinding>.Instance.SetOnClick(() => EditorPanelView.Generate, Generate);
            EasySingleton<EasyBinding>.Instance.SetOnClick(() => EditorPanelView.Paint, Paint);
        }

        private void Paint()
        {
            gridSetup.Paint(new Dictionary<string, ShapeColor>(), 0);
        }

        private void Generate()
        {
            gridSetup.Reset();
            gridSetup.GenerateAll();
        }

        /// <summary>
        /// The constructor is closed first so the grid is visible again, then the six dropdown
        /// values are applied, in slot order, to the first highlighted cell only.
        /// </summary>
        private void UpdateSelectedColors()
        {
            CloseConstructor();

            // With nothing highlighted the call only closes the constructor.
            if (!gridSetup.HasAnyHighlight) return;

            gridSetup.FirstHighlightedCell.SetColors(colorDropdowns.Select(t => (ShapeColor)t.value).ToArray());
            OnAnyChange();
        }

        private void UpdateColor(ShapeColor shapeColor, int number)
        {
        }

        public static void InitServices()
        {
            Singleton<AnalyticsInst>.Instance.ManualStart();

            AdMob.RequestBanner();
            Platf.Inst.InitPaymentServices();
        }

        void InitFileResources()
        {
            InitMouseHandler();
            LoadMeta();
        }

        private void InitMouseHandler()
        {
            mouseHandler = IsEditorMode ? (IMouseHandler) new EditorMouseHandler() : new InGameMouseHandler();
        }

        /// <summary>
        /// A missing or unreadable file gives a fresh Save, and then every migration runs in
        /// ascending order. Example with no events and BiggestComplete 50: incTo60 applies (50 &gt;
        /// 6), incTo80 applies (50 &gt; 40), incTo120 and incTo140 do not apply but are still
        /// recorded. The result is returned, not written back, so the caller must persist it.
        /// </summary>
        public static Save LoadSave(string path)
        {
            var save = path.LoadAndDeserialize<Save>() ?? new Save();

            save = ProcessIncTo60(path, save);
            save = ProcessIncTo80(path, save);
            save = ProcessIncTo120(path, save);
            save = ProcessIncTo140(path, save);

            return save;
        }

        #region Migration

        /// <summary>
        /// Each migration applies at most once. Its event is recorded whether or not the threshold
        /// was passed, so a save below a threshold at first load is never migrated by that step
        /// later.
        /// </summary>
        private static Save ProcessIncTo60(string path, Save save)
        {
            if (!save.events.Contains("incTo60") && save.BiggestComplete > 6)
            {
                save.IncTo60();
            }

            if (!save.events.Contains("incTo60"))
            {
                save.events.Add("incTo60");
            }
            return save;
        }

        private static Save ProcessIncTo80(string path, Save save)
        {
            if (!save.events.Contains("incTo80") && save.BiggestComplete > 40)
            {
                save.IncTo80();
            }

            if (!save.events.Contains("incTo80"))
            {
                save.events.Add("incTo80");
            }
            return save;
        }

        private static Save ProcessIncTo120(string path, Save save)
        {
            if (!save.events.Contains("incTo120") && save.BiggestComplete > 60)
            {
                save.IncTo120();
            }

            if (!save.events.Contains("incTo120"))
            {
                save.events.Add("incTo120");
            }
            return save;
        }

        private static Save ProcessIncTo140(string path, Save save)
        {
            if (!save.events.Contains("incTo140") && save.BiggestComplete > 100)
            {
                save.IncTo140();
            }

            if (!save.events.Contains("incTo140"))
            {
                save.events.Add("incTo140");
            }
            return save;
        }

        #endregion

        public static void SaveGame(Save save, string path)
        {
            Platf.Inst.SaveGame(save, path, false);
        }

        /// <summary>
        /// Both conditions are required, so the "Editor" scene inside a player build runs as the
        /// game.
        /// </summary>
        public bool IsEditorMode
        {
            get { return Application.isEditor && isEditorScene; }
        }

        /// <summary>
        /// A loadLevel of zero or less builds nothing. In the editor the number is mirrored into
        /// the input field because Load reads the field and overrides loadLevel from it.
        /// </summary>
        public void Build(bool forceCleanStart = false)
        {
            if (loadLevel > 0)
            {
                if (IsEditorMode)
                {
                    numberInputField.text = loadLevel.ToString();
                }

                Load(forceCleanStart);
            }
        }

        /// <summary>
        /// Position 0 ("As new") sets the number to the next free slot, e.g. 12 levels gives 13;
        /// position 1 ("As #") keeps the typed number.
        /// </summary>
        private void FillSaveComboBox()
        {
            var saveOptions = new List<string>{ "As new", "As #"};

            FillComboBox(saveOptions.ConvertAll(input => (object) input), saveComboBox, i =>
            {
                if (i == 0)
                {
                    loadLevel = pack.levels.Count + 1;
                    numberInputField.text = loadLevel.ToString();
                }
            });
        }

        /// <summary>
        /// Takes the snapshot from the old grid before BuildGrid replaces gridSetup, then fills the
        /// new grid with it; shape, side and form stay the same.
        /// </summary>
        private void FillSizeComboBox()
        {
            FillComboBox(SIZES.ConvertAll(input => (object)input), sizeComboBox, i =>
            {
                gridSetup.SaveAsJsonDictionary();
                BuildGrid(sizeComboBox.Items[i].Caption, gridSetup.GridShape, gridSetup.FormSide, gridSetup.Form);
                gridSetup.FillWithSaved();
                OnAnyChange();
            });
        }

        /// <summary>
        /// Same snapshot-and-refill sequence as a size change, but only the side changes and the
        /// currently selected size caption is kept.
        /// </summary>
        private void FillSideDropdown()
        {
            FillComboBox(SIDES.ConvertAll(input => (object)input), sideDropdown, i =>
            {
                gridSetup.SaveAsJsonDictionary();
                BuildGrid(sizeComboBox.Items[sizeComboBox.SelectedIndex].Caption, gridSetup.GridShape, SIDES[i], gridSetup.Form);
                gridSetup.FillWithSaved();
                OnAnyChange();
            });
        }

        /// <summary>
        /// Cycles the side position modulo the number of sides in the grid's side enum, e.g. with
        /// six sides position 5 wraps to 0, then rechecks connections.
        /// </summary>
        public void Rotate()
        {
            sideComboBox.SelectItem((sideComboBox.SelectedIndex + 1) % Enum.GetValues(gridSetup.SideEnumType).Length);
            UpdateSelectedSide((FlatHexSide) sideComboBox.SelectedIndex);
            gridSetup.CheckConnections(OnWin);
        }

        /// <summary>
        /// Saving disables the button; any later edit re-enables it through OnAnyChange.
        /// </summary>
        public void Save()
        {
            string option = saveComboBox.Items[saveComboBox.SelectedIndex].Caption;
            var asNew = "As new".Equals(option);

            SaveNewAs(int.Parse(numberInputField.text) - 1, asNew);
            saveButton.interactable = false;
        }

        /// <summary>
        /// Builds a level from the current grid, takes its color map key from selectedColorMap, and
        /// computes a fresh puzzle order. An index past the end appends, so with 5 levels and
        /// number 8 the level becomes number 6. Otherwise RemoveAt then Insert replaces the level
        /// in place.
        /// </summary>
        void SaveNewAs(int index, bool asNew = false)
        {
            var lvl = new JsonLevel
            {
                name = "test",
                width = gridSetup.Width,
                height = gridSetup.Height,
                side = gridSetup.FormSide,
                colorMap = S.ColorMaps.Keys.ToList()[selectedColorMap],
                gridType = gridSetup.GridShape,
                gridForm = gridSetup.Form,
                cells = gridSetup.ToJsonCells(),
            };

            lvl.puzzleCellsIndexes = Shuffle(lvl);

            if (asNew)
            {
                pack.levels.Add(lvl);
            }
            else
            {

                if (index >= pack.levels.Count)
                {
                    pack.levels.Add(lvl);
                }
                else
                {
                    pack.levels.RemoveAt(index);
                    pack.levels.Insert(index, lvl);
                }
            }
            

            SavePack(pack);
        }

        /// <summary>
        /// Replaces the stored cells and clears the puzzle order, because the old indexes refer to
        /// the previous cell list; GeneratePuzzles rebuilds the order on the next Load.
        /// </summary>
        private void SaveSolutionIn(int index)
        {
            JsonLevel level = pack.levels[index];
            level.cells = gridSetup.ToJsonCells();
            level.puzzleCellsIndexes = null;

            SavePack(pack);
            LoadSolution();
            Debug.Log("Saved solution as " + (index + 1));
        }

        /// <summary>
        /// Stores the grid's current arrangement as the level's puzzle order, leaving its solution
        /// cells untouched.
        /// </summary>
        private void SavePuzzleIn(int index)
        {
            JsonLevel level = pack.levels[index];
            level.puzzleCellsIndexes = gridSetup.GetPuzzleCellIndexes(level);

            SavePack(pack);
            Debug.Log("Saved puzzle as " + (index + 1));
        }

        /// <summary>
        /// Writes only when running in the editor. The meta count is updated for loadPack, not read
        /// from the argument, then meta, JSON and protobuf files are written. The ".bin.bytes" file
        /// is what LoadPack reads as "levels-N.json.bin", since Resources paths omit the extension.
        /// </summary>
        private static void SavePack(JsonLevelsPack pack)
        {
            if (Application.isEditor)
            {
                var counts = Singleton<Main>.Instance.jsonMeta.levelsInPackCounts;
                var id = Singleton<Main>.Instance.loadPack.ToString();
                if (!counts.ContainsKey(id))
                {
                    counts.Add(id, 0);
                }

                counts[id] = pack.levels.Count;

                MyFileUtils.SaveToResources(Singleton<Main>.Instance.jsonMeta, "json-meta.json");

                var packPath = "levels-" + Singleton<Main>.Instance.loadPack + ".json";
                pack.SafeWriteToFile(packPath);
                ProtobufTest.SerializeToResources(packPath + ".bin.bytes", pack);
            }
        }

        /// <summary>
        /// A pack that is already cached is left as it is, so in-memory edits are not overwritten
        /// by the resource.
        /// </summary>
        public void LoadPack(int packNumber)
        {
            if (packs.ContainsKey(packNumber))
            {
                return;
            }
            string itemPath = "levels-" + packNumber + ".json.bin";
            var asset = Resources.Load<TextAsset>(itemPath);
            var stream = new MemoryStream(asset.bytes);
            var jsonLevelsPack = ProtoBuf.Serializer.Deserialize<JsonLevelsPack>(stream);
            packs.Add(packNumber, jsonLevelsPack);
        }

        private void LoadMeta()
        {
            jsonMeta = Resources.Load<TextAsset>("json-meta").LoadAndDeserializeFromAsset<JsonMeta>();
        }

        /// <summary>
        /// GeneratePuzzles runs first so every level has a puzzle order. The number is then checked
        /// to lie in 1..count before any grid is built. An out-of-range number logs and leaves the
        /// current grid unchanged.
        /// </summary>
        public void Load(bool forceCleanStart = false)
        {
            if (pack == null)
            {
                Debug.Log("No levels!");
                return;
            }
            GeneratePuzzles(pack);

            if (numberInputField != null && !string.IsNullOrEmpty(numberInputField.text))
            {
                loadLevel = int.Parse(numberInputField.text);
            }

            int levelIndex = loadLevel - 1;
            if (levelIndex < 0 || levelIndex > pack.levels.Count - 1)
            {
                print("No such level: " + loadLevel);
                return;
            }
            jsonLevel = pack.levels[levelIndex];
            // The level stores its color map by key; the position of that key in S.ColorMaps
            // becomes selectedColorMap.
            selectedColorMap = S.ColorMaps.Keys.ToList().IndexOf(jsonLevel.colorMap);

            BuildGrid(jsonLevel.StringSize, jsonLevel.gridType, jsonLevel.side, jsonLevel.gridForm);

            if (IsEditorMode)
            {
                levelText.text = "Level #" + (levelIndex + 1);
            }

            solutionCells.Clear();
            solutionCells.AddRange(jsonLevel.cells);

            var index = 0;
            // Resumes the saved arrangement only in the game, for the level that was last played,
            // when indexes were saved and no clean start is forced. The saved indexes must follow
            // the same cell order as ForEachCell.
            if (!IsEditorMode && Views.boardViewHandler.levelName.Equals(save.lastLevelPlayed) && save.lastLevelPlayedCellIndexes != null && !forceCleanStart)
            {
                gridSetup.ForEachCell(puzzleCell =>
                {
                    var cellIndex = save.lastLevelPlayedCellIndexes[index++];
                    gridSetup.FillWithJsonCell(puzzleCell, jsonLevel.cells[cellIndex]);
                });

                int i = 0;
                if (save.lastLevelFixedCellIndexes != null)
                {
                    gridSetup.ForEachCell(puzzleCell =>
                    {
                        // i advances for every cell, so it is the cell's flat position, which is
                        // what lastLevelFixedCellIndexes holds.
                        if (save.lastLevelFixedCellIndexes.Contains(i++))
                        {
                            puzzleCell.Mode = Mode.Fixed;
                        }
                    });
                }
            }
            else
            {
                gridSetup.ForEachCell(puzzleCell =>
                {
                    // The editor shows cells in solution order; the game maps each grid position
                    // through puzzleCellsIndexes into the solution cells.
                    int cellIndex;
                    if (IsEditorMode)
                    {
                        cellIndex = index++;
                    }
                    else
                    {
                        cellIndex = jsonLevel.puzzleCellsIndexes[index++];
                    }
                    gridSetup.FillWithJsonCell(puzzleCell, jsonLevel.cells[cellIndex]);
                });
            }

            if (IsEditorMode)
            {
                // Selects "As #" so a plain Save overwrites the loaded level by default.
                saveComboBox.SelectItem(1);
            }

            if (IsEditorMode)
            {
                saveButton.interactable = false;
            }

            gridSetup.CheckConnections(OnWin);

            if (IsEditorMode)
            {
                gridSetup.CheckColorsInEditor();
            }
        }

        /// <summary>
        /// Levels without a puzzle order get one. The pack is saved only when something changed,
        /// and SavePack writes only in the editor.
        /// </summary>
        private void GeneratePuzzles(JsonLevelsPack pack)
        {
            var updated = false;
            foreach (JsonLevel lvl in pack.levels)
            {
                if (lvl.puzzleCellsIndexes == null)
                {
                    lvl.puzzleCellsIndexes = Shuffle(lvl);
                    updated = true;
                }
            }

            if (!updated)
            {
                return;
            }

            SavePack(pack);
        }

        /// <summary>
        /// Returns, for each grid position, the index in level.cells of the cell shown there.
        /// Rotatable and Fixed cells keep their places. Example: A(fixed), B, C, D(rotatable), E;
        /// B, C, E shuffle to E, B, C; reinserting A at 0 and D at 3 gives A, E, B, D, C, so the
        /// result is [0, 4, 1, 3, 2].
        /// </summary>
        private List<int> Shuffle(JsonLevel level)
        {
            var fixedIndexes = new Dictionary<JsonCell, int>();
            var puzzleCells = new List<JsonCell>(level.cells);
            // The kept cells are added in ascending index order, and reinserting them in that
            // order puts each back at its original index.
            puzzleCells
                .Where(cell => cell.mode == Mode.Rotatable || cell.mode == Mode.Fixed)
                .ToList()
                .ForEach(cell => fixedIndexes.Add(cell, puzzleCells.IndexOf(cell)));

            foreach (KeyValuePair<JsonCell, int> keyValuePair in fixedIndexes)
            {
                puzzleCells.Remove(keyValuePair.Key);
            }

            if (level.gridType == GridShape.Square || level.gridType == GridShape.Hexagon)
            {
                puzzleCells.Shuffle();
            }
            else if (level.gridType == GridShape.Triangle)
            {
                // Triangles are shuffled within flipped and unflipped groups, and each slot is
                // refilled from the group of its old occupant, so the up/down pattern of the grid
                // is preserved.
                var flippedness = puzzleCells.Select(cell => cell.isFlipped).ToList();

                var flippedSet = puzzleCells.Where(cell => cell.isFlipped).ToList();
                var notFlippedSet = puzzleCells.Where(cell => !cell.isFlipped).ToList();
                flippedSet.Shuffle();
                notFlippedSet.Shuffle();

                var flippedQueue = new Queue<JsonCell>(flippedSet);
                var notFlippedQueue = new Queue<JsonCell>(notFlippedSet);

                puzzleCells = flippedness.Select(isFlipped => isFlipped ? flippedQueue.Dequeue() : notFlippedQueue.Dequeue()).ToList();
            }

            foreach (KeyValuePair<JsonCell, int> keyValuePair in fixedIndexes)
            {
                puzzleCells.Insert(keyValuePair.Value, keyValuePair.Key);
            }

            return puzzleCells.Select(cell => level.cells.IndexOf(cell)).ToList();
        }

        private void FillComboBox(List<object> objects, ComboBox combo, Action<int> onSelectionChanged)
        {
            // Appends items without clearing and adds the handler alongside any existing ones.
            objects.ForEach(shape => combo.AddItems(new object[] {shape.ToString()}));
            combo.OnSelectionChanged += onSelectionChanged;
        }

        private void FillComboBox(List<object> objects, Dropdown combo, Action<int> onSelectionChanged)
        {
            // Clears the options and replaces the whole value-changed event, so earlier listeners
            // are dropped before the new one is added.
            combo.options.Clear();
            objects.ForEach(shape => combo.options.Add(new Dropdown.OptionData(shape.ToString())));
            combo.onValueChanged = new Dropdown.DropdownEvent();
            combo.onValueChanged.AddListener(arg0 => onSelectionChanged(arg0));
            combo.value = 0;
        }

        private void FillComboBox(Type enumType, ComboBox combo, Action<int> onSelectionChanged)
        {
            // The list follows Enum.GetValues order, and that position is what the handler
            // receives.
            Array values = Enum.GetValues(enumType);
            var list = values.Cast<object>().ToList();

            FillComboBox(list, combo, onSelectionChanged);
        }

        private void FillComboBox(Type enumType, Dropdown combo, Action<int> onSelectionChanged)
        {
            Array values = Enum.GetValues(enumType);
            var list = values.Cast<object>().ToList();

            FillComboBox(list, combo, onSelectionChanged);
        }

        /// <summary>
        /// This and the other Update* editors change only the first highlighted cell, then mark the
        /// level as changed; with no highlight they do nothing.
        /// </summary>
        private void UpdateSelectedShape(string shape)
        {
            if (!gridSetup.HasAnyHighlight) return;

            gridSetup.FirstHighlightedCell.Shape = shape;

            OnAnyChange();
        }

        private void OnAnyChange()
        {
            saveButton.interactable = true;
        }

        private void UpdateSelectedSide(FlatHexSide side)
        {
            if (!gridSetup.HasAnyHighlight) return;

            gridSetup.FirstHighlightedCell.Side = side.ToString();

            OnAnyChange();
        }

        private void UpdateSelectedMode(Mode mode)
        {
            if (!gridSetup.HasAnyHighlight) return;

            gridSetup.FirstHighlightedCell.Mode = mode;

            OnAnyChange();
        }

        /// <summary>
        /// A shape change resets the side to 1 and the form to Rectangle; unlike size and side
        /// changes, no snapshot is taken or restored here.
        /// </summary>
        private void UpdateGridShape(GridShape gridShape)
        {
            BuildGrid(sizeComboBox.Items[sizeComboBox.SelectedIndex].Caption, gridShape, 1, GridForm.Rectangle);
        }

        private void UpdateGridForm(GridForm gridForm)
        {
            BuildGrid(sizeComboBox.Items[sizeComboBox.SelectedIndex].Caption, gridSetup.GridShape, gridSetup.FormSide, gridForm);
        }

        public void UpdateSelectedMirroredState()
        {
            if (!gridSetup.HasAnyHighlight) return;

            gridSetup.FirstHighlightedCell.IsMirrored = mirroredToggle.isOn;

            OnAnyChange();
        }

        /// <summary>
        /// Position in the S.ColorMaps key list; Load sets it from the level, and CurrentColorMap
        /// and SaveNewAs read it.
        /// </summary>
        [NonSerialized]
        public int selectedColorMap;

        public Dictionary<ShapeColor, Color> CurrentColorMap
        {
            get
            {
                return S.ColorMaps[S.ColorMaps.Keys.ToList()[selectedColorMap]];
            }
        }

        /// <summary>
        /// Checks run in a fixed order: root must exist, Escape goes to Views, and the levels and
        /// win views take exclusive input. The board, or editor mode, is required before editor
        /// shortcuts. Shop or pause popups block mouse handling.
        /// </summary>
        void Update()
        {
            if (root == null) return;

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Views.OnBackButton();
            }

            if (Views.levelsViewHandler.IsVisible)
            {
                Views.levelsViewHandler.Update();
                return;
            }

            if (Views.winViewHandler.IsVisible)
            {
                Views.winViewHandler.Update();
                return;
            }

            if (!Views.boardViewHandler.IsVisible && !IsEditorMode) return;

            if (IsEditorMode)
            {
                if (Singleton<ConstructorGrid>.Instance.gameObject.activeSelf)
                {
                    return;
                }

                // Shift+Delete is checked with held keys, so it resets the grid on every frame
                // both are down and skips the single-Delete action.
                if (Input.GetKey(KeyCode.Delete) && Input.GetKey(KeyCode.LeftShift))
                {
                    gridSetup.Reset();
                    return;
                }

                if (Input.GetKeyUp(KeyCode.Delete))
                {
                    UpdateSelectedShape("None");
                }

                if (Input.GetKeyUp(KeyCode.C))
                {
                    UpdateSelectedColors();
                }

                if (Input.GetKeyUp(KeyCode.F))
                {
                    UpdateSelectedMode(Mode.Fixed);
                }
            }

            // Loading the solution with L works in any editor run, including the game scene.
            if (Application.isEditor && Input.GetKeyUp(KeyCode.L))
            {
                LoadSolution();
            }

            #region Skip if popups visible

            if (Views.shopViewHandler.IsVisible)
            {
                return;
            }
            if (Views.pauseViewHandler.IsVisible)
            {
                return;
            }

            #endregion

            if (Input.GetMouseButtonDown(1))
            {
                mouseHandler.OnRightMouseDown();
            }

            if (Input.GetMouseButtonDown(0))
            {
                // Example: clicks at 3.00 s and 3.20 s differ by 0.20 < 0.25, so the second opens
                // the constructor and is not passed to the mouse handler.
                if (IsEditorMode && Time.time - lastClickTime < catchTime)
                {
                    OpenConstructor();
                }
                else
                {
                    Vector3 worldPoint = GridBuilderUtils.ScreenToWorld(root, Input.mousePosition);

                    if (gridSetup.Contains(worldPoint))
                    {
                        mouseHandler.OnMouseDown(worldPoint);
                    }
                }

                // Updated on every press, so the double-click window always measures from the
                // latest click.
                lastClickTime = Time.time;
            }

            if (Input.GetMouseButton(0))
            {
                mouseHandler.OnMouseMove();
            }

            if (Input.GetMouseButtonUp(0))
            {
                mouseHandler.OnMouseUp();
            }
        }

        /// <summary>
        /// Example: "5x4" gives width 5 and scale 1040 / 1280 = 0.8125. "3x2" gives 1040 / 768 ≈
        /// 1.35, which is clamped to 1, so narrow grids are never enlarged. A caption without 'x'
        /// makes the parse throw.
        /// </summary>
        private void BuildGrid(string size, GridShape gridShape = GridShape.Square, int side = 1, GridForm form = GridForm.Rectangle)
        {
            if (IsEditorMode)
            {
                sizeComboBox.SelectItem(SIZES.IndexOf(size));
            }

            string[] splitted = size.Split('x');
            int width = int.Parse(splitted[0]);

            scale = 1040f / (256f * width);
            scale = Mathf.Clamp(scale, 0, 1);

            // Old cells are despawned before the new grid is created under the same root.
            Views.DespawnPuzzleCells(root.transform);

            int height = int.Parse(splitted[1]);

            // Square grids ignore side and form; hexagon grids use side; every other shape builds
            // a triangle grid using side and form.
            if (gridShape == GridShape.Square)
            {
                gridSetup = Views.CreateRectGrid(root, width, height, scale, false, null);
            }
            else if (gridShape == GridShape.Hexagon)
            {
                gridSetup = Views.CreateFlatHexGrid(root, side, width, height, scale, false, null);
            }
            else
            {
                gridSetup = Views.CreateFlatTriGrid(root, scale, side, width, height, form);
            }

            if (IsEditorMode)
            {
                Singleton<ConstructorGrid>.Instance.Build(gridSetup);
            }
        }

        /// <summary>
        /// In the editor a win only logs. In the game the banner and board are hidden, the games
        /// count rises, and the first completion of LevelKey is recorded and committed. The
        /// background dips to half alpha in 0.1 s, waits 0.7 s, returns over 0.5 s, then the win
        /// view opens.
        /// </summary>
        public void OnWin()
        {
            Debug.Log("WIN");
            if (IsEditorMode) return;

            AdMob.HideBanner();
            Views.boardViewHandler.Hide();

            save.gamesPlayed++;

            if (!save.completed.ContainsKey(LevelKey))
            {
                save.completed.Add(LevelKey, new LevelState());
                save.Commit();
            }

            Singleton<SoundController>.Instance.Play("MAGIC_SPELL_Flyby_Whoosh_Airy_Pad_stereo", 0.7f);

            DOTween.ToAlpha(() => bg.color, value => bg.color = value, 0.5f, 0.1f).OnComplete(() =>
            {
                DOTween.ToAlpha(() => bg.color, value => bg.color = value, 1f, 0.5f).SetDelay(0.7f).OnComplete(() =>
                {
                    Views.winViewHandler.Open();
                });
            });
        }

        public string LevelKey
        {
            get { return LevelName; }
        }

        public Rect ScreenRect
        {
            get
            {
                // In the editor the rect starts 200 units right, and is as much narrower, to leave
                // room for the editor bar.
                var editorBarOffset = IsEditorMode ? 200 : 0;
                return new Rect(editorBarOffset, 0, tk2dCamera.Instance.nativeResolutionWidth - editorBarOffset, tk2dCamera.Instance.nativeResolutionHeight);
            }
        }

        public JsonPuzzleParts Parts
        {
            get
            {
                // Deserialized on first access and cached; the other part properties follow the
                // same pattern.
                return parts ?? (parts = LoadFromTextAsset<JsonPuzzleParts>("parts"));
            }
        }

        public JsonPuzzleParts TriParts
        {
            get
            {
                return triParts ?? (triParts = LoadFromTextAsset<JsonPuzzleParts>("tri-parts"));
            }
        }

        public JsonPuzzleParts HexParts
        {
            get
            {
                return hexParts ?? (hexParts = LoadFromTextAsset<JsonPuzzleParts>("hex-parts"));
            }
        }

        private static T LoadFromTextAsset<T>(string assetName)
        {
            return Resources.Load<TextAsset>(assetName).LoadAndDeserializeFromAsset<T>();
        }

        /// <summary>
        /// The constructor is closed first; the combo is set to the shape's position among
        /// gridSetup.Parts keys, then the shape is applied to the highlighted cell.
        /// </summary>
        public void OnChooseElement(PuzzleCell puzzleCell)
        {
            CloseConstructor();
            comboBox.SelectItem(gridSetup.Parts.dictionary.Keys.ToList().IndexOf(puzzleCell.Shape));
            UpdateSelectedShape(puzzleCell.Shape);
        }

        private float lastClickTime;

        /// <summary>
        /// The dropdowns are preset from the first highlighted cell's colors, in order. The grid
        /// root is hidden while the constructor is shown, and CloseConstructor reverses both steps.
        /// </summary>
        private void OpenConstructor()
        {
            if (gridSetup.HasAnyHighlight)
            {
                var colors = gridSetup.FirstHighlightedCell.Colors.Values.ToList();
                for (var i = 0; i < colors.Count; i++)
                {
                    var shapeColor = colors[i];
                    colorDropdowns[i].value = (int) shapeColor;
                }
            }

            gridSetup.OpenColorPaleteInEditor();
            if (gridSetup.HasAnyHighlight)
            {
                gridSetup.NarrowBuild(Singleton<ConstructorGrid>.Instance);
            }

            root.SetActive(false);
            Singleton<ConstructorGrid>.Instance.gameObject.SetActive(true);
        }

        private void CloseConstructor()
        {
            gridSetup.CloseColorPaleteInEditor();
            root.SetActive(true);
            Singleton<ConstructorGrid>.Instance.gameObject.SetActive(false);
        }

        /// <summary>
        /// The correct position is where the cell's jsonCell sits in solutionCells. The cell moves
        /// at z -5 so it is drawn in front during the 1 s animation. On completion the target is
        /// fixed and Exchange is called. The moved transform returns to its old position and
        /// connections are rechecked. The framerate is raised only for the animation.
        /// </summary>
        public void OnHintSelected(PuzzleCell cell)
        {
            int rightIndex = solutionCells.IndexOf(cell.jsonCell);
            PuzzleCell cellOnRightPlace = gridSetup.GetCellByFlatIndex(rightIndex);

            Views.boardViewHandler.OnHintUsed();

            Vector3 oldPosition = cell.transform.position;
            cell.transform.SetLocalZ(-5);

            Vector3 rightPosition = cellOnRightPlace.transform.position;
            rightPosition.z = -5;

            Platf.Inst.SetHighFramerate();
            cell.transform.DOMove(rightPosition, 1).OnComplete(() =>
            {
                cellOnRightPlace.Mode = Mode.Fixed;
                InGameMouseHandler.Exchange(cell, cellOnRightPlace);

                cell.transform.position = oldPosition;

                Singleton<SoundController>.Instance.Play("wood_click");

                gridSetup.CheckConnections(OnWin);
                Platf.Inst.SetLowFramerate();
            });
        }

        #region Debug

        /// <summary>
        /// Puzzle orders can be saved only from the game scene, and solutions only from the editor
        /// scene.
        /// </summary>
        public void SaveAsPuzzle()
        {
            if (IsEditorMode)
            {
                Debug.Log("You can't save puzzle in Editor, go to Main scene.");
                return;
            }

            SavePuzzleIn(loadLevel - 1);
        }

        public void SaveAsSolution()
        {
            if (!IsEditorMode)
            {
                Debug.Log("You can't save solution in Main, go to Editor scene.");
                return;
            }

            SaveSolutionIn(loadLevel - 1);
        }

        /// <summary>
        /// Fills the grid through the level's puzzle order without checking for a win; LoadSolution
        /// uses the raw cell order and then checks connections.
        /// </summary>
        public void LoadPuzzle()
        {
            var index = 0;
            JsonLevel jsonLevel = pack.levels[loadLevel - 1];
            gridSetup.ForEachCell(puzzleCell =>
            {
                var i = jsonLevel.puzzleCellsIndexes[index++];
                gridSetup.FillWithJsonCell(puzzleCell, jsonLevel.cells[i]);
            });
        }

        public void LoadSolution()
        {
            var index = 0;
            JsonLevel jsonLevel = pack.levels[loadLevel - 1];
            gridSetup.ForEachCell(puzzleCell =>
            {
                gridSetup.FillWithJsonCell(puzzleCell, jsonLevel.cells[index++]);
            });
            gridSetup.CheckConnections(OnWin);
        }

        #endregion

        #region WebGL

        /// <summary>
        /// The player id and service URL are set before the cloud save is requested, so that
        /// request uses them.
        /// </summary>
        public void WebGL_SetPlayerId(string json)
        {
            print("WebGL_SetPlayerId: " + json);
            JsonArgs jsonArgs = FileUtils.Deserialize<JsonArgs>(json);
            playerId = jsonArgs.playerId;
            print("PlayerId: " + playerId);
            HttpClient.ServiceUrl = jsonArgs.serviceUrl;
            Platf.Inst.GetCloudSave();
        }

        [UsedImplicitly]
        public void WebGL_OnPurchase()
        {
            Platf.Inst.GetCloudSave_OnPurchase();
        }

        /// <summary>
        /// Uploads the PNG in a coroutine; on response it closes the processing overlay and calls
        /// the page function Unity_MakePost with the response JSON and the question flag.
        /// </summary>
        [UsedImplicitly]
        public void WebGL_OnGotUploadUrl(string json)
        {
            var args = FileUtils.Deserialize<JsonArgs>(json);
            StartCoroutine(Singleton<HttpClient>.Instance.UploadPNG(args.uploadUrl, args.isQuestion, response =>
            {
                EasySingleton<EasyBinding>.Instance.Close(() => BoardView.IsProcessingVisible);
                Application.ExternalCall("Unity_MakePost", response.json, args.isQuestion);
            }));
        }

        #endregion

        /// <summary>
        /// The limit comes from the meta count, e.g. with 20 levels loadLevel 20 stays 20 and only
        /// logs.
        /// </summary>
        public void Next()
        {
            if (loadLevel + 1 > CurrentPackLevelsCount)
            {
                Debug.Log("No such level");
                return;
            }
            loadLevel++;
            Views.boardViewHandler.Open(false);
        }
    }
}
