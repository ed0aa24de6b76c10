/*
 * Keeps one persistent object that turns menu buttons, in-game buttons and the Escape key into
 * scene loads, panel fades and changes to shared static state. Button handlers write the chosen
 * mode and settings into the static GameStage and Constants fields, and the scenes loaded
 * afterwards read those values. Update reads GameStage.gStage together with the active scene name
 * to choose what Escape does. The coin bank and the win, loss and draw counts live in PlayerPrefs.
 * The Save methods change them, and so does the penalty for leaving a started online game. Delayed
 * scene loads and ads go through Invoke with method names as strings, so those methods must keep
 * their names.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using Stores;

public class GameController : MonoBehaviour {
	/// <summary>
	/// Points at the first GameController to run Awake; buttons in any scene can reach the
	/// surviving object through it.
	/// </summary>
	public static GameController instance;

	/// <summary>
	/// The frame-rate, vsync and sleep settings run before the singleton check, so a duplicate
	/// applies the same values again before it is removed.
	/// </summary>
	void Awake() { 
		// A target frame rate only takes effect with vsync off, which is why vSyncCount is set to
		// 0 on the next line.
		Application.targetFrameRate = 300;
		QualitySettings.vSyncCount = 0;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// The first instance is kept across scene loads. Any later copy, for example one placed in
		// a reloaded scene, destroys its own GameObject.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
		// Unity delays Destroy until the end of the frame, so this line still runs on a duplicate.
		Input.multiTouchEnabled = false;
	}

	/// <summary>
	/// Runs every frame. The banner is shown or hidden again on each frame, so its visibility
	/// follows the active scene without any scene-change hook.
	/// </summary>
	void Update (){
		// The banner shows only in the three game scenes named here. Every other scene, including
		// "_GamePuzzles", hides it.
		if (SceneManager.GetActiveScene ().name.Equals (Constants.P1Scene) || 
			SceneManager.GetActiveScene ().name.Equals (Constants.P2Scene) || 
			SceneManager.GetActiveScene ().name.Equals ("_GameT1_2_Online")) {
			MobileAds.instance.ShowBanner ();
		}else{
			MobileAds.instance.HideBanner ();
		}

		// Escape is handled in three scene groups: game scenes toggle pause, setup and lobby
		// scenes close the shop or go back, and the menu toggles the quit popup.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Debug.Log ("GameStage:"+GameStage.gStage);
			if (SceneManager.GetActiveScene ().name.Equals (Constants.P1Scene) || 
				SceneManager.GetActiveScene ().name.Equals (Constants.P2Scene) || 
				SceneManager.GetActiveScene ().name.Equals ("_GamePuzzles") || 
				SceneManager.GetActiveScene ().name.Equals ("_GameT1_2_Online")) {
				// Escape does nothing in a game scene whose stage is neither GamePause nor
				// GamePlay.
				if (GameStage.gStage == GameStage.GStage.GamePause) {
					OnBtnResumePressed ();
				} else if (GameStage.gStage == GameStage.GStage.GamePlay) {
					OnBtnPausePressed ();
				}
			} else if (SceneManager.GetActiveScene ().name.Equals ("_1Player") || 
					   SceneManager.GetActiveScene ().name.Equals ("_2Player") || 
					   SceneManager.GetActiveScene ().name.Equals ("_Puzzles") || 
					   SceneManager.GetActiveScene ().name.Equals ("_Online")) {
				// In the setup and lobby scenes, an open shop is closed first. Escape while
				// waiting for an opponent drops the network objects and reloads the lobby. Any
				// other stage returns to the main menu.
				if (GameStage.gStage == GameStage.GStage.GameShop) {
					OnBtnShopClosePressed ();
				} else if (GameStage.gStage == GameStage.GStage.GameWaitUser){
					try{
						GameObject appward = GameObject.Find ("Appward");
						GameObject warpClient = GameObject.Find ("WarpClient");
						// The two objects are destroyed only when both are found. The lobby reload
						// still follows either way.
						if(appward!=null && warpClient!=null){
							Destroy(appward);
							Destroy(warpClient);
						}
					}catch(Exception){}
					// Invoke looks the method up by its string name, so renaming ReloadAllRoom
					// silently breaks this path.
					Invoke ("ReloadAllRoom", 0.6f);
				} else {
					LoadingIndicator.instance.HideLoading ();
					OnBtnMainMenuPressed ();
				}
			} else if (SceneManager.GetActiveScene ().name.Equals ("_Menu")) {
				// On the menu, Escape alternates between opening and closing the quit popup,
				// tracked by Constants.isQuit. It closes the shop instead if the shop is open.
				if (GameStage.gStage == GameStage.GStage.GamePlay) {
					if (!Constants.isQuit) {
						OnBtnPopupQuitPressed ();
					} else {
						OnBtnCancelPressed ();
					}
				}else if(GameStage.gStage == GameStage.GStage.GameShop){
					OnBtnShopClosePressed();
				}
			}
		}
	}

	/// <summary>
	/// Called through Invoke from Update. Resetting the stage to GamePlay keeps the new lobby scene
	/// from starting in GameWaitUser.
	/// </summary>
	public void ReloadAllRoom(){
		GameStage.gStage = GameStage.GStage.GamePlay;
		LoadingIndicator.instance.HideLoading ();
		SceneManager.LoadScene ("_Online");
	}

	/// <summary>
	/// The mode set here is what the pause, resume, replay, new-game, OK and promotion handlers
	/// branch on later.
	/// </summary>
	public void OnBtnSinglePlayerPressed (){ 
		AnalyticsMainMenu.instance.OnTrackingEventSinglePlayer ();
		GameStage.gMode = GameStage.GMode.SinglePlayer;
		SceneManager.LoadScene ("_1Player");  
		SoundManager.instance.OnClickSound (); 
	}

	/// <summary>
	/// Two-player games start with a 20 move-timer value until the time slider changes it.
	/// </summary>
	public void OnBtnTwoPlayersPressed (){  
		AnalyticsMainMenu.instance.OnTrackingEventTwoPlayers ();
		GameStage.gMode = GameStage.GMode.TwoPlayer;
		Constants.timerPlayer = 20;
		SceneManager.LoadScene ("_2Player");   
		SoundManager.instance.OnClickSound (); 
	}

	public void OnBtnPuzzlesPressed (){ 
		AnalyticsMainMenu.instance.OnTrackingEventPuzzles ();
		GameStage.gMode = GameStage.GMode.Puzzle;
		LoadingIndicator.instance.ShowLoading ();
		SceneManager.LoadScene ("_Puzzles");  
		SoundManager.instance.OnClickSound (); 
	} 

	/// <summary>
	/// Returns true for any reachable network type. It does not test that a connection actually
	/// works.
	/// </summary>
	public static bool InternetStatus() {
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			return true;
		} else {
			return false;
		}
	}


	/// <summary>
	/// Online games use the same starting timer value of 20 as two-player games.
	/// </summary>
	public void OnBtnOnlinePressed (){ 
		AnalyticsMainMenu.instance.OnTrackingEventOnline ();
		Constants.timerPlayer = 20;
		GameStage.gMode = GameStage.GMode.Online;
		SceneManager.LoadScene ("_Online");  
		SoundManager.instance.OnClickSound (); 
		LoadingIndicator.instance.ShowLoading ();
	}

	/// <summary>
	/// Play needs the bet covered by the stored coin bank (default 0). With too few coins the shop
	/// panel is scaled in and shown, as the Shop button shows it, instead of starting the network
	/// components.
	/// </summary>
	public void OnBtnOnlinePlayPressed (){
		// The bet comes from the static GameStage.bet, which the main-menu and new-game handlers
		// reset to 200. The coin bank defaults to 0 when no value is stored.
		if (InternetStatus ()) {
			if (GameStage.bet <= PlayerPrefs.GetInt ("PlayerBank", 0)) {
				// GameObject.Find returns only active objects, so "Appward" must be active in the
				// lobby scene for this to reach its components.
				GameObject appward = GameObject.Find ("Appward");
				appward.GetComponent<appwarp> ().enabled = true;
				appward.GetComponent<AssemblyCSharp.Listener> ().enabled = true;
			} else {
				GameObject shop = GameObject.Find ("ShopPanel");
				StansAssets.Animation.iTween.ScaleTo (shop, StansAssets.Animation.iTween.Hash ("x", 1, "y", 1, "ignoretimescale", true, "easetype", StansAssets.Animation.iTween.EaseType.easeInCubic, "delay", 0, "time", 0.4f));
				OnBtnShopPressed ();
			}
		} else {
			// Without any network, only a native message is created. Stage and scene stay
			// unchanged.
			new MobileNativeMessage ("Internet Connection", "No Internet Connection!!!");
		}
	}

	/// <summary>
	/// While the shop is open, GameStage.gStage is GameShop, which makes Escape close the shop
	/// instead of leaving the scene.
	/// </summary>
	public void OnBtnShopPressed (){
		// The try block absorbs the failure when "ContainerLeft" or its widget is absent, so
		// scenes without it can still open the shop.
		try{
			GameObject.Find("ContainerLeft").GetComponent<UIWidget>().alpha = 0f;
		}catch(Exception){}
		SoundManager.instance.OnClickSound ();
		GameStage.gStage = GameStage.GStage.GameShop;
		TweenAlpha.Begin (GameObject.Find ("ShopPanel"), 0.2f, 1f);
		// FindObjectsOfType returns only components on active objects. Every collider except the
		// six pack buttons and BtnClose is disabled, so only the shop can receive clicks.
		BoxCollider[] colliders = FindObjectsOfType<BoxCollider> ();
		foreach (BoxCollider box in colliders) {
			if(!box.gameObject.name.Equals("BtnBuyPack1") &&
				!box.gameObject.name.Equals("BtnBuyPack2") &&
				!box.gameObject.name.Equals("BtnBuyPack3") &&
				!box.gameObject.name.Equals("BtnBuyPack4") &&
				!box.gameObject.name.Equals("BtnBuyPack5") &&
				!box.gameObject.name.Equals("BtnBuyPack6") &&
				!box.gameObject.name.Equals("BtnClose")){
				box.enabled = false;
			}
		}
	}

	/// <summary>
	/// Closing always sets the stage to GamePlay, whatever it was before the shop opened.
	/// </summary>
	public void OnBtnShopClosePressed (){
		SoundManager.instance.OnClickSound ();
		GameStage.gStage = GameStage.GStage.GamePlay;
		TweenAlpha.Begin (GameObject.Find ("ShopPanel"), 0.2f, 0f);
		// Every active BoxCollider is re-enabled, including any that were disabled before the shop
		// opened.
		BoxCollider[] colliders = FindObjectsOfType<BoxCollider> ();
		foreach (BoxCollider box in colliders) {
			box.enabled = true;
		}
		try{
			GameObject.Find("ContainerLeft").GetComponent<UIWidget>().alpha = 1f;
		}catch(Exception){}
	}

	/// <summary>
	/// The current sprite's name decides the toggle. "Black" switches the player to white, and any
	/// other name switches to black.
	/// </summary>
	public void OnBtnPlayAsPressed (){
		UI2DSprite lbPlayAsSprite = GameObject.Find ("LbPlayAs").GetComponent<UI2DSprite> ();
		if (lbPlayAsSprite.sprite2D.name.Equals ("Black")) {
			lbPlayAsSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/White");
			Constants.isPlayAsWhite = true;
		} else {
			lbPlayAsSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/Black");
			Constants.isPlayAsWhite = false;
		}
		SoundManager.instance.OnClickSound ();
	}

	/// <summary>
	/// The slider value is formatted with the invariant culture, so the decimal separator is always
	/// a dot and the case strings match on every locale.
	/// </summary>
	public void OnDifficultySliderChangeValue(UISlider slider){
		string str = slider.value.ToString (System.Globalization.CultureInfo.InvariantCulture);
		UI2DSprite lbLevelSprite = GameObject.Find ("SThumb").GetComponent<UI2DSprite> ();
		Debug.Log ("Difficulty Level:" + str);
		// Each tenth of the slider maps to a search depth one higher: 0 gives depth 1, 0.5 gives
		// depth 6 and 1 gives depth 11. A value that formats to any other string falls to the
		// default, depth 1.
		switch (str) {
		case "0":
			Constants.deepForAI = 1;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv1");
			break;
		case "0.1":
			Constants.deepForAI = 2;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv2");
			break;
		case "0.2":
			Constants.deepForAI = 3;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv3");
			break;
		case "0.3":
			Constants.deepForAI = 4;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv4");
			break;
		case "0.4":
			Constants.deepForAI = 5;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv5");
			break;
		case "0.5":
			Constants.deepForAI = 6;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv6");
			break;
		case "0.6":
			Constants.deepForAI = 7;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv7");
			break;
		case "0.7":
			Constants.deepForAI = 8;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv8");
			break;
		case "0.8":
			Constants.deepForAI = 9;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv9");
			break;
		case "0.9":
			Constants.deepForAI = 10;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv10");
			break;
		case "1":
			Constants.deepForAI = 11;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv11");
			break;
		default:
			Constants.deepForAI = 1;
			lbLevelSprite.sprite2D = Resources.Load<Sprite> ("Sprites/player/level/lv1");
			break;
		}
	}

	/// <summary>
	/// Each press adds 0.1. The guard only stops presses once the value reaches 1, and the change
	/// handler then picks the matching depth.
	/// </summary>
	public void OnBtnAddDifficultyPressed (){
		SoundManager.instance.OnClickSound ();
		UISlider slider = GameObject.Find("ProgressDifficulty").GetComponent<UISlider>();
		if (slider.value < 1f) {
			slider.value = slider.value + 0.1f;
		}
	}

	/// <summary>
	/// Mirror of the add button: subtracts 0.1 while the value is above 0.
	/// </summary>
	public void OnBtnSubtractDifficultyPressed (){
		SoundManager.instance.OnClickSound ();
		UISlider slider = GameObject.Find("ProgressDifficulty").GetComponent<UISlider>();
		if (slider.value > 0f) {
			slider.value = slider.value - 0.1f;
		}
	}

	/// <summary>
	/// The preloader and both delayed calls are scheduled for the same 1-second delay. ShowGGMAds
	/// hides the preloader, and the other call loads the game scene.
	/// </summary>
	public void OnBtnSinglePlayerPlayPressed (){
		SoundManager.instance.OnClickSound ();
		MNP.ShowPreloader ("Loading", "Please Wait...");
		Invoke ("ShowGGMAds", 1.0f);
		Invoke ("WaitForLoadingGameSinglePlayer",1.0f);
	}

	/// <summary>
	/// Invoked by name from the play and replay handlers. Constants.P1Scene is reset to "_GameT1"
	/// by OnBtnMainMenuPressed.
	/// </summary>
	public void WaitForLoadingGameSinglePlayer(){
		SceneManager.LoadScene (Constants.P1Scene);
	}

	public void OnBtnPuzzlesPlayPressed (){
		SoundManager.instance.OnClickSound ();
		MNP.ShowPreloader ("Loading", "Please Wait...");
		Invoke ("ShowGGMAds", 1.0f);
		Invoke ("WaitForLoadingGamePuzzles",1.0f);
	}

	public void WaitForLoadingGamePuzzles(){
		SceneManager.LoadScene ("_GamePuzzles");
	}

	public void OnBtnSingleBackPressed (){
		SoundManager.instance.OnClickSound ();
		SceneManager.LoadScene ("_Menu");
	}

	/// <summary>
	/// The player names are read right away, while the setup scene's labels still exist. Only the
	/// scene load waits for the 1-second Invoke.
	/// </summary>
	public void OnBtnTwoPlayerNextPressed (){
		SoundManager.instance.OnClickSound ();
		MNP.ShowPreloader ("Loading", "Please Wait...");
		Invoke ("ShowGGMAds", 1.0f);
		Invoke ("WaitForLoadingGameTwoPlayers", 1.0f);
		Constants.player1Name = GameObject.Find ("LbNameP1").GetComponent<UILabel> ().text;
		Constants.player2Name = GameObject.Find ("LbNameP2").GetComponent<UILabel> ().text;
	}

	public void WaitForLoadingGameTwoPlayers(){
		SceneManager.LoadScene (Constants.P2Scene);
	}

	/// <summary>
	/// Shared by every delayed-start path. It removes the preloader shown by the caller before
	/// requesting the interstitial.
	/// </summary>
	public void ShowGGMAds(){
		MNP.HidePreloader ();
		MobileAds.instance.ShowInterstitial ();
	}

	public void OnBtnTwoPlayersBackPressed (){
		SoundManager.instance.OnClickSound ();
		SceneManager.LoadScene ("_Menu"); 
	}

	/// <summary>
	/// Same 0.1 step and guard as the difficulty buttons, applied to the time slider.
	/// </summary>
	public void OnBtnAddTimePressed (){
		SoundManager.instance.OnClickSound ();
		UISlider slider = GameObject.Find("ProgressTime").GetComponent<UISlider>();
		if (slider.value < 1f) {
			slider.value = slider.value + 0.1f;
		}
	}

	public void OnBtnSubtractTimePressed (){
		SoundManager.instance.OnClickSound ();
		UISlider slider = GameObject.Find("ProgressTime").GetComponent<UISlider>();
		if (slider.value > 0f) {
			slider.value = slider.value - 0.1f;
		}
	}

	/// <summary>
	/// Maps the slider to 5 + 50 × value seconds in 5-second steps: 0.3 gives 20 and 1 gives 55.
	/// Any unmatched string gives 5. It looks up "SThumb" like the difficulty handler, but as a
	/// UILabel here, so the time scene's SThumb must carry a UILabel.
	/// </summary>
	public void OnTimeSliderChangeValue(UISlider slider){
		string str = slider.value.ToString (System.Globalization.CultureInfo.InvariantCulture);
		UILabel lbLevel= GameObject.Find ("SThumb").GetComponent<UILabel> ();
		switch (str) {
		case "0":
			Constants.timerPlayer = 5;
			lbLevel.text = "5";
			break;
		case "0.1":
			Constants.timerPlayer = 10;
			lbLevel.text = "10";
			break;
		case "0.2":
			Constants.timerPlayer = 15;
			lbLevel.text = "15";
			break;
		case "0.3":
			Constants.timerPlayer = 20;
			lbLevel.text = "20";
			break;
		case "0.4":
			Constants.timerPlayer = 25;
			lbLevel.text = "25";
			break;
		case "0.5":
			Constants.timerPlayer = 30;
			lbLevel.text = "30";
			break;
		case "0.6":
			Constants.timerPlayer = 35;
			lbLevel.text = "35";
			break;
		case "0.7":
			Constants.timerPlayer = 40;
			lbLevel.text = "40";
			break;
		case "0.8":
			Constants.timerPlayer = 45;
			lbLevel.text = "45";
			break;
		case "0.9":
			Constants.timerPlayer = 50;
			lbLevel.text = "50";
			break;
		case "1":
			Constants.timerPlayer = 55;
			lbLevel.text = "55";
			break;
		default:
			Constants.timerPlayer = 5;
			lbLevel.text = "5";
			break;
		}
	}

	public void OnBtnSettingsPressed (){
		SoundManager.instance.OnClickSound ();
	}

	/// <summary>
	/// Online games set the stage to GamePause but leave Constants.isPause false. Any exception in
	/// the block, such as a missing analytics instance, silently skips the remaining steps.
	/// </summary>
	public void OnBtnPausePressed (){
		try{
			if(GameStage.gMode == GameStage.GMode.SinglePlayer){
				AnalyticsSingplePlayer.instance.OnTrackingEventMenu ();
			}else if(GameStage.gMode == GameStage.GMode.TwoPlayer){
				AnalyticsTwoPlayers.instance.OnTrackingEventMenu ();
			}else if(GameStage.gMode == GameStage.GMode.Puzzle){
				AnalyticsPuzzles.instance.OnTrackingEventMenu();
			}else if(GameStage.gMode == GameStage.GMode.Online){
				AnalyticsOnline.instance.OnTrackingEventMenu();
			}
			SoundManager.instance.OnClickSound ();
			if (GameStage.gMode != GameStage.GMode.Online) {
				Constants.isPause = true;
			}
			GameStage.gStage = GameStage.GStage.GamePause;
			// Fades the pause panel in over 0.2 seconds. Resume fades the same panel back out.
			TweenAlpha.Begin (GameObject.Find ("PausePanel"), 0.2f, 1f);
		}catch(Exception){

		}
	}

	/// <summary>
	/// Resume also sets Time.timeScale back to 1, so play continues at normal speed even if
	/// something else had changed the time scale.
	/// </summary>
	public void OnBtnResumePressed (){
		try{
			if(GameStage.gMode == GameStage.GMode.SinglePlayer){
				AnalyticsSingplePlayer.instance.OnTrackingEventResume ();
			}else if(GameStage.gMode == GameStage.GMode.TwoPlayer){
				AnalyticsTwoPlayers.instance.OnTrackingEventResume ();
			}else if(GameStage.gMode == GameStage.GMode.Puzzle){
				AnalyticsPuzzles.instance.OnTrackingEventResume();
			}else if(GameStage.gMode == GameStage.GMode.Online){
				AnalyticsOnline.instance.OnTrackingEventResume();
			}
			SoundManager.instance.OnClickSound ();
			GameStage.gStage = GameStage.GStage.GamePlay;
			Constants.isPause = false;
			Time.timeScale = 1.0f;
			TweenAlpha.Begin (GameObject.Find ("PausePanel"), 0.2f, 0f);
		}catch(Exception){
			
		}
	}

	/// <summary>
	/// A win adds 1 to the win count and 15 coins to the bank.
	/// </summary>
	public void SaveWin(){
		int win = PlayerPrefs.GetInt ("WinC", 0);
		win = win + 1;
		PlayerPrefs.SetInt ("WinC", win);
		int bank = PlayerPrefs.GetInt ("PlayerBank", 0);
		bank = bank + 15;
		PlayerPrefs.SetInt ("PlayerBank", bank);
	}

	/// <summary>
	/// A loss also adds 2 coins, so the bank still grows by a small amount after a lost game.
	/// </summary>
	public void SaveLose(){
		int lose = PlayerPrefs.GetInt ("LoseC", 0);
		lose = lose + 1;
		PlayerPrefs.SetInt ("LoseC", lose);
		int bank = PlayerPrefs.GetInt ("PlayerBank", 0);
		bank = bank + 2;
		PlayerPrefs.SetInt ("PlayerBank", bank);
	}

	/// <summary>
	/// A draw only increments its counter and leaves the bank unchanged.
	/// </summary>
	public void SaveDraw(){
		int draw = PlayerPrefs.GetInt ("DrawC", 0);
		draw = draw + 1;
		PlayerPrefs.SetInt ("DrawC", draw);
	}

	public void OnBtnMainMenuPressed (){
		// Leaving a started online game costs 90 percent of the bet, rounded down by integer
		// division, and counts as a loss. With the default bet of 200: 200 minus 180 plus
		// SaveLose's 2 gives a net change of −178.
		if (GameStage.gMode == GameStage.GMode.Online) {
			if (GameStage.isStarted) {
				int bankLess = (GameStage.bet * 90) / 100;
				int bank = PlayerPrefs.GetInt ("PlayerBank", 0);
				bank = bank - bankLess;
				PlayerPrefs.SetInt ("PlayerBank", bank);
				SaveLose ();
			}
			// Find returns null when an object is missing, and the catch absorbs any resulting
			// failure, so the menu still loads.
			try{
				Destroy (GameObject.Find ("Appward"));
				Destroy (GameObject.Find ("WarpClient"));
			}catch(Exception){}
		}
		// Returns every shared game setting to its starting value so that the next mode begins
		// clean.
		GameStage.gStage = GameStage.GStage.GamePlay;
		GameStage.bet = 200;
		GameStage.whoTurn = 1;
		GameStage.masterRoom = false;
		GameStage.isStarted = false;
		// The standard chess starting position in FEN notation.
		GameStage.StartingFen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
		GameStage.maxMove = 0;
		SoundManager.instance.OnClickSound ();
		Constants.isPause = false;
		Constants.deepForAI = 1;
		Constants.isPlayAsWhite = true;
		Constants.isPlayer1Castle = false;
		Constants.isPlayer2Castle = false;
		Constants.timerPlayer = 5;
		Constants.isPreparingToMove = false;
		Constants.player1Name = "Player 1";
		Constants.player2Name = "Player 2";
		// Restores the default single-player scene; other code may have switched it.
		Constants.P1Scene = "_GameT1";
		Constants.indexOfThemes = 1;
		SceneManager.LoadScene ("_Menu");  
	}

	/// <summary>
	/// Replays from the menu with the same preloader and interstitial delay as the first start.
	/// Online mode has no branch here, so it does nothing.
	/// </summary>
	public void OnBtnReplayFromMenuPressed (){
		SoundManager.instance.OnClickSound ();
		if (GameStage.gMode == GameStage.GMode.SinglePlayer) {
			MNP.ShowPreloader ("Loading", "Please Wait...");
			Invoke ("ShowGGMAds", 1.0f);
			Invoke ("WaitForLoadingGameSinglePlayer", 1.0f);
		} else if (GameStage.gMode == GameStage.GMode.Puzzle) {
			MNP.ShowPreloader ("Loading", "Please Wait...");
			Invoke ("ShowGGMAds", 1.0f);
			Invoke ("WaitForLoadingGamePuzzles", 1.0f);
		} else if (GameStage.gMode == GameStage.GMode.TwoPlayer) {
			MNP.ShowPreloader ("Loading", "Please Wait...");
			Invoke ("ShowGGMAds", 1.0f);
			Invoke ("WaitForLoadingGameTwoPlayers", 1.0f);
		}
	}

	/// <summary>
	/// Reloads the game scene directly, without a preloader or ad. Online mode is again ignored.
	/// </summary>
	public void OnBtnReplayPressed (){
		SoundManager.instance.OnClickSound ();
		if (GameStage.gMode == GameStage.GMode.SinglePlayer) {
			SceneManager.LoadScene (Constants.P1Scene);
		} else if (GameStage.gMode == GameStage.GMode.Puzzle) {
			SceneManager.LoadScene ("_GamePuzzles");
		} else if (GameStage.gMode == GameStage.GMode.TwoPlayer) {
			SceneManager.LoadScene (Constants.P2Scene);
		}
	}

	/// <summary>
	/// Resets the play settings, then returns to the setup scene for the current mode. The Online
	/// branch also drops the network objects and applies the early-leave penalty.
	/// </summary>
	public void OnBtnNewGamePressed (){
		SoundManager.instance.OnClickSound ();
		Constants.isPause = false;
		Constants.deepForAI = 1;
		Constants.isPlayAsWhite = true;
		Constants.isPlayer1Castle = false;
		Constants.isPlayer2Castle = false;
		Constants.timerPlayer = 5;
		Constants.isPreparingToMove = false;
		Constants.player1Name = "Player 1";
		Constants.player2Name = "Player 2";
		GameStage.gStage = GameStage.GStage.GamePlay;
		if (GameStage.gMode == GameStage.GMode.SinglePlayer) {
			AnalyticsSingplePlayer.instance.OnTrackingEventNewGame();
			SceneManager.LoadScene ("_1Player");
		} else if (GameStage.gMode == GameStage.GMode.Puzzle) {
			AnalyticsPuzzles.instance.OnTrackingEventNewGame();
			SceneManager.LoadScene ("_Puzzles");
		} else if (GameStage.gMode == GameStage.GMode.TwoPlayer) {
			AnalyticsTwoPlayers.instance.OnTrackingEventNewGame();
			SceneManager.LoadScene ("_2Player");
		}else if(GameStage.gMode == GameStage.GMode.Online){
			try{
				Destroy(GameObject.Find("Appward"));
				Destroy(GameObject.Find("WarpClient"));
			}catch(Exception){}
			AnalyticsOnline.instance.OnTrackingEventNewGame();
			// The bet is deducted once, and isStarted is cleared right after so the same game
			// cannot be charged twice.
			if (GameStage.gMode == GameStage.GMode.Online && GameStage.isStarted) {
				int bankLess = (GameStage.bet * 90) / 100;
				int bank = PlayerPrefs.GetInt ("PlayerBank", 0);
				bank = bank - bankLess;
				PlayerPrefs.SetInt ("PlayerBank", bank);
				SaveLose ();
				GameStage.isStarted = false;
			}
			// The lobby's games keep the move time OnBtnOnlinePressed set.
			Constants.timerPlayer = 20;
			SceneManager.LoadScene ("_Online");
		}
		// Runs after the penalty above, so the deduction uses the bet from the game being left.
		GameStage.bet = 200;
	}

	/// <summary>
	/// Sends all three result panels to alpha 0 in each mode, whichever one is showing, then
	/// returns the stage to GamePlay.
	/// </summary>
	public void OnBtnOkPressed(){
		if (GameStage.gMode == GameStage.GMode.SinglePlayer) {
			SinglePlayerManager.instance.OnShowMessageOnScreen (SinglePlayerManager.instance.winPanel, 0.2f, 0f);
			SinglePlayerManager.instance.OnShowMessageOnScreen (SinglePlayerManager.instance.losePanel, 0.2f, 0f);
			SinglePlayerManager.instance.OnShowMessageOnScreen (SinglePlayerManager.instance.stalePanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.Puzzle) {
			PuzzleManager.instance.OnShowMessageOnScreen (PuzzleManager.instance.winPanel, 0.2f, 0f);
			PuzzleManager.instance.OnShowMessageOnScreen (PuzzleManager.instance.losePanel, 0.2f, 0f);
			PuzzleManager.instance.OnShowMessageOnScreen (PuzzleManager.instance.stalePanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.TwoPlayer) {
			MultiPlayerManager.instance.OnShowMessageOnScreen (MultiPlayerManager.instance.winPanel1, 0.2f, 0f);
			MultiPlayerManager.instance.OnShowMessageOnScreen (MultiPlayerManager.instance.winPanel2, 0.2f, 0f);
			MultiPlayerManager.instance.OnShowMessageOnScreen (MultiPlayerManager.instance.stalePanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.Online) {
			TweenAlpha.Begin(ChessOnlineManager.instance.winPanel, 0.2f, 0f);
			TweenAlpha.Begin(ChessOnlineManager.instance.losePanel, 0.2f, 0f);
			TweenAlpha.Begin(ChessOnlineManager.instance.stalePanel, 0.2f, 0f);
		}
		GameStage.gStage = GameStage.GStage.GamePlay;
	}

	public void OnBtnMoreGamesPressed (){
		SoundManager.instance.OnClickSound ();
		Application.OpenURL("market://search?q=pub:LorbeZa");
	}

	public void OnBtnRateMePressed (){
		SoundManager.instance.OnClickSound ();
		Application.OpenURL ("market://details?id=com.lorbeza.chess3d");
	}

	/// <summary>
	/// Application.Quit is ignored in the editor and on some platforms.
	/// </summary>
	public void OnBtnQuitOkPressed (){
		Application.Quit ();
	}

	public void OnBtnCancelPressed (){
		Constants.isQuit = false;
		GameObject popupQuit = GameObject.Find ("QuitPanel");
		TweenAlpha.Begin (popupQuit, 0.2f, 0f);
		SoundManager.instance.OnClickSound ();
	}

	/// <summary>
	/// Setting isQuit to true makes the next Escape on the menu call OnBtnCancelPressed instead of
	/// reopening the popup.
	/// </summary>
	public void OnBtnPopupQuitPressed (){
		Constants.isQuit = true;
		GameObject popupQuit = GameObject.Find ("QuitPanel");
		TweenAlpha.Begin (popupQuit, 0.2f, 1f);
	}
	
	/// <summary>
	/// PromoteTo must be set before TryToPromo, which runs after the mode-specific step. Online
	/// sends the move with a one-hot piece flag, here (1,0,0,0) for the queen, before the local
	/// board promotes.
	/// </summary>
	public void OnBtnPromoQueenPressed(){
		ChessMap3D.instance.PromoteTo = PromotePiece.Queen;
		if (GameStage.gMode == GameStage.GMode.TwoPlayer) {
			MultiPlayerManager.instance.OnShowMessageOnScreen(MultiPlayerManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.SinglePlayer) {
			SinglePlayerManager.instance.OnShowMessageOnScreen(SinglePlayerManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.Puzzle) {
			PuzzleManager.instance.OnShowMessageOnScreen (PuzzleManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.Online) {
			ChessOnlineManager.instance.OnShowMessageOnScreen(ChessOnlineManager.instance.promoPanel, 0f, 0f);
			ChessOnlineManager.instance.SendPosition (ChessOnlineManager.instance.moveFrom, 
				ChessOnlineManager.instance.moveTo, 1, 0, 0, 0);
		}
		ChessMap3D.instance.TryToPromo();
		Constants.isPause = false;
		ChessMap3D.instance.GetToPromo ();
		// The undo button is re-enabled only offline, since online games have no undo.
		if (GameStage.gMode != GameStage.GMode.Online) {
			GameObject.Find ("BtnUndo").GetComponent<Collider> ().enabled = true;
		}
		Constants.isPawnGetPromo = false;
		GameStage.gStage = GameStage.GStage.GamePlay;
	}

	/// <summary>
	/// Same sequence as the queen button. The online flag is (0,1,0,0), with 1 in the second
	/// position for the bishop.
	/// </summary>
	public void OnBtnPromoBishopPressed(){
		ChessMap3D.instance.PromoteTo = PromotePiece.Bishop;
		if (GameStage.gMode == GameStage.GMode.TwoPlayer) {
			MultiPlayerManager.instance.OnShowMessageOnScreen(MultiPlayerManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.SinglePlayer) {
			SinglePlayerManager.instance.OnShowMessageOnScreen(SinglePlayerManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.Puzzle) {
			PuzzleManager.instance.OnShowMessageOnScreen (PuzzleManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.Online) {
			TweenAlpha.Begin(ChessOnlineManager.instance.promoPanel, 0.2f, 0f);
			ChessOnlineManager.instance.SendPosition (ChessOnlineManager.instance.moveFrom, 
				ChessOnlineManager.instance.moveTo, 0, 1, 0, 0);
		}
		ChessMap3D.instance.TryToPromo();
		Constants.isPause = false;
		ChessMap3D.instance.GetToPromo ();
		if (GameStage.gMode != GameStage.GMode.Online) {
			GameObject.Find ("BtnUndo").GetComponent<Collider> ().enabled = true;
		}
		Constants.isPawnGetPromo = false;
		GameStage.gStage = GameStage.GStage.GamePlay;
	}

	/// <summary>
	/// Same sequence as the queen button. The online flag is (0,0,1,0), with 1 in the third
	/// position for the rook.
	/// </summary>
	public void OnBtnPromoRookPressed(){
		ChessMap3D.instance.PromoteTo = PromotePiece.Rook;
		if (GameStage.gMode == GameStage.GMode.TwoPlayer) {
			MultiPlayerManager.instance.OnShowMessageOnScreen(MultiPlayerManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.SinglePlayer) {
			SinglePlayerManager.instance.OnShowMessageOnScreen(SinglePlayerManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.Puzzle) {
			PuzzleManager.instance.OnShowMessageOnScreen (PuzzleManager.instance.promoPanel, 0.2f, 0f);
		} 
		else if (GameStage.gMode == GameStage.GMode.Online) {
			ChessOnlineManager.instance.OnShowMessageOnScreen(ChessOnlineManager.instance.promoPanel, 0f, 0f);
			ChessOnlineManager.instance.SendPosition (ChessOnlineManager.instance.moveFrom, 
				ChessOnlineManager.instance.moveTo, 0, 0, 1, 0);
		}
		ChessMap3D.instance.TryToPromo();
		Constants.isPause = false;
		ChessMap3D.instance.GetToPromo ();
		if (GameStage.gMode != GameStage.GMode.Online) {
			GameObject.Find ("BtnUndo").GetComponent<Collider> ().enabled = true;
		}
		Constants.isPawnGetPromo = false;
		GameStage.gStage = GameStage.GStage.GamePlay;
	}

	/// <summary>
	/// Same sequence as the queen button. The online flag is (0,0,0,1), with 1 in the last position
	/// for the knight.
	/// </summary>
	public void OnBtnPromoKnightPressed(){
		ChessMap3D.instance.PromoteTo = PromotePiece.Knight;
		if (GameStage.gMode == GameStage.GMode.TwoPlayer) {
			MultiPlayerManager.instance.OnShowMessageOnScreen(MultiPlayerManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.SinglePlayer) {
			SinglePlayerManager.instance.OnShowMessageOnScreen(SinglePlayerManager.instance.promoPanel, 0.2f, 0f);
		} else if (GameStage.gMode == GameStage.GMode.Puzzle) {
			PuzzleManager.instance.OnShowMessageOnScreen (PuzzleManager.instance.promoPanel, 0.2f, 0f);
		}else if (GameStage.gMode == GameStage.GMode.Online) {
			ChessOnlineManager.instance.OnShowMessageOnScreen(ChessOnlineManager.instance.promoPanel, 0f, 0f);
			ChessOnlineManager.instance.SendPosition (ChessOnlineManager.instance.moveFrom, 
				ChessOnlineManager.instance.moveTo, 0, 0, 0, 1);
		}
		ChessMap3D.instance.TryToPromo();
		Constants.isPause = false;
		ChessMap3D.instance.GetToPromo ();
		if (GameStage.gMode != GameStage.GMode.Online) {
			GameObject.Find ("BtnUndo").GetComponent<Collider> ().enabled = true;
		}
		// Clearing this flag and setting the stage to GamePlay ends the promotion state.
		Constants.isPawnGetPromo = false;
		GameStage.gStage = GameStage.GStage.GamePlay;
	}
}
