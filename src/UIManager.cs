/*
 * Drives the game's menus, score display and the switch between menu and play, reacting to events
 * it subscribes to through NotificationManager. Awake loads the high score, audio and vibration
 * settings from PlayerPrefs and applies them. Start places the portal releaser and signs in to
 * Google Play Games; a successful sign-in pushes the stored high score to the leaderboard if it is
 * ahead of the last reported one. Play and Fade swap the menu for gameplay with DOTween fades, a
 * wave color coroutine and a 2-unit releaser move, and OnGameOver brings the menu canvas back.
 * Settings and social buttons move their children into a shared foreground wrapper, and
 * OnCloseForeground returns them to whichever bundle matches the open flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms.GameCenter;
using System.Collections.Generic;
using DG.Tweening;
using TapticPlugin;
using System.Collections;
using FantomLib;
using UnityEngine.Advertisements;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using System;

/// <summary>
/// Controls the entire user interface of the game.
/// </summary>
public class UIManager : MonoBehaviour
{
	private static readonly string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
	/// <summary>
	/// Has one {0} slot, which OnShareScoreButton fills with the high score before opening the
	/// result as a URL.
	/// </summary>
	private static readonly string TWITTER_SHARE_TEXT = "twitter://post?text=OMG%21%20I%20scored%20{0}%20points%20in%20%23PortalDrop%21%20%0D%0ACan%20you%20beat%20my%20score%3F%0D%0Ahttps%3A%2F%2Fportaldrop.example";
	
	[SerializeField] private HexagonController hexagon;
	[SerializeField] private Canvas menuCanvas;

	[Header("UI Panels")]
	[SerializeField] GameObject mainMenuPanel;
	[SerializeField] GameObject gameOverPanel;
	[SerializeField] Canvas gameplayCanvas;
	[SerializeField] CanvasGroup skinsPanel;

	[SerializeField] Image backgroundFader;

	[Header("Score Info")]
	[SerializeField] Text scoreText;
	[SerializeField] Color scoreColor;
	/// <summary>
	/// Used for each half of a blink, out and back, so a blink lasts twice this value.
	/// </summary>
	[SerializeField] [Range(0, 2)] float scoreBlinkDuration = 0.25f;
	[SerializeField] [Range(1, 2)] float scoreBlinkScale = 1.2f;
	[SerializeField] Color scoreBlinkColor;
	[SerializeField] Text[] highScoreTexts;
	int highScore;
	int score;

	[Header("Buttons")]
	[SerializeField] [Range(0, 2)] float buttonPressedScale;
	[SerializeField] [Range(0, 1)] float buttonPressAnimationDuration = 0.1f;
	[SerializeField] Image newSkinDot;

	[Header("Toggle Graphics")]
	[SerializeField] Image audioToggleGraphic;
	[SerializeField] Image vibrationToggleGraphic;
	[SerializeField] Sprite audioOnSprite;
	[SerializeField] Sprite vibrationOnSprite;
	[SerializeField] Sprite audioOffSprite;
	[SerializeField] Sprite vibrationOffSprite;

	[Header("Menu To Play Time Transition")]
	[SerializeField] Color menuColor;
	[SerializeField] Color playTimeColor;
	[SerializeField] SpriteRenderer[] spritesToFadeOnPlay;
	[SerializeField] Transform portalReleaser;
	[SerializeField] [Range(0, 2)] float fadeDuration;
	[SerializeField] Material towerMaterial;
	[SerializeField] SpriteRenderer[] topWaves;
	[SerializeField] SpriteRenderer[] bottomWaves;
	[SerializeField] CanvasGroup buttonGroup;
	/// <summary>
	/// Captured from the first top wave in InitUI and restored when the menu fades back in, so
	/// topWaves must not be empty.
	/// </summary>
	float topWavesAlpha;

	bool isVibrationOn;
	bool isAudioOn;

	[Header("Audio")]
	[SerializeField] AudioSource sfxAudioSource;
	[SerializeField] AudioClip clickAudioClip;

	[Header("Bundled Buttons")]
	[SerializeField] float openingRadius;
	[SerializeField] [Range(0, 180)] float marginAngle;
	[SerializeField] float linearMargin;
	[SerializeField] Transform settingsBundleTransform;
	[SerializeField] Transform socialBundleTransform;
	[SerializeField] Transform foregroundBundleWrapper;
	[SerializeField] RectTransform foregroundCollapseBtn;
	bool isSettingsOpen;
	bool isSocialsOpen;
	private bool isSkinPanelOpen;

	Tween scoreTween;
	Tween scoreScaleTween;

	/// <summary>
	/// Set by OnApplicationPause and read by the open-page coroutines to tell whether a native app
	/// took focus.
	/// </summary>
	private bool leftApp;
	private bool leaderboardInitialized;

	[Header("Native Dialogs")]
	[SerializeField] YesNoDialogController rateUsDialogController;
	[SerializeField] YesNoDialogController quitGameDialogController;

	private void Awake ()
	{
		// Each event name matches a method of this class with the same name.
		NotificationManager.Subscribe(this, "OnGameOver");
		NotificationManager.Subscribe(this, "OnScoreChange");
		NotificationManager.Subscribe(this, "OnSkinUnlocked");
		NotificationManager.Subscribe(this, "OnSkinSelected");
		
		Input.multiTouchEnabled = false;
		
		// InitUI runs before the settings below are read, so the ToggleVibration(false) and
		// ToggleAudio(false) calls are what bring the toggle sprites in line with the loaded
		// values.
		InitUI();

		scoreText.color = scoreColor;

		highScore = PlayerPrefs.HasKey("HighScore") ? PlayerPrefs.GetInt("HighScore") : 0;

		// A missing key defaults to 1, so vibration and audio start on at first launch.
		isVibrationOn = PlayerPrefs.GetInt("VibrationOn", 1) > 0;
		hexagon.isVibrationOn = isVibrationOn;
		isAudioOn = PlayerPrefs.GetInt("AudioOn", 1) > 0;
		// Passing false only refreshes the sprite (and, for audio, the listener volume) without
		// flipping or saving the setting.
		ToggleVibration(false);
		ToggleAudio(false);

		// highScore already equals the argument here, so the 150-point review check cannot fire
		// and nothing is saved or reported.
		SetHighScore(highScore);
	}

	private void Start() {
		// orthographicSize is half the view height, so the releaser starts 2 units above the top
		// edge; with size 5 it sits at y = 7 and Fade's 2-unit move brings it to y = 5.
		portalReleaser.localPosition = new Vector3(portalReleaser.localPosition.x, Camera.main.orthographicSize + 2, portalReleaser.localPosition.z);
		var config = new PlayGamesClientConfiguration.Builder()
			.Build();

		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate(ProcessAuthentication);
	}

	void Update(){
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// An open popup swallows Escape; otherwise the skin panel closes first, then an open
			// bundle, then the quit dialog is shown.
			if (PopUpManager.isPopupShown) return;

			if (isSkinPanelOpen)
			{
				OnSkinPanelClose();
				return;
			}

			if (isSettingsOpen || isSocialsOpen)
			{
				OnCloseForeground();
				return;
			}

			// Unity object truthiness skips the dialog when it is unassigned or destroyed.
			if (quitGameDialogController)
			{
				quitGameDialogController.Show();
				return;
			}
		}
	}

	void ProcessAuthentication(bool success) {
		if (success) {
			Debug.Log ("Authenticated, checking achievements");
				leaderboardInitialized = true;

				int storedHighScore = PlayerPrefs.GetInt ("HighScore", 0);
				// With a stored high score of 120 and a recorded 90, 120 is reported; if they are
				// equal nothing is sent.
				int leaderboardRecordedScore = PlayerPrefs.GetInt ("LeaderboardRecordedScore", 0);

				//report current high score
				//if online score out of date compared to local highscore
				if (leaderboardRecordedScore < storedHighScore) {
					ReportScore (storedHighScore, LEADERBOARD_ID);
				}

		} else {
			Debug.Log ("Failed to authenticate");
			leaderboardInitialized = false;
		}
	}

	void ReportScore (long score, string leaderboardID) {
		Debug.Log("Reporting score " + score + " on leaderboard " + leaderboardID);
		Social.ReportScore(score, leaderboardID, success => {
			Debug.Log(success ? "Reported score successfully" : "Failed to report score");
			if (success) {
				// Saved only on success, so a failed report is retried at the next successful
				// sign-in.
				PlayerPrefs.SetInt("LeaderboardRecordedScore", (int)score);
			}
		});
	}

	/// <summary>
	/// Called to show leaderboard in UI
	/// </summary>
	public void ShowLeaderboard() {
		// Without a sign-in this only retries authentication; the player must press again to see
		// the leaderboard.
		if (leaderboardInitialized) {
			PlayGamesPlatform.Instance.ShowLeaderboardUI(LEADERBOARD_ID);
		} else {
			Social.localUser.Authenticate(ProcessAuthentication);
		}
	}

	private void InitUI()
	{
		mainMenuPanel.SetActive(true);
		gameOverPanel.SetActive(false);
		gameplayCanvas.gameObject.SetActive(false);
		skinsPanel.gameObject.SetActive(false);
		// The panel starts transparent and click-through so OnSkinPanelOpen can fade it in from
		// zero.
		skinsPanel.alpha = 0;
		skinsPanel.blocksRaycasts = false;

		audioToggleGraphic.sprite = isAudioOn ? audioOnSprite : audioOffSprite;
		vibrationToggleGraphic.sprite = isVibrationOn ? vibrationOnSprite : vibrationOffSprite;
		topWavesAlpha = topWaves[0].color.a;
		SetNewSkinDotActive(PlayerPrefs.GetInt("NewSkinUnlockedDotState", 0) > 0);
	}

	private void SetHighScore(int score, bool record = false)
	{
		// Compares the old highScore before it is overwritten, so the review request fires only
		// when a record first crosses 150, e.g. from 140 to 160, not from 160 to 170.
		if (highScore < 150 && score >= 150) {
			iOSReviewRequest.Request();
		}

		highScore = score;
		// Only OnGameOver passes true; saving, reporting and the OnNewHighScore event happen only
		// for a new record.
		if (record)
		{
			PlayerPrefs.SetInt("HighScore", score);
			ReportScore(score, LEADERBOARD_ID);
			NotificationManager.FireEvent("OnNewHighScore", null);
		}

		for (int i = 0; i < highScoreTexts.Length; i++){
			highScoreTexts[i].text = score.ToString();
		}
	}

	public void Play(bool restart) {
		scoreText.color = scoreColor;
		// The gameplay canvas sits behind at -100 during play; OnGameOver raises it to 100.
		gameplayCanvas.sortingOrder = -100;
		gameOverPanel.SetActive(false);
		// Restart snaps the tower invisible, hides the gameplay canvas, resets the hexagon and
		// fades the menu back in; a first play fades the tower in, starts the hexagon and fades
		// the menu out.
		if (restart){
			towerMaterial.SetFloat("_Opacity", 0);
			gameplayCanvas.gameObject.SetActive(false);
			hexagon.SendMessage("ReStart");
			Fade(false, true);
		}
		else{
			towerMaterial.DOFloat(1, "_Opacity", fadeDuration);
			hexagon.isRunning = true;
			gameplayCanvas.gameObject.SetActive(true);
			hexagon.SendMessage("Play");
			Fade(true, true);
		}
	}

	/// <summary>
	/// fadeOut picks hiding or showing the menu; toPlay false, used by the skin panel, fades only
	/// the menu buttons and sprites and leaves waves, releaser and menuCanvas alone.
	/// </summary>
	void Fade (bool fadeOut, bool toPlay=true){
		if (fadeOut){
			// Input is cut at once when hiding, while showing re-enables raycasts only after the
			// alpha tween finishes.
			buttonGroup.blocksRaycasts = false;
			for (int i = 0; i < spritesToFadeOnPlay.Length; i++){
				spritesToFadeOnPlay[i].DOFade(0, fadeDuration).SetEase(Ease.OutExpo);
			}
			// The panel is deactivated in the completion callback so it stays visible while
			// fading.
			DOTween.To(()=> buttonGroup.alpha, a => buttonGroup.alpha = a, 0, fadeDuration).OnComplete(()=> {
				mainMenuPanel.SetActive(false);
				if (toPlay){
					menuCanvas.enabled = false;
				}
			});

			if (toPlay){
				for (int i = 0; i < bottomWaves.Length; i++){
					StartCoroutine(WavesFade(true));
				}

				// DOKill(true) completes any running move first, so each call shifts from a
				// settled position and the releaser alternates between two heights, e.g. 7 and 5.
				portalReleaser.DOKill(true);
				portalReleaser.DOLocalMoveY(portalReleaser.localPosition.y-2, fadeDuration).SetEase(Ease.Linear);
				for (int i = 0; i < topWaves.Length; i++){
					topWaves[i].DOKill(true);
					topWaves[i].DOFade(0, fadeDuration).SetEase(Ease.OutExpo);
				}
			}
		}
		else{
			mainMenuPanel.SetActive(true);
			for (int i = 0; i < spritesToFadeOnPlay.Length; i++){
				spritesToFadeOnPlay[i].DOFade(1, fadeDuration).SetEase(Ease.OutExpo);
			}
			DOTween.To(()=> buttonGroup.alpha, a => buttonGroup.alpha = a, 1, fadeDuration).OnComplete(()=> {
				buttonGroup.blocksRaycasts = true;
			});

			if (toPlay){
				
				for (int i = 0; i < bottomWaves.Length; i++){
					StartCoroutine(WavesFade(false));
				}
				portalReleaser.DOKill(true);
				portalReleaser.DOLocalMoveY(portalReleaser.localPosition.y+2, fadeDuration).SetEase(Ease.Linear);

				for (int i = 0; i < topWaves.Length; i++){
					topWaves[i].DOKill(true);
					// Returns the top waves to their alpha captured in InitUI rather than to fully
					// opaque.
					topWaves[i].DOFade(topWavesAlpha, fadeDuration).SetEase(Ease.OutExpo);
				}
			}
			
		}
	}

	void OnGameOver(){
		// A score equal to the high score is not a record.
		if(score > highScore){
			SetHighScore(score, true);
		}

		scoreText.DOColor(Color.white, 1f);
		
		// Fading out for play disabled this canvas, so it must be re-enabled before the game-over
		// panel can show.
		menuCanvas.enabled = true;
		
		gameOverPanel.SetActive(true);
		
		gameplayCanvas.sortingOrder = 100;
	}

	private void OnSkinUnlocked()
	{
		SetNewSkinDotActive(true);
	}

	public void OnRateUsButton()
	{
		rateUsDialogController.Show();
	}

	void OnScoreChange (int score) {
		this.score = score;

		// Kill(true) jumps the previous color tween to its end before the new blink starts.
		if (scoreTween != null) scoreTween.Kill(true);

		scoreText.transform.DOKill(true);

		// Color goes to the blink color and back, and scale goes to scoreBlinkScale and back to 1;
		// at 0.25 per half the blink takes 0.5 seconds.
		scoreTween = DOTween.To(() => scoreText.color, c => scoreText.color = c, scoreBlinkColor, scoreBlinkDuration)
			.OnComplete(() => {
				scoreTween = DOTween.To(() => scoreText.color, c => scoreText.color = c, scoreColor, scoreBlinkDuration);
			});
		scoreScaleTween = scoreText.transform.DOScale(scoreBlinkScale, scoreBlinkDuration)
			.OnComplete(() => {
				scoreText.transform.DOScale(1, scoreBlinkDuration);
			});

		scoreText.text = score.ToString();
	}

	/// <summary>
	/// With toggle false only the sprite is refreshed, which is how Awake applies the loaded
	/// setting.
	/// </summary>
	public void ToggleVibration(bool toggle=true){ // UI Uses it!
		if (toggle){
			isVibrationOn = !isVibrationOn;
			// Turning vibration on gives a medium pulse as feedback, falling back to a plain
			// vibration when taptic feedback is unsupported.
			if (isVibrationOn) TapticVibrate(ImpactFeedback.Medium, true);
			PlayerPrefs.SetInt("VibrationOn", isVibrationOn ? 1:0);
			hexagon.isVibrationOn = isVibrationOn;
		}
		
		vibrationToggleGraphic.sprite = isVibrationOn ? vibrationOnSprite : vibrationOffSprite;
	}

	public void ToggleAudio(bool toggle=true){ // UI Uses it!
		if (toggle){
			isAudioOn = !isAudioOn;
			PlayerPrefs.SetInt("AudioOn", isAudioOn ? 1:0);
		}
		
		audioToggleGraphic.sprite = isAudioOn ? audioOnSprite : audioOffSprite;
		// Setting the global listener volume silences all audio, not just effects.
		AudioListener.volume = isAudioOn ? 1:0;
	}

	public void OnButtonDown(RectTransform target)
	{
		// OnPointerUp scales the same target back to 1.
		target.DOScale(buttonPressedScale, buttonPressAnimationDuration);
		sfxAudioSource.PlayOneShot(clickAudioClip);
	}

	public void OnPointerUp(RectTransform target)
	{
		target.DOScale(1, buttonPressAnimationDuration);
	}

	public void OnSkinPanelOpen()
	{
		SetNewSkinDotActive(false);
		Fade(true, false);
		skinsPanel.gameObject.SetActive(true);
		// The hexagon is hidden while the skin panel is showing and reactivated on close.
		hexagon.gameObject.SetActive(false);
		skinsPanel.DOFade(1, fadeDuration).OnComplete(() =>
		{
			skinsPanel.blocksRaycasts = true;
			// Set only once the fade finishes, so Escape during the fade falls through to the
			// later checks.
			isSkinPanelOpen = true;
		});
	}

	public void OnSkinPanelClose()
	{
		// Cleared at once, so a second Escape during the fade-out does not close again.
		isSkinPanelOpen = false;
		Fade(false, false);
		skinsPanel.blocksRaycasts = false;
		hexagon.gameObject.SetActive(true);
		skinsPanel.DOFade(0, fadeDuration).OnComplete(() =>
		{
			skinsPanel.gameObject.SetActive(false);
		});
	}

	public void SetNewSkinDotActive(bool state)
	{
		newSkinDot.gameObject.SetActive(state);
		PlayerPrefs.SetInt("NewSkinUnlockedDotState", state ? 1 : 0);
	}

	void OnSkinSelected(SkinData skin){
		// Read only when WavesFade starts, so it affects the next menu-to-play transition.
		playTimeColor = skin.waveColor;
	}

	public void OnStartNativeLoading()
	{
		Handheld.StartActivityIndicator();
	}

	/// <summary>
	/// Lerps only the RGB of the bottom waves and keeps the starting color's alpha; with
	/// fadeDuration 0.5 and t 0.25 the waves are halfway between colors.
	/// </summary>
	IEnumerator WavesFade(bool toPlay){
		float t = 0;
		Color finalColor, initialColor;

		if (toPlay){
			finalColor = playTimeColor;
			initialColor = menuColor;
		}
		else{
			finalColor = menuColor;
			initialColor = playTimeColor;
		}
		// t rarely lands exactly on fadeDuration, so the loop after this snaps to the final color;
		// a zero duration skips straight to it.
		while (t < fadeDuration)
		{ 
			for (int i = 0; i < bottomWaves.Length; i++){
				bottomWaves[i].color = Color.Lerp(initialColor, new Color(finalColor.r, finalColor.g, finalColor.b, initialColor.a), t/fadeDuration);
			}
			t += Time.deltaTime;
			yield return null;
		}
		for (int i = 0; i < bottomWaves.Length; i++){
			bottomWaves[i].color = new Color(finalColor.r, finalColor.g, finalColor.b, initialColor.a);
		}
	}

	public void OnSettingsButton(Transform bundleTransform) { // UI Uses it!
		backgroundFader.GetComponent<Button>().interactable = false;

		// Each pass takes GetChild(0) because reparenting removes the child from bundleTransform,
		// so index 0 is always the next one.
		Transform[] children = new Transform[bundleTransform.childCount];

		//center arc at view angle
		float centerAngle = (children.Length - 1) * marginAngle / 2 * Mathf.Deg2Rad + 90 * Mathf.Deg2Rad;

		for (int i = 0; i < children.Length; i++) {
			children[i] = bundleTransform.GetChild(0);
			children[i].SetParent(foregroundBundleWrapper);

			RectTransform rectTransform = children[i].GetComponent<RectTransform>();
			var group = children[i].GetComponent<CanvasGroup>();
			group.alpha = 0;
			group.interactable = false;

			float angle = centerAngle - i * marginAngle * Mathf.Deg2Rad;

			// The offset is added to each child's current anchored position at radius
			// openingRadius.
			Vector2 endPos = rectTransform.anchoredPosition + new Vector2(Mathf.Cos(angle) * openingRadius, Mathf.Sin(angle) * openingRadius);

			// Each child starts 0.1 seconds after the previous one.
			rectTransform.DOAnchorPos(endPos, 0.3f).SetEase(Ease.OutElastic).SetDelay(i * 0.1f);
			group.DOFade(1, 0.3f).SetEase(Ease.OutElastic).SetDelay(i * 0.1f).OnComplete(() => {
				group.interactable = true;
			});
		}

		foregroundCollapseBtn.anchoredPosition = children[0] ? children[0].GetComponent<RectTransform>().anchoredPosition : Vector2.zero;
		foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(1, 0.25f);

		backgroundFader.gameObject.SetActive(true);
		// The fader button stays non-interactable until this fade completes, and only then is
		// isSettingsOpen set, so a background tap cannot start closing mid-open.
		backgroundFader.DOFade(0.8f, 0.25f)
		.OnComplete(() => {
			isSettingsOpen = true;
			backgroundFader.GetComponent<Button>().interactable = true;
			//on open done
		});
	}

	public void OnSocialButton(Transform bundleTransform) { // UI Uses it!
		backgroundFader.GetComponent<Button>().interactable = false;

		Transform[] children = new Transform[bundleTransform.childCount];

		for (int i = 0; i < children.Length; i++) {
			children[i] = bundleTransform.GetChild(0);
			children[i].SetParent(foregroundBundleWrapper);

			RectTransform rectTransform = children[i].GetComponent<RectTransform>();
			var group = children[i].GetComponent<CanvasGroup>();
			group.alpha = 0;
			group.interactable = false;

			// Stacks children upward with the first highest: with 3 children and a margin of 100
			// the offsets are 350, 250 and 150.
			Vector2 endPos = rectTransform.anchoredPosition + new Vector2(0, (children.Length - i + .5f) * linearMargin);

			rectTransform.DOAnchorPos(endPos, 0.3f).SetEase(Ease.InOutQuint).SetDelay(i * 0.1f);
			group.DOFade(1, 0.3f).SetEase(Ease.InOutQuint).SetDelay(i * 0.1f).OnComplete(() => {
				group.interactable = true;
			});
		}

		foregroundCollapseBtn.anchoredPosition = children[0] ? children[0].GetComponent<RectTransform>().anchoredPosition : Vector2.zero;
		foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(1, 0.25f);

		backgroundFader.gameObject.SetActive(true);
		backgroundFader.DOFade(0.8f, 0.25f)
		.OnComplete(() => {
			isSocialsOpen = true;
			backgroundFader.GetComponent<Button>().interactable = true;
			//on open done
		});
	}

	public void OnCloseForeground() { // UI Uses it!
		// Settings close in child order, while socials close in reverse order so the child nearest
		// the bundle returns first.
		if (isSettingsOpen) {
			backgroundFader.GetComponent<Button>().interactable = false;

			int childCount = foregroundBundleWrapper.childCount;

			for (int i = 0; i < childCount; i++) {
				Transform child = foregroundBundleWrapper.GetChild(0);
				child.SetParent(settingsBundleTransform);

				var group = child.GetComponent<CanvasGroup>();
				RectTransform rectTransform = child.GetComponent<RectTransform>();

				// Zero anchored position returns each child to the bundle's origin.
				rectTransform.DOAnchorPos(Vector2.zero, 0.3f).SetEase(Ease.OutQuint).SetDelay(i * 0.1f);
				group.DOFade(0, 0.3f).SetDelay(i * 0.1f).OnComplete(() => {
					group.interactable = false;
				});
			}

			foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(0, 0.25f);

			// The fader waits childCount times 0.1 seconds for the staggered children, and the
			// open flag clears only when it is gone.
			backgroundFader.DOFade(0, 0.25f).SetDelay(childCount * 0.1f).OnComplete(() => {
				backgroundFader.gameObject.SetActive(false);
				isSettingsOpen = false;
			});
		}
		else if (isSocialsOpen) {
			backgroundFader.GetComponent<Button>().interactable = false;

			int childCount = foregroundBundleWrapper.childCount;

			for (int i = 0; i < childCount; i++) {
				Transform child = foregroundBundleWrapper.GetChild(0);
				child.SetParent(socialBundleTransform);

				var group = child.GetComponent<CanvasGroup>();
				RectTransform rectTransform = child.GetComponent<RectTransform>();

				// Reversed stagger: with 3 children the delays are 0.2, 0.1 and 0 seconds.
				rectTransform.DOAnchorPos(Vector2.zero, 0.3f).SetEase(Ease.OutQuint).SetDelay((childCount - i - 1) * 0.1f);
				group.DOFade(0, 0.3f).SetDelay((childCount - i - 1) * 0.1f).OnComplete(() => {
					group.interactable = false;
				});
			}

			foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(0, 0.25f);

			backgroundFader.DOFade(0, 0.25f).SetDelay(childCount * 0.1f).OnComplete(() => {
				backgroundFader.gameObject.SetActive(false);
				isSocialsOpen = false;
			});
		}
	}

	public void OnTwitterButton() {
		StartCoroutine(OpenTwitterPage());
	}

	public void OnFacebookButton() {
		StartCoroutine(OpenFacebookPage());
	}

	public void OnInstagramButton() {
		StartCoroutine(OpenInstagramPage());
	}

	public void OnShareScoreButton() {
		// Shares the high score, not the score of the last run.
		Application.OpenURL(string.Format(TWITTER_SHARE_TEXT, highScore));
	}

	IEnumerator OpenFacebookPage() {
		// Tries the native app link and waits one second; if the app was paused meanwhile the
		// native app is assumed open, otherwise the web page is opened.
		leftApp = false;
		Application.OpenURL("fb://page/1000000000000000");
		yield return new WaitForSeconds(1.0f);
		if (leftApp) {
			leftApp = false;
			yield break;
		}
		Application.OpenURL("https://facebook.com/jalrotra/");
	}

	IEnumerator OpenInstagramPage() {
		leftApp = false;
		Application.OpenURL("instagram://user?username=jalrotragames");
		yield return new WaitForSeconds(1.0f);
		if (leftApp) {
			leftApp = false;
			yield break;
		}
		Application.OpenURL("https://instagram.com/jalrotragames/");
	}

	IEnumerator OpenTwitterPage() {
		leftApp = false;
		Application.OpenURL("twitter://user?user_id=1000000000");
		yield return new WaitForSeconds(1.0f);
		if (leftApp) {
			leftApp = false;
			yield break;
		}
		Application.OpenURL("https://twitter.com/jalrotra");
	}

	public static void TapticVibrate(ImpactFeedback impactFeedback, bool vibrateIfNotSupported = false)
	{
		// Devices without taptic support get a plain vibration only when the caller asks for it.
		if (!TapticManager.IsSupported())
		{
			if (vibrateIfNotSupported)
				Handheld.Vibrate();
			return;
		}

		TapticManager.Impact(impactFeedback);
	}

	public void OnRateUsDialogYes()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.jalrotra.portaldrop");
	}

	public void OnCloseAppDialogYes()
	{
		Application.Quit();
	}

	void OnApplicationPause() {
		// Set on any pause callback; the open-page coroutines check it after their one-second
		// wait.
		leftApp = true;
	}
}
