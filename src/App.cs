/*
 * Bootstraps the game as one persistent scene object. The first instance sets up the locale,
 * level, score, sound, game center and game mode in Awake, then the UI in Start. Push
 * notifications and house ads start once the UI reports ready. Game events drive the timer, pause
 * and quit save scores, and the Android callbacks forward to Helper.
 */
using System;
using UnityApp.Foundation;
using UnityEngine;
using UnityEngine.UI;
using com.ralvetro.services.PushNotificationService;

public class App : MonoBehaviour
{
    [SerializeField]
    SimpleTimer gameTimer;

    [SerializeField]
    Image uiOverlay;

    [SerializeField]
    AudioSource mainAudioSource;

    [SerializeField]
    bool clearCache;

    [SerializeField]
    Color camBgColor;

    static App self;
    bool isInit;

    public static event Action OnInitialized = delegate { };

    private void Awake()
    {
        // These two steps run before the singleton check, so a copy about to be destroyed still
        // recolours the camera and, with its flag set, wipes PlayerPrefs.
        Camera.main.backgroundColor = camBgColor;
        if(clearCache) { PlayerPrefs.DeleteAll(); }

        gameObject.name = "app"; 
        // The first instance becomes self, initialises and survives scene loads; any later copy
        // destroys its GameObject.
        if (self == null)
        {
            self = this;
            InitializedApp();
            DontDestroyOnLoad(self);
        }
        else if (self != this)
        {
            Destroy (gameObject);
        }
    }

    private void Start()
    {
        // Start runs after Awake, so InitializedApp has already set up the managers before the UI
        // is initialised.
        UiConfig uiConfig = AppConfig.GetUiConfig();
        uiConfig.uiOverlay = uiOverlay;

        UiManager.Initialize(
            this,
            uiConfig,
            UiInitCallback);
    }

    private void UiInitCallback()
    {
        /**
         * push notification service initialisation after UiManager intialisation 
         */
        PushNotificationHandler.Instance.Init ();
        HouseAd.Initialize ();
       
    }

    public void InitializedApp()
    {
        // The guard keeps the handlers from being subscribed twice and the managers from
        // re-initialising on a repeat call.
        if(!isInit)
        {
            RegisterEvents();
            isInit = true;

            LocaleManager.Initialize();

            // The saved level is selected first because ScoreManager.SetKey takes the key
            // SelectLevel returns.
            int lastSelected = LevelManager.GetLastSelectedLevelIndex();
            string key = LevelManager.SelectLevel((LevelKey)lastSelected);
            ScoreManager.SetKey(key, true);

            SoundConfig soundConfig = AppConfig.GetSoundConfig();
            soundConfig.sourceParent = mainAudioSource.transform.parent;
            soundConfig.sourceToRecycle = mainAudioSource;

            SoundManager.Initialize(this, AppConfig.GetSoundConfig());
            GameCenterManager.Initialize(AppConfig.GetGameCenterConfig());

            GameManager.SetMode(GameManager.Mode.Normal);
            // Raised last; the empty default delegate keeps the call working with no subscribers.
            OnInitialized();
        }
	}
    
    void Update()
    {
        // Unity also reports the Android back button as Escape; presses during a view transition
        // are ignored.
        if (Input.GetKeyUp(KeyCode.Escape) && !UiManager.isViewOnTransition)
        {
            UiManager.OnBackButtonPressed(UiManager.GetCurrentUiView());
        }
    }

    void RegisterEvents()
    {
        GameManager.OnGamePlay += OnGamePlay;
        GameManager.OnGamePause += OnGamePause;
        GameManager.OnGameResume += OnGameResume;
        GameManager.OnGameEnd += OnGameEnd;
    }

    void OnGamePlay()
    {
        // Reset clears the running flag, so StartTimer, which acts only when stopped, restarts
        // from zero.
        gameTimer.Reset();
        gameTimer.StartTimer();
    }

    void OnGamePause()
    {
        gameTimer.Pause();
    }

    void OnGameResume()
    {
        gameTimer.Resume();
    }

    void OnGameEnd()
    {
        GameManager.SetElapsedTime(gameTimer.Stop());
    }

    void OnApplicationPause(bool paused)
    {
        // Only going to the background is handled; resuming does nothing here.
        if (paused)
        {
            ScoreManager.SaveScores();
            GameManager.Pause(true);
        }
    }

    void OnLevelWasLoaded()
    {
        UiManager.FadeOut();
    }

    void OnApplicationQuit()
    {
        Application.CancelQuit();
        ScoreManager.SaveScores();
        Application.Quit();
    }

    /// <summary>
    /// Holds one pending action: a second WaitAction call before the delay ends replaces it, so
    /// both scheduled invokes run the newer action.
    /// </summary>
    static Action waitAction;

    public static void WaitAction(Action action, float delay)
    {
        waitAction = action;
        // Needs self set by Awake; Invoke finds _WaitAction by name, so renaming that method
        // breaks this.
        self.Invoke("_WaitAction", delay);
    }

    void _WaitAction()
    {
        if(waitAction != null) { waitAction(); }
    }

    //  Android implementation of runtime permission callbacks
    private void OnAndroidPermissionGranted (string permission)
    {
        Helper.RaiseOnAndroidPermissionGrantedCallback (permission);
    }

    private void OnAndroidPermissionDeniedOnce (string permission)
    {
        Helper.RaiseOnAndroidPermissionDeniedOnceCallback (permission);
    }

    private void OnAndroidPermissionDeniedForever (string permission)
    {
        Helper.RaiseOnAndroidPermissionDeniedForeverCallback (permission);
    }

    private void OnClickedAndroidAlertDialogPositiveButton ()
    {
        Helper.RaiseOnAndroidAlertDialogPositiveCallback ();
    }

    private void OnClickedAndroidAlertDialogNegativeButton ()
    {
        Helper.RaiseOnAndroidAlertDialogNegativeCallback ();
    }

    private void OnAndroidNetworkStateChangeCallback (string isConnectedToInternet)
    {
        // Only the exact lowercase "true" counts as connected; "True" or any other text gives
        // false.
        bool connectionStatus = isConnectedToInternet.Equals ("true") ? true : false;
        Helper.RaiseOnAndroidNetworkStateChangeCallback (connectionStatus);
    }
}
