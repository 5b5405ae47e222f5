/*
 * A battle item that draws itself from stacked sprite parts and leaves the battle panel when it
 * dies. Die removes the item from the panel before calling OnItemDie, so the panel's list no
 * longer holds it when notified.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VillageItemScript : BattleItemBaseScript {
    protected override void SetImages(IEnumerable<Sprite> sprites) {
        base.SetImages(sprites);
        foreach (var sprite in sprites) {
            // Each part fills the container and sits at its centre, so the sprites overlay in
            // order.
            var part = Instantiate(BattlePanelScript.Instance.BattleItemImagePartPrefab) as GameObject;
            part.transform.parent = ImagePartsContainer.transform;

            RectTransform parentRectTransform = ImagePartsContainer.GetComponent<RectTransform>();
            var rt = part.GetComponent<RectTransform>();
            rt.localPosition = Vector3.zero;
            rt.localScale = new Vector3(1, 1, 1);

            rt.sizeDelta = new Vector2(parentRectTransform.rect.width, parentRectTransform.rect.height);

            part.GetComponent<Image>().sprite = sprite;
        }
    }

    protected override void Die() {
        base.Die();
        BattlePanelScript.Instance.RemoveItem(this);
        BattlePanelScript.Instance.OnItemDie();
    }
}
