/*
 * Builds the two scenes in code and registers them with SceneManager: Menu holds only a
 * GameManager, and Game holds the whole level. Game lays out the UI, the pause menu and the seas,
 * four floor prefabs under an inactive parent, two live starting floors, the spawner, the
 * despawner, Medusa, the death zone and the player. It wires their private fields through Set.
 * Floor turns a row pattern into a piece with coins and obstacles, and every object comes from
 * Make, with its collider from Box.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Lays out the build's scenes in code, as their scene files would.
public static class Scenes
{
    // Rows of three lanes on a floor piece: C coin, O obstacle, A attackable, . nothing.
    private static string[][] floors =
    {
        new[] { "C..", ".O.", "..C" },
        new[] { ".C.", "A.C", ".C." },
        new[] { "O.C", ".C.", "C.A" },
        new[] { "..A", "C.C", ".O." }
    };

    /// <summary>
    /// The order of the AddScene calls is the build order: LoadScene(0) gives Menu and LoadScene(1)
    /// gives Game.
    /// </summary>
    public static void Register()
    {
        SceneManager.AddScene("Menu", () => Make("GameManager").AddComponent<GameManager>());
        SceneManager.AddScene("Game", Game);
    }

    private static void Game()
    {
        Make("Camera", null, new Vector3(0, 5, -10), "MainCamera");
        var coins = Make("Coins").AddComponent<Text>();
        coins.text = "0";
        var restartScreen = Make("RestartScreen");
        var finalTime = Make("FinalTime", restartScreen.transform).AddComponent<Text>();
        // Hidden only after FinalTime is made under it, so that label stays out of
        // FindObjectsOfType until the restart screen is shown; until then the coin counter is the
        // only live Text.
        restartScreen.SetActive(false);
        Set(Make("Timer", tag: "Time").AddComponent<FinalTimer>(), "text", finalTime);
        var pause = Make("PauseMenu").AddComponent<PauseMenu>();
        pause.Pause = Make("Pause", pause.transform);
        pause.Options = Make("Options", pause.transform);
        pause.Pause.SetActive(false);
        pause.Options.SetActive(false);
        var sea1 = Make("Sea");
        var sea2 = Make("UnderworldSea");
        sea2.SetActive(false);

        // Prefabs are kept under an inactive object, so that they are not live.
        var prefabs = Make("Prefabs");
        // Deactivated before any floor is built, so components added to the prefab floors are not
        // woken here; only copies made by Instantiate get woken.
        prefabs.SetActive(false);
        var terrain = new GameObject[floors.Length];
        for (int i = 0; i < floors.Length; i++)
        {
            terrain[i] = Floor("Floor" + i, prefabs.transform, 0, floors[i]);
        }
        // Two empty live pieces 30 long, centred at z 0 and 30, cover z -15 to 45, which is where
        // the spawner stands.
        Floor("Floor", null, 0, new string[0]);
        Floor("Floor", null, 30, new string[0]);

        // The kinematic Rigidbody lets this trigger take part in contacts, because Physics.Step
        // pairs only colliders where one side has a Rigidbody, and it also keeps the spawner from
        // falling.
        var spawner = Box(Make("Spawner", null, new Vector3(0, 0, 45), "Finish"), new Vector3(10, 10, 1), true);
        spawner.AddComponent<Rigidbody>().isKinematic = true;
        var spawn = spawner.AddComponent<ObjectSpawner>();
        Set(spawn, "terrain", terrain, "initObjectSpeed", 10f, "speedIncrementTime", 10f, "speedIncrement", 1f);

        var despawner = Box(Make("Despawner", null, new Vector3(0, 0, -40)), new Vector3(20, 20, 1), true);
        despawner.AddComponent<Rigidbody>().isKinematic = true;
        despawner.AddComponent<ObjectDespawner>();

        var medusa = Box(Make("Medusa", null, new Vector3(0, 1.5f, -8), "Medusa"), new Vector3(9, 2, 1), false);
        medusa.AddComponent<Animator>();
        var medusaBody = medusa.AddComponent<Rigidbody>();
        medusaBody.isKinematic = true;
        // A trigger 4 units behind the player, between the player and Medusa at z -8; it is handed
        // Medusa's Rigidbody.
        var deathZone = Box(Make("DeathZone", null, new Vector3(0, 1.5f, -4)), new Vector3(9, 2, 1), true);
        Set(deathZone.AddComponent<DeathZone>(), "medusa", medusaBody);

        // A 1x2x1 box centred at y 1.5 has its bottom at 0.5, which is the top of a floor piece 1
        // high at y 0, so the player starts out standing.
        var player = Box(Make("Player", null, new Vector3(0, 1.5f, 0), "Player"), new Vector3(1, 2, 1), false);
        player.AddComponent<Rigidbody>();
        // Child 0 of the player carries the Animator and the two Renderers that the tests read for
        // death and for the flip look.
        var model = Make("Model", player.transform);
        model.AddComponent<Animator>();
        model.AddComponent<Renderer>();
        model.AddComponent<Renderer>();
        // Each name must be a field of PlayerCont; otherwise GetField returns null and Set throws.
        Set(player.AddComponent<PlayerCont>(), "speed", 0.2f, "jumpForce", 8f, "camSpeed", 0.5f, "atkCooldown", 0.5f, "atkRange", 6f,
            "coinPrice", 3, "coinUI", coins, "restartScreen", restartScreen, "sea1", sea1, "sea2", sea2, "ded", new Material(),
            "death", player.AddComponent<AudioSource>(), "attack", player.AddComponent<AudioSource>());

        // Added last, so that its Awake finds the scene's sound sources.
        Make("GameManager").AddComponent<GameManager>();
    }

    // Child 0 is the normal look, child 1 the underworld look.
    private static GameObject Floor(string name, Transform parent, float z, string[] rows)
    {
        // A solid 9x1x30 box tagged Floor and centred at z, so the piece reaches 15 units each
        // way.
        var floor = Box(Make(name, parent, new Vector3(0, 0, z), "Floor"), new Vector3(9, 1, 30), false);
        floor.AddComponent<ObjectScript>().OT = ObjectScript.ObjType.Floor;
        Make("Look", floor.transform);
        Make("UnderworldLook", floor.transform).SetActive(false);
        for (int row = 0; row < rows.Length; row++)
        {
            // Every row needs at least three characters or the indexing throws; any characters
            // past the third are ignored.
            for (int lane = 0; lane < 3; lane++)
            {
                char kind = rows[row][lane];
                // Lanes 0, 1 and 2 sit at x -3, 0 and 3, and rows 0, 1 and 2 sit at local z -10, 0
                // and 10; for example, the O in "O.C" of row 0 lands at (-3, 1.5, -10).
                var at = new Vector3(lane * 3 - 3, 1.5f, row * 10 - 10);
                if (kind == 'C')
                {
                    var coin = Box(Make("Coin", floor.transform, at, "Coin"), new Vector3(1, 1, 1), true);
                    coin.AddComponent<ObjectScript>().OT = ObjectScript.ObjType.Coin;
                    coin.AddComponent<AudioSource>();
                    Make("CoinModel", coin.transform).AddComponent<Renderer>();
                }
                else if (kind != '.')
                {
                    var obstacle = Box(Make(kind == 'A' ? "Attackable" : "Obstacle", floor.transform, at, "Obstacle"), new Vector3(2, 2, 1), false);
                    var script = obstacle.AddComponent<ObjectScript>();
                    script.OT = kind == 'A' ? ObjectScript.ObjType.Attackable : ObjectScript.ObjType.Obstacle;
                    var effect = Make("Effect", obstacle.transform);
                    effect.AddComponent<ParticleSystem>();
                    effect.AddComponent<AudioSource>();
                    Set(script, "effect", effect);
                }
            }
        }
        return floor;
    }

    /// <summary>
    /// The object is created as a root, then moved under the parent, and only then given its
    /// position, so the position is local to the parent.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, Vector3 position = default, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent);
        g.transform.localPosition = position;
        return g;
    }

    private static GameObject Box(GameObject g, Vector3 size, bool trigger)
    {
        var box = g.AddComponent<Collider>();
        box.size = size;
        box.isTrigger = trigger;
        return g;
    }

    // Sets serialized fields by name, as a scene file would: name, value, name, value...
    private static void Set(object target, params object[] values)
    {
        // Values come in name-value pairs, and an odd count throws when the missing value is read.
        for (int i = 0; i < values.Length; i += 2)
        {
            target.GetType().GetField((string)values[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, values[i + 1]);
        }
    }
}
