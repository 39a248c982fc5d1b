/*
 * Plays the Game scene frame by frame and checks its rules: track spawning and speed-up, lanes,
 * jumping, coins, obstacles, attacks, the underworld flip, death, pausing, restart and settings.
 * The constructor gives each test a fresh Game scene after resetting timeScale, the keys and the
 * random seed, because that static state outlives a test; Time.time is never reset. Play holds
 * keys for a number of 0.02 s frames and then releases them. A held key counts as pressed only in
 * the first of those frames.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static ObjectScript.ObjType;

public class GameTests
{
    /// <summary>
    /// Registers the scenes once per run; a second Register would add duplicate scenes, and
    /// LoadScene by name would still find the first of them.
    /// </summary>
    static GameTests() => Scenes.Register();

    public GameTests()
    {
        Time.timeScale = 1;
        Input.SetKeys();
        Random.InitState(2);
        SceneManager.LoadScene("Game");
    }

    private static void Play(int frames, params KeyCode[] keys)
    {
        Input.SetKeys(keys);
        for (int i = 0; i < frames; i++)
        {
            Time.Frame();
        }
        Input.SetKeys();
    }

    private static T One<T>() => Object.FindObjectsOfType<T>()[0];

    private static GameObject Tagged(string tag) => GameObject.FindGameObjectWithTag(tag);

    private static Transform Player => Tagged("Player").transform;

    /// <summary>
    /// Child 0 of the player is its model, whose Animator holds the Death flag.
    /// </summary>
    private static bool Dead => Player.GetChild(0).GetComponent<Animator>().GetBool("Death");

    private static ObjectScript[] Items(ObjectScript.ObjType type)
    {
        return Object.FindObjectsOfType<ObjectScript>().Where(o => o.OT == type).OrderBy(o => o.transform.position.z).ToArray();
    }

    /// <summary>
    /// Reads non-public fields only; a public name gives null, and the call then throws.
    /// </summary>
    private static object Field(object target, string name) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    [Fact]
    public void MenuLoadsTheGame()
    {
        SceneManager.LoadScene("Menu");
        One<GameManager>().ChangeScene("Game");
        Assert.NotNull(Player);
        SceneManager.LoadScene(0);
        One<GameManager>().ChangeScene(1);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SpawnerLaysTheTrackAndSpeedsItUp()
    {
        Object.Destroy(Player.gameObject);
        var spawner = One<ObjectSpawner>();
        Play(150);
        Assert.InRange(spawner.transform.position.z, 220, 225);
        Play(30);
        var first = Items(Floor)[0].transform;
        float z = first.position.z;
        Play(1);
        // 0.22 in one 0.02 s frame is a speed of 11 units per second.
        Assert.Equal(z - 0.22f, first.position.z, 3);
        spawner.underworld = true;
        Play(510);
        var pieces = Items(Floor);
        for (int i = 1; i < pieces.Length; i++)
        {
            Assert.Equal(12, pieces[i].speed);
            // Neighbouring pieces sit one floor length, 30, apart, and no name repeats within any
            // three pieces in a row.
            Assert.Equal(30, pieces[i].transform.position.z - pieces[i - 1].transform.position.z, 2);
            Assert.True(i < 2 || pieces[i].name != pieces[i - 1].name && pieces[i].name != pieces[i - 2].name);
        }
        Assert.True(pieces[^1].transform.GetChild(1).gameObject.activeSelf);
    }

    [Fact]
    public void PlayerChangesLanesAfterTheStart()
    {
        // Holding right for the first 170 frames (3.4 s) moves nothing; after a 10-frame gap, the
        // same key shifts the player one lane to x 3.
        Play(170, KeyCode.RightArrow);
        Assert.Equal(0, Player.position.x);
        Play(10);
        Play(15, KeyCode.RightArrow);
        Assert.Equal(3, Player.position.x, 3);
        Play(40, KeyCode.RightArrow);
        Assert.Equal(3, Player.position.x, 3);
        // Lanes are -3, 0 and 3: right from 3 stays at the edge, and holding left for 80 frames
        // crosses two lanes to -3.
        Play(80, KeyCode.LeftArrow);
        Assert.Equal(-3, Player.position.x, 3);
    }

    [Fact]
    public void PlayerJumpsOnceAndLands()
    {
        Play(180);
        Play(10, KeyCode.Space);
        Assert.True(Player.position.y > 2.5f);
        // The press in mid-air must not add another jump, so the vertical speed stays below
        // jumpForce 8.
        Play(1, KeyCode.Space);
        Assert.True(Player.GetComponent<Rigidbody>().velocity.y < 8);
        Play(100);
        // Landed again at y 1.5, which is the floor top at 0.5 plus half the player's height of 2.
        Assert.Equal(1.5f, Player.position.y, 2);
    }

    [Fact]
    public void CoinIsCountedAndHidden()
    {
        Play(150);
        var coin = Items(Coin)[0];
        Player.position = coin.transform.position;
        Play(1);
        // One<Text> is the coin counter, because the final-time label lies under the hidden
        // restart screen.
        Assert.Equal("1", One<Text>().text);
        Assert.False(coin.GetComponent<Collider>().enabled);
        Assert.False(coin.transform.GetChild(0).GetComponent<Renderer>().enabled);
        Assert.True(coin.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ObstacleKillsThePlayerAndBreaksOnOtherBodies()
    {
        Play(150);
        var block = Items(Obstacle)[0];
        // Moved into Medusa, a body other than the player, the obstacle breaks and the player
        // stays alive.
        block.transform.position = Tagged("Medusa").transform.position;
        Play(1);
        Assert.False(block);
        Assert.True(block.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        Assert.False(Dead);
        Player.position = Items(Obstacle)[0].transform.position;
        Play(1);
        Assert.True(Dead);
    }

    [Fact]
    public void AttackBreaksOnlyAttackablesInRange()
    {
        Play(180);
        bool Attack(ObjectScript target, float distance)
        {
            Player.position = target.transform.position + new Vector3(0, 0, -distance);
            // Keypad1 for one frame attacks; the player is then moved back and 30 frames (0.6 s)
            // pass, which is longer than atkCooldown of 0.5 s.
            Play(1, KeyCode.Keypad1);
            Player.position = new Vector3(0, 1.5f, 0);
            Play(30);
            return target;
        }
        var target = Items(Attackable)[0];
        // With atkRange 6, an attackable 8 away survives, a plain obstacle 3 away survives, and an
        // attackable 5 away breaks.
        Assert.True(Attack(Items(Attackable)[1], 8));
        Assert.True(Attack(Items(Obstacle)[0], 3));
        Assert.False(Attack(target, 5));
        Assert.True(target.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void FlipCostsCoinsAndTurnsTheWorldOver()
    {
        Play(180);
        var cont = One<PlayerCont>();
        var renderers = Player.GetChild(0).GetComponentsInChildren<Renderer>();
        var looks = renderers.Select(r => r.material).ToArray();
        cont.AddCoin();
        cont.AddCoin();
        Play(1, KeyCode.E);
        Assert.False(One<ObjectSpawner>().underworld);
        foreach (bool ghost in new[] { true, false })
        {
            // Each pass brings 2 + 3 = 5 coins, and the flip costs 3 and leaves 2, both going into
            // the underworld and coming back.
            cont.AddCoin();
            cont.AddCoin();
            cont.AddCoin();
            // E is held for 50 frames but is pressed only in the first, so each pass flips once.
            Play(50, KeyCode.E);
            Assert.Equal("2", One<Text>().text);
            Assert.Equal(ghost, One<ObjectSpawner>().underworld);
            Assert.Equal(ghost, ((GameObject)Field(cont, "sea2")).activeSelf);
            Assert.Equal(ghost ? 180 : 0, Tagged("MainCamera").transform.rotation.eulerAngles.z, 2);
            Assert.All(GameObject.FindGameObjectsWithTag("Floor"), f => Assert.Equal(ghost, f.transform.GetChild(1).gameObject.activeSelf));
            Assert.Equal(ghost ? new[] { Field(cont, "ded"), Field(cont, "ded") } : looks, renderers.Select(r => r.material));
        }
    }

    [Fact]
    public void DeathStopsTheTrackThenShowsTheFinalTime()
    {
        Play(180);
        var pieces = Items(Floor);
        One<PlayerCont>().Die();
        // Medusa's Death flag is set within 149 frames while time still runs; two frames later the
        // final time shows and time stops.
        Play(149);
        Assert.True(Tagged("Medusa").GetComponent<Animator>().GetBool("Death"));
        Assert.Equal(1, Time.timeScale);
        Play(2);
        // Once the restart screen is live, its label comes after the coin counter, so it is the
        // last Text.
        Assert.Matches(@"^Your final time is: \d+\.\d seconds!$", Object.FindObjectsOfType<Text>()[^1].text);
        Assert.Equal(0, Time.timeScale);
        // A spawner still going would set the pieces moving again.
        Time.timeScale = 1;
        Play(550);
        Assert.All(pieces, p => Assert.Equal(0, p.speed));
    }

    [Fact]
    public void DeathZoneKillsThePlayer()
    {
        Player.position = One<DeathZone>().transform.position;
        Play(1);
        Assert.True(Dead);
    }

    [Fact]
    public void DespawnerDeletesAPieceWithItsRiders()
    {
        Play(150);
        var riders = Items(Floor)[^1].GetComponentsInChildren<ObjectScript>();
        // GetComponentsInChildren lists the floor itself first, so the whole piece moves; centred
        // 15 ahead, its 30-long box reaches the despawner.
        riders[0].transform.position = One<ObjectDespawner>().transform.position + new Vector3(0, 0, 15);
        Play(1);
        Assert.True(riders.Length > 1);
        Assert.All(riders, r => Assert.False(r));
    }

    [Fact]
    public void EscapePausesTheGameAndTheTimer()
    {
        var timer = One<FinalTimer>();
        var menu = One<PauseMenu>();
        menu.Options.SetActive(true);
        Play(50);
        Play(50, KeyCode.Escape);
        Assert.True(menu.Pause.activeSelf);
        Assert.False(menu.Options.activeSelf);
        Assert.Equal(0, Time.timeScale);
        // 1.02 s is 51 frames of 0.02 s, so the timer stopped after the frame in which Escape was
        // pressed.
        Assert.Equal(1.02f, timer.currentTime, 3);
        Play(2, KeyCode.Escape);
        Assert.False(menu.Pause.activeSelf);
        Assert.True(timer.currentTime > 1.03f);
    }

    [Fact]
    public void RestartReloadsAFrozenGame()
    {
        Play(1);
        One<PlayerCont>().Die();
        // 160 frames reach past the 151 after which death stops time, so the restart runs with
        // timeScale at 0.
        Play(160);
        One<GameManager>().RestartScene();
        Play(1);
        Assert.False(Dead);
        Assert.True(One<FinalTimer>().currentTime > 0);
    }

    [Fact]
    public void VolumeIsSetNowAndKeptForTheNextScene()
    {
        One<GameManager>().ChangeVolume(0.3f);
        Assert.All(Object.FindObjectsOfType<AudioSource>(), s => Assert.Equal(0.3f, s.volume));
        One<GameManager>().RestartScene();
        Assert.All(Object.FindObjectsOfType<AudioSource>(), s => Assert.Equal(0.3f, s.volume));
    }

    [Fact]
    public void ResolutionIsSetFullScreen()
    {
        GameManager.ChangeResolution(0);
        Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));
    }

    [Fact]
    public void CloseGameQuits()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        One<GameManager>().CloseGame();
        Assert.True(quit);
    }
}
