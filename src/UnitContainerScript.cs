/*
 * Slot for one unit type: InitUnitContainer sets its image, count and index. Each ToForwards call
 * sends one unit to the battle panel and decrements the shown count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitContainerScript : MonoBehaviour
{
    public Image UnitImage;
    public Text UnitsCountText;
    private int _unitsCount;
    private int _unitsIndex;

    public void InitUnitContainer(Sprite unitImage, int unitsCount, int unitsIndex)
    {
        UnitImage.sprite = unitImage;
        _unitsCount = unitsCount;
        _unitsIndex = unitsIndex;
        UnitsCountText.text = _unitsCount.ToString();
    }

    public void ToForwards()
    {
        // Nothing is sent once the count reaches zero or the battle has ended.
        if (_unitsCount <= 0 || BattlePanelScript.Instance.IsEnd)
        {
            return;
        }
		SoundManagerScript.PlaySound(SoundManagerScript.Sound.BattleUnit);

        BattlePanelScript.Instance.AddForward(_unitsIndex, UnitImage.sprite);
        _unitsCount--;

        UnitsCountText.text = _unitsCount.ToString();
    }
}
