/*
 * Holds the hit points, attack and display of one battle card, which shows a title, an HP bar and
 * an attack figure. One of the InitBattleItem overloads must run first. It scales the given HP by
 * ten, fills the UI and hands the sprites to SetImage or SetImages, which subclasses override.
 * TakeDamage lowers HP and calls the overridable Die once HP reaches zero. GetDps gives attack
 * times rate, which the battle panel sums.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleItemBaseScript : MonoBehaviour
{
    public GameObject ImagePartsContainer;

    public Text HpText;
    public Text AttackText;
    public GameObject AttackContainer;
    public Text ItemTitle;
    public Slider HpBar;

    public int Priority;

    protected int _maxHp;
    protected float _hp;

    protected int _attack;
    protected float _attackRate;

    public int MaxHp { get { return _maxHp; } }
    public float Hp { get { return _hp; } }

    public void InitBattleItem(string itemName, int hp, List<Sprite> imageParts, int priority, int attack = 0, float attackRate = 0)
    {
        ItemTitle.text = itemName;
        // Stored HP is ten times the given value, so hp 2000 becomes 20000 and the text below
        // shows it as 20K.
        _maxHp = hp * 10;
        _hp = _maxHp;
        _attack = attack;
        _attackRate = attackRate;

        HpText.text = _maxHp/1000f + "K";
        AttackText.text = _attack.ToString();

        HpBar.maxValue = _maxHp;
        HpBar.value = _hp;

        Priority = priority;
        AttackContainer.SetActive(attack != 0);
        
        SetImages(imageParts);
    }
    public void InitBattleItem(string itemName, int hp, Sprite image, int priority, int attack = 0, float attackRate = 0)
    {
        ItemTitle.text = itemName;
        _maxHp = hp * 10;
        _hp = _maxHp;
        _attack = attack;
        _attackRate = attackRate;

        // Unlike the sprite-list overload, this one shows the full HP number rather than thousands
        // with a K.
        HpText.text = _maxHp.ToString();
        AttackText.text = _attack.ToString();

        HpBar.maxValue = _maxHp;
        HpBar.value = _hp;

        Priority = priority;
        AttackContainer.SetActive(attack != 0);

        SetImage(image);
    }

    protected virtual void SetImage(Sprite image) { }
    protected virtual void SetImages(IEnumerable<Sprite> sprites) { }

    public float GetDps()
    {
        return (_attack*_attackRate);
    }

    public virtual void TakeDamage(float dmg)
    {
        _hp -= dmg;
        // Die runs before HP is clamped to zero, so the bar never shows a negative value.
        if (_hp <= 0)
        {
            Die();
            _hp = 0;
        }

        HpBar.value = _hp;
    }

    protected virtual void Die()
    {
        gameObject.SetActive(false);
    }

}
