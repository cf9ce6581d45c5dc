using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The actor's physics, the player's tricks, flame, mounts and damage, and the stunts they score.</summary>
public class GameplayTests
{
	/// <summary>
	/// Seconds per frame: 50 frames make one second, and every duration and speed checked below is
	/// counted in these steps.
	/// </summary>
	const float Step = 0.02f;

	/// <summary>
	/// Category and model category get the same name, because stunt descriptors and the events
	/// below match players by category.
	/// </summary>
	static Player PlayerPrefab<TActor>(string category) where TActor : Actor
	{
		GameObject go = Engine.CreatePrefab(category);
		go.AddComponent<TActor>();
		Player player = go.AddComponent<Player>();
		player.category = category;
		player.modelCategory = category;
		return player;
	}

	static Player Spawn(Player prefab, float x, float y)
	{
		return PlayerManager.SpawnPlayer(prefab, PlayerManager.PlayerType.Human_Local, new Vector3(x, y, 0), Quaternion.identity);
	}

	/// <summary>The stunt manager with its stunts, and what it needs: a save game, the rank and a current mission.</summary>
	static StuntManager Stunts(List<string> scored, params Stunt[] stunts)
	{
		// A fresh data folder for each manager, so no save game carries over from an earlier test.
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "gameplay-" + Guid.NewGuid().ToString("N"));
		// Its Start joins the online manager, which these tests leave out.
		new GameObject("SaveGameManager").AddComponent<SaveGameManager>().enabled = false;
		new GameObject("RankManager").AddComponent<RankManager>();
		Mission.Instance = Engine.CreatePrefab("mission").AddComponent<Mission_Singleplayer>();
		GameObject go = new GameObject("StuntManager");
		// Awake runs only when the object is activated, so the stunts are already set when the
		// manager first sees them.
		go.SetActive(false);
		StuntManager manager = go.AddComponent<StuntManager>();
		manager.stunts = stunts;
		go.SetActive(true);
		// Records each score as "description points", plus " ignited" when the flame was lit, to
		// compare as plain strings.
		manager.PointsAdded += (points, combo, description, ignited) => scored.Add(description + " " + points + (ignited ? " ignited" : ""));
		return manager;
	}

	static T StuntPrefab<T>() where T : Stunt
	{
		return Engine.CreatePrefab(typeof(T).Name).AddComponent<T>();
	}

	[Fact]
	public void ActorFallsCappedLandsOnTheSlopeAndJumpsOff()
	{
		// The slope runs from (-100, 50) to (100, -50), which is y = -0.5x, falling 1 in 2.
		World.Reset();
		World.Managers();
		World.Load(World.Entry("start", World.Chunk("start", new[] { new Vector2(-100, 50), new Vector2(100, -50) })));
		Physics2D.gravity = new Vector2(0, -10);
		Actor actor = new GameObject("actor").AddComponent<Actor>();
		actor.basePhysics.maxSpeed = 15;
		actor.basePhysics.gravityScale = 2;
		actor.transform.position = new Vector3(0, 30, 0);
		List<Actor.ContactInfo> landings = new List<Actor.ContactInfo>();
		int leftGround = 0;
		actor.ActorLanded += (a, contact) => landings.Add(contact);
		actor.ActorLeftGround += a => leftGround++;

		// Gravity 10 times scale 2 over one step; then the speed cap.
		Engine.Frame(Step);
		// -10 * 2 * 0.02 = -0.4.
		Assert.Equal(-0.4f, actor.Velocity.y, 4);
		// Free fall would reach 20.4 after these 51 steps; maxSpeed holds it at 15.
		Engine.RunFrames(50, Step);
		Assert.False(actor.OnGround);
		Assert.Equal(15f, actor.Velocity.magnitude, 3);

		// On the slope falling 1 in 2: its normal, standing 0.5 above it, moving along it and turned to it.
		Engine.RunFrames(100, Step);
		Actor.ContactInfo landing = Assert.Single(landings);
		// (0.5, 1) is perpendicular to the slope's direction (2, -1); normalised, about (0.447,
		// 0.894).
		Vector2 normal = new Vector2(0.5f, 1).normalized;
		Assert.Equal(normal.x, landing.normal.x, 3);
		Assert.Equal(normal.y, landing.normal.y, 3);
		Assert.True(actor.OnGround);
		Vector3 position = actor.transform.position;
		Assert.Equal(-0.5f * position.x + 0.5f, position.y, 2);
		// Zero along the normal: the speed has been turned to run along the slope.
		Assert.Equal(0f, Vector2.Dot(actor.Velocity, normal), 3);
		// atan(-0.5) is -26.57 degrees; the actor's right axis lies along the slope.
		Assert.Equal(-26.57f, Vector2.SignedAngle(Vector2.right, actor.transform.right), 1);

		// Suction holds it to the ground, but not on the step it jumps.
		actor.CurrentGroundSuction = 1000;
		// With suction this high, one more step keeps it grounded.
		Engine.Frame(Step);
		Assert.True(actor.OnGround);
		// The impulse lifts it off in the same step despite the suction; ActorLeftGround fires
		// once, for the jump only.
		actor.ApplyJumpImpulse(new Vector2(0, 30));
		Engine.Frame(Step);
		Assert.False(actor.OnGround);
		Assert.Equal(1, leftGround);
		World.AssertNoErrors();
	}

	/// <summary>
	/// A trick succeeds only if it finished before the landing and that landing was clean; only
	/// successes score.
	/// </summary>
	[Fact]
	public void TricksScoreByDirectionOnlyWhenFinishedBeforeACleanLanding()
	{
		World.Reset();
		World.Managers();
		Physics2D.gravity = new Vector2(0, -50);
		Stunt_Trick trick = StuntPrefab<Stunt_Trick>();
		// Each score is doubled: 100 becomes 200 and 50 becomes 100.
		trick.scoreMultiplier = 2;
		// Left matches the skier's Left|Right entry; Up falls through to the entry with no
		// category or directions.
		trick.trickDescriptors = new[]
		{
			new Stunt_Trick.TrickDescriptor { playerCategory = "skier", directions = Player.TrickDirectionMask.Left | Player.TrickDirectionMask.Right, description = "Side!", score = 100 },
			new Stunt_Trick.TrickDescriptor { description = "Trick!", score = 50 },
		};
		List<string> scored = new List<string>();
		Stunts(scored, trick);
		List<string> finished = new List<string>();
		Player.TrickFinished += (p, t, success) => finished.Add(t.direction + " " + success);
		Player prefab = PlayerPrefab<Actor>("skier");
		// A trick lasts 0.3 s and tricks start 0.4 s apart, so each ends before the next begins.
		prefab.trickSettings.duration = 0.3f;
		Player player = Spawn(prefab, 0, 10.5f);

		// Each jump: up in the air, the tricks 0.4 s apart, turned so far, and the landing 0.63 s after take-off.
		void Jump(float turn, params Player.TrickDirection[] tricks)
		{
			// Each jump starts again from the same height.
			player.transform.position = new Vector3(0, 10.5f, 0);
			Engine.Frame(Step);
			foreach (Player.TrickDirection direction in tricks)
			{
				player.StartTrick(direction);
				Engine.RunFrames(20, Step);
			}
			// Set just before landing; at 180 degrees the landing is upside down and not clean.
			player.transform.rotation = Quaternion.AngleAxis(turn, Vector3.forward);
			Engine.RunFrames(60, Step);
		}

		Jump(0, Player.TrickDirection.Left);
		Jump(0, Player.TrickDirection.Up);
		// Down starts 0.42 s in and runs to 0.72 s, past the 0.63 s landing, so neither trick of
		// this jump succeeds.
		Jump(0, Player.TrickDirection.Left, Player.TrickDirection.Down);
		Jump(180, Player.TrickDirection.Right);

		Assert.Equal(new[] { "Left True", "Up True", "Left False", "Down False", "Right False" }, finished);
		Assert.Equal(new[] { "Side! 200", "Trick! 100" }, scored);
		World.AssertNoErrors();
	}

	[Fact]
	public void LiftInputJumpsAndTurnsTheSkierIntoABackflip()
	{
		World.Reset();
		World.Managers();
		Physics2D.gravity = new Vector2(0, -20);
		Stunt_Backflip backflip = StuntPrefab<Stunt_Backflip>();
		backflip.descriptors = new[] { new Stunt_Backflip.BackflipDescriptor { description = "Backflip!", score = 250 } };
		List<string> scored = new List<string>();
		Stunts(scored, backflip);
		List<string> flips = new List<string>();
		Stunt_Backflip.OnBackflipLanded += (count, category) => flips.Add(count + " " + category);
		Player prefab = PlayerPrefab<Actor_Skier>("skier");
		Actor_Skier skier = prefab.GetComponent<Actor_Skier>();
		// No ground acceleration, so the skier stays where it spawned.
		skier.groundPhysics.acceleration = 0;
		// Equal min and max impulses give the same jump however the lift input is held.
		skier.minJumpImpulse = 25;
		skier.maxJumpImpulse = 25;
		// A fixed 360 degrees per second, whatever the input strength.
		skier.airPhysics.minInputRotationSpeed = 360;
		skier.airPhysics.maxInputRotationSpeed = 360;
		Player player = Spawn(prefab, 0, 0.5f);
		Engine.Frame(Step);
		Assert.True(player.Actor.OnGround);

		// As the game screen passes the touch on: held for one turn, then let go.
		player.LiftInput = 1;
		Engine.Frame(Step);
		Assert.False(player.Actor.OnGround);
		// 50 steps at 360 degrees per second make exactly one full turn before the input is
		// released.
		Engine.RunFrames(50, Step);
		player.LiftInput = 0;
		Engine.RunFrames(150, Step);

		Assert.True(player.Actor.OnGround);
		// One landed backflip, reported with its count and the rider's category, scores once.
		Assert.Equal(new[] { "1 skier" }, flips);
		Assert.Equal(new[] { "Backflip! 250" }, scored);
		World.AssertNoErrors();
	}

	[Fact]
	public void GlidingLongEnoughIgnitesTheNextFlameLevelAndScores()
	{
		World.Reset();
		World.Managers();
		// The second level's 0.5 s counts on from the first: Red comes at 1 s, and Yellow only
		// after 1 + 0.5 s.
		Stunt_Glide glide = StuntPrefab<Stunt_Glide>();
		glide.descriptors = new[]
		{
			new Stunt_Glide.GlideDescriptor
			{
				category = "bird",
				glideLevels = new[]
				{
					new Stunt_Glide.GlideLevel { minGlideDuration = 1, description = "Glide!", score = 300 },
					new Stunt_Glide.GlideLevel { minGlideDuration = 0.5f, description = "Glide on!", score = 400 },
				},
			},
		};
		List<string> scored = new List<string>();
		Stunts(scored, glide);
		Player prefab = PlayerPrefab<Actor>("bird");
		// No gravity, so the bird stays in the air and glides the whole test.
		prefab.GetComponent<Actor>().basePhysics.gravityScale = 0;
		Player player = Spawn(prefab, 0, 20);

		// 45 steps is 0.9 s, short of the first level.
		Engine.RunFrames(45, Step);
		Assert.Empty(scored);
		// 1.1 s: first level reached.
		Engine.RunFrames(10, Step);
		Assert.Equal(FlamePowerup.Level.Red, player.IgnitionLevel);
		// 1.7 s: second level reached.
		Engine.RunFrames(30, Step);
		Assert.Equal(FlamePowerup.Level.Yellow, player.IgnitionLevel);
		// Only two levels, so nothing more scores.
		Engine.RunFrames(100, Step);
		Assert.Equal(new[] { "Glide! 300 ignited", "Glide on! 400 ignited" }, scored);
		World.AssertNoErrors();
	}

	[Fact]
	public void FlameBurnsForItsLevelsDurationAndOnlyAHigherLevelReplacesIt()
	{
		World.Reset();
		World.Managers();
		Player prefab = PlayerPrefab<Actor>("skier");
		prefab.FlamePowerup.yellowFlame.duration = 2;
		prefab.FlamePowerup.blueFlame.duration = 1;
		Player player = Spawn(prefab, 0, 0.5f);

		player.Ignite(FlamePowerup.Level.Yellow);
		// A lower level leaves the burning Yellow flame alone.
		player.Ignite(FlamePowerup.Level.Red);
		Assert.Equal(FlamePowerup.Level.Yellow, player.IgnitionLevel);
		Engine.RunFrames(50, Step);
		// 1 s burned out of Yellow's 2 s.
		Assert.Equal(0.5f, player.FlamePowerup.FlameRatio, 1);

		player.Ignite(FlamePowerup.Level.Blue);
		// A higher level replaces the flame and restarts it full.
		Assert.Equal(1f, player.FlamePowerup.FlameRatio);
		// 0.9 s of Blue's 1 s: still burning; at 1.1 s it is out.
		Engine.RunFrames(45, Step);
		Assert.Equal(FlamePowerup.Level.Blue, player.IgnitionLevel);
		Engine.RunFrames(10, Step);
		Assert.Equal(FlamePowerup.Level.None, player.IgnitionLevel);

		player.Ignite(FlamePowerup.Level.Red);
		// Douse puts out the flame at once and empties the ratio.
		player.Douse();
		Assert.Equal(FlamePowerup.Level.None, player.IgnitionLevel);
		Assert.Equal(0f, player.FlamePowerup.FlameRatio);
		World.AssertNoErrors();
	}

	[Fact]
	public void MountingAndDamageReplaceThePlayerThroughThePlayerManager()
	{
		World.Reset();
		World.Managers();
		List<string> scored = new List<string>();
		StuntManager stunts = Stunts(scored);
		List<string> events = new List<string>();
		PlayerManager.PlayerAdded += (p, previous) => events.Add("added " + p.category + (previous ? " after " + previous.category : ""));
		Player.Mounted += (rider, mount, source, damaged) => events.Add("mounted " + rider.category + " on " + mount.category + (damaged ? " damaged" : ""));
		Player.Dismounted += (mount, rider) => events.Add("dismounted " + mount.category + " to " + rider.category);
		Player.DamageTaken += (before, after) => events.Add("damaged " + before.category + " to " + after.category);
		Player skierPrefab = PlayerPrefab<Actor>("skier");
		skierPrefab.FlamePowerup.redFlame.duration = 4;
		Player yetiPrefab = PlayerPrefab<Actor>("yeti");
		yetiPrefab.FlamePowerup.redFlame.duration = 8;
		yetiPrefab.mountSettings.invulnerableDuration = 0.5f;
		Player skier = Spawn(skierPrefab, 0, 0.5f);
		Engine.Frame(Step);
		// After 1 s of the skier's 4 s red flame the ratio is 0.75.
		skier.Ignite(FlamePowerup.Level.Red);
		Engine.RunFrames(50, Step);
		// Builds a combo, so the reset by damage can be seen.
		stunts.AddScore(100, "Trick!");
		events.Clear();

		// The mount takes over the rider's flame: it keeps the ratio of 0.75, not a fresh 8 s.
		Player yeti = skier.Mount(yetiPrefab, skier.transform.position, Quaternion.identity, false, new Vector2(5, 0));
		Assert.Same(yeti, Player.Instance);
		Assert.Equal(new[] { "added yeti after skier", "mounted skier on yeti" }, events);
		Assert.Equal(5f, yeti.Actor.Velocity.x, 3);
		Assert.Equal(FlamePowerup.Level.Red, yeti.IgnitionLevel);
		Assert.Equal(0.75f, yeti.FlamePowerup.FlameRatio, 1);
		// A mounted player cannot mount again.
		Assert.Null(yeti.Mount(yetiPrefab, yeti.transform.position, Quaternion.identity, false, Vector2.zero));
		// The replaced skier is out of play.
		Assert.Null(skier.Mount(yetiPrefab, skier.transform.position, Quaternion.identity, false, Vector2.zero));
		Assert.False(skier.TakeDamage(Player.DamageFlags.IgnoreInvulnerability));
		// The mount is invulnerable for 0.5 s after mounting.
		Assert.False(yeti.TakeDamage(Player.DamageFlags.None));

		// 0.6 s, past the invulnerable time.
		Engine.RunFrames(30, Step);
		events.Clear();
		// Damage to a mount drops the rider back in: the rider is added first, then the dismount
		// and damage events follow.
		Assert.True(yeti.TakeDamage(Player.DamageFlags.None));
		Player rider = Player.Instance;
		Assert.Equal("skier", rider.category);
		Assert.Equal(new[] { "added skier after yeti", "dismounted yeti to skier", "damaged yeti to skier" }, events);
		Assert.Equal(0, stunts.Combo);
		Assert.True(rider.IsInvulnerable);

		// A player with no rider and no damaged form takes no damage.
		Assert.False(rider.TakeDamage(Player.DamageFlags.IgnoreInvulnerability));
		World.AssertNoErrors();
	}

	[Fact]
	public void MountGetsOffWhenItsTimeToLiveRunsOut()
	{
		World.Reset();
		World.Managers();
		List<string> events = new List<string>();
		Player.Dismounted += (mount, rider) => events.Add("dismounted " + mount.category + " to " + rider.category);
		Player yetiPrefab = PlayerPrefab<Actor>("yeti");
		// 25 steps is 0.5 s of the 1 s lifetime; at 55 steps (1.1 s) it has run out.
		yetiPrefab.mountSettings.timeToLive = 1;
		Player skier = Spawn(PlayerPrefab<Actor>("skier"), 0, 0.5f);
		Player yeti = skier.Mount(yetiPrefab, skier.transform.position, Quaternion.identity, false, Vector2.zero);

		Engine.RunFrames(25, Step);
		Assert.Equal(0.5f, yeti.TimeToLiveRatio, 1);
		Assert.Same(yeti, Player.Instance);
		Engine.RunFrames(30, Step);
		Assert.Equal(new[] { "dismounted yeti to skier" }, events);
		Assert.Equal("skier", Player.Instance.category);
		World.AssertNoErrors();
	}

	[Fact]
	public void HazardHitDamagesThePlayerUnlessInvulnerable()
	{
		World.Reset();
		World.Managers();
		Player Touchable(Player prefab)
		{
			// Trigger contacts need a Rigidbody2D on one side; being kinematic, it adds no physics
			// motion of its own.
			prefab.gameObject.AddComponent<CircleCollider2D>().radius = 0.5f;
			prefab.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
			return prefab;
		}
		Player prefab = Touchable(PlayerPrefab<Actor>("skier"));
		prefab.damageSettings.damagedPrefab = Touchable(PlayerPrefab<Actor>("crashed"));
		List<string> hits = new List<string>();
		Player.HitHazard += (p, hazard, info) => hits.Add(p.category + " hit " + hazard.category + (info.wasDamageDone ? " damaged" : ""));
		GameObject rock = new GameObject("rock");
		// A 1 by 2 box centred at (10, 1) covers x 9.5 to 10.5 and y 0 to 2, far from the spawn
		// point.
		rock.transform.position = new Vector3(10, 1, 0);
		BoxCollider2D box = rock.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(1, 2);
		rock.AddComponent<Hazard>().category = "rock";
		Player player = Spawn(prefab, 0, 0.5f);
		Engine.Frame(Step);
		Assert.Empty(hits);

		player.transform.position = new Vector3(10, 0.5f, 0);
		Engine.RunFrames(3, Step);

		// The damaged form replaces the skier inside the box, hits it too and takes no damage.
		Assert.Equal(new[] { "skier hit rock damaged", "crashed hit rock" }, hits);
		Assert.Equal("crashed", Player.Instance.category);
		World.AssertNoErrors();
	}
}
