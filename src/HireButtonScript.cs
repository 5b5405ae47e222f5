/*
 * Hire button for one unit type, chosen by Index. On enable it fetches the barracks, shows the
 * progress of queued units of that type and decides whether hiring is locked by barracks level,
 * army cap, food or gold. Clicking queues a unit in the barracks and raises the static OnChange
 * event, so every hire button rechecks its lock. Update keeps polling the queue while units are in
 * production. The info button opens the unit info panel with stats, a description and any unmet
 * barracks requirement.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HireButtonScript : MonoBehaviour
{
    public delegate void MethodContainer();

    public int Index;

    public GameObject TimeCost;
    public GameObject ProducingProgress;

    public Text UnitsInProgressCount;
    public Text TotalUnitsCount;

    public Image UnitImage;

    public Button InfoButton;

    private BarracksScript _barracks;

    private bool _isLocked;
    private bool _isProducing;

    private GameManagerScript _game;

    /// <summary>
    /// These entries are read with the same Index as GetUnit and UnitImages, so they must stay in
    /// unit order.
    /// </summary>
    private readonly string[] _descriptions = new[]
    {
        "Warrior of the king and the people, who serve with shield and sword.", "Elves — the best archers of the kingdom.",
        "Maybe he is not clever, but he is fierceful and strong warrior.",
        "Magic – to use ancient magic, you must have a strong will.",
        "Ancient guards, who can move mountains and hold the sky on their shoulders.",
        "Entity, that human mind will never understand."
    };

    /// <summary>
    /// Static, so one hire makes every hire button recheck its lock; each Start adds a handler and
    /// OnDestroy removes it.
    /// </summary>
    public static event MethodContainer OnChange;

    void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(OnClick);
        OnChange += CheckAvailable;
        InfoButton.onClick.AddListener(OnInfoClick);
    }

    void OnDestroy()
    {
        OnChange -= CheckAvailable;
    }

    public static void OnChangeEvent()
    {
        OnChange();
    }

    public void OnClick()
    {
        if (_isLocked)
        {
            return;
        }

        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Click);

        // Queues the unit, refreshes this button's progress view, then has every button recheck
        // its lock.
        _barracks.StartProducingUnit(Index);
        CheckProducing();
        OnChange();
    }

    void Update()
    {
        // Polling runs only while this button's type has queued units; CheckProducing clears the
        // flag when the queue empties.
        if (!_isProducing)
        {
            return;
        }

        CheckProducing();
    }

    void OnEnable()
    {
        _game = GameManagerScript.Instance;
        // The barracks reference is taken here, before both checks read it.
        _barracks = _game.Barracks;
        CheckProducing();
        CheckAvailable();
    }


    private void CheckProducing()
    {
        var queuedUnits = _barracks.UnitsProducingStack.FindAll(u => u.Index == Index);
        if (!queuedUnits.Any())
        {
            _isProducing = false;
            ProducingProgress.SetActive(false);
            TimeCost.SetActive(true);
            return;
        }
        _isProducing = true;
        ProducingProgress.SetActive(true);
        TimeCost.SetActive(false);
        // Progress is the smallest Time among queued units of this type divided by the full hire
        // time, e.g. 15 of 60 gives 0.25.
        var time = queuedUnits.Min(u => u.Time);
        var maxTime = UnitBaseScript.GetUnit(Index).HireCost.Time;
        var slider = ProducingProgress.GetComponent<Slider>();
        slider.value = time / maxTime;
        UnitsInProgressCount.text = queuedUnits.Count.ToString();
    }

    private void CheckAvailable()
    {
        TotalUnitsCount.text = _barracks.GetUnitsCount(Index).ToString();
        // Each barracks level unlocks two unit types: level 1 allows indices 0–1, level 2 up to 3,
        // and level 3 up to 5. Level-locked units are drawn half transparent, and resource-locked
        // ones red.
        if (_barracks.CurrentLevel * 2 < (Index + 1))
        {
            _isLocked = true;
            UnitImage.color = new Color(1, 1, 1, 0.5f);
            return;
        }

        if ((int)_game.CurrentArmyCount >= (int)_game.MaxArmyCount || (int)_game.CurrentFoodCount < UnitBaseScript.GetUnit(Index).HireCost.Food ||
            (int)_game.CurrentGoldCount < UnitBaseScript.GetUnit(Index).HireCost.Gold)
        {
            _isLocked = true;
            UnitImage.color = Color.red;
        }
        else
        {
            _isLocked = false;
            UnitImage.color = Color.white;
        }
    }

    public void OnInfoClick()
    {
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Click);

        var unit = UnitBaseScript.GetUnit(Index);
        // Indices 4–5 default to the 3rd-level message and all others to 2nd. The switch then
        // clears it for indices 0–1, and for higher indices once the barracks level is high
        // enough. A null requirement hides the line in the info panel.
        string requirement = string.Format("You need {0} level casern.", Index / 2 > 1 ? "3rd" : "2nd");

        switch (Index)
        {
            case 0:
            case 1:
                requirement = null;
                break;
            case 2:
            case 3:
                if (GameManagerScript.Instance.Barracks.CurrentLevel > 1)
                {
                    requirement = null;
                }
                break;
            case 4:
            case 5:
                if (GameManagerScript.Instance.Barracks.CurrentLevel > 2)
                {
                    requirement = null;
                }
                break;
        }

        UiManagerScript.Instance.ShowUnitInfoPanel();
        UiManagerScript.Instance.UnitInfoUiPanel.GetComponent<UnitInfoPanelScript>().Init(unit.UnitName, unit.MaxHp, unit.Attack, UiManagerScript.Instance.UnitImages[Index], _descriptions[Index], requirement);
    }
}
