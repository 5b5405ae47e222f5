/*
 * Unit info popup filled by Init; closing it plays a click and has the UI manager swap back to the
 * hire panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitInfoPanelScript : MonoBehaviour
{
    public Text UnitName;
    public Text HpText;
    public Text AttackText;
    public Image UnitImage;
    public Text Description;
    public Text Requirement;

    public Button CloseBtn;

	// Use this for initialization
	void Start ()
    {
        CloseBtn.onClick.AddListener(OnCloseClick);
	}


    public void Init(string unitName, int hp, int attack, Sprite image, string description, string requirement = null)
    {
        UnitName.text = unitName;
        // HP is displayed multiplied by 10, e.g. 12 shows as 120.
        HpText.text = (hp*10).ToString();
        AttackText.text = attack.ToString();
        UnitImage.sprite = image;
        Description.text = description;
        Requirement.text = requirement;
        // A null requirement hides the requirement line.
        Requirement.gameObject.SetActive(requirement != null);
    }

    public void OnCloseClick()
    {
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Click);
        UiManagerScript.Instance.CloseUnitInfoPanel();
    }
}
