/*
 * Runs an automatic battle between the player's deployed units and an enemy village read from
 * xml/levels for the profile's current village. Enabling the panel builds the village cards, shows
 * the base reward and lists the units the barracks holds. AddForward puts a unit on the field as a
 * forward card. After StartBattle sets IsBattle, Update recomputes the partial reward every frame
 * and spreads the village's total DPS over the forwards. Cards report deaths through OnItemDie and
 * RemoveItem. EndBattle pays rewards, passes the deployed unit indexes to the barracks and closes
 * the panel. Disabling the panel destroys every card and clears the lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BattlePanelScript : MonoBehaviour
{
    /// <summary>
    /// Set to this component in Awake so other scripts can reach the panel through the class.
    /// </summary>
    public static BattlePanelScript Instance;

    public Object VillageItemPrefab;
    public Object ForwardsItemPrefab;
    public Object UnitContainerPrefab;
    public Object BattleItemImagePartPrefab;

    public Button BattleButton;
    public Button LeaveButton;

    public Text FoodText;
    public Text GoldText;

    public GameObject VillagePanel;
    public GameObject ForwardsPanel;
    public GameObject BottomUnitsPanel;
    public GameObject ResultPanel;

    private List<VillageItemScript> _villageItems = new List<VillageItemScript>();
    private List<ForwardScript> _forwardItems = new List<ForwardScript>();

    private VillagesInfo _levelsInfo;

    /// <summary>
    /// Holds one unit index per AddForward call, with duplicates kept. It goes to the barracks'
    /// DeleteDeathUnits whenever a battle ends with a result.
    /// </summary>
    private List<int> _deathUnits = new List<int>();

    /// <summary>
    /// These are the full rewards paid on a win, set from the current village number in
    /// InitCentralPanel.
    /// </summary>
    private int _foodReward;
    private int _goldReward;
    private int _expReward;

    /// <summary>
    /// Partial food and gold paid on a loss; they grow during battle in proportion to the building
    /// HP destroyed.
    /// </summary>
    private int _currentFoodReward;
    private int _currentGoldReward;

    public bool IsBattle;
    public bool IsEnd;

    /// <summary>
    /// The damage per second each forward takes: total village DPS divided by the forward count,
    /// times _dmgMultiplier.
    /// </summary>
    private float _villageDps;
    /// <summary>
    /// Summed from the village cards' max HP when the battle starts, and used as the divisor in
    /// UpdateRewardValues.
    /// </summary>
    private int _maxBuildingsHp;

    /// <summary>
    /// This is 1 normally and 100 after Speed up. EndBattle resets it to 1.
    /// </summary>
    private float _dmgMultiplier = 1;

    /// <summary>
    /// Button listeners and level data are set up once here, while OnEnable rebuilds the board each
    /// time the panel opens.
    /// </summary>
    void Awake()
    {
        Instance = this;
        BattleButton.onClick.AddListener(StartBattle);
        LeaveButton.onClick.AddListener(LeaveBattle);

        _levelsInfo = new VillagesInfo("xml/levels");
    }

    void OnEnable()
    {
        IsBattle = false;
        IsEnd = false;
        InitVillage();
        InitCentralPanel();
        InitUnitsPanel();
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount does not shrink inside these
    /// loops and every child is visited.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < VillagePanel.transform.childCount; i++)
            Destroy(VillagePanel.transform.GetChild(i).gameObject);
        for (int i = 0; i < ForwardsPanel.transform.childCount; i++)
            Destroy(ForwardsPanel.transform.GetChild(i).gameObject);
        for (int i = 0; i < BottomUnitsPanel.transform.childCount; i++)
            Destroy(BottomUnitsPanel.transform.GetChild(i).gameObject);

        _villageItems.Clear();
        _forwardItems.Clear();
        _deathUnits.Clear();

    }

    /// <summary>
    /// Nothing runs until StartBattle sets IsBattle, and EndBattle clears it again.
    /// </summary>
    void Update()
    {
        if (!IsBattle) return;

        UpdateRewardValues();
        DoVillageDmg();
    }

    private void InitVillage()
    {
        // Each entry's Index picks the kind of building: 0 to 4 are buildings, 5 to 7 are towers.
        // Level is 1-based.
        var infos = _levelsInfo.levels[MApplication.instance.profile.CurrentVillage].items;

        foreach (var buildingInfo in infos)
        {
            var item = ((GameObject) Instantiate(VillageItemPrefab)).GetComponent<VillageItemScript>();
            _villageItems.Add(item);
            item.transform.parent = VillagePanel.transform;

            var panelRt = item.GetComponent<RectTransform>();
            panelRt.localPosition = Vector3.zero;
            panelRt.localScale = new Vector3(1, 1, 1);

            var image = item.GetComponent<Image>();
            // The child count already includes this card, so the two pallet backgrounds alternate
            // down the list.
            image.sprite = VillagePanel.transform.childCount%2 == 0
                               ? Resources.Load<Sprite>("art/pallet01")
                               : Resources.Load<Sprite>("art/pallet02");

            switch (buildingInfo.Index)
            {
                #region building cases

                // For example, a level 3 castle gets 2000 + 100*2 = 2200, which InitBattleItem
                // stores as 22000 HP, drawn from six image parts. Priority 3 makes it the last
                // target.
                case 0:
                    item.InitBattleItem
                        ("Castle",
                            2000 + 100*(buildingInfo.Level - 1),
                            GetImages("castle0", 6, buildingInfo.Level),
                            3);
                    break;
                case 1:
                    item.InitBattleItem
                        ("Windmill",
                            500 + 50*(buildingInfo.Level - 1),
                            GetImages("mill0", 2, buildingInfo.Level),
                            2);
                    break;
                case 2:
                    item.InitBattleItem
                        ("Mine",
                            500 + 50*(buildingInfo.Level - 1),
                            GetImages("mine0", 3, buildingInfo.Level),
                            2);
                    break;
                case 3:
                    item.InitBattleItem
                        ("Treasury",
                            600 + 100 * (buildingInfo.Level - 1),
                            GetImages("treasury0", 3, buildingInfo.Level),
                            1);
                    break;
                case 4:
                    item.InitBattleItem
                        ("Garner",
                            600 + 100*(buildingInfo.Level - 1),
                            GetImages("barn0", 2, buildingInfo.Level),
                            1);
                    break;

                #endregion

                #region towers cases

                // Towers get priority 0, so they are attacked first, and they also get attack and
                // rate. A level 2 archer tower has 600 HP, attack 15 and rate 3, which is 45 DPS.
                case 5:
                    var archerHpByLvl = new[] {450, 600, 750};
                    item.InitBattleItem
                        ("Archer tower",
                            archerHpByLvl[buildingInfo.Level - 1],
                            GetImages("tower_archer0", 2, buildingInfo.Level),
                            0,
                            10 + 5*(buildingInfo.Level - 1),
                            3);
                    break;
                case 6:
                    var cannonHpByLvl = new[] {700, 900, 1200};
                    var cannonDmgByLvl = new[] {15, 20, 30};
                    item.InitBattleItem
                        ("Cannon tower",
                            cannonHpByLvl[buildingInfo.Level - 1],
                            GetImages("tower_cannon0", 2, buildingInfo.Level),
                            0,
                            cannonDmgByLvl[buildingInfo.Level - 1],
                            4);
                    break;
                case 7:
                    var wizardHpByLvl = new[] { 1000, 1300, 1700 };
                    var wizardDmgByLvl = new[] { 20, 40, 50 };

                    item.InitBattleItem
                        ("Wizard tower",
                            wizardHpByLvl[buildingInfo.Level - 1],
                            GetImages("tower_magic0", 2, buildingInfo.Level),
                            0,
                            wizardDmgByLvl[buildingInfo.Level - 1],
                            5);
                    break;

                    #endregion

            }
        }

        // Each card row is 104 units tall, so the panel height fits the number of cards.
        VillagePanel.GetComponent<RectTransform>().sizeDelta = new Vector2(VillagePanel.GetComponent<RectTransform>().sizeDelta.x, 104*infos.Count);
    }

    private void InitCentralPanel()
    {
        // For example, village 2 gives 500 + 500 = 1000 food and gold and 100 + 100 = 200
        // experience.
        _foodReward = _goldReward = 500 + 250 * MApplication.instance.profile.CurrentVillage;
        _expReward = 100 + 50 * MApplication.instance.profile.CurrentVillage;
        FoodText.text = _foodReward.ToString();
        GoldText.text = _goldReward.ToString();
    }

    private void InitUnitsPanel()
    {
        var currCounts = new List<int>();

        // Unit types are indexes 0 to 5, and only types with a positive count get a container.
        for (var i = 0; i < 6; i++)
            currCounts.Add(GameManagerScript.Instance.Barracks.GetUnitsCount(i));

        for (var i = 0; i < currCounts.Count; i++)
        {
            if (currCounts[i] <= 0) continue;
            CreateUnitContainer(i, currCounts[i]);
        }
        
    }

    /// <summary>
    /// Deploys one unit of the given type as a forward card. UpdateTargets returns early before a
    /// battle starts, so it only retargets and re-splits village DPS when a battle is already
    /// running.
    /// </summary>
    public void AddForward(int index, Sprite unitImage)
    {
        var item = ((GameObject) Instantiate(ForwardsItemPrefab)).GetComponent<ForwardScript>();
        item.transform.parent = ForwardsPanel.transform;

        var panelRt = item.GetComponent<RectTransform>();
        panelRt.localPosition = Vector3.zero;
        panelRt.localScale = new Vector3(1, 1, 1);

        var unit = UnitBaseScript.GetUnit(index);

        item.InitBattleItem(unit.UnitName, unit.MaxHp, unitImage, 0, unit.Attack, unit.AttackSpeed);

        _forwardItems.Add(item);
        _deathUnits.Add(index);

        UpdateTargets();

        var childrenCount = ForwardsPanel.transform.childCount;

        ForwardsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ForwardsPanel.GetComponent<RectTransform>().sizeDelta.x, 104 * childrenCount);

        var image = item.GetComponent<Image>();
        image.sprite = childrenCount % 2 == 0
                           ? Resources.Load<Sprite>("art/pallet01")
                           : Resources.Load<Sprite>("art/pallet02");
    }

    private void CreateUnitContainer(int index, int unitsCount)
    {
        var item = ((GameObject) Instantiate(UnitContainerPrefab));
        item.transform.parent = BottomUnitsPanel.transform;

        var panelRt = item.GetComponent<RectTransform>();
        panelRt.localPosition = Vector3.zero;
        panelRt.localScale = new Vector3(1, 1, 1);


        // An index outside 0 to 5 leaves this blank sprite in place.
        Sprite unitSprite = new Sprite();
        switch (index)
        {
            case 0:
                unitSprite = Resources.Load<Sprite>("art/icon_knight");
                break;
            case 1:
                unitSprite = Resources.Load<Sprite>("art/icon_archer");
                break;
            case 2:
                unitSprite = Resources.Load<Sprite>("art/icon_ogre");
                break;
            case 3:
                unitSprite = Resources.Load<Sprite>("art/icon_wizard");
                break;
            case 4:
                unitSprite = Resources.Load<Sprite>("art/icon_titan");
                break;
            case 5:
                unitSprite = Resources.Load<Sprite>("art/icon_death");
                break;
        }
        // UnitContainerScript sits on the container's first child, not on the instantiated root.
        item.transform.GetChild(0).GetComponent<UnitContainerScript>().InitUnitContainer(unitSprite, unitsCount, index);
    }

    /// <summary>
    /// Paths follow art/&lt;name&gt;&lt;level&gt;_&lt;part&gt;, with parts counted from 1. For
    /// example, castle0 at level 2 loads art/castle02_1 through art/castle02_6.
    /// </summary>
    private List<Sprite> GetImages(string buildingName, int parts, int level)
    {
        var list = new List<Sprite>();
        for (int i = 1; i <= parts; i++)
            list.Add(Resources.Load<Sprite>("art/" + buildingName + level + "_" + i));

        return list;
    }

    /// <summary>
    /// The battle button also serves as speed-up. The first press, which needs at least one
    /// forward, starts the battle. Later presses set the multiplier to 100, which raises both
    /// forward damage and village damage.
    /// </summary>
    public void StartBattle()
    {
        if (!IsBattle && _forwardItems.Count != 0)
        {
            SoundManagerScript.PlayBattleNoise(false);
            IsBattle = true;
            BattleButton.GetComponentInChildren<Text>().text = "Speed up";

            _currentFoodReward = 0;
            _currentGoldReward = 0;
            // Taken at the start so the reward share measures loss against the village's full HP.
            _maxBuildingsHp = _villageItems.Sum(v => v.MaxHp);


            UpdateTargets();
        }
        else if (IsBattle)
        {
            _dmgMultiplier = 100;
            UpdateTargets();
        }
    }

    private void UpdateRewardValues()
    {
        // Only cards still in _villageItems count toward the remaining HP.
        var allItemsHp = _villageItems.Sum(v => v.Hp);

        // Share of building health lost: with 10000 total and 4000 left, destroyedShare is 0.6 and
        // pays 60% of the rewards.
        var destroyedShare = (_maxBuildingsHp - allItemsHp)/_maxBuildingsHp;

        // The cast truncates, so 0.6 of 1000 food gives 600, and 0.6005 still gives 600.
        _currentFoodReward = (int)(_foodReward*destroyedShare);
        _currentGoldReward = (int)(_goldReward * destroyedShare);

        FoodText.text = _currentFoodReward.ToString();
        GoldText.text = _currentGoldReward.ToString();
    }

    private void UpdateTargets()
    {
        if(!IsBattle) return;

        // The loop takes the first card with the lowest priority from 0 to 3, so towers fall
        // first, then treasury and garner, then windmill and mine, then the castle. If no card
        // matches, target stays null.
        VillageItemScript target = null;
        for (int i = 0; i < 4; i++)
        {
            target = _villageItems.Find((v) => v.Priority == i);
            if (target) break;
        }

        foreach (var forwardScript in _forwardItems)
        {
            forwardScript.SetTarget(target);
            forwardScript.DmgMultiplier = _dmgMultiplier;
        }

        var villageDps = _villageItems.Sum(v => v.GetDps());
        var forwardsCount = _forwardItems.Count;

        // For example, a village DPS of 135 spread over 3 forwards is 45 per forward each second,
        // or 4500 after Speed up.
        _villageDps = (villageDps/forwardsCount)*_dmgMultiplier;
    }

    private void DoVillageDmg()
    {
        // A forward that dies and leaves the list shrinks the count. In that case i is not
        // advanced, so the unit that moved into slot i is not skipped.
        var i = 0;
        do
        {
            var lastListCount = _forwardItems.Count;
            if (lastListCount == 0) break;

            var unit = _forwardItems[i];
            unit.TakeDamage(_villageDps * Time.deltaTime);

            if (_forwardItems.Count >= lastListCount)
                i++;
        } while (i < _forwardItems.Count);

    }

    private void CheckEnd()
    {
        // The loss is checked first, so if both lists empty at once the battle counts as lost.
        if (!_forwardItems.Any())
        {
            EndBattle(false);
            return;
        }
        if (!_villageItems.Any())
        {
            EndBattle(true);
        }
    }

    /// <summary>
    /// When isNotStarted is set, the panel closes with no sound, result panel, rewards or unit
    /// loss. A win pays full rewards with experience and moves to the next village. A loss pays the
    /// partial food and gold with no experience.
    /// </summary>
    private void EndBattle(bool win, bool isNotStarted = false)
    {
        _dmgMultiplier = 1;
        IsBattle = false;
        IsEnd = true;

        SoundManagerScript.PlayBattleNoise(true);
        BattleButton.GetComponentInChildren<Text>().text = "Attack!";

        if (win)
        {
            SoundManagerScript.PlaySound(SoundManagerScript.Sound.Win);
            ResultPanel.SetActive(true);
            ResultPanel.GetComponent<ResultPanelScript>().InitPanel("A glorious victory!", "You have defeated your enemy's village!", _foodReward, _goldReward, _expReward);
            MApplication.instance.profile.CurrentVillage++;
            GameManagerScript.Instance.Barracks.DeleteDeathUnits(_deathUnits);
            GameManagerScript.Instance.AddReward(_goldReward, _foodReward,_expReward, false);
        }
        else if (!isNotStarted)
        {
            SoundManagerScript.PlaySound(SoundManagerScript.Sound.Lose);
            ResultPanel.SetActive(true);
            ResultPanel.GetComponent<ResultPanelScript>().InitPanel("Defeat", "Defeated.", _currentFoodReward, _currentGoldReward, 0);
            GameManagerScript.Instance.Barracks.DeleteDeathUnits(_deathUnits);
            GameManagerScript.Instance.AddReward(_currentGoldReward, _currentFoodReward, 0, false);
        }
        UiManagerScript.Instance.ShowBattlePanel(false);
        UiManagerScript.Instance.HideMap();
    }

    /// <summary>
    /// Leaving mid-battle counts as a defeat with partial rewards, while leaving before the start
    /// just closes the panel.
    /// </summary>
    public void LeaveBattle()
    {
        if (IsBattle)
        {
            EndBattle(false);
        }
        else
        {
            EndBattle(false, true);
            SoundManagerScript.PlaySound(SoundManagerScript.Sound.Click);
        }
    }

    public void OnItemDie()
    {
        // Once EndBattle has cleared IsBattle, the UpdateTargets call that follows returns at
        // once.
        CheckEnd();
        UpdateTargets();
    }

    public void RemoveItem(VillageItemScript item)
    {
        _villageItems.Remove(item);
    }
    public void RemoveItem(ForwardScript item)
    {
        _forwardItems.Remove(item);
    }
}
