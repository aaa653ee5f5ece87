/*
 * Builds the Menu and Game scenes and the shared assets in code. Start makes the persistent
 * prefabs and Resources entries once, hooks Build into SceneManager and loads Menu. Each later
 * load calls Build, which clears and refills the buttons and panels registries that Program prints
 * and presses. Fields the game keeps private are filled through Set by reflection, the way a scene
 * file would set them. Button callbacks close over the objects of the scene that made them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Unity host's part: the assets (prefabs, Resources "Balls" and "Slicers") and the Menu and
/// Game scenes, built as Unity would load them, with serialized fields set as a scene file sets them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// A pressable control. isShown decides both whether Program lists it and whether Press accepts
    /// it.
    /// </summary>
    public class Button
    {
        public Func<bool> isShown;
        public Action onClick;
    }

    public static string current;
    public static Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    public static List<GameObject> panels = new List<GameObject>();
    /// <summary>
    /// Persistent templates, made once and never active themselves. _tutorSlicers holds the fixed
    /// straight slicer first and then the rotatable one.
    /// </summary>
    static GameObject _star, _starCollect;
    static Slicer[] _tutorSlicers;

    public static void Start()
    {
        // _star also marks that the assets exist, so a second Start reuses them instead of
        // registering them again.
        if (_star == null) {
            MakeAssets();
        }
        // The hook must be set before the load, since the load is what calls Build.
        SceneManager.buildScene = Build;
        SceneManager.LoadScene("Menu");
    }

    public static bool Press(string name)
    {
        // Unknown names and hidden buttons are both refused with false, so Run reports a wrong
        // command.
        if (!buttons.ContainsKey(name) || !buttons[name].isShown()) return false;
        buttons[name].onClick();
        return true;
    }

    static void Set(object target, string field, object value)
    {
        // Walks from the runtime type up through its base types, so private fields declared on a
        // base class are found too.
        for (var t = target.GetType(); ; t = t.BaseType) {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) {
                f.SetValue(target, value);
                return;
            }
        }
    }

    static GameObject Prefab(string name, string tag, float radius)
    {
        var go = new GameObject(name) { tag = tag };
        // Inactive and kept across scene loads, so it serves as a template rather than a live
        // object.
        go.SetActive(false);
        go.AddComponent<CircleCollider2D>().radius = radius;
        Object.DontDestroyOnLoad(go);
        return go;
    }

    static GameObject Ball(string name)
    {
        var go = Prefab(name, "Ball", 0.25f);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<Ball>();
        return go;
    }

    static Slicer MakeSlicer(string name, bool isRotateAllowed, float x1, float y1, float x2, float y2)
    {
        var slicer = Prefab(name, "Slicer", 0.5f).AddComponent<Slicer>();
        slicer.isRotateAllowed = isRotateAllowed;
        slicer.directions = new[] { new Vector2(x1, y1), new Vector2(x2, y2) };
        return slicer;
    }

    static void Asset(string folder, ItemShop asset, string id, int cost)
    {
        asset.id = id;
        Set(asset, "_cost", cost);
        Resources.Register(folder, asset);
    }

    static void MakeAssets()
    {
        _star = Prefab("Star", "Star", 0.25f);
        _starCollect = new GameObject("StarCollect");
        _starCollect.SetActive(false);
        Object.DontDestroyOnLoad(_starCollect);

        // Straight cuts up and down, and Corner cuts right and up. The fixed pair cut left and
        // right, and left and down, and cannot rotate.
        Slicer straight = MakeSlicer("Straight", true, 0, 1, 0, -1), corner = MakeSlicer("Corner", true, 1, 0, 0, 1);
        Slicer straightFixed = MakeSlicer("StraightFixed", false, 1, 0, -1, 0), cornerFixed = MakeSlicer("CornerFixed", false, -1, 0, 0, -1);
        _tutorSlicers = new[] { straightFixed, straight };

        var balls = ScriptableObject.CreateInstance<BallSet>();
        balls.prefab = Ball("Ball");
        // 0_default is free and 1_gold costs 5. Asset writes the cost into the private _cost
        // field.
        Asset("Balls", balls, "0_default", 0);
        balls = ScriptableObject.CreateInstance<BallSet>();
        balls.prefab = Ball("GoldBall");
        Asset("Balls", balls, "1_gold", 5);

        var slicers = ScriptableObject.CreateInstance<SlicerSet>();
        slicers.prefabs = new[] { straight, corner };
        Asset("Slicers", slicers, "0_default", 0);
        slicers = ScriptableObject.CreateInstance<SlicerSet>();
        slicers.prefabs = new[] { straightFixed, cornerFixed };
        Asset("Slicers", slicers, "1_fixed", 3);
    }

    static GameObject Panel(string name, bool isActive)
    {
        var go = new GameObject(name);
        go.SetActive(isActive);
        panels.Add(go);
        return go;
    }

    static Text Label(string name, GameObject owner = null)
    {
        // With an owner, the Text sits on that object and Print shows it under the owner's name,
        // so StarsGameover is listed as PanelCompleted.
        return (owner ?? new GameObject(name)).AddComponent<Text>();
    }

    static void AddButton(string name, Func<bool> isShown, Action onClick)
    {
        buttons[name] = new Button { isShown = isShown, onClick = onClick };
    }

    static void Build(string scene)
    {
        current = scene;
        // Clearing drops the previous scene's buttons and panels, whose callbacks point at objects
        // of that scene.
        buttons.Clear();
        panels.Clear();
        if (scene == "Menu") {
            BuildMenu();
        } else {
            BuildGame();
        }
    }

    static void BuildMenu()
    {
        var ui = new GameObject("UI").AddComponent<UIController>();
        Set(ui, "_textStars", Label("Stars"));
        AddButton("Play", () => true, ui.Play);

        var shop = new GameObject("Shop");
        // The back event is created here and closes the shop when ShopPanel sees Escape.
        shop.AddComponent<ShopPanel>().onHardwareBackButtonClick = new UnityEvent();
        shop.GetComponent<ShopPanel>().onHardwareBackButtonClick.AddListener(() => shop.SetActive(false));
        shop.SetActive(false);
        panels.Add(shop);
        // Shop is shown only while the panel is closed, and the item buttons only while it is
        // open, so one panel gates both.
        AddButton("Shop", () => !shop.activeSelf, () => shop.SetActive(true));
        foreach (var item in DataManager.instance.balls) {
            string id = item.id;
            // id is copied per item, so each button uses its own item's id, as in Ball 1_gold.
            AddButton("Ball " + id, () => shop.activeSelf, () => Singleton<ShopController>.instance.UseItem(ItemType.BALL, id));
        }
        foreach (var item in DataManager.instance.slicers) {
            string id = item.id;
            AddButton("Slicer " + id, () => shop.activeSelf, () => Singleton<ShopController>.instance.UseItem(ItemType.SLICER, id));
        }

        var store = new GameObject("Store");
        var events = store.AddComponent<PurchasingEvents>();
        // A non-consumable remove_ads product whose successful purchase calls
        // PurchasingEvents.RemoveAds.
        var removeAds = new Purchasable { generalProductID = "remove_ads", productType = ProductType.NonConsumable, onSuccesfulPurchase = new PurchaseEvent() };
        removeAds.onSuccesfulPurchase.AddListener(x => events.RemoveAds());
        store.AddComponent<Purchaser>().purchaseItems = new[] { removeAds };
        AddButton("RemoveAds", () => true, store.AddComponent<PurchaseItemButton>().OnClick);
    }

    static void BuildGame()
    {
        var field = new GameObject("Field");
        // MeshFilter and EdgeCollider2D must exist before Draw2D.MakeMesh, which looks them up.
        // This is the only edge collider the scene builds, and Slicer.Drop relies on that when it
        // finds the field with FindObjectOfType.
        field.AddComponent<MeshFilter>();
        field.AddComponent<MeshRenderer>();
        field.AddComponent<EdgeCollider2D>();
        var areaSliced = new GameObject("AreaSliced");
        areaSliced.SetActive(false);

        var level = new GameObject("Level").AddComponent<LevelController>();
        Set(level, "_gameField", field.AddComponent<Draw2D>());
        Set(level, "sizeX", 2.5f);
        Set(level, "sizeY", 4f);
        Set(level, "_starPrefab", _star);
        Set(level, "_starCollectPrefab", _starCollect);
        Set(level, "_levelColors", new[] { new Color(0.2f, 0.6f, 1f), new Color(1f, 0.5f, 0.2f), new Color(0.4f, 0.8f, 0.3f), new Color(0.8f, 0.3f, 0.7f), new Color(1f, 0.8f, 0.2f) });
        Set(level, "_canvasAreaSliced", areaSliced.AddComponent<RectTransform>());
        Set(level, "_textAreaSliced", Label("AreaSliced", areaSliced));

        var spawner = new GameObject("Spawner").AddComponent<SlicerSpawnerController>();
        spawner.transform.position = new Vector3(0, -5.5f);
        Set(spawner, "_rotationObjects", new[] { Panel("RotationControls", false) });
        Set(spawner, "_slicersTutor", _tutorSlicers);

        var ui = new GameObject("UI").AddComponent<UIController>();
        // The retry object is not a panel, so it stays out of the panels list and Print. Only its
        // active flag matters, through the TryAgain button.
        GameObject game = Panel("PanelGame", true), completed = Panel("PanelCompleted", false), lost = Panel("PanelLost", false), tryAgain = new GameObject("ButtonAdsToTryAgain");
        tryAgain.SetActive(false);
        Set(ui, "_panelGame", game);
        Set(ui, "_panelCompleted", completed);
        Set(ui, "_panelLost", lost);
        Set(ui, "_panelTutorial", Panel("PanelTutorial", false));
        Set(ui, "_ButtonAdsToTryAgain", tryAgain);
        Set(ui, "_textProgress", Label("Progress"));
        Set(ui, "_textLevel", Label("Level"));
        Set(ui, "_textStars", Label("Stars"));
        Set(ui, "_textStarsGameover", Label("StarsGameover", completed));
        var particle = Panel("LevelCompleteParticle", false);
        Set(ui, "_levelCompleteParticle", particle.AddComponent<ParticleSystem>());
        // Play is shown only on the completed panel, Reload on either end panel, and Menu always.
        AddButton("Play", () => completed.activeSelf, ui.Play);
        AddButton("Reload", () => completed.activeSelf || lost.activeSelf, ui.Reload);
        AddButton("Menu", () => true, ui.Menu);
        // The retry button sits on the lost panel.
        AddButton("TryAgain", () => lost.activeSelf && tryAgain.activeSelf, ui.TryAgain);

        // InputController is found through SingletonMono on first use, so one must exist in the
        // game scene.
        new GameObject("Input").AddComponent<InputController>();
    }
}
