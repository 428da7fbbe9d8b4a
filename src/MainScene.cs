/*
 * Opens MainPanel on start, ticks VFXManager with each frame's delta, and saves game data when
 * destroyed.
 */
using UI;
using UnityEngine;

public class MainScene : MonoBehaviour
{
    void Start()
    {
        UIManager.Instance.FindOrOpenScene<MainPanel>(true, false);
    }

    private void Update()
    {
        VFXManager.Instance.Update(Time.deltaTime);
    }

    private void OnDestroy()
    {
        GameManager.Instance.SaveData();
    }
}
