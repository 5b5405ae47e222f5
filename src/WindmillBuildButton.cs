/*
 * Build button for windmills: locked unless there are at least 100 gold and fewer windmills than
 * the maximum; its label shows current/max.
 */
using UnityEngine;

public class WindmillBuildButton : BuildButtonScript
{
		protected override void CheckAvailable()
		{
				base.CheckAvailable();
				BuildingsCountText.text = Game.WindmillsCurrentCount + "/" + Game.WindmillsMaxCount;
	
				_isLocked = !(Game.CurrentGoldCount >= 100 && Game.WindmillsCurrentCount < Game.WindmillsMaxCount);
				SetImage(_isLocked);
		}

}
