// The game's scenes, built in code as the Unity scenes would hold them (the scenes aren't in the
// project). Missing art is a blank placeholder; prefabs are objects outside the scene.
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside Engine.Load while the engine defers Awake and OnEnable, so a builder
/// can assign fields right after AddComponent and Awake still sees them once the whole scene is
/// built.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Must run before the first Engine.Load, which looks scenes up by name; registering a name
    /// again replaces its builder.
    /// </summary>
    public static void Register()
    {
        // Taken out of the scene list, the AUDCLIPS object is not removed when a scene loads and
        // cannot be found by name, yet stays reachable as a resource.
        Engine.Resource("AUDCLIPS", Engine.Prefab(new GameObject("AUDCLIPS")));
        Engine.Scene("Init", Boot);
        Engine.Scene("1", Round);
        Engine.Scene("Mod", Sandbox);
    }

    public static void Boot()
    {
        Init init = Obj("Init").AddComponent<Init>();
        init.FailedInternet = Obj("FailedInternet", init.gameObject, false);
        init.gdpr = Obj("gdpr", init.gameObject, false);
        init.internetNotif = Obj("internetNotif", init.gameObject, false);
        // Bar is active itself but lies under the inactive Loading, so its Image stays dormant
        // until Loading is switched on.
        init.bar = Obj("Bar", Obj("Loading", init.gameObject, false)).AddComponent<Image>();
    }

    public static void Round()
    {
        GranManager gm = Obj("GranManager").AddComponent<GranManager>();
        gm.intro = Obj("Intro", null, false);
        gm.gamePlay = Obj("GamePlay", null, false);
        gm.loseSet = Obj("LoseSet", null, false);
        gm.timerTxt = Obj("Timer", gm.gamePlay).AddComponent<Text>();
        UI ui = Obj("UI").AddComponent<UI>();
        ui.blk = Obj("Black", ui.gameObject).AddComponent<Image>();
        ui.controls = Obj("Controls", ui.gameObject);
        ui.openButton = Obj("OpenButton", ui.gameObject);
        ui.pauseBtn = Obj("PauseButton", ui.gameObject);
        ui.dropButton = Obj("DropButton", ui.gameObject);
        ui.pauseScreen = Obj("PauseScreen", ui.gameObject, false);
        // The player is built first because each granny's head is handed its transform.
        Transform player = PlayerObj().transform;
        Obj("SkitBald");
        GameObject g = Granny("G", new Vector3(0, 0, 6), player);
        GranChanger changer = g.AddComponent<GranChanger>();
        changer.mesh = g.AddComponent<SkinnedMeshRenderer>();
        changer.mesh.material = new Material { name = "Granny" };
        changer.altMat = new Material { name = "GrannyAlt" };
        changer.teeths = Obj("Teeth", g);
        changer.eyes = Obj("Eyes", g);
        changer.hairs = Obj("Hair", g, false);
        Obj("SFX").AddComponent<AudioSource>();
        Obj("MDoor");
        Obj("plank_001");
        Obj("plank_002");
        Obj("Floor").tag = "Floor";
        Obj("Stairs").tag = "StairHelper";
        ItemObj("Melon", null);
        ItemObj("doorPlank", null);
        ItemObj("doorPlank1", null);
        Obj("FPS").AddComponent<Text>().gameObject.AddComponent<FPS>();
    }

    public static void Sandbox()
    {
        GameObject player = PlayerObj();
        player.GetComponent<Player>().invisible = true;
        PlayerMod pm = player.AddComponent<PlayerMod>();
        pm.line = Obj("Line", player, false);
        ItemSpawner spawner = Obj("ItemSpawner").AddComponent<ItemSpawner>();
        spawner.items = Obj("Items").transform;
        ItemObj("Hammer", spawner.items);
        ItemObj("Melon", spawner.items);
        Obj("NonSpawnable", spawner.items.gameObject);
        Obj("CREATEDITEMS");
        GameObject vix = Obj("VixObjects");
        Obj("Lamp", vix);
        Obj("Chair", vix);
        FurnitureSpawner furniture = Obj("FurnitureSpawner").AddComponent<FurnitureSpawner>();
        furniture.cabinet = Engine.Prefab(new GameObject("Cabinet"));
        furniture.door = Engine.Prefab(new GameObject("Door"));
        furniture.lamp = Engine.Prefab(new GameObject("FloorLamp"));
        furniture.couch = Engine.Prefab(new GameObject("Couch"));
        Obj("Floor").tag = "Floor";
        GameObject granny = Granny("Granny", new Vector3(0, 0, 6), player.transform);
        Obj("ModMenu").AddComponent<ModMenu>().grannys.Add(granny);
        // Built with no player, the ally's head has no target and does not track, and it is kept
        // out of the menu's list, which holds only enemies.
        Granny("Ally", new Vector3(4, 0, 6), null).GetComponent<GrannyAI>().ally = true;
    }

    /// <summary>
    /// The constructor already puts the object in the scene list; a false active makes it and
    /// everything parented under it inactive, since activity is inherited.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// RotationSpeed 2 turns the player 2 degrees a frame per unit of the Mouse X axis, so holding
    /// the axis at 1 gives 120 degrees a second at 60 frames.
    /// </summary>
    static GameObject PlayerObj()
    {
        GameObject go = Obj("Player");
        Player p = go.AddComponent<Player>();
        FirstPersonController fpc = go.AddComponent<FirstPersonController>();
        fpc.anim = Obj("Hands", go).AddComponent<Animator>();
        fpc.walkSound = new AudioClip { name = "step" };
        go.AddComponent<CapsuleCollider>();
        go.AddComponent<RotateCamera>().RotationSpeed = 2;
        p.sway = Obj("Sway", go).transform;
        return go;
    }

    /// <summary>
    /// With stoppingDistance 1 the agent halts one unit short: sent from (0,0,6) to a player at the
    /// origin at its default speed 3.5, it moves about 0.058 units a frame at 60 frames a second
    /// and stops at z 1 after about 86 frames.
    /// </summary>
    static GameObject Granny(string name, Vector3 at, Transform player)
    {
        GameObject go = Obj(name);
        go.transform.position = at;
        GrannyAI ai = go.AddComponent<GrannyAI>();
        ai.anim = go.AddComponent<Animator>();
        ai.deadGran = Engine.Prefab(new GameObject("DeadGranny"));
        go.AddComponent<NavMeshAgent>().stoppingDistance = 1;
        go.AddComponent<AudioSource>().clip = new AudioClip { name = "ouch" };
        go.AddComponent<CapsuleCollider>();
        FollowLook look = Obj("Head", Obj("Body", go)).AddComponent<FollowLook>();
        look.target = player;
        look.Track = player != null;
        return go;
    }

    static void ItemObj(string name, Transform parent)
    {
        // A null parent leaves the item at the scene root.
        GameObject go = Obj(name, parent?.gameObject);
        Item item = go.AddComponent<Item>();
        item.ChildSwayVector = new Vector3(0.3f, -0.2f, 0.5f);
        // No AudioSource is added here, so this line needs Item to bring one through
        // RequireComponent, which the engine adds before the component; without one it throws.
        item.GetComponent<AudioSource>().clip = new AudioClip { name = "thud" };
        if (name == "Melon")
            go.AddComponent<CapsuleCollider>();
        else
            go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
    }
}
