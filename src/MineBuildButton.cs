/// <summary>
/// Shows mines as current/max and locks building when food is under 100 or the mine cap is reached.
/// </summary>
public class MineBuildButton : BuildButtonScript
{
    protected override void CheckAvailable()
    {
        base.CheckAvailable();
        BuildingsCountText.text = Game.MinesCurrentCount + "/" + Game.MinesMaxCount;

        _isLocked = Game.CurrentFoodCount < 100 || Game.MinesCurrentCount >= Game.MinesMaxCount;
        SetImage(_isLocked);
    }
}
