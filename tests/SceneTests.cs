using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test plays the scenes that the example host builds, through its typed commands.
public class SceneTests
{
	/// <summary>
	/// A folder of its own for each test, so nothing one test saves is loaded by another.
	/// </summary>
	readonly string data = Path.Combine (Path.GetTempPath (), "insect-tests", Guid.NewGuid ().ToString ());

	public SceneTests ()
	{
		// A static flag, so a test that set it paid would otherwise leave purchases completing in
		// the next test.
		Unibiller.paid = false;
		Host.Begin (data);
	}

	static void Run (params string[] lines)
	{
		foreach (var line in lines)
			Host.Command (line);
	}

	/// <summary>
	/// Unlike the host's Find, this includes inactive objects, so Shown reports a hidden panel as
	/// false instead of throwing.
	/// </summary>
	static T Find<T> (string name) where T : Component => Object.FindObjectsOfType<T> (true).First (c => c.name == name);
	static bool Shown (string name) => Find<Transform> (name).gameObject.activeInHierarchy;
	static Game Game => Object.FindObjectsOfType<Game> () [0];
	static Movement Player => Object.FindObjectsOfType<Movement> () [0];
	static Human Human => Object.FindObjectsOfType<Human> () [0];
	static float Speed => Player.GetComponent<Rigidbody> ().velocity.magnitude;

	// Into the game, past the tutorial, unpaused, 1.5 s of flight: energy 497.
	static void Fly () => Run ("game", "CloseTutorial", "Pause", "frames 90");

	[Fact]
	public void SlidersTintTheBodyAndTheColourIsLoadedAtTheNextStart ()
	{
		Run ("slider R 1", "slider B 0.5");
		// Rebuilds the menu as at a new start, so R at 1 and materials[1] at (1, 0, 0.5) can only
		// come from what was saved.
		Host.Begin (data);
		Assert.Equal (1, Find<Slider> ("R").value);
		var materials = Find<MeshRenderer> ("body").materials;
		Assert.Equal (new Color (1, 0, 0.5f), materials [1].color);
		Assert.Equal (Color.white, materials [0].color);
	}

	[Fact]
	public void DecalsCycleBothWaysWrappingAndTheChoiceIsLoaded ()
	{
		// From decal0, PrevDecal wraps to decal2; two NextDecal then go to decal0 and then decal1.
		Run ("PrevDecal");
		Assert.Equal ("decal2", Find<Image> ("DecalSelector").sprite.name);
		Run ("NextDecal", "NextDecal");
		Assert.Equal ("decal1", Find<MeshRenderer> ("decal").material.mainTexture.name);
		Host.Begin (data);
		Assert.Equal ("decal1", Find<Image> ("DecalSelector").sprite.name);
	}

	[Fact]
	public void TheGameLoadsTheSavedLook ()
	{
		Run ("slider G 1", "NextDecal", "game");
		Assert.Equal (new Color (0, 1, 0), Find<MeshRenderer> ("body").materials [1].color);
		Assert.Equal ("decal1", Find<MeshRenderer> ("decal").material.mainTexture.name);
	}

	[Fact]
	public void TheJoystickSteersAndFlightDrainsEnergy ()
	{
		Fly ();
		Run ("axis 1 0", "frames 60");
		Assert.InRange (Player.transform.eulerAngles.y, 199, 201);
		Assert.InRange (Player.innerObject.transform.localRotation.eulerAngles.z, 290, 300);
		Assert.Equal (0.5f, Speed, 3);
		// At 2 energy per second, 90 + 60 frames = 2.5 s leaves 495, and 495 of 500 reads 99.
		Assert.Equal (495, Game.Energy, 2);
		Assert.Equal ("99", Game.eDisplay.text);
	}

	[Theory]
	[InlineData (-1, 45)]
	[InlineData (1, 335)]
	public void PitchIsHeldAt45DownAnd25Up (float stick, float held)
	{
		Fly ();
		Run ("axis 0 " + stick, "frames 120");
		// eulerAngles runs from 0 to 360, so 25 degrees nose up reads as 335.
		Assert.Equal (held, Player.transform.eulerAngles.x, 2);
	}

	[Fact]
	public void EnergyIsHeldBetweenZeroAndMax ()
	{
		Run ("game");
		// From a full 500, AddE stays at 500; RemE(600) stops at 0, not −100.
		Game.AddE (100);
		Assert.Equal (500, Game.Energy);
		Game.RemE (600);
		Assert.Equal (0, Game.Energy);
		Assert.Equal ("0", Game.eDisplay.text);
	}

	[Fact]
	public void ASurfaceLandsThePlayerToRestAndTakeOffFliesAgain ()
	{
		Fly ();
		Run ("hit wall", "frames 30");
		Assert.True (Shown ("takeOffButton"));
		Assert.False (Find<Animator> ("legs").GetBool ("legDown"));
		Assert.True (Find<Animator> ("wings").GetBool ("wingStop"));
		var energy = Game.Energy;
		Run ("frames 60");
		// Sixty frames, one second, of rest add 1.
		Assert.Equal (energy + 1, Game.Energy, 2);
		Run ("TakeOff", "frames 30");
		Assert.False (Find<Animator> ("wings").GetBool ("wingStop"));
		Assert.True (Player.GetComponent<SphereCollider> ().enabled);
		Assert.Equal (0.5f, Speed, 3);
	}

	[Fact]
	public void LiftCarriesALiftableAndAnAnimalIsGrabbedOnTouch ()
	{
		Fly ();
		Run ("hit liftable");
		Assert.True (Shown ("liftButton_off"));
		Run ("Lift", "frames 60");
		Assert.Same (Player.GetComponent<Rigidbody> (), Find<FixedJoint> ("liftable").connectedBody);
		Assert.True (Player.camSF.distance > 5);
		// Carrying halves the speed from 0.5 to 0.25, and one more second with the load costs 4
		// energy.
		Assert.Equal (0.25f, Speed, 3);
		var energy = Game.Energy;
		Run ("frames 60", "Lift");
		Assert.Equal (energy - 4, Game.Energy, 2);
		Assert.False (Find<Transform> ("liftable").GetComponent<FixedJoint> ());
		Run ("frames 70", "hit animal");
		Assert.True (Find<Transform> ("animal").GetComponent<FixedJoint> ());
	}

	[Fact]
	public void AJerkDropsTheLoadAndTouchesAreIgnoredForASecond ()
	{
		Fly ();
		// The load drops within one frame of pushing the stick to 0.5 while carrying.
		Run ("hit liftable", "Lift", "frames 30", "axis 0 0.5", "frames 1");
		Assert.False (Find<Transform> ("liftable").GetComponent<FixedJoint> ());
		// 31 frames after the drop, about 0.52 s, the touch is ignored. 40 more make 71 frames,
		// about 1.18 s, and then the wall lands the player.
		Run ("frames 30", "hit wall");
		Assert.False (Shown ("takeOffButton"));
		Run ("frames 40", "hit wall");
		Assert.True (Shown ("takeOffButton"));
	}

	[Fact]
	public void BumpingAMoveablePushesItWithoutLanding ()
	{
		Fly ();
		Run ("hit moveable", "frames 30");
		// moveable was built without a Rigidbody, so the one found here was added by the game.
		Assert.True (Find<Transform> ("moveable").GetComponent<Rigidbody> ());
		Assert.False (Shown ("takeOffButton"));
		Assert.Equal (0.5f, Speed, 3);
	}

	[Fact]
	public void BoostSpeedsUpForSixSecondsOnlyWithTheJetpack ()
	{
		Fly ();
		Run ("Boost");
		Assert.False (Player.jetFlame.enableEmission);
		Unibiller.paid = true;
		Run ("ShowBuyPanel", "BuyItem", "CloseBuyPanel", "Boost", "frames 120");
		Assert.True (Player.jetFlame.enableEmission);
		// 2.5 is five times the plain 0.5; the buzz pitch rises to 1.4.
		Assert.Equal (2.5f, Speed, 1);
		Assert.Equal (1.4f, Game.mosquitoZumm.pitch, 3);
		// 120 + 250 = 370 frames, about 6.17 s, which is past six seconds.
		Run ("frames 250");
		Assert.False (Player.jetFlame.enableEmission);
	}

	[Fact]
	public void WaterEndsTheGameWithoutLanding ()
	{
		Fly ();
		Run ("hit water", "frames 10");
		Assert.True (Shown ("gOverPanel"));
		Assert.StartsWith ("SCORE: 0", Game.statScreen2curr.text);
		Assert.False (Game.pauseButton.interactable);
		Assert.False (Game.boostButton.GetComponent<Button> ().interactable);
		Assert.False (Shown ("takeOffButton"));
		Assert.Equal (0, Speed);
	}

	[Fact]
	public void TouchingAHumanStartsTheMinigame ()
	{
		Fly ();
		Run ("hit human");
		Assert.False (Shown ("controlsObject"));
		Assert.True (Shown ("minigameObject"));
		Assert.True (Game.GamePaused);
		Assert.Same (Human, Game.currentHuman);
	}

	[Fact]
	public void AFullBarMakesTheHumanAngry ()
	{
		Fly ();
		Run ("hit human", "ear ear1");
		Assert.True (Human.GetComponent<Animator> ().GetBool ("hessLeft"));
		Assert.True (Shown ("popupAnim"));
		Assert.True (Human.GetComponent<AudioSource> ().isPlaying);
		Assert.Equal (1, Game.currentAngry);
		// Reading the file back shows the angry count was saved, not only held in memory.
		DataManager.Load ();
		Assert.Equal (1, DataManager.gameData.totalAngry);
	}

	[Theory]
	[InlineData (0, "ear2", "hessRight", 0.25f)]
	[InlineData (49, "ear1", "hessLeft", 0.74f)]
	[InlineData (50, "ear1", "hessBoth", 0.75f)]
	public void NervousnessFromHalfShakesTheHeadBothWays (int nervousness, string ear, string shake, float bar)
	{
		Fly ();
		Run ("hit human");
		// With a maximum of 100 the rows fit a rise of 25 per touch: 0 gives 0.25, 49 gives 0.74
		// and 50 gives 0.75, and from 50 the shake is hessBoth. Keys holding one name shows that
		// no other flag was set.
		Human.maxNervousness = 100;
		Human.nervousness = nervousness;
		Run ("ear " + ear);
		Assert.Equal (new [] { shake }, Human.GetComponent<Animator> ().parameters.Keys);
		Assert.Equal (bar, Find<Image> ("nervBar").fillAmount);
	}

	[Fact]
	public void TheScoreIsShownAndSaved ()
	{
		Fly ();
		// Cleared so that addScore being true afterwards can only come from this touch.
		Game.scoreAnimator.parameters.Clear ();
		Run ("hit human", "ear ear2");
		Assert.Equal ("Score: 625", Game.xpDisplay.text);
		Assert.True (Game.scoreAnimator.GetBool ("addScore"));
		Host.Begin (data);
		Run ("game");
		Assert.Equal ("Score: 625", Game.xpDisplay.text);
	}

	[Fact]
	public void PauseTogglesThePanelTheBuzzAndTheCollider ()
	{
		Fly ();
		Run ("Pause");
		Assert.True (Shown ("pausePanel"));
		Assert.True (Game.GamePaused);
		Assert.StartsWith ("SCORE: 0", Game.statScreen1total.text);
		Assert.Equal ("SOUND ON", Game.btntxt1.text);
		Assert.False (Game.mosquitoZumm.isPlaying);
		Assert.False (Player.GetComponent<SphereCollider> ().enabled);
		Run ("Pause");
		Assert.False (Shown ("pausePanel"));
		Assert.True (Game.mosquitoZumm.isPlaying);
		Assert.True (Player.GetComponent<SphereCollider> ().enabled);
	}

	[Fact]
	public void SoundIsToggledAndSaved ()
	{
		Fly ();
		Run ("Pause", "ToggleSound");
		Assert.Equal ("SOUND OFF", Game.btntxt2.text);
		// Set back to 1 by hand, so the 0 after the reload must come from the saved sound setting.
		AudioListener.volume = 1;
		Run ("RestartGame");
		Assert.Equal (0, AudioListener.volume);
	}

	[Fact]
	public void TheTutorialOpensPausedOnTheFirstStartOnly ()
	{
		Run ("game", "Pause");
		Assert.True (Shown ("tutorialPanel"));
		Assert.True (Game.GamePaused);
		Run ("CloseTutorial", "RestartGame");
		Assert.False (Shown ("tutorialPanel"));
		Assert.False (Game.GamePaused);
	}

	[Fact]
	public void AnUnpaidPurchaseBuysNothing ()
	{
		Fly ();
		Run ("ShowBuyPanel");
		Assert.True (Game.GamePaused);
		Run ("BuyItem", "CloseBuyPanel");
		Assert.False (Game.GamePaused);
		Assert.False (DataManager.gameData.jetBought);
		Assert.False (Shown ("inGameJet"));
		Assert.False (Shown ("boostButton"));
	}

	[Fact]
	public void ACompletedPurchaseShowsTheJetForGood ()
	{
		Fly ();
		Unibiller.paid = true;
		Run ("ShowBuyPanel", "BuyItem", "CloseBuyPanel");
		Assert.True (Shown ("inGameJet"));
		Assert.True (Shown ("boostButton"));
		// The store is off again, so the jet and flame after the restart come from the saved
		// purchase.
		Unibiller.paid = false;
		Run ("RestartGame", "Boost");
		Assert.True (Shown ("inGameJet"));
		Assert.True (Player.jetFlame.enableEmission);
	}

	[Fact]
	public void EnergyIsSavedOnPauseAndInTheBackgroundAndLoadedAtTheNextStart ()
	{
		Fly ();
		// RestartGame is only on the pause and game-over panels, so Pause comes first. 90 + 540
		// frames = 10.5 s at 2 per second leaves 479, which reads 96 (95.8 rounded).
		Run ("frames 540", "Pause", "RestartGame");
		Assert.Equal (479, Game.Energy, 1);
		Assert.Equal ("96", Game.eDisplay.text);
		Run ("frames 60", "background");
		var energy = Game.Energy;
		Host.Begin (data);
		Run ("game");
		Assert.Equal (energy, Game.Energy);
	}

	[Fact]
	public void ExitGoesToTheMenuAndRestartReloadsTheGame ()
	{
		Fly ();
		var first = Game;
		Run ("Pause", "RestartGame");
		Assert.NotSame (first, Game);
		Run ("Pause", "ExitGame");
		Assert.Equal (0, Application.loadedLevel);
		Assert.Empty (Object.FindObjectsOfType<Game> ());
	}

	[Fact]
	public void ABarIsRemovedOnlyDestroyTimeAfterItsLastStartDestroy ()
	{
		Fly ();
		// 110 frames after the second StartDestroy, about 1.83 s, is under destroyTime 2 and the
		// bar stays; 20 more make 2.17 s and it is gone. Counting from the first call, 170 frames
		// earlier, it would already have gone.
		Run ("hit human", "frames 130", "StartDestroy", "frames 60", "StartDestroy", "frames 110");
		Assert.Single (Object.FindObjectsOfType<BarAutoDestroy> ());
		Run ("frames 20");
		Assert.Empty (Object.FindObjectsOfType<BarAutoDestroy> ());
	}

	[Fact]
	public void AZombieHumanTurnsGreen ()
	{
		Run ("game");
		Assert.Equal (Color.white, Human.body.material.color);
		Human.Zombie = true;
		// Awake already ran at load, so it is sent again by hand to apply the Zombie flag.
		Human.gameObject.SendMessage ("Awake");
		Assert.Equal (Color.green, Human.body.material.color);
	}
}
