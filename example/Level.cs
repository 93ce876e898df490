// Stands in for the scene Unity's editor would hold; Main plays it with KEYS:FRAMES.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Building the level fills the engine's scene, because every GameObject adds itself to it when
/// created. Main and the tests then drive it one frame at a time through Play.
/// </summary>
public class Level
{
    public PlayerMovement player;
    public Enemy enemy;
    public Camera camera;

    public Level()
    {
        // This must come first: clearing after the objects below are made would empty the scene.
        // It also resets Time to frame 0 and empties the held keys.
        Engine.Clear();
        GameObject ground = new GameObject("Ground") { tag = "Ground" };
        ground.transform.position = new Vector3(0, -1);
        // The ground has no Rigidbody2D, so the physics step treats it as a floor. A 1x1 body
        // centred at y ≤ 0.0001 is within the 1.0001 vertical reach of this box centred at y -1.
        AddBox(ground, 40, 1, false);

        GameObject bullet = AddBody(new GameObject("Bullet") { tag = "Bullet" }, 0.2f, 0);
        bullet.AddComponent<Bullet>();
        // Removing the template from the scene means it never runs scripts or physics. Only copies
        // made by Instantiate do, and only they are counted by Engine.Count.
        Engine.Prefab(bullet);
        GameObject enemyBullet = AddBody(new GameObject("EnemyBullet"), 0.2f, 0);
        Engine.Prefab(enemyBullet);

        GameObject playerObject = AddBody(new GameObject("Player") { tag = "Player" }, 1, 1);
        playerObject.AddComponent<SpriteRenderer>();
        playerObject.AddComponent<Animator>();
        player = playerObject.AddComponent<PlayerMovement>();
        player.bulletPrefab = bullet;
        // Both sides share one child at local x -0.6, so any change made through either field
        // shows in both.
        player.bulletSpawnPointRight = player.bulletSpawnPointLeft = AddChild(playerObject, "BulletSpawnPoint", -0.6f).transform;

        GameObject enemyObject = AddBody(new GameObject("Enemy"), 1, 1);
        enemyObject.transform.position = new Vector3(6, 0);
        // The enemy has two boxes: a solid 1x1 box from AddBody and this wide trigger.
        AddBox(enemyObject, 8, 2, true);
        enemyObject.AddComponent<SpriteRenderer>();
        enemy = enemyObject.AddComponent<Enemy>();
        enemy.animator = enemyObject.AddComponent<Animator>();
        enemy.player = playerObject.transform;
        enemy.bulletPrefab = enemyBullet;
        enemy.bulletSpawnPoint = AddChild(enemyObject, "BulletSpawnPoint", -0.8f).transform;
        enemy.bulletSpawnPoints = new[] { enemy.bulletSpawnPoint };
        // The hitbox has no scripts of its own, so trigger messages sent to it do nothing. Its
        // contacts are reported to the other object's scripts.
        GameObject hitbox = AddChild(enemyObject, "Hitbox", 0);
        hitbox.tag = "Enemy";
        AddBox(hitbox, 1, 1, true);

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.transform.position = new Vector3(0, 0, -10);
        camera = cameraObject.AddComponent<Camera>();
        camera.player = playerObject.transform;
    }

    /// <summary>
    /// Keys are joined with '+', as in "RightArrow+F". An unknown name makes Enum.Parse throw. The
    /// same keys are held on every frame, so GetKeyDown fires only on the first frame, and only if
    /// the key was not held at the end of the previous call.
    /// </summary>
    public void Play(string keys, int frames)
    {
        KeyCode[] held = keys.Split('+').Select(Enum.Parse<KeyCode>).ToArray();
        for (int i = 0; i < frames; i++)
        {
            Input.Hold(held);
            Engine.Step();
        }
    }

    static void AddBox(GameObject obj, float width, float height, bool isTrigger)
    {
        BoxCollider2D box = obj.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
    }

    static GameObject AddBody(GameObject obj, float size, float gravityScale)
    {
        AddBox(obj, size, size, false);
        obj.AddComponent<Rigidbody2D>().gravityScale = gravityScale;
        return obj;
    }

    /// <summary>
    /// The parent is set before localPosition, so the child's world position moves with its parent.
    /// </summary>
    static GameObject AddChild(GameObject parent, string name, float x)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(x, 0);
        return child;
    }

    /// <summary>
    /// Each argument has the form KEYS:FRAMES, such as "Space:1". The steps act on the same Level
    /// in turn, and the state is printed after each one.
    /// </summary>
    public static void Main(string[] args)
    {
        Level level = new Level();
        foreach (string arg in args)
        {
            string[] keysAndFrames = arg.Split(':');
            level.Play(keysAndFrames[0], int.Parse(keysAndFrames[1]));
            Vector3 p = level.player.transform.position, c = level.camera.transform.position, e = level.enemy.transform.position;
            Console.WriteLine($"t={Time.time:F2} player=({p.x:F2}, {p.y:F2}) facingRight={level.player.facingRight}"
                + $" camera=({c.x:F2}, {c.y:F2}, {c.z:F2}) enemy=({e.x:F2}, {e.y:F2}) isHit={level.enemy.isHit}"
                + $" z={level.enemy.transform.localEulerAngles.z:F0} Bullet={Engine.Count("Bullet")} EnemyBullet={Engine.Count("EnemyBullet")}");
        }
    }
}
