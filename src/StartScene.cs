/*
 * Starts the ad, config, sound and game-data services once, then polls ConfigManager each frame;
 * after hasInit turns true it counts frameDelay down for two frames before loading the Main scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Config;

public class StartScene : MonoBehaviour
{
    private int frameDelay = 2;
    void Start()
    {
        ClientProxy.Create();
        AdMobUtil.Init();
        ConfigManager.Instance.Initialize();
        SoundSystem.Instance.Initialize();
        GameManager.Instance.InitData();
    }

    void Update()
    {
        ConfigManager.Instance.Update();
        if (!ConfigManager.Instance.hasInit)
        {
            return;
        }
        frameDelay--;
        if (frameDelay <= 0)
        {
            SceneManager.LoadScene("Main");
        }
    }

    
}
