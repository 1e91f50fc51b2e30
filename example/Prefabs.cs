// Stands in for the game's prefabs (hero, hook, rockets, boss rocket, planets of each type, mine, comet, explosion, target planet and views): templates with blank sprites.
using UnityEngine;
using static Placeholders;

/// <summary>
/// Builds game object templates, each made through Host.CreatePrefab, that stand in for the game's
/// prefabs. Moving bodies go through Body for the rigidbody and capsule, and Steered adds mass and
/// steering to rockets. Planets all go through Planet&lt;T&gt;, which sets the tag, the layer
/// "Planets", a sized sprite and the given fields. Components are linked by name with Set, and Fill
/// then sets every reference that is still null. Some methods change a sprite placeholder that Fill
/// created, so they must run after Fill. Each call makes a new template, so templates are never
/// shared between calls.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// LayerMask.NameToLayer returns -1 for a layer name that is not defined.
	/// </summary>
	public static int Layer(string name)
	{
		return LayerMask.NameToLayer(name);
	}

	/// <summary>
	/// Every rocket and the hero get their physics body here.
	/// </summary>
	static GameObject Body(string name, string tag, string layer, float radius)
	{
		GameObject go = Host.CreatePrefab(name);
		go.tag = tag;
		go.layer = Layer(layer);
		Rigidbody rb = go.AddComponent<Rigidbody>();
		// The frozen Y position keeps the body on the XZ plane where play happens, and the frozen
		// rotation stops the physics engine from turning it.
		rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
		CapsuleCollider c = go.AddComponent<CapsuleCollider>();
		c.radius = radius;
		// The capsule is four times as long as its radius: a radius of 3 gives a height of 12.
		c.height = radius * 4;
		// Direction 2 lays the capsule along the z axis.
		c.direction = 2;
		return go;
	}

	/// <summary>A steered body as big as its collider; its mass sets how sharply it turns (a rocket of 0.125 as sharply as the hero, whose pull is 8 times its top speed).</summary>
	static void Steered(GameObject go, float radius, float mass)
	{
		go.GetComponent<Rigidbody>().mass = mass;
		go.AddComponent<AutonomousVehicle>().Set("radius", radius);
	}

	public static Astro Hero()
	{
		// The hero, with a radius of 3, sits on the Default layer and gets a plain Vehicle rather
		// than the AutonomousVehicle of the rockets.
		GameObject go = Body("Astro", "Astro", "Default", 3);
		go.AddComponent<Vehicle>().Set("radius", 3f);
		PackedSprite sprite = Sprite("AstroSprite", go.transform, 10, 14);
		// The sprite's own renderer is linked, and each hero gets a new hook template.
		go.AddComponent<Astro>().Set("astroSprite", sprite, "astroSpriteRender", sprite.renderer, "hookPrefab", Hook());
		return Fill(go).GetComponent<Astro>();
	}

	public static Hook Hook()
	{
		GameObject go = Host.CreatePrefab("Hook");
		// The line renderer sits on a child object named Line.
		Hook hook = go.AddComponent<Hook>().Set("lineRenderer", Add<LineRenderer>("Line", go.transform));
		// Look adds a renderer before Fill runs.
		Fill(Look(go));
		return hook;
	}

	public static Pursuer Rocket()
	{
		// The rocket is built with radius 2.5 and mass 0.125 on the Rocket layer.
		GameObject go = Body("Rocket", "Rocket", "Rocket", 2.5f);
		Steered(go, 2.5f, 0.125f);
		go.AddComponent<PursuerAI>();
		Sprite("RocketSprite", go.transform, 6, 12);
		// The trail colours are six values from 0 to 300 in steps of 60, and the broken-ice sound
		// array holds a single blank clip.
		go.AddComponent<Pursuer>().Set("trailColors", new int[] { 0, 60, 120, 180, 240, 300 }, "rocketBrokenIceSound", new AudioClip[] { Clip("IceBroken") });
		return Fill(go).GetComponent<Pursuer>();
	}

	public static GameObject BossRocket()
	{
		// The boss shares the Rocket layer but has a radius of 6 and a mass of 1.
		GameObject go = Body("BossRocket", "BossRocket", "Rocket", 6);
		Steered(go, 6, 1);
		go.AddComponent<PursuerAI>();
		Sprite("BossSprite", go.transform, 16, 30);
		// The shield is a tagged child with its own sphere collider and a 40 by 40 sprite, both
		// linked to the Shield component with three tint colours.
		GameObject shieldGo = Child("Shield", go.transform);
		shieldGo.tag = "Shield";
		SphereCollider shieldCollider = shieldGo.AddComponent<SphereCollider>();
		PackedSprite shieldSprite = shieldGo.AddComponent<PackedSprite>();
		shieldSprite.SetSize(40, 40);
		Shield shield = shieldGo.AddComponent<Shield>().Set("shieldSprite", shieldSprite, "cachedCollider", shieldCollider,
			"tintColors", new Color[] { Color.cyan, Color.yellow, Color.red });
		// Three trail renderers, left, middle and right, are made as children and passed as a
		// list.
		go.AddComponent<BossRocket>().Set("shield", shield, "hookPrefab", Hook(), "trails", new System.Collections.Generic.List<TrailRenderer> {
			Add<TrailRenderer>("TrailLeft", go.transform), Add<TrailRenderer>("TrailMiddle", go.transform), Add<TrailRenderer>("TrailRight", go.transform) });
		// This method returns the object itself, so callers take the BossRocket component from it.
		return Fill(go);
	}

	public static Mine Mine()
	{
		GameObject go = Host.CreatePrefab("Mine");
		go.tag = "Mine";
		// Mines use the Pickups layer and a trigger collider, so they report overlaps instead of
		// blocking.
		go.layer = Layer("Pickups");
		go.AddComponent<SphereCollider>().isTrigger = true;
		// The radius of 3 matches the 6 by 6 sprite.
		go.GetComponent<SphereCollider>().radius = 3;
		go.AddComponent<PackedSprite>().SetSize(6, 6);
		// The explosion is a 30 by 30 child sprite, and timeoutToDud is set to 3 seconds.
		go.AddComponent<Mine>().Set("explosion", Sprite("Explosion", go.transform, 30, 30), "timeoutToDud", 3f);
		return Fill(Look(go)).GetComponent<Mine>();
	}

	public static UniverseGenerator Universe()
	{
		GameObject go = Host.CreatePrefab("Universe");
		// The universe gets its own mine template, separate from the one MinesPlanet builds.
		go.AddComponent<UniverseGenerator>().Set("minePrefab", Mine());
		return Fill(go).GetComponent<UniverseGenerator>();
	}

	public static Comet Comet()
	{
		GameObject go = Host.CreatePrefab("Comet");
		go.AddComponent<PackedSprite>().SetSize(8, 8);
		go.AddComponent<Comet>().Set("trail", Add<TrailRenderer>("Trail", go.transform));
		return Fill(Look(go)).GetComponent<Comet>();
	}

	public static CloudsExplosion Explosion()
	{
		GameObject go = Host.CreatePrefab("Explosion");
		go.AddComponent<ParticleSystem>();
		// Only a renderer, a particle system and CloudsExplosion are added. Fill is not called, so
		// its references stay as they are.
		return Look(go).AddComponent<CloudsExplosion>();
	}

	public static TargetAnimalView TargetView()
	{
		GameObject go = Host.CreatePrefab("TargetAnimalView");
		go.AddComponent<TargetAnimalView>();
		return Fill(go).GetComponent<TargetAnimalView>();
	}

	public static GameObject Animal()
	{
		// A plain object with a sprite and no game script, used as the animal of every level.
		GameObject go = Look(Host.CreatePrefab("Animal"));
		go.AddComponent<PackedSprite>().SetSize(8, 8);
		return go;
	}

	/// <summary>A planet template of the given type: sprite, sphere collider (the code sizes it from the sprite), tag, layer "Planets".</summary>
	public static T Planet<T>(string name, string tag, float size, params object[] fields) where T : Planet
	{
		// Each planet type gets its own template object.
		GameObject go = Host.CreatePrefab(name);
		go.tag = tag;
		go.layer = Layer("Planets");
		go.AddComponent<SphereCollider>();
		go.AddComponent<PackedSprite>().SetSize(size, size);
		// Look runs before the planet component is added, so the renderer exists first.
		T planet = Look(go).AddComponent<T>();
		// Fields are set before Fill, and Fill only fills nulls, so these values stay.
		planet.Set(fields);
		Fill(go);
		return planet;
	}

	public static Planet Crumbling()
	{
		// The crumbling planet sets isCrumbable and a crumble time of 2 seconds.
		return Planet<Planet>("CrumblePlanet", "GamePlanet", 28, "isCrumbable", true, "crumbleTime", 2f);
	}

	/// <summary>Gives the sprite placeholder in the named field a size (waves grow from it).</summary>
	static T Size<T>(T owner, string field, float size) where T : Component
	{
		((PackedSprite)Get(owner, field)).SetSize(size, size);
		return owner;
	}

	public static PlanetAttract Pulsar()
	{
		// attractionGlow is a sprite placeholder made by Fill inside Planet<T>, so Size can only
		// run afterwards. Get casts the field to PackedSprite and throws if it holds anything
		// else.
		return Size(Planet<PlanetAttract>("Pulsar", "AttractionPlanet", 30), "attractionGlow", 40);
	}

	public static PlanetExplosive Sun()
	{
		// Sun and ice follow the same pattern with their own glow fields, with sizes 60 and 40.
		return Size(Planet<PlanetExplosive>("Sun", "FirePlanet", 30), "explosionGlow", 60);
	}

	public static PlanetIce Ice()
	{
		return Size(Planet<PlanetIce>("IcePlanet", "IcePlanet", 30), "iceGlow", 40);
	}

	public static PlanetGhost Ghost(int colourId, Color colour)
	{
		// Each ghost gets its own blast template.
		GameObject blast = Host.CreatePrefab("DeadlyExplosion");
		SphereCollider blastCollider = blast.AddComponent<SphereCollider>();
		blastCollider.isTrigger = true;
		// The trigger radius of 10 matches the 20 by 20 sprite.
		blastCollider.radius = 10;
		PackedSprite blastSprite = blast.AddComponent<PackedSprite>();
		blastSprite.SetSize(20, 20);
		Look(blast).AddComponent<ScaleSprite>().Set("spriteAsset", blastSprite);
		// The blast is tinted with the same colour as its planet.
		blast.AddComponent<DeadlyExplosion>().Set("spriteColor", colour);
		Fill(blast);
		// The finished blast object is passed to the planet as deadlyExplosion.
		return Planet<PlanetGhost>("GhostPlanet" + colourId, "GhostPlanet", 28, "colourID", colourId, "planetColor", colour, "deadlyExplosion", blast);
	}

	public static PlanetDebris DebrisPlanet()
	{
		// A single debris piece template, a trigger tagged Debris, placed as the only entry of the
		// planet's debrisPrefab array.
		GameObject go = Host.CreatePrefab("Debris");
		go.tag = "Debris";
		go.AddComponent<SphereCollider>().isTrigger = true;
		go.AddComponent<PackedSprite>().SetSize(6, 6);
		Debris debris = Look(go).AddComponent<Debris>().Set("cachedPackedSprite", go.GetComponent<PackedSprite>());
		return Planet<PlanetDebris>("DebrisPlanet", "PlanetDebris", 30, "debrisPrefab", new Debris[] { debris });
	}

	public static PlanetMines MinesPlanet()
	{
		return Planet<PlanetMines>("MinesPlanet", "GamePlanet", 30, "minePrefab", Mine());
	}

	public static PlanetCredits CreditsPlanet()
	{
		PlanetCredits planet = Planet<PlanetCredits>("CreditsPlanet", "GamePlanet", 30);
		// The title field holds a SpriteText that Fill made inside Planet<T>, and a 20 by 6 box
		// sprite is placed under it.
		Sprite("TitleBox", ((SpriteText)Get(planet, "title")).transform, 20, 6);
		return planet;
	}

	/// <summary>The planet that holds the level's animal: reaching it (trigger) finishes the level.</summary>
	public static TargetPlanet Target()
	{
		TargetPlanet target = Planet<TargetPlanet>("TargetPlanet", "GamePlanet", 40);
		// The collider is made a trigger only after Planet<T> returns, so reaching the planet
		// reports an overlap instead of a collision.
		target.GetComponent<SphereCollider>().isTrigger = true;
		return target;
	}
}
