/*
 * A map button for one village that shows its lock state and name and starts a battle when
 * clicked. InitValues must run before InitVillage, which reads the sprites and components it
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class VillageButtonScript : MonoBehaviour
{
	public Text VillageLabel;
	private Image _image;
	private Button _button;

	/// <summary>
	/// Indexed by the numeric value of VillageType, so the load order below must match the enum.
	/// </summary>
	private readonly List<Sprite> _images = new List<Sprite> ();

	public void InitValues()
	{
		_images.Add(Resources.Load<Sprite> ("art/village_lock"));
		_images.Add(Resources.Load<Sprite> ("art/village_off"));
		_images.Add(Resources.Load<Sprite> ("art/village_on"));
		_image = GetComponent<Image> ();
        _button = GetComponent<Button>();
		// Clearing first keeps repeated InitValues calls from registering StartBattle twice.
		_button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(MapManagerScript.Instance.StartBattle);
	}
	public void InitVillage(int index, MapManagerScript.VillageType type)
	{
		VillageLabel.text = MapManagerScript.Instance.VillageNames [index];
		_image.sprite = _images [(int)type];
		_button.enabled = type == MapManagerScript.VillageType.Opened;
		if (type == MapManagerScript.VillageType.Opened)
		{
            // For index 2 of 10 names, this appends "(3/10)".
            VillageLabel.text += "(" + (index + 1) + "/" + MapManagerScript.Instance.VillageNames.Length + ")";
		}
	}
}
