/*
 * Build-menu button that places a building: clicking closes the build panel, spawns BuildPrefab
 * near the camera and plays a click. Subclasses override CheckAvailable, which runs on every
 * enable, to set _isLocked and tint the images. Resize shrinks the button the farther it sits from
 * x = 0, and the UI manager's ResizeBuildButtons event drives it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildButtonScript : MonoBehaviour
{
    private const float LEFT_BOUND = 28f;
    private const float SCALE_BOUND = 0.4f;

    public Object BuildPrefab;
    public Text BuildingsCountText;
    public List<Image> BuildingImageParts = new List<Image>();
    private Transform _trns;
    protected GameManagerScript Game;
    protected bool _isLocked;


    void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(OnClick);
        UiManagerScript.Instance.ResizeBuildButtons += Resize;
        _trns = this.transform;
        // The first resize runs 0.05 s after Start instead of inside it.
        Invoke("Resize", 0.05f);
    }

    void OnEnable()
    {
        // Game must be set before CheckAvailable, since subclass overrides read counts from it.
        Game = GameManagerScript.Instance;
        CheckAvailable();
    }

    public void OnClick()
    {
        if (_isLocked)
        {
            return;
        }
        // CloseBuildPanel resets the state to Game, so it must run before Build sets the state to
        // Build.
        UiManagerScript.Instance.CloseBuildPanel();

        Build();
        SoundManagerScript.Instance.PlayClick();
    }

    protected virtual void Build()
    {
        UiManagerScript.Instance.CurrentState = UiManagerScript.State.Build;
        var buildInstance = Instantiate(BuildPrefab) as GameObject;
        var cameraPos = Camera.main.transform.position;
        // The building spawns 2 units below the camera centre, at z = 1.
        cameraPos.y -= 2;
        cameraPos.z = 1;
        buildInstance.transform.position = cameraPos;
    }

    protected virtual void CheckAvailable()
    {
    }

    protected virtual void SetImage(bool locked)
    {
        foreach (var image in BuildingImageParts)
        {
            if (locked)
            {
                image.color = Color.red;
            }
            else
            {
                image.color = Color.white;
            }
        }
    }

    private void Resize()
    {
        var xPosition = _trns.position.x;
        var scale = _trns.localScale;
        // This reduces to 1 - 3|x|/28: x = 2 gives about 0.79, and x = 7 gives 0.25, which is
        // raised to the 0.4 floor.
        var sc = 1 - (LEFT_BOUND - (LEFT_BOUND - Mathf.Abs(xPosition) * 3)) / LEFT_BOUND;
        if (sc < SCALE_BOUND)
        {
            sc = SCALE_BOUND;
        }
        scale.x = sc;
        scale.y = sc;
        _trns.localScale = scale;
    }
}
