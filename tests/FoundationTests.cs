using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>Pools, state machines, files, bundles, sound and transitions the game is built on.</summary>
[Collection("Engine")]
public class FoundationTests
{
	static string NewEngine(string dataPath = null)
	{
		NewProcess.Reset();
		// A fresh temporary folder keeps each test's files apart; passing an earlier path stands
		// for a later session on the same files.
		Engine.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "foundation-" + Guid.NewGuid().ToString("N"));
		return Engine.DataPath;
	}

	static SoundManager Sound()
	{
		GameObject go = new GameObject("SoundManager");
		// Kept inactive until all its settings are assigned, so the manager has them when it
		// starts.
		go.SetActive(false);
		SoundManager sound = go.AddComponent<SoundManager>();
		AudioSourceSettings ui = ScriptableObject.CreateInstance<AudioSourceSettings>();
		AudioSourceSettings world = ScriptableObject.CreateInstance<AudioSourceSettings>();
		world.soundGroup = SoundGroup.World;
		sound.sfxSourceSettings = new[] { ui, world };
		sound.musicSourceSettings = ScriptableObject.CreateInstance<AudioSourceSettings>();
		sound.audioMixer = new AudioMixer();
		sound.caveReverb = go.AddComponent<CaveReverb>();
		go.SetActive(true);
		return sound;
	}

	static float Mixer(SoundManager sound, string parameter)
	{
		float value;
		Assert.True(sound.audioMixer.GetFloat(parameter, out value));
		return value;
	}

	static Sound Clip(string name, float seconds)
	{
		Sound sound = ScriptableObject.CreateInstance<Sound>();
		// Mono at 44100 Hz, so a one-second clip is 44100 samples.
		sound.clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
		return sound;
	}

	//---------------------------------------------------------------------------------------------

	[Fact]
	public void PoolReusesDespawnedInstancesAndTellsThem()
	{
		NewEngine();
		GameObject prefab = Engine.CreatePrefab("tree");
		prefab.AddComponent<SplineObject>();
		int despawns = 0;

		GameObject first = Pool.Spawn(prefab, new Vector3(1, 2, 0), Quaternion.identity);
		first.GetComponent<SplineObject>().Despawned += o => despawns++;
		Pool.Despawn(first);
		// A second Despawn of the same instance does not tell it again.
		Pool.Despawn(first);
		Assert.Equal(1, despawns);
		Assert.False(first.activeSelf);

		// The despawned instance comes back active at the new place; a second one is new.
		GameObject again = Pool.Spawn(prefab, new Vector3(5, 0, 0), Quaternion.identity);
		GameObject second = Pool.Spawn(prefab, Vector3.zero, Quaternion.identity);
		Assert.Same(first, again);
		Assert.True(again.activeSelf);
		Assert.Equal(5f, again.transform.position.x);
		Assert.NotSame(first, second);

		// An instance destroyed while despawned is not handed out again.
		Pool.Despawn(second);
		UnityEngine.Object.Destroy(second);
		Engine.Frame();
		// The destroyed instance is skipped, so a live object comes back.
		Assert.True(Pool.Spawn(prefab, Vector3.zero, Quaternion.identity));

		// Something the pool did not spawn is destroyed.
		GameObject stray = new GameObject("stray");
		Pool.Despawn(stray);
		Engine.Frame();
		// Destroyed only after the frame, as the Destroy call takes effect then.
		Assert.False(stray);
	}

	[Fact]
	public void ElementListReusesDespawnedElementsUpToItsMaximum()
	{
		NewEngine();
		GameObject prefab = Engine.CreatePrefab("element");
		GUIElement_Base elementPrefab = prefab.AddComponent<GUIElement_Base>();
		GameObject go = new GameObject("list");
		go.SetActive(false);
		GUIElementList list = go.AddComponent<GUIElementList>();
		list.elementPrefab = elementPrefab;
		list.maxElementCount = 3;
		go.SetActive(true);

		list.Resize(3);
		GUIElement_Base last = list.GetElementAt<GUIElement_Base>(2);
		list.Resize(1);
		Assert.Equal(1, list.ElementCount);
		Assert.False(last.gameObject.activeSelf);
		list.Resize(3);
		Assert.Equal(3, list.ElementCount);
		// Three children after growing back shows the despawned element was reused rather than a
		// new one made.
		Assert.Equal(3, go.transform.childCount);
		Assert.True(last.gameObject.activeSelf);

		// A full pool gives nothing more.
		PoolList<GUIElement_Base> pool = new PoolList<GUIElement_Base>(elementPrefab, go.transform, 1, null);
		Assert.NotNull(pool.Spawn());
		Assert.True(pool.IsFull);
		// With a maximum of 1, a second Spawn gives null.
		Assert.Null(pool.Spawn());
	}

	[Fact]
	public void StateMachineChangesStateOnlyWhenAskedTo()
	{
		NewEngine();
		SimpleStateMachine<SoundGroup> machine = new SimpleStateMachine<SoundGroup>();
		List<string> events = new List<string>();
		machine.StateExited += (from, to) => events.Add("exit " + from + ">" + to);
		machine.StateEntered += s => events.Add("enter " + s);
		machine.StateUpdated += (s, real, game) => events.Add("update " + s + " " + real.ToString("0.0"));

		machine.SetState(SoundGroup.UI);
		machine.SetState(SoundGroup.World);
		Engine.RunFrames(30);
		machine.UpdateState();
		machine.SetState(SoundGroup.World);
		machine.SetState(SoundGroup.World, true);
		machine.UpdateState();
		// At 1/60 s a frame, 30 frames gives the 0.5 s real time in the first update. The first
		// SetState adds no event, setting the current state again adds nothing unless forced, and
		// a forced change re-enters and starts the time at 0.
		Assert.Equal(new[] { "exit UI>World", "enter World", "update World 0.5", "exit World>World", "enter World", "update World 0.0" }, events);
	}

	[Fact]
	public void ScreenshotIndexReadsBackWhatItWrote()
	{
		string data = NewEngine();
		File.WriteAllText(Path.Combine(data, "index.dat"),
			"screenshot_id,image_name,image_width,image_height,thumbnail_name,thumbnail_width,thumbnail_height,mission,costume,score,view_count\n" +
			"7,a.jpg,1024,1024,a_thumb.jpg,256,256,\"mission, \"\"night\"\"\",hat,1200,0\r\n" +
			"\n" +
			"9,b.jpg,1024,1024,b_thumb.jpg,256,256,\"two\nlines\",,300\n");
		ScreenshotManager screenshots = new GameObject("ScreenshotManager").AddComponent<ScreenshotManager>();

		// The header row reads as id 0 and is dropped; a short row reads as empty fields.
		Assert.Equal(2, screenshots.ScreenshotCount);
		// 9 is the id of the later of the two rows.
		Assert.Equal(9, screenshots.RecentScreenshotId);
		Assert.Equal("mission, \"night\"", screenshots.Screenshots[0].mission);
		Assert.Equal("two\nlines", screenshots.Screenshots[1].mission);
		Assert.Equal(0, screenshots.Screenshots[1].viewCount);

		// Counting a view writes the index again, and the next session reads the same.
		screenshots.AddScreenshotViewCount(7);
		NewEngine(data);
		screenshots = new GameObject("ScreenshotManager").AddComponent<ScreenshotManager>();
		Assert.Equal(2, screenshots.ScreenshotCount);
		Assert.Equal("mission, \"night\"", screenshots.Screenshots[0].mission);
		Assert.Equal(1, screenshots.Screenshots[0].viewCount);
		Assert.Equal(1200, screenshots.Screenshots[0].score);
		Assert.Equal("two\nlines", screenshots.Screenshots[1].mission);
	}

	[Fact]
	public void BundlesStayLoadedWhileReferencedAndAcrossAScope()
	{
		NewEngine();
		BundleManager bundles = new GameObject("BundleManager").AddComponent<BundleManager>();
		Bundle hatBundle = ScriptableObject.CreateInstance<Bundle>();
		Bundle scarfBundle = ScriptableObject.CreateInstance<Bundle>();
		Bundle shared = ScriptableObject.CreateInstance<Bundle>();
		Item hat = Engine.CreatePrefab("hat").AddComponent<Item>();
		hat.bundles = new List<Bundle> { hatBundle, shared };
		Item scarf = Engine.CreatePrefab("scarf").AddComponent<Item>();
		scarf.bundles = new List<Bundle> { scarfBundle, shared };

		// A load takes a frame after the next update.
		hat.LoadAssets();
		scarf.LoadAssets();
		Engine.Frame();
		// Both loads are still pending after the first frame and done after the second.
		Assert.False(bundles.IsLoaded(hat.bundles));
		Engine.Frame();
		Assert.True(bundles.IsLoaded(hat.bundles));

		// A bundle stays while another owner holds it.
		hat.UnloadAssets();
		Engine.Frame();
		Assert.False(bundles.IsLoaded(new[] { hatBundle }));
		Assert.True(bundles.IsLoaded(new[] { shared }));

		// Swapping within a scope keeps the shared bundle loaded throughout.
		bundles.BeginReferenceScope("swap");
		scarf.UnloadAssets();
		Engine.Frame();
		hat.LoadAssets();
		// Within the scope the unloaded scarf's bundles stay loaded even across a frame; only
		// EndReferenceScope lets scarfBundle go.
		Assert.True(bundles.IsLoaded(scarf.bundles));
		bundles.EndReferenceScope("swap");
		Assert.True(bundles.IsLoaded(new[] { shared }));
		Assert.False(bundles.IsLoaded(new[] { scarfBundle }));
		// ForceLink makes the pending bundles loaded at once, without another frame.
		bundles.ForceLink(hat.bundles);
		Assert.True(bundles.IsLoaded(hat.bundles));

		// Assets loaded to be kept are cached until unloaded.
		Texture2D first = new Texture2D(1, 1);
		Texture2D second = new Texture2D(1, 1);
		Engine.AddResource("Textures/sky", first);
		Assert.Same(first, AssetManager.LoadAsset<Texture2D>("Textures/sky", true));
		Engine.AddResource("Textures/sky", second);
		// The first asset was loaded to be kept, so it is returned even after the resource is
		// replaced, until it is unloaded.
		Assert.Same(first, AssetManager.LoadAsset<Texture2D>("Textures/sky"));
		AssetManager.UnloadAsset(first);
		Assert.Same(second, AssetManager.LoadAsset<Texture2D>("Textures/sky"));
	}

	[Fact]
	public void SoundSwitchesAreKeptInPlayerPrefs()
	{
		string data = NewEngine();
		SoundManager sound = Sound();
		GameObject toggleObject = new GameObject("music");
		toggleObject.SetActive(false);
		GUIButton_MusicToggle toggle = toggleObject.AddComponent<GUIButton_MusicToggle>();
		toggle.activeSprite = new GameObject("on");
		toggle.inactiveSprite = new GameObject("off");
		Assert.Equal(0f, Mixer(sound, sound.musicVolumeParameter));

		sound.SFXEnabled = false;
		toggle.DoClick();
		Assert.False(toggle.activeSprite.activeSelf);
		// -80 is the mute level and 0 full volume; the click turned music off, and SFX was
		// switched off just before.
		Assert.Equal(-80f, Mixer(sound, sound.musicVolumeParameter));
		Assert.Equal(-80f, Mixer(sound, sound.sfxVolumeParameter));

		// A newer manager is the instance; destroying the older one leaves it so.
		SoundManager newer = Sound();
		UnityEngine.Object.Destroy(sound.gameObject);
		Engine.Frame();
		Assert.Same(newer, SoundManager.Instance);
		UnityEngine.Object.Destroy(newer.gameObject);
		Engine.Frame();
		Assert.Null(SoundManager.Instance);

		// The next session starts with both switched off.
		NewEngine(data);
		sound = Sound();
		Assert.False(sound.MusicEnabled);
		Assert.False(sound.SFXEnabled);
		Assert.Equal(-80f, Mixer(sound, sound.musicVolumeParameter));
		sound.MusicEnabled = true;
		Assert.Equal(0f, Mixer(sound, sound.musicVolumeParameter));
	}

	[Fact]
	public void DuckingAndLowpassHoldWhileAnyKeyAsks()
	{
		NewEngine();
		SoundManager sound = Sound();

		// The lowest volume asked for wins until its key takes it back.
		sound.DuckChannel(DuckGroup.Music, "pause", 0.5f);
		sound.DuckChannel(DuckGroup.Music, "low_gravity", 0.8f);
		Assert.Equal(-6.02f, Mixer(sound, sound.musicVolumeParameter), 2);
		sound.DuckChannel(DuckGroup.Music, "pause", 1f);
		// The lowest level asked for wins: 0.5 gives 20·log10(0.5) ≈ -6.02 dB, and once "pause"
		// takes its duck back, 0.8 gives ≈ -1.94 dB.
		Assert.Equal(-1.94f, Mixer(sound, sound.musicVolumeParameter), 2);
		sound.DuckChannel(DuckGroup.World, "screen", 0.1f);
		// A duck on one group leaves the others alone: 0.1 gives -20 dB on world while music keeps
		// -1.94 dB.
		Assert.Equal(-20f, Mixer(sound, sound.worldVolumeParameter), 2);
		Assert.Equal(-1.94f, Mixer(sound, sound.musicVolumeParameter), 2);
		sound.DuckChannel(DuckGroup.Music, "low_gravity", 1f);
		Assert.Equal(0f, Mixer(sound, sound.musicVolumeParameter), 2);

		// The low-pass stays on while any key holds it, then fades off in real time.
		sound.SetMusicLowpass("pause", true, true);
		sound.SetMusicLowpass("low_gravity", true);
		sound.SetMusicLowpass("pause", false);
		Engine.RunFrames(60);
		Assert.Equal(sound.lowpassOnCutoff, Mixer(sound, sound.musicLowpassParameter));
		sound.SetMusicLowpass("low_gravity", false);
		// A time scale of zero shows that the fade runs on real time; at 1/60 s a frame, 15 frames
		// is a quarter second and 35 frames is enough to finish.
		Time.timeScale = 0f;
		Engine.RunFrames(15);
		float halfway = Mixer(sound, sound.musicLowpassParameter);
		Assert.InRange(halfway, sound.lowpassOnCutoff + 1f, sound.lowpassOffCutoff - 1f);
		Engine.RunFrames(20);
		Assert.Equal(sound.lowpassOffCutoff, Mixer(sound, sound.musicLowpassParameter));
	}

	[Fact]
	public void StingsPauseTheMusicAndLetItGoOn()
	{
		NewEngine();
		SoundManager sound = Sound();
		Sound theme = Clip("theme", 60f);
		Sound other = Clip("other", 60f);
		Sound sting = Clip("sting", 1f);
		AudioSource[] sources = sound.GetComponents<AudioSource>();
		// Index 2 relies on the two sfx sources set up in Sound() coming before the music source.
		AudioSource music = sources[2];

		sound.PlayMusic(theme, false);
		Engine.RunFrames(30);
		sound.PlaySting(sting, false);
		Assert.True(sound.IsPlayingSting());
		Assert.False(music.isPlaying);
		Engine.RunFrames(70);
		Assert.False(sound.IsPlayingSting());
		Assert.True(music.isPlaying);
		// 30 frames (0.5 s) of music play before the sting, and after the one-second sting ends
		// within the 70 frames it runs on for about 0.17 s, so its time falls between 0.5 and 0.8.
		Assert.InRange(music.time, 0.5f, 0.8f);

		// Music asked for during a sting waits for it; a sting that stops the music leaves it off.
		sound.PlaySting(sting, false);
		sound.PlayMusic(other, false);
		Assert.False(music.isPlaying);
		Engine.RunFrames(70);
		Assert.True(music.isPlaying);
		Assert.Same(other.clip, music.clip);
		sound.PlaySting(sting, true);
		Engine.RunFrames(70);
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void TransitionsShowAndHideFromWhereTheyAre()
	{
		NewEngine();
		GameObject logo = new GameObject("logo");
		logo.transform.localPosition = new Vector3(0, 100, 0);
		GUITransition transition = logo.AddComponent<GUITransition>();
		transition.hiddenOffset = new Vector3(0, 50, 0);
		Engine.Frame();
		// One frame is enough for a transition to start its object hidden and inactive.
		Assert.False(logo.activeSelf);

		// Shown halfway, hidden from there: the hide takes half its time.
		Assert.Equal(0.3f, transition.Show(), 4);
		Assert.Equal(0f, transition.Show());
		Engine.RunFrames(9);
		Assert.True(transition.IsTransitioning);
		Assert.Equal(0.15f, transition.Hide(), 2);
		Assert.True(transition.IsHiding);
		Engine.RunFrames(10);
		Assert.True(transition.IsHidden);
		Assert.False(logo.activeSelf);
		Assert.Equal(150f, logo.transform.localPosition.y, 2);

		// The title snaps in its auto-shown transitions only.
		GameObject title = new GameObject("Title");
		title.SetActive(false);
		GUIPiece piece = title.AddComponent<GUIPiece>();
		GUITransition badge = new GameObject("badge").AddComponent<GUITransition>();
		badge.transform.SetParent(title.transform, false);
		GUITransition ownerShown = new GameObject("extra").AddComponent<GUITransition>();
		ownerShown.transform.SetParent(title.transform, false);
		ownerShown.autoShow = false;
		title.SetActive(true);
		Engine.Frame();
		Title.Show(true);
		Assert.True(piece.IsShowing);
		Assert.True(badge.IsShown);
		Assert.False(ownerShown.IsShowing);
		Title.Hide();
		Assert.True(piece.IsHiding);
		Engine.RunFrames(30);
		Assert.False(title.activeSelf);
	}

	[Fact]
	public void SavedNumbersReadBackWhateverTheirTypeAndRangesStayInBounds()
	{
		NewEngine();
		// Parsed JSON holds numbers as long or double, and older saves as text.
		SaveGameTransaction transaction = new SaveGameTransaction();
		transaction.FromHashtable(new Hashtable { { "id", "tx" }, { "coins", 250L }, { "tokens", 3.0 }, { "item_count", "2" } });
		Assert.Equal(250, transaction.coins);
		Assert.Equal(3, transaction.tokens);
		Assert.Equal(2, transaction.itemCount);
		// A field missing from the table reads as an empty string, not null.
		Assert.Equal(string.Empty, transaction.itemName);

		// The gift chance range runs from high to low.
		FloatRange chance = new FloatRange(1f, 0.05f);
		// The range runs from high to low and clamps at both ends: -1 gives the start 1, and 2
		// gives the end 0.05.
		Assert.Equal(1f, chance.GetValue(-1f));
		Assert.Equal(0.05f, chance.GetValue(2f), 4);
		Assert.Equal(0.5f, new IntRange(0, 20).GetNormalisedValue(10));
		// 10 of 0..20 is 0.5, and 30 clamps to 1.
		Assert.Equal(1f, new IntRange(0, 20).GetNormalisedValue(30));

		Assert.Equal(1f, MathUtils.GetEaseRatio(GoEaseType.QuadOut, 5f, 1f));
		Assert.Equal(0f, MathUtils.GetEaseRatio(GoEaseType.QuadOut, -1f, 1f));
		// A zero duration counts as finished.
		Assert.Equal(1f, MathUtils.GetEaseRatio(GoEaseType.QuadOut, 0f, 0f));
		// QuadOut at half time is 1 - (1 - 0.5)² = 0.75.
		Assert.Equal(0.75f, MathUtils.Ease(0f, 1f, GoEaseType.QuadOut, 0.5f), 4);

		// Results lie in [-180, 180), so 180 wraps to -180, -190 becomes 170 and 630 becomes -90.
		Assert.Equal(-180f, GeometryUtils.NormaliseAngle180(180f));
		Assert.Equal(170f, GeometryUtils.NormaliseAngle180(-190f), 4);
		Assert.Equal(-90f, GeometryUtils.NormaliseAngle180(630f), 4);
		// A 2D up of (1, 0) turns world up onto +x.
		Vector3 up = GeometryUtils.QuaternionFromUp(new Vector2(1, 0)) * Vector3.up;
		Assert.Equal(1f, up.x, 4);
		Assert.Equal(0f, up.y, 4);

		// A piece is found by its exact type, not a subclass.
		List<GUIPiece> pieces = new List<GUIPiece> { new GameObject("c").AddComponent<GUIPiece_Commentator>(), new GameObject("p").AddComponent<GUIPiece>() };
		Assert.Equal("p", ListUtils.FindByType(pieces, typeof(GUIPiece)).name);
		List<int> numbers = new List<int> { 1, 2, 3, 4, 5 };
		ListUtils.RemoveAllNoAlloc(numbers, n => n % 2 == 0);
		Assert.Equal(new[] { 1, 3, 5 }, numbers);
	}

	[Fact]
	public void TextureScaleBlendsNeighbouringPixels()
	{
		NewEngine();
		Texture2D texture = new Texture2D(2, 2);
		texture.SetPixels(new[] { Color.black, Color.white, Color.white, Color.white });
		texture.Apply();

		// Edge pixels keep the source's; the others blend the four around their centre.
		TextureScale.Bilinear(texture, 4, 4);
		Assert.Equal(4, texture.width);
		Assert.Equal(4, texture.height);
		float[] row = Array.ConvertAll(new[] { 0, 1, 2, 3 }, x => texture.GetPixel(x, 0).r);
		// Pixels 1 and 2 sit a quarter and three quarters of the way from black to white, giving
		// 0.25 and 0.75.
		Assert.Equal(new[] { 0f, 0.25f, 0.75f, 1f }, row, new Close(0.01f));
		// At pixel (1,1) black keeps weight 3/4 · 3/4 = 9/16, so red is 1 - 9/16 = 0.4375.
		Assert.Equal(0.4375f, texture.GetPixel(1, 1).r, 2);
	}

	class Close : IEqualityComparer<float>
	{
		readonly float m_tolerance;
		public Close(float tolerance) { m_tolerance = tolerance; }
		public bool Equals(float a, float b) { return Math.Abs(a - b) <= m_tolerance; }
		/// <summary>
		/// One hash for every value, so floats within the tolerance are never told apart by hash
		/// before Equals is asked.
		/// </summary>
		public int GetHashCode(float f) { return 0; }
	}
}
