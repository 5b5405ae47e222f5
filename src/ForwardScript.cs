/*
 * Battle unit that damages its target village item every frame while a battle runs and a target is
 * set; on death it leaves the battle panel's list and notifies the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForwardScript : BattleItemBaseScript
{
    public Image UnitImage;
    public float DmgMultiplier;

    private VillageItemScript _target;

    void Update()
    {
        if (!BattlePanelScript.Instance.IsBattle || _target == null)
        {
            return;
        }
        // Damage is scaled by deltaTime, so damage per second is attack × rate × multiplier, e.g.
        // 10 × 1 × 0.5 = 5.
        _target.TakeDamage(_attack * _attackRate * Time.deltaTime * DmgMultiplier);
    }

    protected override void SetImage(Sprite image)
    {
        UnitImage.sprite = image;
    }

    public void SetTarget(VillageItemScript target)
    {
        _target = target;
    }

    protected override void Die()
    {
        base.Die();
        BattlePanelScript.Instance.RemoveItem(this);
        BattlePanelScript.Instance.OnItemDie();
    }
}
