/*
 * Builds the game in code: Go makes every object, leaving parentless ones inactive and letting
 * children follow their parent, while Group can start a child switched off. Build wires each
 * manager root's fields to its children and to the prefabs. It then activates the roots one by one
 * at the end, so no component on them wakes before all wiring is done. Runner relies on the object
 * names given here and on the board camera.
 */
using System.Collections.Generic;
using MiroRix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host {

	/// <summary>
	/// Builds in code what the scene and its prefabs hold: the managers with their fields wired as the
	/// inspector would, window prefabs with their labels and buttons, and blank board placeholders.
	/// Prefabs are inactive objects outside the scene; the scene's objects are activated last, in order.
	/// </summary>
	public static class Scene {

		/// <summary>
		/// Set by Build and read by Runner.MoveMouse to turn world positions into pointer
		/// positions; null before Build has run.
		/// </summary>
		public static Camera camera;

		/// <summary>Builds and activates the scene; the seed makes a run repeatable.</summary>
		public static void Build(int seed = 1) {
			// Seeds UnityEngine.Random, which Board.RandomlyPlaceBoardEntities draws from, so the
			// same seed and the same input lines repeat the same draws.
			Random.InitState(seed);
			var roots = new List<GameObject>();
			var windowManager = Manager<WindowManager>("WindowManager", roots);
			// Each window prefab comes from Window<T>, parentless and inactive, so none of these
			// nine is part of the active scene.
			windowManager.windowPrefabs = new List<Window> { SplashWindow(), MainMenu(), SinglePlayer(), Brief(), Options(), VisualSettings(), ResolutionVerify(), Paused(), Alert() };

			var cameras = Manager<CameraManager>("CameraManager", roots);
			cameras.whiteCamera = Add<Camera>("whiteCamera", cameras.transform);

			var audio = Manager<AudioManager>("AudioManager", roots);
			// AudioClip.Create with 22050 samples at 44100 Hz makes half-second clips, so
			// PlayOneShotById returns 0.5 for them. The names must equal the ids looked up, such
			// as BoardEntity's sound names and the MainMenu mode name.
			foreach(var id in new[] { "MainMenu", "CapitalShip_Move", "Fighter_Attack", "CapitalShip_Attack", "Explosion_Small", "Explosion_Large" }) {
				audio.clips.Add(AudioClip.Create(id, 22050, 1, 44100, false));
			}
			audio.sfxSource = Add<AudioSource>("Sfx", audio.transform);
			audio.musicSource = Add<AudioSource>("Music", audio.transform);

			var assets = Manager<AssetsManager>("AssetsManager", roots);
			for(var i = 1; i <= 7; i++) {
				var explosion = Prefab("Explosion" + i);
				explosion.AddComponent<ParticleSystem>().duration = 1f;
				explosion.AddComponent<AssetManagerAutoReset>().id = i;
				assets.explosionPrefabs.Add(explosion);
			}

			var overlay = Manager<OverlayUIManager>("OverlayUIManager", roots);
			overlay.devPanel = DevPanel(overlay.transform);

			var render = Manager<GameRender>("GameRender", roots);
			render.boardTilePrefab = TilePrefab();
			render.boardEntityPrefab = EntityPrefab();
			render.boardAxisLabelPrefab = Prefab("BoardAxisLabel").AddComponent<BoardAxisLabelRender>();
			render.boardAxisLabelPrefab.mainLbl = Label("mainLbl", render.boardAxisLabelPrefab.transform);

			var ui = Manager<GameUIManager>("GameUIManager", roots);
			ui.player2Panel = Add<GamePlayerPanel>("player2Panel", ui.transform);
			var chat = ui.player2Panel.chatBox = Add<ChatBox>("chatBox", ui.player2Panel.transform);
			// bubbleGrp starts switched off inside an active chatBox, so chatLbl stays inactive
			// until the group is switched on; selectedGrp below works the same way.
			chat.bubbleGrp = Group("bubbleGrp", chat.transform, false);
			chat.chatLbl = Label("chatLbl", chat.bubbleGrp.transform);
			ui.selectedGrp = Group("selectedGrp", ui.transform, false);
			ui.selectedNameLbl = Label("selectedNameLbl", ui.selectedGrp.transform);
			ui.selectedPowerLbl = Label("selectedPowerLbl", ui.selectedGrp.transform);

			var input = Manager<InputManager>("InputManager", roots);
			camera = Add<Camera>("BoardCamera", input.transform);
			camera.orthographic = true;
			// Size 32 is half the view height, so 64 world units fit top to bottom around x 13, z
			// -25. Euler(90, 0, 0) makes the camera look straight down with world +Z as screen up,
			// so a point's height does not move it on screen.
			camera.orthographicSize = 32f;
			camera.transform.position = new Vector3(13f, 60f, -25f);
			camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			input.cam = camera;
			input.gameUIManager = ui;
			var floor = Add<BoxCollider>("Floor", input.transform);
			floor.gameObject.layer = LayerMask.NameToLayer("Floor");
			// A flat box 1000 units wide on the Floor layer, centred on the origin, lies under the
			// whole 64-unit-tall view.
			floor.size = new Vector3(1000f, 0f, 1000f);

			Manager<SteamManager>("SteamManager", roots);
			Manager<ServerManager>("ServerManager", roots);
			Manager<SceneManager>("SceneManager", roots);
			// Each SetActive call runs Awake and OnEnable on that root's active components before
			// the next root is switched on, so a manager's Awake sees only the static instances
			// set by managers earlier in the list.
			foreach(var root in roots) {
				root.SetActive(true);
			}
		}

		/// <summary>
		/// A null parent marks a prefab or a manager root, switched off at once so nothing added to
		/// it wakes; a child stays active and follows its parent. Instantiate copies the flag, so
		/// copies of these prefabs come out inactive.
		/// </summary>
		static GameObject Go(string name, Transform parent) {
			var go = new GameObject(name);
			if(parent == null) {
				go.SetActive(false);
			} else {
				go.transform.SetParent(parent);
			}
			return go;
		}

		static GameObject Prefab(string name) {
			return Go(name, null);
		}

		static T Manager<T>(string name, List<GameObject> roots) where T : Component {
			return Add<T>(name, null, roots);
		}

		static T Add<T>(string name, Transform parent, List<GameObject> roots = null) where T : Component {
			var go = Go(name, parent);
			if(roots != null) {
				roots.Add(go);
			}
			return go.AddComponent<T>();
		}

		static TextMeshProUGUI Label(string name, Transform parent, string text = "") {
			var label = Add<TextMeshProUGUI>(name, parent);
			label.text = text;
			return label;
		}

		/// <summary>
		/// Runner's press and click find objects by these names and take the first active match, so
		/// a name used in several windows, such as backBtn, is only unambiguous while one of those
		/// windows is active.
		/// </summary>
		static Button Btn(string name, Transform parent, string caption) {
			var button = Add<Button>(name, parent);
			Label("Label", button.transform, caption);
			return button;
		}

		/// <summary>
		/// Unlike Go, it sets the child's own flag, so a group made with active false stays off
		/// after its root is switched on.
		/// </summary>
		static GameObject Group(string name, Transform parent, bool active = true) {
			var go = Go(name, parent);
			go.SetActive(active);
			return go;
		}

		static BoardTileRender TilePrefab() {
			var tile = Prefab("BoardTile").AddComponent<BoardTileRender>();
			var t = tile.transform;
			tile.gameObject.layer = LayerMask.NameToLayer("BoardTile");
			tile.gameObject.AddComponent<BoxCollider>().size = new Vector3(5f, 0.2f, 5f);
			tile.hoverObj = Group("Hover", t, false);
			tile.selectedObj = Group("Selected", t, false);
			// Index 0 of pathObjs and baseObjs holds null, so the overlays start at index 1, all
			// switched off.
			tile.pathObjs = new[] { null, Group("PathValid", t, false), Group("PathP1", t, false), Group("PathP2", t, false) };
			tile.baseObjs = new[] { null, Group("BaseP1", t, false), Group("BaseP2", t, false), Group("BaseP1Placement", t, false), Group("BaseP2Placement", t, false) };
			tile.arrowPrefab = Prefab("Arrow");
			return tile;
		}

		static BoardEntityRender EntityPrefab() {
			var e = Prefab("BoardEntity").AddComponent<BoardEntityRender>();
			e.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 4f);
			// Keyframe(time, value) has flat tangents, so each segment eases as 3t²-2t³: bankCurve
			// peaks at 1 at 0.5, with Evaluate(0.25) = 0.5, and moveInCurve is not linear, giving
			// 0.15625 at 0.25.
			e.bankCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
			e.moveInCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			e.uiCanvas = Add<Canvas>("uiCanvas", e.transform);
			var c = e.uiCanvas.transform;
			e.uiFighter = Group("uiFighter", c);
			Label("Label", e.uiFighter.transform, "Fighter");
			e.uiPower = Group("uiPower", c);
			e.powerLbl = Label("powerLbl", e.uiPower.transform);
			e.uiQuantity = Group("uiQuantity", c);
			e.p1QuantityGrp = Group("p1QuantityGrp", e.uiQuantity.transform);
			e.p1QuantityLbl = Label("p1QuantityLbl", e.p1QuantityGrp.transform);
			e.p2QuantityGrp = Group("p2QuantityGrp", e.uiQuantity.transform);
			e.p2QuantityLbl = Label("p2QuantityLbl", e.p2QuantityGrp.transform);
			// Created once and shared by position (P1, P2, P1Hidden, P2Hidden): every hull, and
			// base_P1 and base_P2, point at these same four objects.
			var m = new[] { new Material("P1"), new Material("P2"), new Material("P1Hidden"), new Material("P2Hidden") };
			e.base_Neutral = new Material("Neutral");
			e.base_P1 = m[0];
			e.base_P2 = m[1];
			e.lightFighterPrefab = Ship("LightFighter", m);
			e.heavyFighterPrefab = Ship("HeavyFighter", m);
			e.carrierPrefab = Ship("Carrier", m);
			e.battleCruiserPrefab = Ship("BattleCruiser", m);
			e.dreadnoughtPrefab = Ship("Dreadnought", m);
			e.commandShipPrefab = Ship("CommandShip", m);
			e.negaspherePrefab = Ship("Negasphere", m);
			e.minefieldPrefab = Ship("Minefield", m);
			e.searcherPrefab = Ship("Searcher", m);
			e.doomstarPrefab = Ship("Doomstar", m);
			e.quantumShipPrefab = Ship("QuantumShip", m);
			e.longLancePrefab = Ship("LongLance", m);
			e.unknownShipPrefab = Ship("UnknownShip", m);
			var hole = Prefab("BlackHole").AddComponent<BlackHoleRender>();
			hole.planet = Group("Planet", hole.transform).transform;
			hole.gameObject.AddComponent<BlackHole>().dir = 1;
			e.blackHolePrefab = hole.gameObject;
			return e;
		}

		/// <summary>
		/// Ship reads m by position and needs at least four entries; the idle engine starts shown
		/// and the moving one hidden.
		/// </summary>
		static GameObject Ship(string name, Material[] m) {
			var ship = Prefab(name).AddComponent<ShipBaseRender>();
			ship.idleEngineObj = Group("EngineIdle", ship.transform);
			ship.moveEngineObj = Group("EngineMove", ship.transform, false);
			var hull = Add<ShipMeshRender>("Hull", ship.transform);
			hull.gameObject.AddComponent<ShipInstanceRender>();
			hull.gameObject.AddComponent<Renderer>();
			hull.p1Material = m[0];
			hull.p2Material = m[1];
			hull.p1HiddenMaterial = m[2];
			hull.p2HiddenMaterial = m[3];
			return ship.gameObject;
		}

		static T Window<T>() where T : Window {
			return Prefab(typeof(T).Name).AddComponent<T>();
		}

		static Window SplashWindow() {
			var w = Window<SplashWindow>();
			w.loadingGrp = Add<CanvasGroup>("loadingGrp", w.transform);
			Label("Label", w.loadingGrp.transform, "Loading...");
			return w;
		}

		static Window MainMenu() {
			var w = Window<MainMenuWindow>();
			w.singlePlayerBtn = Btn("singlePlayerBtn", w.transform, "Single Player");
			w.optionsBtn = Btn("optionsBtn", w.transform, "Options");
			w.updateLbl = Label("updateLbl", w.transform, "An update is available");
			return w;
		}

		static Window SinglePlayer() {
			var w = Window<SinglePlayerMenuWindow>();
			var t = w.transform;
			// The scenario panel is a prefab of its own, not a child of the window, with its
			// Button on the panel object itself.
			var panel = Prefab("ScenarioPanel").AddComponent<ScenarioPanel>();
			panel.button = panel.gameObject.AddComponent<Button>();
			panel.nameLbl = Label("nameLbl", panel.transform);
			panel.lockedGrp = Group("lockedGrp", panel.transform);
			panel.selectedGrp = Group("selectedGrp", panel.transform);
			w.scenarioPanelPrefab = panel;
			w.contentView = Group("contentView", t).transform;
			w.backBtn = Btn("backBtn", t, "Back");
			w.titleLbl = Label("titleLbl", t);
			w.subTitleLbl = Label("subTitleLbl", t);
			w.scenarioContentsGrp = Group("scenarioContentsGrp", t);
			var c = w.scenarioContentsGrp.transform;
			w.scenarioButtons = new List<ScenarioButton>();
			for(var i = 1; i <= 2; i++) {
				var button = Add<ScenarioButton>("scenarioBtn" + i, c);
				button.button = button.gameObject.AddComponent<Button>();
				button.numberLbl = Label("numberLbl", button.transform);
				button.completedGrp = Group("completedGrp", button.transform);
				button.lockedGrp = Group("lockedGrp", button.transform);
				button.lastGrp = Group("lastGrp", button.transform);
				w.scenarioButtons.Add(button);
			}
			w.scenarioGrp = Group("scenarioGrp", c);
			var s = w.scenarioGrp.transform;
			w.scenarioTitleLbl = Label("scenarioTitleLbl", s);
			w.scenarioBoardSizeLbl = Label("scenarioBoardSizeLbl", s);
			w.scenarioShipCountLbl = Label("scenarioShipCountLbl", s);
			w.scenarioBodyLbl = Label("scenarioBodyLbl", s);
			w.startGameBtn = Btn("startGameBtn", c, "Start");
			w.lockedLbl = Label("lockedLbl", c);
			return w;
		}

		static Window Brief() {
			var w = Window<ScenarioBriefWindow>();
			w.nameLbl = Label("nameLbl", w.transform);
			w.titleLbl = Label("titleLbl", w.transform);
			w.bodyLbl = Label("bodyLbl", w.transform);
			w.startBtn = Btn("startBtn", w.transform, "Start");
			return w;
		}

		static Window Options() {
			var w = Window<OptionsWindow>();
			w.visualSettingsBtn = Btn("visualSettingsBtn", w.transform, "Visual Settings");
			w.backBtn = Btn("backBtn", w.transform, "Back");
			return w;
		}

		static Window VisualSettings() {
			var w = Window<VisualSettingsWindow>();
			w.resolutionDrp = Add<Dropdown>("resolutionDrp", w.transform);
			w.fullScreenChk = Add<Toggle>("fullScreenChk", w.transform);
			w.applyBtn = Btn("applyBtn", w.transform, "Apply");
			w.backBtn = Btn("backBtn", w.transform, "Back");
			return w;
		}

		static Window ResolutionVerify() {
			var w = Window<ResolutionVerifyWindow>();
			w.revertingLbl = Label("revertingLbl", w.transform);
			// Targets set in the inspector: Instantiate re-points them to the copy.
			Btn("revertBtn", w.transform, "Revert").onClick.AddListener(w.ClickRevert);
			// Neither button is kept in a field; the listener is its only link to the window, and
			// Runner reaches it by name.
			Btn("keepBtn", w.transform, "Keep").onClick.AddListener(w.ClickKeep);
			return w;
		}

		static Window Paused() {
			var w = Window<GamePausedWindow>();
			w.resumeBtn = Btn("resumeBtn", w.transform, "Resume");
			w.quitBtn = Btn("quitBtn", w.transform, "Quit");
			return w;
		}

		static Window Alert() {
			var w = Window<AlertWindow>();
			w.titleLbl = Label("titleLbl", w.transform);
			w.messageLbl = Label("messageLbl", w.transform);
			w.okBtn = Btn("okBtn", w.transform, "OK");
			return w;
		}

		static DevPanel DevPanel(Transform parent) {
			var p = Add<DevPanel>("DevPanel", parent);
			// Switched off before Build activates the roots, so the panel stays hidden and its
			// components do not wake until it is shown.
			p.gameObject.SetActive(false);
			var t = p.transform;
			p.closeBtn = Btn("closeBtn", t, "Close");
			p.showOppositionChk = Check("showOppositionChk", t, "Show opposition");
			p.unlockScenariosChk = Check("unlockScenariosChk", t, "Unlock scenarios");
			p.aiPlayMovesChk = Check("aiPlayMovesChk", t, "AI plays moves");
			p.testScenariosDrp = Add<Dropdown>("testScenariosDrp", t);
			p.testScenarioBtn = Btn("testScenarioBtn", t, "Play test scenario");
			p.clearPrefsBtn = Btn("clearPrefsBtn", t, "Clear prefs");
			return p;
		}

		/// <summary>
		/// Returns the Toggle on the named object, so Runner's press finds it there and flips isOn;
		/// the caption is a UI Text, not TextMeshPro.
		/// </summary>
		static Toggle Check(string name, Transform parent, string caption) {
			var custom = Add<CustomUIToggle>(name, parent);
			custom.toggle = custom.gameObject.AddComponent<Toggle>();
			custom.mainLbl = Add<Text>("Label", custom.transform);
			custom.mainLbl.text = caption;
			custom.toggleGraphics = new[] { Group("checkmark", custom.transform) };
			return custom.toggle;
		}
	}
}
