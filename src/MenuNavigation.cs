/*
 * Moves the main camera between a menu spot and a game spot with a 0.4-second iTween move, and
 * runs game start, game over and victory screens. Start registers the instance that the static
 * Instance accessor returns, so Instance gives null until Start has run. Game over and victory
 * both count toward an interstitial ad.
 */
using UnityEngine;

public class MenuNavigation : MonoBehaviour
{
    public Transform MainMenuCameraPosition;

    public Transform GameCameraPosition;

    public UnityEngine.UI.Button[] DisabledInGame;

    private static MenuNavigation _Instance = null;

    public GameObject OMGPanel;
    public GameObject VictoryPanel;

    public static MenuNavigation Instance() { return _Instance; }

	void Start ()
    {
        _Instance = this;
        GameObject camera = GameObject.FindGameObjectWithTag(Tags.MainCamera);

        camera.transform.position = MainMenuCameraPosition.position;
	}

    public void ToMainMenu()
    {
        GameObject camera = GameObject.FindGameObjectWithTag(Tags.MainCamera);
        iTween.MoveTo(camera, iTween.Hash("position", MainMenuCameraPosition, "time", 0.4f));

    }

    public void ToGame()
    {
        if (!AdManager.IsAdRemoved())
        {
            AdManager.Instance().ShowBanner();
        }

        // Uses the same 0.4 value as the camera move below.
        Game.Instance().Pause(0.4f);

        GameObject camera = GameObject.FindGameObjectWithTag(Tags.MainCamera);
        iTween.MoveTo(camera, iTween.Hash("position", GameCameraPosition, "time", 0.4f));
    }

    public void OnStart()
    {
        if (DisabledInGame != null)
        {
            foreach (UnityEngine.UI.Button button in DisabledInGame)
            {

                if (button != null)
                {
                }
            }
        }

        Game.Instance().LoadLastLevel();

        ToGame();
        Game.Instance().Restart();
    }

    int AD_COUNTER = 0;

    public void AdEvent()
    {
        AD_COUNTER++;
        // Shows an ad on every fifth event: counts 5, 10 and 15 do, counts 1 to 4 do not. The
        // counter is never reset.
        if (AD_COUNTER % 5 == 0)
        {
            if (!AdManager.IsAdRemoved())
            {
                AdManager.Instance().ShowInterstitialAd();
            }
        }
    }

    public void OnGameOver()
    {
        AdEvent();
        // Turning the panel off and then on re-runs its enable handling even if it was already
        // showing.
        OMGPanel.SetActive(false);
        OMGPanel.SetActive(true);
        
        VictoryPanel.SetActive(false);
    }

    public void OnVictory()
    {
        AdEvent();
        OMGPanel.SetActive(false);
        // Same off-then-on step for the victory panel, after hiding the game-over panel.
        VictoryPanel.SetActive(false);
        VictoryPanel.SetActive(true);
    }
}
