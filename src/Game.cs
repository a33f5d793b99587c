/*
 * Runs one level. It stacks numbered player balls in Clip and keeps the top ball at the cannon. A
 * tap or the E key fires that ball at the spinner. The level ends in victory or game over.
 * LoadLastLevel derives spinner settings and the ball count from the saved level, and Restart
 * spawns that many balls, so the count must be set first. CentralSpinner reports each capture
 * through PinAttached. When captures equal the balls spawned, the level is won and the saved level
 * advances. The static instance is set in the constructor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour {

    public GameObject ACentralSpinner;
    public GameObject APlayerSatellite;

    public int PlayerSatellitesCount;

	public GameObject Clip;

    public float BallsVelocity = 5;

    List<GameObject> APlayerSatellites = new List<GameObject>();

    /// <summary>
    /// Every player ball spawned this round; its count is the number of captures needed for
    /// victory.
    /// </summary>
    List<GameObject> AllSpawnedSatellites = new List<GameObject>();

    private float GameTime;

    private Game()
    {
        __Instance = this;
    }
    static Game __Instance = null;
    static public Game Instance() { return __Instance; }

    public TextMesh LevelNumberMesh;

    public AudioClip[] PinAttachedSounds;

    int AttachedPinsCount = 0;

	// Use this for initialization
	void Start () {
        Restart();
        // Start builds a round but leaves it in the game-over state, so Update does nothing until
        // Restart runs again.
        _IsGameOver = true;
	}

    bool _waitForTouches = false;

    public Transform CannonPosition;

    string TutorialText;

    public UnityEngine.UI.Text TutorialText_Mesh;

    float lastShootTime;
    Vector3 lastShootPlayerBallPosition;
	void Update () {

        if (_IsGameOver)
        {
            return;
        }

        // The pause counts down in frame time; while it stays positive, Update returns early and
        // gameIsRun reports false.
        paused -= Time.deltaTime;
        if (paused > 0)
            return;

        GameTime += Time.deltaTime;

        // For 0.1 s after a shot, the clip slides so the next ball moves to the cannon; at t =
        // 0.05 s, nt = 0.5 and the target is the midpoint. Translating by target minus the ball's
        // position moves the whole clip.
        float t = Time.time - lastShootTime;
        float nt = t / 0.1f;
        if (nt < 1 && lastShootTime > 0)
        {
            Vector3 fromPos = lastShootPlayerBallPosition;
            Vector3 toPos = CannonPosition.transform.position;
            Vector3 newPos = toPos * nt + fromPos * (1 - nt);
            Clip.transform.Translate(newPos - APlayerSatellite.transform.position);
        }
        else
            Clip.transform.Translate(CannonPosition.transform.position - APlayerSatellite.transform.position);

        // Touch firing is armed only once no finger is down and 0.5 s of game time has passed, so
        // a held touch fires once and the touch that started the round does not fire.
        _waitForTouches |= Input.touchCount == 0 
            && (_waitForTouches == false) 
            && GameTime > 0.5f;

		if ((Input.GetKeyDown (KeyCode.E)&& APlayerSatellites.Count > 0 )
            ||(Input.touchCount > 0 && _waitForTouches))
        {
            _waitForTouches = false;
            APlayerSatellite.GetComponent<Satellite>().FireTo((ACentralSpinner.transform.position - APlayerSatellite.transform.position).normalized * BallsVelocity);
            // Parenting the fired ball to Game detaches it from Clip, so clip moves no longer drag
            // it; GameOverAnimIn uses this parent to find fired balls.
            APlayerSatellite.transform.parent = transform;


            lastShootTime = Time.time;

            APlayerSatellites.Remove(APlayerSatellite);

            // Select new satellites
            if (APlayerSatellites.Count > 0)
            {
                // The next ball is the last list entry, which sits highest in the clip.
                APlayerSatellite = APlayerSatellites[APlayerSatellites.Count - 1];


                lastShootPlayerBallPosition = APlayerSatellite.transform.position;
            }
		}
	}

    float paused = 0;
    public void Pause(float time)
    {
        // While this time is running, OnGameOver is ignored and the spinner captures nothing.
        paused = time;
    }

    public bool gameIsRun()
    {
        return paused <= 0;
    }

    public float Radius = 1;

    public void Restart()
    {
        // The saved level is zero-based, so the displayed number is one higher.
        int level = PlayerPrefs.GetInt("LEVEL_KEY", 0) + 1;
        if (LevelNumberMesh != null)
        LevelNumberMesh.text = level.ToString();

        foreach (GameObject destroy in AllSpawnedSatellites)
        {
            DestroyObject(destroy);
        }

        TutorialText_Mesh.text = TutorialText;

        APlayerSatellites.Clear();
        AllSpawnedSatellites.Clear();

        _IsGameOver = false;

        AttachedPinsCount = 0;
        GameTime = 0;
        _waitForTouches = false;

        // Stacks balls upward: each centre sits at sum plus its radius, then the other radius and
        // the gap are added. With radius 0.5, the centres are at 0.5, 2.5 and 4.5.
        float sum = 0;
        float DISTANCE = 1;
        for (int i = 0; i < PlayerSatellitesCount; i++)
        {
            GameObject satellite = Instantiate(Resources.Load<GameObject>("Satellite"));
            Satellite asatellite = satellite.GetComponent<Satellite>();

            asatellite.textMesh.text = (i + 1).ToString();

            SphereCollider collider = satellite.GetComponent<SphereCollider>();
            satellite.transform.SetParent(Clip.transform);
            sum += collider.radius;
            asatellite.transform.localPosition = new Vector3(0, sum, 0);
            sum += collider.radius;

            //final space
            sum += DISTANCE;

            APlayerSatellites.Add(satellite);
            AllSpawnedSatellites.Add(satellite);
        }

        // PlayerSatellitesCount must be at least 1 because the list is indexed here. The clip is
        // then shifted so the top ball sits on the cannon.
        APlayerSatellite = APlayerSatellites[APlayerSatellites.Count - 1];

        Vector3 delta = CannonPosition.position - APlayerSatellite.transform.position;
        Clip.transform.position += delta;

    }
	
    // - Game OVER ------------
    IEnumerator GameOverAnimIn(float t)
    {
        
        MenuNavigation.Instance().OnGameOver();
        yield return new WaitForSeconds(t);

        foreach (GameObject satellite in AllSpawnedSatellites)
        {
            // Only fired balls, which are parented to Game, drop here; Clip and the spinner's
            // satellites are animated separately.
            if (satellite.transform.parent == transform)
            {
                iTween.MoveBy(satellite, iTween.Hash("amount", new Vector3(0, -10, 0), "time", 2));
            }
        }

        ACentralSpinner.GetComponent<CentralSpinner>().FoldDown();

        iTween.MoveBy(Clip, iTween.Hash("amount", new Vector3(0, -10, 0), "time", 2));

        yield return new WaitForSeconds(0.5f);

        MenuNavigation.Instance().ToMainMenu();
    }

    bool _IsGameOver = false;
    public void OnGameOver()
    {
        // After the first call, later ones are ignored, and a call during a pause does nothing.
        if (_IsGameOver)
        {
            return;
        }

        if (paused > 0)
        {
            return;
        }

        _IsGameOver = true;

        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.Play("FailureAnimation", 0, 0 );
        }

        StartCoroutine(GameOverAnimIn(0.5f));
    }

    public bool IsGameOver()
    {
        return _IsGameOver;
    }

    // - Victory -------------

    public void AdvanceToNextLevel()
    {
        int current_level = PlayerPrefs.GetInt("LEVEL_KEY", 0) + 1;

        // Both keys get the new zero-based level, which equals the displayed level that was just
        // finished.
        PlayerPrefs.SetInt("LEVEL_KEY", current_level);
        PlayerPrefs.SetInt("LastScore", current_level);
        PlayerPrefs.Save();

        SocialComponent.Instance().ReportLastScore();
    }


    public void LoadLastLevel()
    {
        int current_level = PlayerPrefs.GetInt("LEVEL_KEY", 0);
        float speed = 90;
        int satellites_count = 0;
        int player_satellites_count = 4;

        int[] speedsToSwitch = null;
        float[] timesToSwitch = null;

        // Level 3: speed 90+10 = 100, 3 satellites, 4+1 = 5 balls, and 3 % 3 == 0 flips the speed
        // to -100. Level 0 gives -90, no ring and 4 balls.
        if (current_level < 5)
        {
            speed = 90 + (current_level % 2) * 10;
            satellites_count = current_level;
            player_satellites_count = 4 + (current_level / 3);
            if (current_level % 3 == 0)
            {
                speed *= -1;
            }
        }
        else
        {
            speed = 90 + (current_level % 5) * 3;
            satellites_count = Mathf.FloorToInt(current_level *7f/9f);
            player_satellites_count = 4 + (current_level / 3);

            if (current_level % 2 == 0)
            {
                speed *= -1;
            }

            // Level 6: speed 93 flipped to -93 because 6 is even; speeds {-93, -37}, times {3, 1};
            // 9 balls (4+2+3).
            if (current_level % 3 == 0)
            {
                speedsToSwitch = new int[] { (int)speed, (int)(speed * 0.4f) };
                timesToSwitch = new float[2] { 3, (current_level / 3) % 2 == 0 ? 1 : 2 };

                // Level 9: speed 102; speeds {102, 40} become {102, -32}, with times {3, 2}.
                if((current_level / 3) % 3 == 0)
                    speedsToSwitch[1] = Mathf.FloorToInt(speedsToSwitch[1] * -0.8f);
            }

            // перемешивание сложности
            satellites_count = current_level % 3 + 4 + current_level / 5;
            // This ring count replaces the one computed above: level 6 gives 0+4+1 = 5 satellites.
            player_satellites_count += current_level / 2;
        }

        if (current_level == 0)
        {
            TutorialText = "tap screen\nto shoot a ball";
        }
        else if( current_level == 1)
        {
            TutorialText = "try to avoid\nother balls";
        }
        else
        {
            TutorialText = string.Empty;
        }

        TutorialText_Mesh.text = TutorialText;

        CentralSpinner spinner = ACentralSpinner.GetComponent<CentralSpinner>();
        spinner.NumOfSatellites = satellites_count;
        spinner.Speed = speed;
        spinner.TimeIntervals = timesToSwitch;
        spinner.Speeds = speedsToSwitch;
        // Rebuilds the spinner ring with these values immediately.
        spinner.Reset();


        PlayerSatellitesCount = player_satellites_count;

    }

    IEnumerator ShowNextLevelMenu(float delay)
    {
        yield return new WaitForSeconds(delay);

        AdvanceToNextLevel();

        MenuNavigation.Instance().ToMainMenu();
    }

    void OnLevelDone()
    {
        // A capture that lands after game over does not trigger victory.
        if (IsGameOver())
        {
            return;
        }

        MenuNavigation.Instance().OnVictory();

        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.Play("SuccessAnimation", 0, 0);
        }

        ACentralSpinner.GetComponent<CentralSpinner>().OnVictory();

        // After 1 second, the level is saved and the main menu is shown.
        StartCoroutine(ShowNextLevelMenu(1));
    }

    public void PinAttached()
    {
        if (PinAttachedSounds != null
            && PinAttachedSounds.Length > 0)
        {
            // The integer Random.Range excludes its upper bound, so any clip index can be picked.
            AudioClip clip = PinAttachedSounds[Random.Range(0, PinAttachedSounds.Length)];
            SoundManager.Instance().PlaySFX(clip);
        }

        AttachedPinsCount++;

        // Only balls captured through OnTriggerEnter are counted, so victory needs every spawned
        // player ball attached.
        if (AttachedPinsCount == AllSpawnedSatellites.Count)
        {
            OnLevelDone();
        }
    }
}
