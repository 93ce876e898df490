/*
 * These xUnit tests build a new Level for each test, drive it with Play, and check positions,
 * velocities, animator flags and bullet counts. Shot is attached to a bullet prefab so that each
 * instantiated copy adds its Rigidbody2D to a static list when it wakes. The constructor empties
 * that list before each test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Added to a bullet prefab by a test: each copy records its body.
public class Shot : MonoBehaviour
{
    public static List<Rigidbody2D> fired = new();

    /// <summary>
    /// Records the Rigidbody2D reference of each copy, so velocities set on a copy after its Awake
    /// are the values the asserts read. The prefab itself was removed from the scene and never gets
    /// Awake; copies carry a memberwise clone of this script and run it on their first Step.
    /// </summary>
    void Awake() => fired.Add(GetComponent<Rigidbody2D>());
}

public class GameTests
{
    /// <summary>
    /// xUnit builds a new GameTests for each test, so every test gets a new Level, and its
    /// constructor resets the engine's scene, frame count and keys.
    /// </summary>
    Level level = new Level();

    /// <summary>
    /// fired is static and would otherwise keep bodies from earlier tests.
    /// </summary>
    public GameTests() => Shot.fired.Clear();

    [Fact]
    public void PlayerWalksAndTurns()
    {
        Animator animator = level.player.GetComponent<Animator>();
        SpriteRenderer sprite = level.player.GetComponent<SpriteRenderer>();
        // An x of 1 after 10 frames of 0.02 s means the player is expected to move 5 units a
        // second.
        level.Play("RightArrow", 10);
        Assert.Equal(1f, level.player.transform.position.x, 3);
        Assert.False(level.player.facingRight || sprite.flipX);
        Assert.Equal(0.6f, level.player.bulletSpawnPointRight.localPosition.x);
        Assert.True(animator.GetBool("isWalking"));
        level.Play("LeftArrow", 1);
        Assert.True(level.player.facingRight && sprite.flipX);
        level.Play("None", 1);
        Assert.False(animator.GetBool("isWalking"));
    }

    [Fact]
    public void PlayerJumpsOnlyOnceItHasTouchedTheGround()
    {
        level.player.transform.position = new Vector3(0, 1);
        level.Play("Space", 1);
        // 30 frames is 0.6 s. The range allows the last step of falling to overshoot the ground
        // line. A 1x1 body stands on the ground box at y -1 once its y is at most 0.0001.
        level.Play("None", 30);
        Assert.InRange(level.player.transform.position.y, -0.25f, 0f);
        level.Play("Space", 1);
        level.Play("None", 10);
        Assert.True(level.player.transform.position.y > 1);
        // This press is made in mid-air, 10 frames into the jump. The landing check after 100
        // frames expects it to give no second jump.
        level.Play("Space", 1);
        level.Play("None", 100);
        Assert.InRange(level.player.transform.position.y, -0.25f, 0f);
    }

    [Fact]
    public void PlayerFiresAlongItsFacingWhileFIsHeld()
    {
        Animator animator = level.player.GetComponent<Animator>();
        level.player.bulletPrefab.AddComponent<Shot>();
        level.Play("F", 50);
        Assert.True(animator.GetBool("isShooting"));
        // 50 frames is 1 s of holding F, and the test expects four bullets alive at its end.
        Assert.Equal(4, Engine.Count("Bullet"));
        Assert.All(Shot.fired, body => Assert.Equal(-10f, body.velocity.x));
        level.Play("None", 68);
        Assert.False(animator.GetBool("isShooting"));
        Assert.Equal(0, Engine.Count("Bullet"));
    }

    [Fact]
    public void BulletLaysTheEnemyDown()
    {
        // One frame of RightArrow turns the player toward the enemy at x 6 before firing.
        level.Play("RightArrow", 1);
        level.Play("F", 40);
        level.Play("None", 50);
        Assert.True(level.enemy.isHit);
        Assert.Equal(90f, level.enemy.transform.localEulerAngles.z);
        Assert.Equal(0, Engine.Count("Bullet"));
    }

    [Fact]
    public void EnemyPatrolsBetweenMinusEightAndEight()
    {
        Rigidbody2D body = level.enemy.GetComponent<Rigidbody2D>();
        // The player is moved 25 units from the enemy so it cannot shoot or stop. At 4 units a
        // second, 30 frames cover 2.4 units, enough to carry the enemy from x 6 past 8 and turn
        // it. The next 200 frames cover 16 units, enough to bring it back to about -8.
        level.enemy.moveSpeed = 4;
        level.player.transform.position = new Vector3(-19, 0);
        level.Play("None", 1);
        Assert.Equal(4f, body.velocity.x);
        Assert.Equal(-1f, level.enemy.transform.localScale.x);
        level.Play("None", 30);
        Assert.Equal(-4f, body.velocity.x);
        Assert.Equal(1f, level.enemy.transform.localScale.x);
        level.Play("None", 200);
        Assert.Equal(4f, body.velocity.x);
        Assert.InRange(level.enemy.transform.position.x, -8.5f, -7.5f);
    }

    [Fact]
    public void EnemyWithinShootingRangeStandsAndFiresAtBulletSpeed()
    {
        level.enemy.bulletPrefab.AddComponent<Shot>();
        // The player at x -3 starts 9 units from the enemy's x 6, outside a range of 7. At x 0 it
        // is 6 units away, inside it. With shootInterval 1, the next 55 frames (1.1 s) allow one
        // more shot.
        level.enemy.shootingRange = 7;
        level.enemy.bulletSpeed = 4;
        level.enemy.shootInterval = 1;
        level.player.transform.position = new Vector3(-3, 0);
        level.Play("None", 10);
        Assert.Equal(0, Engine.Count("EnemyBullet"));
        level.player.transform.position = new Vector3(0, 0);
        level.Play("None", 2);
        Assert.Equal(0f, level.enemy.GetComponent<Rigidbody2D>().velocity.x);
        Assert.Equal(-4f, Assert.Single(Shot.fired).velocity.x, 3);
        level.Play("None", 55);
        Assert.Equal(2, Shot.fired.Count);
    }

    [Fact]
    public void EnemySeesThePlayerFacesItAndFiresHorizontalVolleys()
    {
        level.enemy.bulletPrefab.AddComponent<Shot>();
        // Range and speed are zeroed so only the trigger can set off the volley. Without gravity
        // the player stays at y 1.2, inside the enemy's 8x2 trigger reach: horizontally (8+1)/2 =
        // 4.5 ≥ 3, and vertically (2+1)/2 = 1.5 ≥ 1.2.
        level.enemy.shootingRange = 0;
        level.enemy.moveSpeed = 0;
        level.player.GetComponent<Rigidbody2D>().gravityScale = 0;
        level.enemy.animator.SetBool("isWalking", true);
        level.player.transform.position = new Vector3(3, 1.2f);
        level.Play("None", 105);
        Assert.False(level.enemy.animator.GetBool("isWalking"));
        Assert.True(level.enemy.GetComponent<SpriteRenderer>().flipX);
        Rigidbody2D shot = Assert.Single(Shot.fired);
        Assert.Equal(-10f, shot.velocity.x);
        Assert.Equal(0f, shot.velocity.y);
        // At x -15 the player is 21 units from the enemy, far beyond the trigger's 4.5 reach, so
        // the trigger contact ends.
        level.player.transform.position = new Vector3(-15, 0);
        level.Play("None", 100);
        Assert.True(level.enemy.animator.GetBool("isWalking"));
        Assert.Equal(0, Engine.Count("EnemyBullet"));
    }

    [Fact]
    public void EnemyStruckBySolidBulletStandsAndHoldsItsFire()
    {
        level.player.transform.position = new Vector3(-19, 0);
        level.Play("None", 10);
        level.enemy.animator.SetBool("isWalking", true);
        // The rock has a solid box and no Rigidbody2D, so it makes a collision with the enemy's
        // solid 1x1 box. It makes no contact with the bodiless hitbox.
        GameObject rock = new GameObject("Rock") { tag = "Bullet" };
        rock.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        rock.transform.position = level.enemy.transform.position;
        level.Play("None", 2);
        Assert.True(level.enemy.isHit);
        Assert.Equal(0f, level.enemy.GetComponent<Rigidbody2D>().velocity.x);
        Assert.False(level.enemy.animator.GetBool("isWalking"));
        // The player is set 4.8 units left of the enemy, and the test expects no enemy bullet
        // during the next 50 frames.
        level.player.transform.position = level.enemy.transform.position - new Vector3(4.8f, 0);
        level.Play("None", 50);
        Assert.Equal(0, Engine.Count("EnemyBullet"));
    }

    [Fact]
    public void CameraFollowsOnlyThePlayersX()
    {
        // The jump lifts the player above y 1 while the camera is expected to keep y 0 and z -10.
        level.Play("RightArrow", 20);
        level.Play("Space", 1);
        level.Play("None", 10);
        Vector3 camera = level.camera.transform.position;
        Assert.True(level.player.transform.position.y > 1);
        Assert.Equal(level.player.transform.position.x, camera.x);
        Assert.Equal(0f, camera.y);
        Assert.Equal(-10f, camera.z);
    }
}
