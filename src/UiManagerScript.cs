/*
 * Central UI controller reached through the static Instance set in Awake. CurrentState acts as a
 * mode switch: button handlers check it before opening the build, hire, upgrade or map views, and
 * each show/close pair swaps panel visibility and sets the next state. In Game state, Update pans
 * the camera by touch drag, clamped so the view stays inside the background sprite.
 * UpdateTopPanelIndicators maps army, gold and food counts onto the top sliders.
 * OnScrollViewScroll raises ResizeBuildButtons for the build buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiManagerScript : MonoBehaviour
{
    public delegate void MethodContainer();

    public enum State
    {
        Build,
        Game,
        BuildingsPanel,
        Upgrade,
        BuildPanel,
        HirePanel,
        Moving,
        Map
    }

    /// <summary>
    /// Holds the most recently awakened instance, which the other scripts here use to reach the UI.
    /// </summary>
    public static UiManagerScript Instance;
    public GameObject TopUiPanel;

    public GameObject BottomUiPanel;

    public GameObject BuildUiPanel;
    public Button CloseBuildPanelButton;

    public GameObject UpgradeUiPanel;
    public GameObject HireUiPanel;
    public GameObject UnitInfoUiPanel;
    public GameObject Map;
    public GameObject BattlePanel;
    public GameObject LevelupPanel;
    public GameObject DailyBonusPanel;
    public GameObject HijackingMessagePanel;
    public Slider ExpSlider;
    public Text LevelLabel;

    public Slider ArmySlider;
    public Slider GoldSlider;
    public Slider FoodSlider;

    public Text ArmyLabel;
    public Text GoldLabel;
    public Text FoodLabel;

    public Button ArmyButton;
    public Button GoldButton;
    public Button FoodButton;
    public Button BuildButton;
    public Button MoveBuildingButton;
    public Button BattleButton;

    public Sprite[] UnitImages;
    public SpriteRenderer Background;

    public State CurrentState;
    /// <summary>
    /// Raised by OnScrollViewScroll; build buttons subscribe to it in Start to rescale themselves.
    /// </summary>
    public event MethodContainer ResizeBuildButtons;

    void Awake()
    {
        Instance = this;
        CurrentState = State.Game;
    }

	// Use this for initialization
	void Start () {
        InitButtons();
	}
	
	// Update is called once per frame
	void Update ()
    {
	    ScrollMap();
	}

    void ScrollMap()
    {
        // Panning happens only with at least one touch and in Game state, so open panels, build
        // placement and moving mode keep the camera still.
        if (Input.touchCount <= 0 || CurrentState != State.Game)
        {
            return;
        }

        var cam = Camera.main;

        // orthographicSize is half the view height; e.g. size 5 and aspect 1.5 give a 10 × 15
        // view.
        var orthographicHeight = 2f*cam.orthographicSize;
        var orthographicWidth = orthographicHeight*cam.aspect;

        // The camera centre must stay half a view from each background edge: a background spanning
        // x −20 to 20 with a 15-wide view limits x to −12.5…12.5.
        var minX = Background.bounds.min.x + orthographicWidth/2f;
        var maxX = Background.bounds.max.x - orthographicWidth/2f;
        var minY = Background.bounds.min.y + orthographicHeight/2f;
        var maxY = Background.bounds.max.y - orthographicHeight / 2f;

        foreach (Touch touch in Input.touches)
        {
            // Only moving touches that travelled more than 3 pixels this frame cause panning, so
            // small jitter is ignored.
            if (touch.phase != TouchPhase.Moved || !(touch.deltaPosition.magnitude > 3))
            {
                continue;
            }
            var pos = touch.deltaPosition;
            // Drag pixels become world units at 20 per unit and are subtracted, so the scene
            // follows the finger: a (40, −20) drag moves the camera by (−2, +1). Each qualifying
            // touch is applied in turn.
            const float pixelsPerUnit = 20f;
            pos /= pixelsPerUnit;

            var camPos = cam.transform.position;

            camPos.x -= pos.x;
            camPos.y -= pos.y;
            if (camPos.x < minX)
            {
                camPos.x = minX;
            }
            else if (camPos.x > maxX)
            {
                camPos.x = maxX;
            }

            if (camPos.y < minY)
            {
                camPos.y = minY;
            }
            else if (camPos.y > maxY)
            {
                camPos.y = maxY;
            }

            cam.transform.position = camPos;
        }
    }

    private void InitButtons()
    {
        BuildButton.onClick.AddListener(OnBuildClick);
        CloseBuildPanelButton.onClick.AddListener(CloseBuildPanel);
        MoveBuildingButton.onClick.AddListener(OnMoveClick);
        BattleButton.onClick.AddListener(ShowMap);

        ArmyButton.onClick.AddListener(OnArmyButtonClick);
        FoodButton.onClick.AddListener(OnFoodButtonClick);
        GoldButton.onClick.AddListener(OnGoldButtonClick);
    }

    public void OnArmyButtonClick()
    {
        // Hiring opens only from Game or BuildPanel state, and only once a barracks exists.
        if ((CurrentState != State.Game && CurrentState != State.BuildPanel) ||
            GameManagerScript.Instance.Barracks == null)
        {
            return;
        }

        ShowHirePanel();
        // HideAllBuildingPanels runs last, so its target state is the one that remains.
        HideAllBuildingPanels(State.HirePanel);
    }
    public void OnFoodButtonClick()
    {
        if ((CurrentState != State.Game && CurrentState != State.BuildPanel))
        {
            return;
        }

        // The garner opens its own upgrade panel, and the state is then set to Upgrade.
        GameManagerScript.Instance.Garner.ShowUpgradePanel();
        HideAllBuildingPanels(State.Upgrade);
    }
    public void OnGoldButtonClick()
    {
        if ((CurrentState != State.Game && CurrentState != State.BuildPanel))
        {
            return;
        }

        // Same as the food button, but with the treasury.
        GameManagerScript.Instance.Treasury.ShowUpgradePanel();
        HideAllBuildingPanels(State.Upgrade);

    }

    public void HideAllBuildingPanels(State targetState)
    {
        // Only buildings whose panel is active are hidden; the state changes even when no panel is
        // open.
        var buildings = GameManagerScript.Instance.Buildings.FindAll(b => b.BuildingPanel.activeSelf);

        foreach (var building in buildings)
        {
            building.BuildingPanel.SetActive(false);
        }
        CurrentState = targetState;
    }
    public void ShowBattlePanel(bool show = true)
    {
        BattlePanel.SetActive(show);
    }

    public void ShowMap()
    {
        // The map needs a barracks. Showing it hides both UI bars and sets Map state, which
        // HideMap reverses.
        if (GameManagerScript.Instance.Barracks == null)
        {
            return;
        }

        CurrentState = State.Map;
        Map.SetActive(true);
        BottomUiPanel.SetActive(false);
        TopUiPanel.SetActive(false);
    }

    public void HideMap()
    {
        CurrentState = State.Game;
        Map.SetActive(false);
        BottomUiPanel.SetActive(true);
        TopUiPanel.SetActive(true);
    }

    public void OnBuildClick()
    {
        // The build menu opens only from Game state; BuildingsPanel state then blocks panning and
        // the other state-checked buttons.
        if (CurrentState != State.Game)
        {
            return;
        }
        CurrentState = State.BuildingsPanel;
        BuildUiPanel.SetActive(true);
        BottomUiPanel.SetActive(false);
    }

    public void ShowUnitInfoPanel()
    {
        // The info and hire panels replace each other, and CloseUnitInfoPanel swaps them back.
        UnitInfoUiPanel.SetActive(true);
        HireUiPanel.SetActive(false);
    }

    public void CloseUnitInfoPanel()
    {
        UnitInfoUiPanel.SetActive(false);
        HireUiPanel.SetActive(true);
    }

    public void ShowHirePanel()
    {
        HireUiPanel.SetActive(true);
        BottomUiPanel.SetActive(false);
        CurrentState = State.HirePanel;
    }

    public void CloseHirePanel()
    {
        HireUiPanel.SetActive(false);
        BottomUiPanel.SetActive(true);
        CurrentState = State.Game;
    }

    public void ShowUpgradePanel()
    {
        UpgradeUiPanel.SetActive(true);
        BottomUiPanel.SetActive(false);
        CurrentState = State.Upgrade;
    }

    public void CloseUpgradePanel()
    {
        UpgradeUiPanel.SetActive(false);
        BottomUiPanel.SetActive(true);
        CurrentState = State.Game;
    }

    public void CloseBuildPanel()
    {
        // Build buttons call this before their own Build, which then sets Build state.
        CurrentState = State.Game;

        BuildUiPanel.SetActive(false);
        BottomUiPanel.SetActive(true);
    }

    public void OnScrollViewScroll()
    {
        // Each subscribed build button recomputes its scale from its new x position.
        ResizeBuildButtons();
    }

    public void OnMoveClick()
    {
        // Toggles moving mode from Game or Moving state only, swapping in a button sprite loaded
        // from Resources.
        if (CurrentState != State.Game && CurrentState != State.Moving)
        {
            return;
        }

        if (CurrentState != State.Moving)
        {
            CurrentState = State.Moving;
            MoveBuildingButton.image.sprite = Resources.Load<Sprite>("art/button_replace_activ");
        }
        else
        {
            CurrentState = State.Game;
            MoveBuildingButton.image.sprite = Resources.Load<Sprite>("art/button_replace");
        }
    }

    public void ShowLevelupMessage(int level)
    {
        // The panel is activated and then filled with the level number; the hijacking and
        // daily-bonus methods follow the same pattern.
        LevelupPanel.SetActive(true);
        LevelupPanel.GetComponent<LevelupPanelScript>().InitLevelupPanel(level);
    }

    public void ShowHijackingMessage(int gold, int food)
    {
        HijackingMessagePanel.SetActive(true);
        HijackingMessagePanel.GetComponent<HijackingMessagePanelScript>().InitHijackingMessage(gold, food);
    }

    public void ShowDailyBonus(int gold, int food, int nextGold = 0, int nextFood = 0)
    {
        DailyBonusPanel.SetActive(true);
        DailyBonusPanel.GetComponent<DailyBonusPanelScript>().InitDailyBonusPanel(gold, food, nextGold, nextFood);
    }

    /// <summary>
    /// Each resource block maps the same way: 0 when current or max is not positive, 1 when current
    /// exceeds max, otherwise 0.36 + 0.64 × current/max, so any positive amount shows at least 36%.
    /// E.g. 50 of 200 gold gives 0.52. Labels show the current amount truncated to an int.
    /// </summary>
    public void UpdateTopPanelIndicators()
    {
        {
            float army = 0;
            float currentArmy = GameManagerScript.Instance.CurrentArmyCount;
            float maxArmy = GameManagerScript.Instance.MaxArmyCount;

            if (currentArmy <= 0 || maxArmy <= 0)
            {
                army = 0;
            }
            else if (currentArmy > maxArmy)
            {
                army = 1;
            }
            else
            {
                army = 0.36f + currentArmy/maxArmy*0.64f;
            }

            ArmySlider.value = army;
            ArmyLabel.text = ((int) currentArmy).ToString();
        }

        {
            float gold = 0;
            float currentGold = GameManagerScript.Instance.CurrentGoldCount;
            float maxGold = GameManagerScript.Instance.MaxGoldCount;

            if (currentGold <= 0 || maxGold <= 0)
            {
                gold = 0;
            }
            else if (currentGold > maxGold)
            {
                gold = 1;
            }
            else
            {
                gold = 0.36f + currentGold/maxGold*0.64f;
            }

            GoldSlider.value = gold;
            GoldLabel.text = ((int) currentGold).ToString();
        }

        {
            float food = 0;
            float currentFood = GameManagerScript.Instance.CurrentFoodCount;
            float maxFood = GameManagerScript.Instance.MaxFoodCount;

            if (currentFood <= 0 || maxFood <= 0)
            {
                food = 0;
            }
            else if (currentFood > maxFood)
            {
                food = 1;
            }
            else
            {
                food = 0.36f + currentFood/maxFood*0.64f;
            }

            FoodSlider.value = food;
            FoodLabel.text = ((int) currentFood).ToString();
        }
    }
}
