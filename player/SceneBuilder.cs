/*
 * Builds the whole game scene in code at startup. Build first creates the inactive Prefabs root
 * and a shared image part. It then creates the manager roots, camera, background and grid,
 * followed by the building prefabs, which fill Kinds so the build list can reuse each kind's
 * sprite prefix, part count and placement ghost. Next come the UiManager and the Canvas, whose
 * panel helpers store their objects on the UiManager held in _ui. The static fields _prefabs,
 * _canvas and _ui are set inside Build before the helpers that read them run, so those helpers are
 * only meaningful during Build. The roots are activated last, in a fixed order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the Unity project kept in its scene and prefab files: camera, background,
/// grid, the managers, the whole UI canvas and the building, placement and row prefabs.
/// Every scene root is created inactive and filled first, then activated in a fixed order, so no
/// Awake runs before its fields are set and MApplication wakes before everything else.
/// Prefabs live under the root "Prefabs", which stays inactive forever; the prefab objects
/// themselves are active, so their copies come out active.
/// UI positions are in world units (the build list's buttons scale by their world x).
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Per-kind data that Building records and ListButton reads: the sprite name prefix, the number
    /// of parts and the placement ghost prefab.
    /// </summary>
    private class Kind
    {
        public string Prefix;
        public int Parts;
        public GameObject Ghost;
    }

    /// <summary>
    /// Parent of every prefab. It is never activated, so nothing placed under it wakes.
    /// </summary>
    private static Transform _prefabs;
    private static Transform _canvas;
    private static UiManagerScript _ui;
    /// <summary>
    /// Plain Image prefab shared by the upgrade panel and the battle panel for building picture
    /// parts.
    /// </summary>
    private static GameObject _imagePart;
    /// <summary>
    /// Keyed by building name, such as "Mine". ListButton indexes it directly, so BuildingPrefabs
    /// must run before BuildList, or the lookup throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, Kind> Kinds = new Dictionary<string, Kind>();

    public static void Build()
    {
        // Cleared so that entries from an earlier Build do not linger.
        Kinds.Clear();
        // Created inactive by Root and missing from the activation list at the end, so it stays
        // inactive.
        _prefabs = Root("Prefabs").transform;
        _imagePart = Make("ImagePart", _prefabs);
        Add<Image>(_imagePart);

        var app = Root("MApplication");
        Add<MApplication>(app);
        var sound = Root("SoundManager");
        Add<SoundManagerScript>(sound);
        var game = Root("GameManager");
        Add<GameManagerScript>(game);
        var mapManagerObj = Root("MapManager");
        var mapManager = Add<MapManagerScript>(mapManagerObj);

        var cam = Root("Main Camera");
        // A size of 5 gives a view 10 units tall, centred at x 0, y 14. The camera sits at z -10,
        // in front of the scene objects at z 0 and the background at z 2.
        Add<Camera>(cam).orthographicSize = 5;
        cam.transform.position = new Vector3(0, 14, -10);

        // 40 x 22 units: covers the grid (x within ±19.2, y within -0.3..18.9) and more than the
        // 17.8 x 10 camera view.
        var background = Root("Background");
        // Placed behind z 0, and sortingOrder -1 draws it under the sprites.
        background.transform.position = new Vector3(0, 9.3f, 2);
        var backgroundRenderer = Add<SpriteRenderer>(background);
        backgroundRenderer.sprite = Art("background");
        backgroundRenderer.sortingOrder = -1;
        // The collider makes the background a target for taps and mouse messages.
        Add<Collider2D>(background);
        Add<BackgroundScript>(background);

        // The tile prefab lives under Prefabs. GridScript receives both the prefab and the tile
        // sprite.
        var tile = Make("Tile", _prefabs);
        Add<SpriteRenderer>(tile).sprite = Art("tile");
        var grid = Root("Grid");
        var gridScript = Add<GridScript>(grid);
        gridScript.TilePrefab = tile;
        gridScript.TileSprite = Art("tile");

        // Must run before BuildList, which reads Kinds, and before _ui exists, since building
        // prefabs do not touch the UI manager.
        BuildingPrefabs();

        var uiObj = Root("UiManager");
        // _ui must be set before the panel helpers run, because they store their objects on it.
        _ui = Add<UiManagerScript>(uiObj);
        _ui.Background = backgroundRenderer;
        // Listed in the same unit order as UnitNames: knight, archer, ogre, wizard, titan, death.
        _ui.UnitImages = new[]
        {
            Art("icon_knight"), Art("icon_archer"), Art("icon_ogre"), Art("icon_wizard"), Art("icon_titan"),
            Art("icon_death")
        };

        var canvas = Root("Canvas");
        Add<Canvas>(canvas);
        // _canvas must be set before the panel helpers run, because Panel parents to it by
        // default.
        _canvas = canvas.transform;
        TopAndBottomPanels();
        BuildList();
        UpgradePanel();
        HirePanel();
        UnitInfoPanel();
        MapPanel(mapManager);
        // A sibling of the battle panel, not inside it: EndBattle hides the battle panel after
        // showing the result.
        BattlePanel().ResultPanel = ResultPanel();
        Popups();

        // MApplication is activated first and the Canvas last. Prefabs is not in this list.
        foreach (var root in new[] { app, sound, game, mapManagerObj, cam, background, grid, uiObj, canvas })
            root.SetActive(true);
    }

    // ---------------------------------------------------------------- helpers

    private static GameObject Root(string name)
    {
        // Created inactive, so components added afterwards do not wake until the root is
        // activated.
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static GameObject Make(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        // The parent is set first, so the localPosition that follows is relative to that parent.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        // Objects are active unless this flag is false. Panels pass false, so they start hidden.
        if (!active) go.SetActive(false);
        return go;
    }

    private static T Add<T>(GameObject go) where T : Component, new()
    {
        return go.AddComponent<T>();
    }

    private static Sprite Art(string name)
    {
        // A null name returns a null sprite without loading, so Img and MakeButton can be built
        // without art.
        return name == null ? null : Resources.Load<Sprite>("art/" + name);
    }

    private static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        var label = Add<Text>(Make(name, parent, x, y));
        label.text = text;
        return label;
    }

    private static Image Img(string name, Transform parent, string sprite = null, float x = 0, float y = 0)
    {
        var image = Add<Image>(Make(name, parent, x, y));
        image.sprite = Art(sprite);
        return image;
    }

    /// <summary>
    /// A listener is added only when click is given. Buttons built without one get no listener
    /// here.
    /// </summary>
    private static Button MakeButton(string name, Transform parent, string sprite = null, UnityAction click = null,
                                     float x = 0, float y = 0)
    {
        var image = Img(name, parent, sprite, x, y);
        var button = Add<Button>(image.gameObject);
        // The button's image is the Image on the same object.
        button.image = image;
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    private static Slider MakeSlider(string name, Transform parent, float x = 0, float y = 0)
    {
        return Add<Slider>(Make(name, parent, x, y));
    }

    private static SpriteRenderer MakeSprite(string name, Transform parent, string sprite, float y = 0)
    {
        var renderer = Add<SpriteRenderer>(Make(name, parent, 0, y));
        renderer.sprite = Art(sprite);
        return renderer;
    }

    private static GameObject Panel(string name, Transform parent = null)
    {
        // Panels default to children of the canvas and start inactive.
        return Make(name, parent ?? _canvas, 0, 0, false);
    }

    private static void Size(GameObject go, float width, float height)
    {
        ((RectTransform) go.transform).sizeDelta = new Vector2(width, height);
    }

    // ---------------------------------------------------------------- buildings

    private static void BuildingPrefabs()
    {
        // castle: true gives the castle's ghost its extra occupied cells.
        Building<CastleScript>("Castle", "castle0", 6, castle: true);
        var windmill = Building<WindmillScript>("Windmill", "mill0", 2, harvestIcon: "food");
        // The sails become the windmill's sixth child, after Part1, Part2, BuildingPanel,
        // TimerIndicator and HarvestPanel. They sit at height AnimationPosY[0].
        windmill.Animation = MakeSprite("Animation", windmill.transform, "mill_sails", windmill.AnimationPosY[0]);
        Building<MineScript>("Mine", "mine0", 3, harvestIcon: "gold");
        Building<TreasuryScript>("Treasury", "treasury0", 3);
        Building<GarnerScript>("Garner", "barn0", 2);
        var barracks = Building<BarracksScript>("Barracks", "barracks0", 2);
        // Added to the building panel after UpgradeButton, at x 0.8, so UpgradeButton stays the
        // panel's first child.
        barracks.SpecialButton = MakeButton("HireButton", barracks.BuildingPanel.transform, "icon_army", null, 0.8f);
        Building<ArcherTowerScript>("ArcherTower", "tower_archer0", 2);
        Building<CannonTowerScript>("CannonTower", "tower_cannon0", 2);
        Building<WizardTowerScript>("WizardTower", "tower_magic0", 2);
    }

    /// <summary>
    /// A building prefab: parts 1..parts (sprite renderers, children 0..PartsCount), then the
    /// building panel (upgrade button first), the timer indicator (fill image as child 0), and for
    /// producers the harvest panel; a collider on the root. Registered as BuildingPrefabs/NAME.
    /// </summary>
    private static T Building<T>(string name, string prefix, int parts, bool castle = false, string harvestIcon = null)
        where T : BuildingBaseScript, new()
    {
        var go = Make(name, _prefabs);
        var building = Add<T>(go);
        Add<Collider2D>(go);
        // The parts are the first children. For the mine, Part1 to Part3 are children 0 to 2, with
        // sprites "mine01_1", "mine01_2" and "mine01_3".
        for (var i = 1; i <= parts; i++)
            MakeSprite("Part" + i, go.transform, prefix + "1_" + i);

        // Hidden at first, 1.5 units above the building.
        var panel = Make("BuildingPanel", go.transform, 0, 1.5f, false);
        Add<Canvas>(panel);
        building.UpgradeButton = MakeButton("UpgradeButton", panel.transform, "icon_up_time");
        building.BuildingPanel = panel;

        // The indicator image has no sprite, and its Fill image is child 0.
        var timer = Img("TimerIndicator", go.transform, null, 0, 2f);
        Img("Fill", timer.transform);
        building.TimerIndicator = timer.gameObject;
        building.ImagesConstNamePart = prefix;

        if (harvestIcon != null)
        {
            // T is only known to derive from BuildingBaseScript, so the cast goes through object.
            // harvestIcon is passed only for the windmill and the mine, so their scripts must be
            // ProducerBuildingScript, or this cast throws.
            var producer = (ProducerBuildingScript) (object) building;
            producer.HarvestPanel = Make("HarvestPanel", go.transform, 0, 1.5f, false);
            Add<Canvas>(producer.HarvestPanel);
            producer.HarvestButton = MakeButton("HarvestButton", producer.HarvestPanel.transform, harvestIcon);
        }

        // The ghost counts the parts after the first. The mine has 3 parts, so its ghost gets
        // PartsCount 2: part 1 on the ghost root and Part2 and Part3 as children.
        var ghost = Ghost(name, prefix, parts - 1, go, castle, building is WindmillScript);
        building.BuildPrefab = ghost;
        // Recorded after the ghost exists, so the Kinds entry carries it for the build list.
        Kinds[name] = new Kind { Prefix = prefix, Parts = parts, Ghost = ghost };
        // Registered under "BuildingPrefabs/" plus the name, so Resources lookups by that path
        // return this prefab.
        Resources.Register("BuildingPrefabs/" + name, go);
        return building;
    }

    /// <summary>
    /// A placement prefab: root renderer (part 1), children parts 2..PartsCount+1, then the build
    /// and cancel buttons; the windmill's adds the propeller as child 3. BuildScript takes child 3
    /// as a propeller whenever there are more than 3 children: for the mine and treasury child 3 is
    /// the cancel button (no renderer, so none is taken); for the castle it is part 5, but the
    /// castle's ghost is never made (the castle is neither in the build list nor movable).
    /// </summary>
    private static GameObject Ghost(string name, string prefix, int partsCount, GameObject building, bool castle,
                                    bool propeller)
    {
        var go = Make(name + "Build", _prefabs);
        var build = Add<BuildScript>(go);
        // Part 1 is drawn by the ghost root itself rather than by a child.
        Add<SpriteRenderer>(go).sprite = Art(prefix + "1_1");
        Add<Canvas>(go);
        Add<Collider2D>(go);
        // The mine's ghost gets Part2 and Part3 as children 0 and 1, then BuildButton as child 2
        // and CancelButton as child 3. The windmill's ghost gets Part2 as child 0, the buttons as
        // children 1 and 2, and Propeller as child 3.
        for (var i = 2; i <= partsCount + 1; i++)
            MakeSprite("Part" + i, go.transform, prefix + "1_" + i);
        build.BuildButton = MakeButton("BuildButton", go.transform, null, null, -0.6f, -0.8f);
        build.CancelButton = MakeButton("CancelButton", go.transform, null, null, 0.6f, -0.8f);
        if (propeller)
            MakeSprite("Propeller", go.transform, "mill_sails", 0.88f);

        build.BuildingPrefab = building;
        build.PartsCount = partsCount;
        // Only the castle lists extra occupied cells, at offsets (1,0), (0,1) and (1,1). Every
        // other kind gets an empty list.
        build.BuildingCellsPos = castle
            ? new List<Vector2> { new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) }
            : new List<Vector2>();
        return go;
    }

    // ---------------------------------------------------------------- UI

    private static void TopAndBottomPanels()
    {
        // Top and bottom panels sit at y 4.5 and y -4.5, near the edges of the 10-unit-tall view.
        var top = Make("TopPanel", _canvas, 0, 4.5f).transform;
        _ui.TopUiPanel = top.gameObject;
        _ui.FoodButton = MakeButton("FoodButton", top, "food", null, -7);
        // Each slider and its label share the same x, so the label sits on its slider.
        _ui.FoodSlider = MakeSlider("FoodSlider", top, -6);
        _ui.FoodLabel = Label("FoodLabel", top, "", -6);
        _ui.GoldButton = MakeButton("GoldButton", top, "gold", null, -3);
        _ui.GoldSlider = MakeSlider("GoldSlider", top, -2);
        _ui.GoldLabel = Label("GoldLabel", top, "", -2);
        _ui.ArmyButton = MakeButton("ArmyButton", top, "icon_army", null, 1);
        _ui.ArmySlider = MakeSlider("ArmySlider", top, 2);
        _ui.ArmyLabel = Label("ArmyLabel", top, "", 2);
        _ui.ExpSlider = MakeSlider("ExpSlider", top, 6);
        // The icon is a child of the exp slider, not of the top panel.
        Img("ExpIcon", _ui.ExpSlider.transform, "icon_exp");
        _ui.LevelLabel = Label("LevelLabel", top, "", 6);

        var bottom = Make("BottomPanel", _canvas, 0, -4.5f).transform;
        _ui.BottomUiPanel = bottom.gameObject;
        _ui.BuildButton = MakeButton("BuildButton", bottom, "button_build", null, -7);
        _ui.MoveBuildingButton = MakeButton("MoveButton", bottom, "button_replace", null, -5.5f);
        _ui.BattleButton = MakeButton("BattleButton", bottom, "button_battle", null, 7);
    }

    private static void BuildList()
    {
        var panel = Panel("BuildPanel");
        _ui.BuildUiPanel = panel;
        _ui.CloseBuildPanelButton = MakeButton("CloseButton", panel.transform, null, null, 7, 3);
        // The ScrollRect is the panel's first descendant that has one, which is what the scroll
        // command finds and moves along content.localPosition.x.
        var scroll = Add<ScrollRect>(Make("ScrollView", panel.transform));
        var content = Make("Content", scroll.transform).transform;
        scroll.content = (RectTransform) content;
        // Moving the content is expected to be followed by onValueChanged, which reaches
        // OnScrollViewScroll.
        scroll.onValueChanged.AddListener(_ui.OnScrollViewScroll);

        // Three world units apart: the centred button has scale 1, the next ~0.68, the rest 0.4.
        ListButton<BarrackBuildButton>("BarracksButton", content, 0, "Barracks");
        ListButton<MineBuildButton>("MineButton", content, 3, "Mine");
        ListButton<WindmillBuildButton>("WindmillButton", content, 6, "Windmill");
        // Level-1 gold costs, UpgradeCosts[0] of ArcherTowerScript, CannonTowerScript and WizardTowerScript.
        ListButton<TowerBuildButton>("ArcherTowerButton", content, 9, "ArcherTower").GoldCost = 500;
        ListButton<TowerBuildButton>("CannonTowerButton", content, 12, "CannonTower").GoldCost = 5000;
        ListButton<TowerBuildButton>("WizardTowerButton", content, 15, "WizardTower").GoldCost = 10000;
    }

    /// <summary>
    /// Kinds throws if the building was not registered by BuildingPrefabs.
    /// </summary>
    private static T ListButton<T>(string name, Transform content, float x, string building) where T : BuildButtonScript, new()
    {
        var kind = Kinds[building];
        var button = MakeButton(name, content, "panel", null, x);
        var script = Add<T>(button.gameObject);
        script.BuildPrefab = kind.Ghost;
        script.BuildingsCountText = Label("Count", button.transform, "", 0, -1);
        // One image per part of the kind, added after the Count label. For example, the mine
        // button gets Part1 to Part3.
        for (var i = 1; i <= kind.Parts; i++)
            script.BuildingImageParts.Add(Img("Part" + i, button.transform, kind.Prefix + "1_" + i));
        return script;
    }

    private static void UpgradePanel()
    {
        var panel = Panel("UpgradePanel");
        _ui.UpgradeUiPanel = panel;
        var p = Add<UpgradePanelScript>(panel);
        var t = panel.transform;
        p.WindowTitleText = Label("Title", t);
        p.BuildingImageContainer = Make("BuildingImage", t);
        // Gives the container a fixed 200 by 200 size for the building picture.
        Size(p.BuildingImageContainer, 200, 200);
        // Not inside BuildingImage: closing the panel destroys that container's children.
        p.WindmillThing = Img("WindmillSails", t, "mill_sails").gameObject;
        p.HpText = Label("Hp", t);
        p.AttackIndicator = Make("Attack", t);
        p.AttackText = Label("AttackText", p.AttackIndicator.transform);
        p.LevelText = Label("Level", t);
        p.CurrentLevelText = Label("Description", t);
        p.NextLevelText = Label("NextLevel", t);
        p.ResourcesContainer = Make("Resources", t);
        p.ResourcesIcon = Img("Icon", p.ResourcesContainer.transform);
        p.ResourcesText = Label("Count", p.ResourcesContainer.transform);
        p.BottomPanel = Make("BottomPanel", t);
        var bottom = p.BottomPanel.transform;
        p.TimeText = Label("Time", bottom);
        p.CostImage = Img("CostIcon", bottom);
        p.CostText = Label("Cost", bottom);
        p.UpgradeButton = MakeButton("UpgradeButton", bottom, "icon_up_time");
        p.CloseButton = MakeButton("CloseButton", t);
        p.BuildingImagePartPrefab = _imagePart;
    }

    private static readonly string[] UnitNames = { "knight", "archer", "ogre", "wizard", "titan", "death" };

    private static void HirePanel()
    {
        var panel = Panel("HirePanel");
        _ui.HireUiPanel = panel;
        Add<HirePanelScript>(panel);
        for (var i = 0; i < 6; i++)
        {
            // (i % 3) * 4 - 4 gives x -4, 0 or 4, and i < 3 picks the top row at y 1.5; otherwise
            // the row is at y -1.5. For example, i = 4 (titan) sits at x 0, y -1.5. UiName turns
            // "titan" into "Titan".
            var button = MakeButton(UiName(UnitNames[i]), panel.transform, "panel", null, (i % 3) * 4 - 4, i < 3 ? 1.5f : -1.5f);
            var hire = Add<HireButtonScript>(button.gameObject);
            var t = button.transform;
            hire.Index = i;
            hire.UnitImage = Img("UnitImage", t, "icon_" + UnitNames[i]);
            hire.TimeCost = Make("TimeCost", t);
            // The cost text is fixed when the scene is built. Gold 20, Food 5 and Time 10 would
            // read "20 gold, 5 food, 10s".
            var cost = UnitBaseScript.GetUnit(i).HireCost;
            Label("Text", hire.TimeCost.transform, cost.Gold + " gold, " + cost.Food + " food, " + cost.Time + "s");
            var progress = MakeSlider("ProducingProgress", t);
            hire.ProducingProgress = progress.gameObject;
            hire.UnitsInProgressCount = Label("InProgress", progress.transform);
            hire.TotalUnitsCount = Label("Total", t);
            hire.InfoButton = MakeButton("InfoButton", t);
        }
        // The only button in this panel that gets a listener here.
        MakeButton("CloseButton", panel.transform, null, _ui.CloseHirePanel);
    }

    private static string UiName(string unit)
    {
        // Capitalises the first character and keeps the rest. The name must not be empty.
        return char.ToUpperInvariant(unit[0]) + unit.Substring(1);
    }

    private static void UnitInfoPanel()
    {
        var panel = Panel("UnitInfoPanel");
        _ui.UnitInfoUiPanel = panel;
        var p = Add<UnitInfoPanelScript>(panel);
        var t = panel.transform;
        p.UnitName = Label("Name", t);
        p.HpText = Label("Hp", t);
        p.AttackText = Label("Attack", t);
        p.UnitImage = Img("UnitImage", t);
        p.Description = Label("Description", t);
        p.Requirement = Label("Requirement", t);
        p.CloseBtn = MakeButton("CloseButton", t);
    }

    private static void MapPanel(MapManagerScript manager)
    {
        var map = Panel("Map");
        _ui.Map = map;
        Add<MapScript>(map);
        // A new list replaces whatever the manager held. The five buttons, Village1 to Village5,
        // sit at x -6, -3, 0, 3 and 6.
        manager.VillageButtons = new List<VillageButtonScript>();
        for (var i = 0; i < 5; i++)
        {
            var button = MakeButton("Village" + (i + 1), map.transform, "village_lock", null, i * 3 - 6);
            var village = Add<VillageButtonScript>(button.gameObject);
            village.VillageLabel = Label("Label", button.transform);
            manager.VillageButtons.Add(village);
        }
        MakeButton("BackButton", map.transform, null, _ui.HideMap, -7, 4);
    }

    private static GameObject ResultPanel()
    {
        var panel = Panel("ResultPanel");
        var r = Add<ResultPanelScript>(panel);
        var t = panel.transform;
        r.TitleText = Label("Title", t);
        r.WinText = Label("Text", t);
        r.ProfitContainer = Make("Profit", t);
        r.FoodText = Label("Food", r.ProfitContainer.transform);
        r.GoldText = Label("Gold", r.ProfitContainer.transform);
        r.ExpContainer = Make("Exp", t);
        r.ExpText = Label("ExpText", r.ExpContainer.transform);
        r.CloseButton = MakeButton("CloseButton", t);
        return panel;
    }

    private static BattlePanelScript BattlePanel()
    {
        var panel = Panel("BattlePanel");
        _ui.BattlePanel = panel;
        var b = Add<BattlePanelScript>(panel);
        var t = panel.transform;
        b.BattleButton = MakeButton("BattleButton", t, "button_battle");
        Label("Text", b.BattleButton.transform, "Attack!");
        b.LeaveButton = MakeButton("LeaveButton", t);
        b.FoodText = Label("FoodText", t);
        b.GoldText = Label("GoldText", t);
        b.VillagePanel = Make("VillagePanel", t);
        b.ForwardsPanel = Make("ForwardsPanel", t);
        b.BottomUnitsPanel = Make("BottomUnitsPanel", t);
        Size(b.VillagePanel, 400, 0);
        Size(b.ForwardsPanel, 400, 0);
        Size(b.BottomUnitsPanel, 800, 100);

        // Both row prefabs live under Prefabs and share the layout built by Row.
        b.VillageItemPrefab = Row<VillageItemScript>("VillageItem").gameObject;
        var forward = Row<ForwardScript>("ForwardItem");
        forward.UnitImage = Img("UnitImage", forward.transform);
        b.ForwardsItemPrefab = forward.gameObject;
        b.BattleItemImagePartPrefab = _imagePart;

        // The prefab is a plain container holding one Unit button. The button's click calls
        // ToForwards on its own UnitContainerScript.
        var container = Make("UnitContainer", _prefabs);
        var unit = MakeButton("Unit", container.transform, "panel");
        var unitScript = Add<UnitContainerScript>(unit.gameObject);
        unitScript.UnitImage = Img("UnitImage", unit.transform);
        unitScript.UnitsCountText = Label("Count", unit.transform);
        unit.onClick.AddListener(unitScript.ToForwards);
        b.UnitContainerPrefab = container;
        return b;
    }

    private static T Row<T>(string name) where T : BattleItemBaseScript, new()
    {
        var go = Make(name, _prefabs);
        // Each row has a background image, and its script is added to the same object.
        Add<Image>(go).sprite = Art("pallet01");
        var row = Add<T>(go);
        var t = go.transform;
        row.ImagePartsContainer = Make("ImageParts", t);
        Size(row.ImagePartsContainer, 100, 100);
        row.ItemTitle = Label("Title", t);
        row.HpText = Label("Hp", t);
        row.HpBar = MakeSlider("HpBar", t);
        row.AttackContainer = Make("Attack", t);
        row.AttackText = Label("AttackText", row.AttackContainer.transform);
        return row;
    }

    private static void Popups()
    {
        // Three popups, each an inactive panel on the canvas with its own script and a CloseButton
        // that gets no listener here.
        var levelup = Panel("LevelupPanel");
        _ui.LevelupPanel = levelup;
        var l = Add<LevelupPanelScript>(levelup);
        l.LevelNumber = Label("Level", levelup.transform);
        l.CloseButton = MakeButton("CloseButton", levelup.transform);

        var bonus = Panel("DailyBonusPanel");
        _ui.DailyBonusPanel = bonus;
        var d = Add<DailyBonusPanelScript>(bonus);
        d.CurrentGold = Label("Gold", bonus.transform);
        d.CurrentFood = Label("Food", bonus.transform);
        d.NextPanel = Make("NextPanel", bonus.transform);
        d.NextGold = Label("NextGold", d.NextPanel.transform);
        d.NextFood = Label("NextFood", d.NextPanel.transform);
        d.CloseButton = MakeButton("CloseButton", bonus.transform);

        var theft = Panel("HijackingPanel");
        _ui.HijackingMessagePanel = theft;
        var h = Add<HijackingMessagePanelScript>(theft);
        h.GoldText = Label("Gold", theft.transform);
        h.FoodText = Label("Food", theft.transform);
        h.CloseButton = MakeButton("CloseButton", theft.transform);
    }
}
