/// <summary>
/// Shows towers as current/max and locks building when gold is under GoldCost or the tower cap is
/// reached.
/// </summary>
public class TowerBuildButton : BuildButtonScript
{
    public int GoldCost;

    protected override void CheckAvailable()
    {
        base.CheckAvailable();
        BuildingsCountText.text = Game.TowersCurrentCount + "/" + Game.TowersMaxCount;

        _isLocked = Game.CurrentGoldCount < GoldCost || Game.TowersCurrentCount >= Game.TowersMaxCount;
        SetImage(_isLocked);
    }
}
