/// <summary>
/// Locks the barracks build button once a barracks exists or while food is below 200, and shows the
/// count as 1/1 or 0/1.
/// </summary>
public class BarrackBuildButton : BuildButtonScript {

    protected override void CheckAvailable()
    {
        base.CheckAvailable();
        _isLocked = Game.Barracks || Game.CurrentFoodCount < 200;
        SetImage(_isLocked);

        BuildingsCountText.text = Game.Barracks ? "1/1" : "0/1";
    }
}
