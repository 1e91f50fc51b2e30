/*
 * Awards points during a level by spawning animated score bubbles for rocket kills, near misses,
 * planet hits and a periodic combo bonus. Each bubble's points reach the current level's score
 * only when its animation ends or is interrupted. Game events arrive through EventManager handlers
 * registered in Start, except on the level with index 0. All handlers are removed again on level
 * complete, game over or quit. A Timer ticked in FixedUpdate drives the combo check, and
 * scoreViews holds pending bubbles and decides where the next one appears.
 */
using UnityEngine;
using MelriTix;
using System.Collections.Generic;

public class ScoreController : MonoSingleton<ScoreController> {

		/// <summary>
		/// True while the game's pursuer count is at least numOfRocketsReqToStartBonus, 3 by
		/// default.
		/// </summary>
		public bool isComboState {
			get {
				return GameController.Instance.NumOfPursuers >= numOfRocketsReqToStartBonus;
			}
		}
	
		[SerializeField]
		private ScoreFeedback scoreFeedbackPrefab;
		[SerializeField]
		private Transform mainScorePos;

		/// <summary>
		/// Anchor for stacking bubbles: the newest pending bubble, or a point left of the main
		/// score when none are pending.
		/// </summary>
		private Vector3 lastScoreViewPos;
		
    [SerializeField]
    private int rocketHitMineBonus = 200;
    [SerializeField]
    private int rocketHitMeteor = 200;			
    [SerializeField]
    private int rocketHitGhostPlanet = 100;	
    [SerializeField]
    private int rocketHitDeadlyPlanet = 200;	
    [SerializeField]
    private int rocketHitSun = 200;	
    [SerializeField]
    private int rocketHitDebris = 200;	
    
    [SerializeField]
    private int rocketNearMiss = 400;
    [SerializeField]
    private int shatterRocket = 100;
    [SerializeField]
    private int numOfRocketsReqToStartBonus = 3;
    [SerializeField]
    private int rocketComboFactor = 10;
    [SerializeField]
    private int hitPlanet = 50;
    
    
    
    /// <summary>
    /// Bubbles whose points are not yet credited; ProcessScoreFeedback removes them.
    /// </summary>
    private List<ScoreFeedback> scoreViews = new List<ScoreFeedback>();
    private Timer timer = new Timer();

		private void Awake() {
			ScoreController.Instance = this;
		}
		
    private void Start() {
      // Clears any earlier registrations first so the handlers are never added twice.
      RemoveHandlers();
      // The level with index 0 gets no timer and no handlers, so nothing is scored there.
      if (LevelManager.Instance.CurrentLevel.LevelIndex != 0) {
	      // The combo check fires on the timer's custom interval of 5.
	      timer.CustomInterval = 5;
	      timer.OnCustomIntervalFired += CalculateCombo;
	      timer.StartTimer();
	      
	      EventManager.Instance.AddHandler("LevelComplete", HandleLevelComplete);
	      EventManager.Instance.AddHandler("RocketDestroyed", HandleRocketDestroyed);
	      EventManager.Instance.AddHandler("RocketNearMiss", HandleRocketNearMiss);
	      EventManager.Instance.AddHandler("HitPlanet", HandleHitPlanet);
	      
	    	EventManager.Instance.AddHandler("GameOver", HandleGameOver);
	    	EventManager.Instance.AddHandler("Quit", HandleQuitLevel);
      }
    }
		
		private void FixedUpdate() {
      timer.Update();
    }
    
    /// <summary>
    /// With 4 pursuers and the default factor of 10 this spawns a 40-point combo bubble; with fewer
    /// than 3 pursuers nothing happens.
    /// </summary>
    private void CalculateCombo() {
      if (isComboState) {
        SpawnScoreFeedback(GameController.Instance.NumOfPursuers * rocketComboFactor, "ComboAwarded");
      }
    }
    
    private void HandleRocketDestroyed(string eventId, params object[] args) {
			int points = 0;
			// Rockets cleared at game over or that hit the hero score nothing, and unlisted causes
			// return without a bubble.
			if ((int)args[0] != (int)Pursuer.CauseOfDeath.GameOver 
			    && (int)args[0] != (int)default(Pursuer.CauseOfDeath)) {
		        // args[0] carries the cause as an int; each listed cause adds one configured
		        // amount, so a mine kill gives 200 by default.
		        switch ((Pursuer.CauseOfDeath)((int)args[0])) {
		          case Pursuer.CauseOfDeath.Mine: 	
		            points += rocketHitMineBonus;
		            break;  
		          case Pursuer.CauseOfDeath.Meteor:
		            points += rocketHitMeteor;
		            break;
		          case Pursuer.CauseOfDeath.DeadlyExplosion:
		            points += rocketHitGhostPlanet;
		            break;
		          case Pursuer.CauseOfDeath.DeadlyPlanet:
		            points += rocketHitDeadlyPlanet;
		            break;
		          case Pursuer.CauseOfDeath.Sun:
		            points += rocketHitSun;
		            break;
		          case Pursuer.CauseOfDeath.Debris:
		            points += rocketHitDebris;
		            break;
		          case Pursuer.CauseOfDeath.Froze:
		          	points += shatterRocket;
		            break;
		            
		          default: 
		            return;
			    }
		      SpawnScoreFeedback(points, "RocketDestroyed");
		    }
    }

    /// <summary>
    /// Places the new bubble relative to the previous one, then plays a 1.2-second grow from zero.
    /// That is followed by a 0.5-second shrink and a move to the main score's z, all ignoring time
    /// scale.
    /// </summary>
    private void SpawnScoreFeedback(int score, string iconName) {
      float heightOff = 5f;
      if (scoreViews.Count != 0) {
        // A destroyed last entry compares as false, leaving lastScoreViewPos at its earlier value.
        if (scoreViews[scoreViews.Count - 1]) {
          lastScoreViewPos = scoreViews[scoreViews.Count - 1].gameObject.transform.position;
        }
      } else {
        if (mainScorePos) {
          // With no pending bubbles, the first one starts 7.5 units left of the main score.
          lastScoreViewPos = mainScorePos.position + new Vector3(-7.5f, 0f, 0f);
        }
      }

      // Each bubble sits further along -z by the sprite height plus 5; with a height of 10 it is
      // 15 units past the anchor.
      ScoreFeedback scoreFeedback = (ScoreFeedback)Instantiate(
        scoreFeedbackPrefab,
        lastScoreViewPos + new Vector3(0, 0, -scoreFeedbackPrefab.ScoreSprite.height - heightOff), 
        Quaternion.identity);
        
      // Bubbles are animated, listed and scored only when mainScorePos is set.
      if (scoreFeedback && mainScorePos) {        
        scoreFeedback.SetIconSprite(iconName);
        scoreFeedback.ScoreBubbleText.Text = score.ToString();
        scoreViews.Add(scoreFeedback);
        
        Transition scale = Transition.T(iTween.ScaleFrom, scoreFeedback.gameObject, iTween.Hash(
          "scale", Vector3.zero,
          "time", 1.2f,
          "ignoretimescale", true));
        Transition scaleDown = Transition.T(iTween.ScaleTo, scoreFeedback.gameObject, iTween.Hash(
          "scale", Vector3.zero,
          "time", 0.5f,
          "ignoretimescale", true,
          "easetype", iTween.EaseType.easeOutElastic));
        Transition moveTo = Transition.T(iTween.MoveTo, scoreFeedback.gameObject, iTween.Hash(
        		"z", mainScorePos.position.z,
        		"time", 0.5f,
         		"ignoretimescale", true));
        Transition move = Transition.P(scaleDown, moveTo);
        
        Transition seq = Transition.S(scale, move);
        seq.BeginTransition();

        move.TransitionComplete += delegate {
          ProcessScoreFeedback(score, scoreFeedback);
        };
        
        seq.TransitionInterrupted += delegate {
        	ProcessScoreFeedback(score, scoreFeedback);
        };

        // Destroys the bubble after 5 seconds whatever state its animation is in.
        Destroy(scoreFeedback.gameObject, 5f);
      }
    }
    
    /// <summary>
    /// The only place points reach CurrentScore; the bubble is then dropped from scoreViews and
    /// destroyed.
    /// </summary>
    private void ProcessScoreFeedback(int score, ScoreFeedback scoreFeedback) {
      LevelManager.Instance.CurrentLevel.CurrentScore.Data += score;
      scoreViews.Remove(scoreFeedback);
      Destroy(scoreFeedback.gameObject);
    }
    
    private void HandleRocketNearMiss(string eventId, params object[] args) {
      SpawnScoreFeedback(rocketNearMiss, "NearMiss");
    }
    
    private void HandleHitPlanet(string eventId, params object[] args) {
      if (!LevelManager.Instance.IsCreditsLevel) {
        SpawnScoreFeedback(hitPlanet, "HitPlanet");
      }
    }

    /// <summary>
    /// The best score moves only on a strictly higher score, which also queues NewHighScore;
    /// handlers and bubbles are then cleared.
    /// </summary>
    private void HandleLevelComplete(string eventId, params object[] args) {
      Level level = LevelManager.Instance.CurrentLevel;
      if (level.CurrentScore.Data > level.BestScore.Data) {
      	level.BestScore.Data = level.CurrentScore.Data;
      	EventManager.Instance.Enqueue("NewHighScore");
      }

      RemoveHandlers();
      RemoveScores();
    }

    private void HandleGameOver(string eventId, params object[] args) {
      RemoveHandlers();
      RemoveScores();
    }
    
    /// <summary>
    /// Destroys remaining bubbles, skipping ones already gone.
    /// </summary>
    private void RemoveScores() {
      foreach (ScoreFeedback scoreFeedback in scoreViews) {
        if (scoreFeedback) {
          Destroy(scoreFeedback.gameObject);
        }
      }
    }
    
    private void HandleQuitLevel(string eventId, params object[] args) {
      RemoveHandlers();
      RemoveScores();
    }
    
    /// <summary>
    /// Removes all six handlers that Start adds.
    /// </summary>
    private void RemoveHandlers() {
      EventManager.Instance.RemoveHandler("RocketDestroyed", HandleRocketDestroyed);    
      EventManager.Instance.RemoveHandler("LevelComplete", HandleLevelComplete);    
      EventManager.Instance.RemoveHandler("RocketNearMiss", HandleRocketNearMiss);    
      EventManager.Instance.RemoveHandler("HitPlanet", HandleHitPlanet);    
      EventManager.Instance.RemoveHandler("GameOver", HandleGameOver);
      EventManager.Instance.RemoveHandler("Quit", HandleQuitLevel);
    }
}
