/*
 * Plays the level-complete celebration. It spawns the current level's animal and a heart under
 * this object, then, outside the tutorial, bursts a particle effect, grows the heart and runs
 * handlers that mask the background, clear the level's actors, reveal the animal with a localised
 * caption and finally load the next level. The steps are linked through begin and complete events:
 * explodeAnimal's completion starts heartT, and heartT's begin starts displayAssets.
 */
using System;

using UnityEngine;

public class TargetAnimalView : MonoBehaviour
{
	[SerializeField]
	private SpriteText messageText;
	
	[SerializeField]
	private GameObject heartPrefab;
	
	[SerializeField]
	private ScaleSprite messageScale;
	
	[SerializeField]
	private PackedSprite textBox;
	
	[SerializeField]
	private ParticleSystem animalExplosion;
	
	private GameObject animal;
	private GameObject heart;
	
	private float cachedBoxSize = 1f;

	void Start()
	{
		InitObjects();
		
		if (!MonoSingleton<LevelManager>.Instance.IsTutorial)
		{
			HeartTransitionsView();
		}
	}
	
	private void InitObjects()
	{
		// The box width is read before any scaling, so later box scaling is relative to the box's
		// width as placed. The caption key is built from the level index, so index 3 gives
		// level3_AnimalCollected.
		cachedBoxSize = textBox.width;
		textBox.renderer.enabled = false;
		messageText.renderer.enabled = false;
		
		messageText.Text = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("level" + MonoSingleton<LevelManager>.Instance.CurrentLevelIndex + 
			"_AnimalCollected").ToUpper();
			
		heart = (GameObject)UnityEngine.Object.Instantiate(heartPrefab, new Vector3(0, -.9f, 0), Quaternion.identity);
		heart.transform.parent = transform;
		// Places the animal at (0, -4, 0), hidden, with a ScaleSprite factor of 2 on both axes.
		InitIcon(2);
	}
	
	private void HeartTransitionsView()
	{
	
		Transition textIn = Transition.T(iTween.ScaleFrom, messageText.gameObject, iTween.Hash("scale", new Vector3(1.2f,1.2f,1.2f), "time", 0.3f,
			"ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		textIn.TransitionBegan += () => {
			messageText.renderer.enabled = true;
		};
		
		Transition textBoxIn = Transition.T(iTween.ScaleFrom, textBox.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f,
			"ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		textBoxIn.TransitionBegan += () => {
			// The box width follows the caption: a 300-wide text over a 200-wide box gives 300 /
			// 200 + 0.15 = 1.65.
			messageScale.XScalingFactor = ((messageText.TotalWidth / cachedBoxSize) + 0.15f);
			textBox.renderer.enabled = true;
		};
		
		Transition heartT = Transition.T(iTween.ScaleTo, heart, iTween.Hash("scale", new Vector3(8.2f,8.2f,8.2f), "time", 2.0f,
			"ignoretimescale", true, "easetype", iTween.EaseType.easeInOutExpo));
			
		Transition animalAppear = Transition.T(iTween.ScaleFrom, animal, iTween.Hash("scale", Vector3.zero, "time", 1f,
			"ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		animalAppear.TransitionBegan += () => {
			animal.renderer.enabled = true;
		};
		
		Transition objectsWait = Transition.W(1f);
		
		Transition timeToLoadLevel = Transition.W(.5f);
		timeToLoadLevel.TransitionComplete += () =>
		{
			MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(0, .25f);
			MonoSingleton<GameController>.Instance.LoadNextLevel();
		};
		
		Transition fade = Transition.W(3);
		fade.TransitionComplete += () =>
		{
			MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(1, .5f);
		};
		
		Transition unMask = Transition.W(.85f);
		unMask.TransitionComplete += () =>
		{
			// unMask's completion detaches the hero and removes the level's actors before the
			// background is unmasked.
			MonoSingleton<GameController>.Instance.Hero.DetachFromPlanet();
			MonoSingleton<GameController>.Instance.DestroyActors();
			
			MonoSingleton<ViewManager>.Instance.UnmaskBackground(0.75f);
		};
		
		objectsWait.TransitionComplete += () =>
		{
			MonoSingleton<ViewManager>.Instance.MaskBackground(0.8f, 0.75f);
			MonoSingleton<ViewManager>.Instance.MainView.Hide();
		};
		
		// displayAssets receives objectsWait, unMask, the animal, box and text reveals, fade and
		// timeToLoadLevel, in that order. The last one's completion lowers the solid background
		// alpha and loads the next level.
		Transition displayAssets = Transition.S(objectsWait, unMask, 
			animalAppear, textBoxIn, textIn, fade, timeToLoadLevel);
		
		// displayAssets is started from heartT's begin handler, so it is not held back until the
		// heart's 2 s scale-up completes.
		heartT.TransitionBegan += () => {
			displayAssets.BeginTransition();
		};
		
		Transition explodeAnimal = Transition.W(0.5f);
		explodeAnimal.TransitionBegan += () =>
		{
			// The explosion is spawned at (0, -1 * 10, 0), which is (0, -10, 0), and played.
			ParticleSystem ps = 
				(ParticleSystem) UnityEngine.Object.Instantiate(animalExplosion, new Vector3(0, -1f * 10, 0), Quaternion.identity);
				
			ps.Play();
		};
		
		explodeAnimal.TransitionComplete += () =>
		{
			heartT.BeginTransition();
			
		};
	
		explodeAnimal.BeginTransition();
	}
	
	private void InitIcon(float scalingFactor)
	{
		animal = (GameObject) UnityEngine.Object.Instantiate(MonoSingleton<LevelManager>.Instance.CurrentLevel.Animal, 
			new Vector3(0, -4, 0), Quaternion.identity);
		animal.transform.parent = transform;
		animal.renderer.enabled = false;
		
		ScaleSprite scalingObject = animal.AddComponent<ScaleSprite>();
		scalingObject.XScalingFactor = scalingObject.YScalingFactor = scalingFactor;
		scalingObject.SpriteAsset = animal.GetComponent<PackedSprite>();
	}
}
