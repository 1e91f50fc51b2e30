using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps planets and mines filled in just outside the camera view and removes those left far
/// behind; points of interest are never culled, so the target planet survives however far away it
/// is.
/// </summary>
public class UniverseGenerator : MonoBehaviour 
{
	//--------Const----------
	
	private const float FLOAT_EPSILON = 0.01f; // since we are dealing with floating point numbers Vector2.x and cameraRight, bottom, etc may not be exactly equal even though they may appear to be.
	
	//------Attributes-------	

	[SerializeField] 
	private Planet planetPrefab; // Planet prefab
	[SerializeField] 
	private Mine minePrefab; // Mine prefab
	
	private int maxPlanetsSpawned = 55; // max planets to spawn space
	private int maxMinesSpawned = 15; // max mines to space in maze
	
	private float width; // camera width
	private float height; // camera height
	private float bufferWidth; // some buffer space so we don't spawn annimals on the edge
	private float bufferHeight;// some buffer space so we don't spawn annimals on the edge
	private float minPlanetSpawnDistance = 100; // min distance between 2 planets
	private float minMineSpawnDistance = 60; // min distance between 2 mines
	
	private List<Planet> planets = new List<Planet>(); // container to hold planet refences
	private List<Planet> planetsToRemove = new List<Planet>(); // container to hold planets that need to be removed
	private List<Planet> pointsOfInterest = new List<Planet>(); // placeholder for the level mission planet
	private List<Mine> mines = new List<Mine>(); //a list to hold the references to all the mines in the scene
	private List<Mine> minesToRemove = new List<Mine>();//a list used to hold the mines that need to be removed from the scene

	private bool generatePlanets = false; // flag whether we should be spawning planets
	private bool generateMines = false;
	
	//------Properties-------
	public List<Planet> PointsOfInterest
	{
		get { return pointsOfInterest; } 
	}
	
	public Level CurrentLevel
	{
		get {return LevelManager.Instance.CurrentLevel; }
	}
	
	public Planet TargetPlanet
	{
		// Only valid after GenerateTargetPlanet has run; until then the list is empty and indexing
		// it throws.
		get { return pointsOfInterest[0]; }
	}	
	//------Initialisation--------
	
	// Use this for initialization
	void Start () 
	{
		InitialiseProperties();
		
		SpawnPlanets(); // spawn evenly on the map 	
	}
	
	private void InitialiseProperties()
	{
		width = Camera.mainCamera.pixelWidth; 
		// Half a screen of margin on each side, so spawns land in a band from half a screen beyond
		// every edge up to the edge itself.
		bufferWidth = width/2; 
		height = Camera.mainCamera.pixelHeight;
		bufferHeight = height/2;
	}
	
	public void StartPlanetGeneration()
	{
		generatePlanets = true;		
	}
	
	public void StopPlanetGeneration()
	{
		generatePlanets = false;	
	}
	
	public void StartMineGeneration()
	{
		generateMines = true;
	}
	
	//---------Running--------
	void Update () 
	{
		if(generatePlanets)
		{
			// Update starts a new coroutine every frame while the flag is set, so several passes
			// can overlap; each pass re-reads planets.Count, which caps how many spawn attempts it
			// makes.
			StartCoroutine("GeneratePlanets"); // generate planets outside of culling 1 per frame
		}
		
		if(generateMines)
		{
			StartCoroutine("GenerateMines");
		}
	}
	
	//-------Engine Inters---------
	
	public void CleanUpPlanets()
	{
		// The generators are coroutines: the flag stops new passes and StopCoroutine the running ones.
		generatePlanets = false; // stop generating planets
		StopCoroutine("GeneratePlanets");
	
		// free up all planets
		for(int i = 0;i < planets.Count;i++)
		{
			Destroy(planets[i].gameObject); 
		}
		planets.Clear();
	}
	
	public void CleanUpMines()
	{
		generateMines = false;
		StopCoroutine("GenerateMines");
		
		for(int i = 0; i < mines.Count; i++)
		{
			Destroy(mines[i].gameObject);	
		}
		mines.Clear();
	}
	
	//---------Internals---------
	
	private bool PositionIsOnScreen(Vector3 pos)
	{
		Vector3 screenPosition = GameController.Instance.GameCamera.WorldToViewportPoint(pos);

		// Viewport coordinates run from 0 to 1 on screen; the epsilon widens that by 0.01 so a
		// point sitting exactly on an edge still counts as visible.
		if(screenPosition.x > -FLOAT_EPSILON && screenPosition.x < 1 + FLOAT_EPSILON && screenPosition.y > -FLOAT_EPSILON && screenPosition.y < 1 + FLOAT_EPSILON)
		{
			return true; // on screen	
		}
		
		return false;
	}
	
	// should spawn outside the cameras view given max limit
	private void SpawnPlanets()
	{
		Camera camera = GameController.Instance.GameCamera;
		// The viewport range extends by bufferWidth/width past each side. With bufferWidth set to
		// width/2 that gives -0.5 to 1.5, so a point lands within half a screen of the view; z is
		// the camera height, so the point reaches the ground plane.
		Vector3 pos = camera.ViewportToWorldPoint(new Vector3(UnityEngine.Random.Range(-(bufferWidth/width), 1 + bufferWidth/width), UnityEngine.Random.Range(-(bufferHeight/height), 1 + bufferHeight/height), camera.transform.position.y));
		pos.y = 0; // make sure it's on the same plane as everything else
		
		// An attempt that lands on screen, or too close to another object, is simply dropped and
		// not retried, so one call may spawn nothing.
		if(PositionIsOnScreen(pos))
		{
			return;	
		}
		
		foreach(Planet planet in planets)
		{
			// Spacing grows with the existing planet's diameter; the new planet's own size is not
			// counted.
			if(Vector3.Distance(planet.gameObject.transform.position, pos) < minPlanetSpawnDistance + planet.Diameter)
			{
				return;	
			}
		}
		
		foreach(Mine mine in mines)
		{
			if(Vector3.Distance(mine.gameObject.transform.position, pos) < minMineSpawnDistance + mine.Diameter)
			{
				return;	
			}	
		}
		
		float rand = UnityEngine.Random.value; 
		// do rand check
		Planet planetInstantiated = null;
		// Extra planet types are rolled with the level's SpawnProbability; a level with no extra
		// types always falls through to the common types.
		if(rand <= CurrentLevel.SpawnProbability && CurrentLevel.ExtraPlanetTypes.Length != 0)
		{ 
            // spawn extra planets up here
				if(LevelManager.Instance.IsLastLevel)
				{
					// The final level draws only from the slice that starts at ExtraPlanetsIndex
					// and is NumberOfPlanets long. Range's int upper bound is exclusive, so the
					// slice must fit inside ExtraPlanetTypes.
					planetInstantiated = (Planet)Instantiate(CurrentLevel.ExtraPlanetTypes[UnityEngine.Random.Range(((FinalLevel)CurrentLevel).ExtraPlanetsIndex, ((FinalLevel)CurrentLevel).ExtraPlanetsIndex + ((FinalLevel)CurrentLevel).NumberOfPlanets)]);
				}
				else
				{
					planetInstantiated = (Planet)Instantiate(CurrentLevel.ExtraPlanetTypes[UnityEngine.Random.Range(0, CurrentLevel.ExtraPlanetTypes.Length)]);
				}
		}
		else if (CurrentLevel.CommonPlanetTypes.Length != 0)
		{ // spawn all common planets								
            planetInstantiated = (Planet)Instantiate(CurrentLevel.CommonPlanetTypes[UnityEngine.Random.Range(0, CurrentLevel.CommonPlanetTypes.Length)]);
		}
		// Both type arrays can be empty, which leaves nothing to place.
		if(planetInstantiated == null)
		{
			return;
		}
		planetInstantiated.transform.parent = transform;
		planetInstantiated.transform.localPosition = pos;
		 
		planets.Add(planetInstantiated);
	}
	
	private void SpawnMines()
	{
		Camera camera = GameController.Instance.GameCamera;
		Vector3 pos = camera.ViewportToWorldPoint(new Vector3(UnityEngine.Random.Range(-(bufferWidth/width), 1 + bufferWidth/width), UnityEngine.Random.Range(-(bufferHeight/height), 1 + bufferHeight/height), camera.transform.position.y));
		// Mines sit at y = 5, above the planet plane at y = 0.
		pos.y = 5; // make sure it's on the same plane as everything else
		
		if(PositionIsOnScreen(pos))
		{
			return;	
		}
		
		foreach(Planet planet in planets)
		{
			if(Vector3.Distance(planet.gameObject.transform.position, pos) < minMineSpawnDistance + planet.Diameter)
			{
				return;	
			}
		}
		
		foreach(Mine mine in mines)
		{
			if(Vector3.Distance(mine.gameObject.transform.position, pos) < minMineSpawnDistance + mine.Diameter)
			{
				return;	
			}	
		}
		
		Mine newMine = (Mine)Instantiate(minePrefab);
		newMine.transform.parent = transform;
		newMine.transform.localPosition = pos;

		mines.Add(newMine);
	}
	
	IEnumerator GenerateMines()
	{
		if(CurrentLevel.SpawnMines)
		{
			// Starting from the current count means only the missing mines are attempted. A failed
			// attempt still uses up an iteration, so the list can stay below the maximum.
			for(int i = mines.Count; i < maxMinesSpawned; ++i)
			{
				SpawnMines();
				yield return new WaitForEndOfFrame();
			}
		}
		for(int i = 0; i < mines.Count; ++i)
		{
			GameObject go = mines[i].gameObject;
			
			// A mine is culled once it is more than a buffer beyond any screen edge: the buffer is in
			// pixels, so it is taken as a share of the viewport, as where mines are spawned.
			if(go.transform.position.x < GameController.Instance.GameCamera.ViewportToWorldPoint(new Vector3(-(bufferWidth/width), 0.5f, GameController.Instance.GameCamera.transform.position.y)).x || go.transform.position.x >
			   GameController.Instance.GameCamera.ViewportToWorldPoint(new Vector3(1 + bufferWidth/width, 0.5f, GameController.Instance.GameCamera.transform.position.y)).x ||
			   go.transform.position.z > GameController.Instance.GameCamera.ViewportToWorldPoint(new Vector3(0.5f, 1 + bufferHeight/height, GameController.Instance.GameCamera.transform.position.y)).z ||
			   go.transform.position.z < GameController.Instance.GameCamera.ViewportToWorldPoint(new Vector3(0.5f, -(bufferHeight/height), GameController.Instance.GameCamera.transform.position.y)).z)
			{
				minesToRemove.Add(mines[i]);
				// Waiting a frame per match spreads culling across frames, but the camera can move
				// between checks. Removal is deferred to the end so the list isn't changed while
				// it is being iterated.
				yield return new WaitForEndOfFrame();
			}
		}
		if(minesToRemove.Count > 0)
		{
			for(int i = 0; i < minesToRemove.Count;++i)
			{
				RemoveMine(minesToRemove[i],true);
			}
			minesToRemove.Clear();
		}
	}
	// use coroutine to shuffle update cycles
	IEnumerator GeneratePlanets()
	{
		for(int i = planets.Count; i < maxPlanetsSpawned; ++i)
		{
			SpawnPlanets(); 
			yield return new WaitForEndOfFrame(); // try not to stall the app
        }

		for(int i = 0; i < planets.Count; ++i)
		{	
			GameObject go = planets[i].gameObject;
			
			if(go.transform.position.x < GameController.Instance.GameCamera.ViewportToWorldPoint(new Vector3(-(bufferWidth/width), 0.5f, GameController.Instance.GameCamera.transform.position.y)).x || go.transform.position.x >
			   GameController.Instance.GameCamera.ViewportToWorldPoint(new Vector3(1 + bufferWidth/width, 0.5f, GameController.Instance.GameCamera.transform.position.y)).x ||
			   go.transform.position.z > GameController.Instance.GameCamera.ViewportToWorldPoint(new Vector3(0.5f, 1 + bufferHeight/height, GameController.Instance.GameCamera.transform.position.y)).z ||
			   go.transform.position.z < GameController.Instance.GameCamera.ViewportToWorldPoint(new Vector3(0.5f, -(bufferHeight/height), GameController.Instance.GameCamera.transform.position.y)).z)
			{ 
				// Points of interest are never culled. The frame wait below still happens for
				// them.
				if(!planets[i].isPOI)
				{
					planetsToRemove.Add(planets[i]);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		if(planetsToRemove.Count > 0)
		{
			for(int i = 0; i < planetsToRemove.Count;++i)
			{
				RemovePlanet(planetsToRemove[i]);
			}
			planetsToRemove.Clear();
		}
	}
	
	public void GenerateStartingPlanet()
	{
		// The starting planet sits at the world origin and is always a common type, so
		// CommonPlanetTypes must not be empty.
		Vector3 pos = Vector3.zero;
		//spawn planet
		Planet planetInstantiated = (Planet)Instantiate(CurrentLevel.CommonPlanetTypes[UnityEngine.Random.Range(0, CurrentLevel.CommonPlanetTypes.Length)], pos, Quaternion.identity);
		
		// Tagged with the base tag so other code can find the starting planet by name or tag.
		planetInstantiated.gameObject.name = Settings.kBaseTag;
		planetInstantiated.gameObject.tag = Settings.kBaseTag;
		planetInstantiated.transform.parent = transform;
		planets.Add(planetInstantiated);
		
		GameController.Instance.StartingPlanet = planetInstantiated;
	}
	
	public void GenerateTargetPlanet()
	{
		//get random direction
		float randAngle = UnityEngine.Random.Range(0.0f, 360.0f);
		// Mathf.Cos and Mathf.Sin take radians, so the 0 to 360 value still yields a uniformly
		// random direction on the x-z plane. The result is a unit vector, so the offset length
		// equals TargetDistance.
		Vector3 direction = new Vector3(Mathf.Cos(randAngle), 0, Mathf.Sin(randAngle)); 
		// translate the level's target distance in that direction
		Vector3 targetOffSet = direction * CurrentLevel.TargetDistance;			
		//get the player's position
		Vector3 spawnPosition = GameController.Instance.Hero.transform.position + targetOffSet;
		//spawn planet at that position
		TargetPlanet target = (TargetPlanet)Instantiate(LevelManager.Instance.CurrentLevel.MissionViewPlanet.GetComponent<TargetPlanet>(), spawnPosition, Quaternion.identity);
		// The layer is set per child because setting it on the parent does not change its
		// children.
		target.gameObject.layer = LayerMask.NameToLayer("Planets");
		foreach(Transform child in target.transform)
		{
			child.gameObject.layer = LayerMask.NameToLayer("Planets");	
			if(LevelManager.Instance.IsTutorial)
			{
				// In the tutorial the target's child objects are hidden; only the root stays
				// visible.
				child.gameObject.SetActive(false);
			}
		}
		target.gameObject.tag = Settings.kAnimalTag;
		target.gameObject.name = Settings.kAnimalTag;
		// The POI flag keeps the culling pass from removing the target planet.
		target.isPOI = true;
		planets.Add(target);
		// Inserted at index 0 so TargetPlanet always returns the most recent target.
		pointsOfInterest.Insert(0,target);
		target.transform.parent = transform;
	}
	
	public void AddMine(Mine mineToAdd)
	{
		mines.Add (mineToAdd);	
	}
	
	public void RemovePlanet(Planet planetToRemove)
	{
		// As with mines, a planet already destroyed (by CleanUpPlanets) is skipped.
		if(planetToRemove)
		{
			planets.Remove(planetToRemove);
			Destroy(planetToRemove.gameObject);
		}
	}
	
	public void RemoveMine(Mine mineToRemove, bool destroyImmediately)
	{
		// Unity's bool conversion also treats an already-destroyed mine as false, so it is
		// skipped.
		if(mineToRemove)
		{
			mines.Remove(mineToRemove);
			// When false, the mine only leaves the list and the caller keeps ownership of its
			// GameObject.
			if(destroyImmediately)
			{
				Destroy(mineToRemove.gameObject);
			}
		}
	}
	
	public bool AreMinesLeft()
	{
		// True while the mine count is below the cap, meaning more mines can still be spawned.
		if(mines.Count < maxMinesSpawned)
		{
			return true;
		}
		return false;
	}
}
