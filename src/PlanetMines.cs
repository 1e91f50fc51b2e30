/*
 * A planet that spawns a ring of mines around itself and reports when every mine it spawned has
 * been picked up.
 */
using UnityEngine;

public class PlanetMines : Planet{
	[SerializeField] private Mine minePrefab;
	private float radius;
	private int totalMines;
	private int collectedMines;
	private bool destroyed;


	protected override void Start()
	{
		base.Start();
		// radius keeps half of Diameter; the Radius property is set by SetRadius.
		radius = Diameter/2;
		SpawnMinesPattern();
	}

	protected override void SetRadius(){
		Radius = cachedPackedSprite.width *0.45f;
	}

	public void SpawnMinesPattern()
	{
		if(GameController.Instance.Universe.AreMinesLeft())
		{
			float angle = 0;
			// The loop runs while q is below 2π − 1, about 5.28, so it places six mines at angles
			// of 0 to 5 radians. They sit 2.7 times radius from the centre on the XZ plane.
			for(int q=0; q< 2*Mathf.PI - 1; q++){ 
				angle = q;
				Vector3 minePos = Vector3.zero;
				minePos.x = transform.position.x + 2.7f * radius * Mathf.Cos(angle );
				minePos.z = transform.position.z + 2.7f * radius * Mathf.Sin(angle );
				Mine mineObject = (Mine)Instantiate(minePrefab);
				mineObject.transform.parent = GameController.Instance.Universe.transform;
				mineObject.transform.position = minePos;
				mineObject.OnPickup += CollectMine;
				GameController.Instance.Universe.AddMine(mineObject);
				totalMines++;
			}
		}
	}

	private void CollectMine()
	{
		collectedMines++;
		
		if(collectedMines==totalMines)
		{
			// Unity's overloaded equality reports a destroyed component as null, so the
			// planet-related event is skipped once the planet is gone.
			if(this==null)
			{
				destroyed = true;
			}
			EventManager.Instance.Enqueue("MineGroupCollected");
			if(!destroyed){
				EventManager.Instance.Enqueue("MineGroupWithPlanet");
			}
		}
	}
}
