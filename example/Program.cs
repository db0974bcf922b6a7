// The start: a console host that plays the engine's part. It builds the menu and game scenes in
// code, wired as the engine's inspector would wire them, with blank placeholder art; calls Awake,
// Start, Update, LateUpdate and the collision messages; and reads typed commands (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Which objects have had Awake and which have had Start since the last load. Tick adds an object
/// only while it is active, so an object that starts hidden gets both at the first tick after it is
/// shown. The sets hold GameObjects, so a behaviour added to an object already in a set gets
/// neither.
/// </summary>
public static class Host
{
	static readonly HashSet<GameObject> awoken = new HashSet<GameObject> (), started = new HashSet<GameObject> ();
	/// <summary>
	/// Show reports an object as shown only when its name is here and it is active in the
	/// hierarchy, because FindObjectsOfType without the flag skips inactive objects.
	/// </summary>
	static readonly string[] panels = { "controlsObject", "minigameObject", "pausePanel", "tutorialPanel", "buyPanel", "gOverPanel", "popupAnim", "inGameJet" };
	static Game game;
	static Movement movement;

	public static void Main (string[] args)
	{
		// The first argument, if given, is the data directory. Without one a fixed folder under
		// the temp path is used, so saved data carries over between runs.
		Begin (args.Length > 0 ? args [0] : Path.Combine (Path.GetTempPath (), "insect-game"));
		string line;
		while ((line = Console.ReadLine ()) != null) {
			try {
				// An exception from a command is printed and the loop goes on to the next line,
				// for example a missing argument or a name that is not shown. Input stops at end
				// of stream.
				Command (line);
			} catch (Exception e) {
				Console.WriteLine (e);
			}
		}
	}

	/// <summary>
	/// Can be called again over the same directory to play a new start of the app. Load destroys
	/// everything left from before, so anything seen afterwards must come from the saved data.
	/// </summary>
	public static void Begin (string dataDirectory)
	{
		Directory.CreateDirectory (dataDirectory);
		Application.persistentDataPath = dataDirectory;
		Application.levels = new [] { "menu", "game" };
		Time.deltaTime = 1 / 60f;
		Load ("menu");
	}

	public static void Command (string line)
	{
		var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		// A blank line gives no words, so FirstOrDefault is null and the method returns before the
		// level check.
		switch (words.FirstOrDefault ()) {
		case null:
			return;
		case "menu":
		case "game":
			Application.LoadLevel (words [0]);
			break;
		case "frames":
			// Frames run back to back with no input between them. A level requested during them is
			// loaded only after all of them have run.
			for (int i = int.Parse (words [1]); i > 0; i--)
				Frame ();
			break;
		case "axis":
			// The joystick is accepted only while the game scene is alive and the controls group
			// is shown.
			if (movement && game.controlsObject.activeInHierarchy)
				movement.onAxisChange (new Vector2 (Number (words [1]), Number (words [2])));
			else
				Console.WriteLine ("no joystick is shown");
			break;
		case "slider":
			// The setter raises onValueChanged only when the value differs from the current one,
			// so setting a slider to its present value does nothing.
			Find<Slider> (words [1]).value = Number (words [2]);
			break;
		case "hit":
			Hit (Find<Transform> (words [1]));
			break;
		case "ear":
			// Puts the player on the named ear, then sends the first Human the player's collider
			// as OnTriggerEnter, as the engine would when the two overlap.
			movement.transform.position = Find<Transform> (words [1]).position;
			Object.FindObjectsOfType<Human> () [0].gameObject.SendMessage ("OnTriggerEnter", movement.GetComponent<SphereCollider> ());
			break;
		case "background":
			foreach (var g in Object.FindObjectsOfType<GameObject> ())
				g.SendMessage ("OnApplicationFocus", false);
			break;
		case "show":
			Show ();
			break;
		default:
			// Any other word is a button press: the first active, interactable button whose click
			// delegate has that method name, whatever the button object is called. Two buttons
			// bound to the same method, such as liftButton_off and liftButton_on, are
			// interchangeable.
			var button = Object.FindObjectsOfType<Button> ().FirstOrDefault (b => b.interactable && b.onClick.Method.Name == words [0]);
			if (button)
				button.onClick ();
			else
				Console.WriteLine ("no button " + words [0] + " is shown");
			break;
		}
		// Loading here, after the command, lets the script that asked for a level finish its call
		// before its objects are destroyed. This covers requests from game scripts, such as a
		// restart button, as well as the menu and game commands.
		if (Application.requestedLevel != null)
			Load (Application.requestedLevel);
	}

	/// <summary>
	/// Invariant culture, so 0.5 is read with a point whatever the machine's locale.
	/// </summary>
	static float Number (string word) => float.Parse (word, CultureInfo.InvariantCulture);

	static T Find<T> (string name) where T : Component =>
		Object.FindObjectsOfType<T> ().FirstOrDefault (c => c.name == name) ?? throw new ArgumentException ("no " + name + " is shown");

	// The player touches the thing at the side where it is: a contact on its surface, 0.5 from its centre.
	static void Hit (Transform thing)
	{
		// Example: with the player at (0, 5, 10) and the wall at (15, 0, 10), the normal is (−15,
		// 5, 0) normalised, about (−0.95, 0.32, 0). The contact lies 0.5 from the wall's centre
		// along it, and the player is placed 0.1 further out.
		var normal = (movement.transform.position - thing.position).normalized;
		var point = thing.position + normal * 0.5f;
		movement.transform.position = point + normal * 0.1f;
		movement.gameObject.SendMessage ("OnCollisionEnter", new Collision {
			gameObject = thing.gameObject,
			contacts = new [] { new ContactPoint { point = point, normal = normal } }
		});
	}

	static void Load (string level)
	{
		// Cleared first, so a level asked for during this load's Awake or Start stays pending
		// until the end of the next command.
		Application.requestedLevel = null;
		// True includes inactive objects, so hidden panels go too; destroying a parent also
		// destroys its children.
		foreach (var g in Object.FindObjectsOfType<GameObject> (true))
			Object.Destroy (g);
		awoken.Clear ();
		started.Clear ();
		// Index 0 is the menu and 1 the game. A name not in levels gives −1 and, like any name but
		// menu, builds the game scene.
		Application.loadedLevel = Array.IndexOf (Application.levels, level);
		if (level == "menu")
			BuildMenu ();
		else
			BuildGame ();
		// Runs only Awake and Start, so the new scene is set up before the next command but no
		// frame has passed.
		Tick (false);
	}

	// One frame: Awake and Start where not yet run, physics, Update, LateUpdate.
	static void Frame ()
	{
		Time.realtimeSinceStartup += Time.deltaTime;
		Tick (true);
	}

	static void Tick (bool update)
	{
		foreach (var g in Live ())
			if (g.activeInHierarchy && awoken.Add (g))
				g.SendMessage ("Awake");
		foreach (var g in Live ())
			if (g.activeInHierarchy && started.Add (g))
				g.SendMessage ("Start");
		if (!update)
			return;
		// This is the only physics: each non-kinematic body on an active object moves by velocity
		// × deltaTime, with no gravity and no contacts. At 0.5 per second the player moves about
		// 0.0083 per frame. Collisions come only from the hit and ear commands.
		foreach (var body in Object.FindObjectsOfType<Rigidbody> ())
			if (!body.isKinematic)
				body.transform.position += body.velocity * Time.deltaTime;
		// Every Update runs before any LateUpdate, so the camera's LateUpdate follows where the
		// player moved this frame.
		foreach (var message in new [] { "Update", "LateUpdate" })
			foreach (var g in Live ())
				if (g.activeInHierarchy)
					g.SendMessage (message);
	}

	/// <summary>
	/// Lists objects that are active at call time and have a behaviour. Distinct keeps an object
	/// with several behaviours once, since SendMessage already reaches all of them.
	/// </summary>
	static List<GameObject> Live () => Object.FindObjectsOfType<MonoBehaviour> ().Select (b => b.gameObject).Distinct ().ToList ();

	static void Show ()
	{
		Console.WriteLine ("shown: " + string.Join (", ", Object.FindObjectsOfType<GameObject> ().Where (g => panels.Contains (g.name)).Select (g => g.name)));
		Console.WriteLine ("buttons: " + string.Join (", ", Object.FindObjectsOfType<Button> ().Where (b => b.interactable).Select (b => b.onClick.Method.Name)));
		foreach (var text in Object.FindObjectsOfType<Text> ())
			Console.WriteLine (text.name + ": " + text.text);
		foreach (var slider in Object.FindObjectsOfType<Slider> ())
			Console.WriteLine ("slider " + slider.name + ": " + slider.value);
		foreach (var image in Object.FindObjectsOfType<Image> ())
			Console.WriteLine (image.name + ": " + image.sprite?.name + " filled " + image.fillAmount);
		foreach (var renderer in Object.FindObjectsOfType<MeshRenderer> ())
			Console.WriteLine (renderer.name + ": " + string.Join ("; ", renderer.materials.Select (m => m.color + " " + m.mainTexture?.name)));
		foreach (var animator in Object.FindObjectsOfType<Animator> ())
			Console.WriteLine (animator.name + ": " + string.Join (", ", animator.parameters.Where (p => p.Value).Select (p => p.Key)));
		// Stops here on the menu scene, where movement is destroyed or was never set.
		if (!movement)
			return;
		var player = movement.transform;
		Console.WriteLine ("player at " + player.position + ", velocity " + player.GetComponent<Rigidbody> ().velocity + ", rotation " + player.eulerAngles + ", body " + movement.innerObject.transform.localRotation.eulerAngles
			+ ", collider " + (player.GetComponent<SphereCollider> ().enabled ? "on" : "off") + ", buzz " + (game.mosquitoZumm.isPlaying ? "playing" : "paused")
			+ " at pitch " + game.mosquitoZumm.pitch.ToString ("0.##") + ", volume " + AudioListener.volume);
		Console.WriteLine ("camera distance " + movement.camSF.distance.ToString ("0.##") + ", height " + movement.camSF.height.ToString ("0.##"));
	}

	static GameObject Make (string name, GameObject parent = null, bool active = true)
	{
		var g = new GameObject (name);
		g.transform.parent = parent?.transform;
		g.SetActive (active);
		return g;
	}

	static T Add<T> (string name, GameObject parent = null) where T : Component, new () => Make (name, parent).AddComponent<T> ();

	static GameObject ButtonFor (Action click, GameObject parent, string name = null, bool active = true)
	{
		// Named after the click method unless a name is given. The button command matches on the
		// method name either way.
		var button = Add<Button> (name ?? click.Method.Name, parent);
		button.onClick = click;
		button.gameObject.SetActive (active);
		return button.gameObject;
	}

	static MeshRenderer Renderer (string name, GameObject parent, int materials)
	{
		var renderer = Add<MeshRenderer> (name, parent);
		renderer.materials = Enumerable.Range (0, materials).Select (i => new Material { name = name + i }).ToArray ();
		return renderer;
	}

	/// <summary>
	/// Three placeholders named decal0 to decal2. Sprites and textures built this way share names
	/// index by index, which is how the tests check a chosen decal.
	/// </summary>
	static T[] Art<T> () where T : Object, new () => Enumerable.Range (0, 3).Select (i => new T { name = "decal" + i }).ToArray ();

	static void BuildMenu ()
	{
		var mixerObject = Make ("ColorMixer");
		var mixer = mixerObject.AddComponent<ColorMixer> ();
		mixer.bodyMaterial = new [] { Renderer ("body", mixerObject, 2) };
		Add<Slider> ("R", mixerObject).onValueChanged = mixer.slider_R;
		Add<Slider> ("G", mixerObject).onValueChanged = mixer.slider_G;
		Add<Slider> ("B", mixerObject).onValueChanged = mixer.slider_B;
		var selectorObject = Make ("DecalSelector");
		selectorObject.AddComponent<Image> ();
		var selector = selectorObject.AddComponent<DecalSelector> ();
		selector.decals = Art<Sprite> ();
		selector.decalTextures = Art<Texture> ();
		selector.decalRenderer = Renderer ("decal", selectorObject, 1);
		ButtonFor (selector.NextDecal, selectorObject);
		ButtonFor (selector.PrevDecal, selectorObject);
	}

	static void BuildGame ()
	{
		var gameObject = Make ("Game");
		gameObject.tag = "Game";
		game = gameObject.AddComponent<Game> ();
		game.xpDisplay = Add<Text> ("xpDisplay");
		game.eDisplay = Add<Text> ("eDisplay");
		game.scoreAnimator = Add<Animator> ("scoreAnimator");
		game.popupAnim = Make ("popupAnim", null, false);
		game.skyBox = new Material { name = "skyBox" };

		var player = Make ("mosquito");
		player.tag = "mosquito";
		player.transform.position = new Vector3 (0, 5, 0);
		player.AddComponent<Rigidbody> ();
		player.AddComponent<SphereCollider> ();
		game.mosquitoZumm = player.AddComponent<AudioSource> ();
		game.mosquitoZumm.Play ();
		var inner = Make ("inner", player);
		player.AddComponent<ColorLoader> ().bodyMaterial = new [] { Renderer ("body", inner, 2) };
		var decalLoader = player.AddComponent<DecalLoader> ();
		decalLoader.decals = Art<Texture> ();
		decalLoader.toApply = Renderer ("decal", inner, 1);
		movement = player.AddComponent<Movement> ();
		movement.player = player;
		movement.innerObject = inner;
		movement.mosquitoZumm = game.mosquitoZumm;
		movement.eyeAnimator = Add<Animator> ("eyes", inner);
		movement.LegsAnimator = Add<Animator> ("legs", inner);
		movement.wingsAnimator = Add<Animator> ("wings", inner);
		game.inGameJet = Make ("inGameJet", player);
		movement.jetFlame = game.inGameJet.AddComponent<ParticleSystem> ();
		game.mainCam = Add<Camera> ("camera");
		movement.camAnimator = game.mainCam.gameObject.AddComponent<Animator> ();
		movement.camSF = game.mainCam.gameObject.AddComponent<SmoothFollow> ();
		movement.camSF.target = player.transform;
		movement.camSF.distance = 0.5f;
		movement.camSF.height = 0.2f;

		var controls = game.controlsObject = Make ("controlsObject");
		game.boostButton = ButtonFor (movement.Boost, controls, "boostButton");
		movement.takeOffButton = ButtonFor (movement.TakeOff, controls, "takeOffButton", false);
		movement.liftButton_off = ButtonFor (movement.Lift, controls, "liftButton_off", false);
		movement.liftButton_on = ButtonFor (movement.Lift, controls, "liftButton_on", false);
		game.inGameBuyPlace = ButtonFor (game.ShowBuyPanel, controls, "inGameBuyPlace");
		// The pause button is a root object outside controlsObject, so hiding the controls leaves
		// it shown.
		game.pauseButton = ButtonFor (game.Pause, null, "pauseButton").GetComponent<Button> ();
		var pause = game.pausePanel = Make ("pausePanel", null, false);
		game.statScreen1total = Add<Text> ("statScreen1total", pause);
		game.statScreen1curr = Add<Text> ("statScreen1curr", pause);
		game.btntxt1 = Add<Text> ("btntxt1", pause);
		game.btntxt2 = Add<Text> ("btntxt2", pause);
		foreach (var click in new Action [] { game.Pause, game.ToggleSound, game.OpenTutorial, game.RestartGame, game.ExitGame })
			ButtonFor (click, pause);
		ButtonFor (game.CloseTutorial, game.tutorialPanel = Make ("tutorialPanel", null, false));
		var buy = game.buyPanel = Make ("buyPanel", null, false);
		ButtonFor (game.BuyItem, buy);
		ButtonFor (game.CloseBuyPanel, buy);
		var over = movement.gameOverScreen = game.gOverPanel = Make ("gOverPanel", null, false);
		game.statScreen2total = Add<Text> ("statScreen2total", over);
		game.statScreen2curr = Add<Text> ("statScreen2curr", over);
		ButtonFor (game.RestartGame, over);
		ButtonFor (game.ExitGame, over);

		game.minigameObject = Make ("minigameObject", null, false);
		// Adding a RectTransform replaces the object's plain Transform.
		var searcher = new GameObject ("searcher").AddComponent<RectTransform> ();
		searcher.parent = game.minigameObject.transform;
		searcher.gameObject.AddComponent<miniGameEngine> ();
		var bar = new GameObject ("bar").AddComponent<RectTransform> ();
		bar.parent = searcher;
		var barAutoDestroy = bar.gameObject.AddComponent<BarAutoDestroy> ();
		barAutoDestroy.searcher = searcher;
		// Its Button lets StartDestroy be typed as a command.
		barAutoDestroy.destroyTime = 2;
		bar.gameObject.AddComponent<Button> ().onClick = barAutoDestroy.StartDestroy;

		var humanObject = Make ("human");
		humanObject.tag = "human";
		humanObject.transform.position = new Vector3 (10, 0, 0);
		humanObject.AddComponent<Animator> ();
		humanObject.AddComponent<AudioSource> ();
		var human = humanObject.AddComponent<Human> ();
		human.body = Renderer ("humanBody", humanObject, 1);
		var nervBar = Make ("nervBar", humanObject);
		var nervImage = nervBar.AddComponent<nervBarController> ().bar = nervBar.AddComponent<Image> ();
		nervImage.fillAmount = 0;
		// Ear positions are set directly in world space: 0.3 to either side of the human, at
		// height 1.6.
		Make ("ear1", humanObject).AddComponent<SphereCollider> ().transform.position = new Vector3 (9.7f, 1.6f, 0);
		Make ("ear2", humanObject).AddComponent<SphereCollider> ().transform.position = new Vector3 (10.3f, 1.6f, 0);

		// Five things in a row at z = 10. Each is tagged with its own name except wall, which
		// stays Untagged as a plain surface, and water sits lower, at y = −5.
		foreach (var (name, x) in new [] { ("liftable", -10), ("animal", -5), ("moveable", 5), ("water", 0), ("wall", 15) }) {
			var thing = Make (name);
			thing.tag = name == "wall" ? "Untagged" : name;
			thing.transform.position = new Vector3 (x, name == "water" ? -5 : 0, 10);
			thing.AddComponent<SphereCollider> ();
			// liftable and animal get kinematic bodies, which Tick never moves; moveable gets no
			// body here.
			if (name == "liftable" || name == "animal")
				thing.AddComponent<Rigidbody> ().isKinematic = true;
		}
	}
}
