/*
 * Runs the arena end screen. It counts kills from the static kill event and removes any shield
 * from the player at start. When the player loses its movement controller, it shows the score
 * panel once and stores a new high score. It then asks the time controller to lerp to its end
 * state and keeps the cursor unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GladiatorArenaScreen : MonoBehaviour {

	[Header("UI")]
	public Image backgroundImage;
	public Text scoreText;
	public Image newHighscoreImage;
    public Image dedicatedPauseMenu;

	[Header("Scene Object")]
	public GameObject player;
	public TimeController timeController;
	public CursorController cursorController;

	[HideInInspector]
	public int kills = 0;
	bool end = false;

	[Header("Visuals")]
	public Color badColor = Color.white;
	public Color goodColor = Color.white;

	
	void Start () {
		backgroundImage.gameObject.SetActive(false);
		newHighscoreImage.gameObject.SetActive(false);
        dedicatedPauseMenu.gameObject.SetActive(false);
		// Counts every kill reported while the arena runs; the event is static, so OnDestroy
		// unsubscribes.
		KillNotifier.onEnemyKilled += OnNotification;

		if(player.GetComponentInChildren<Shield>() != null){
			Destroy(player.GetComponentInChildren<Shield>().gameObject);
		}

	}
	// Update is called once per frame
	void Update () {

		// The end flag stops the panel from being built again on later frames; HealthComponent
		// removes this controller when it kills the character.
		if (end == false && player.GetComponent<CharacterMovementController>() == null)
		{
			end = true;
			EndGamePanel();
			
		}
	}

	void OnDestroy () {
		KillNotifier.onEnemyKilled -= OnNotification;
	}

	void OnNotification(object sender, EventArgs e){
		kills++;
	}

	void EndGamePanel(){
		
		// Returns 0 when no high score is stored yet.
		int highscore = PlayerPrefs.GetInt("gladiatorArenaHighscore");
		
		
		backgroundImage.gameObject.SetActive(true);
		
		// Only a strictly greater count is a record: 12 kills against a stored 12 keeps 12 and
		// shows badColor.
		if(kills> highscore){
			
			highscore = kills;
			PlayerPrefs.SetInt("gladiatorArenaHighscore",highscore);
			
			backgroundImage.color = goodColor;
			
			newHighscoreImage.gameObject.SetActive(true);
		}else{
			backgroundImage.color = badColor;
		}
		
		scoreText.text = "Score:\t\t\t"+kills+"\nHighscore:\t"+highscore;
		
		timeController.lerpToEnd();
		
        dedicatedPauseMenu.gameObject.SetActive(true);
		cursorController.keepCursorUnlocked = true;
		
		
		
		
	}
}
