/*
 * Drives an enemy that patrols between x = -8 and x = 8, stops to fire at a nearby player, and
 * halts once hit. Two firing paths run side by side. FixedUpdate fires one bullet from
 * bulletSpawnPoint toward the assigned player on a countdown. Update fires from every point in
 * bulletSpawnPoints on a time-stamp interval whenever the trigger callbacks have flagged the
 * player. The trigger callbacks share isPlayerDetected, playerTransform and the walking animation
 * flag. isHit, set here on a Bullet-tagged collision or by Bullet, stops the patrol and countdown
 * fire.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public float moveSpeed = 2f;
    public float shootingRange = 5f;
    public float bulletSpeed = 10f;
    public float shootInterval = 2f;
    private bool isWalking = true;
    private bool isFacingRight = true;
    public Transform[] bulletSpawnPoints;
    public GameObject bulletPrefab;
    public Animator animator;
    public bool isHit;
    private bool isPlayerDetected;
    private Transform playerTransform;
    private Rigidbody2D rb;
    private SpriteRenderer sr;
    private float lastShootTime;
    public Transform player;
    private float shootTimer;
    public Transform bulletSpawnPoint;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();
    }

    void FixedUpdate()
    {
        if (isHit == false)
        {
            // Within shootingRange the enemy stands still and fires, and the timer counts down only
            // while the player stays that close.
            if (Vector2.Distance(transform.position, player.position) <= shootingRange)
            {
                rb.velocity = Vector2.zero;
                if (shootTimer <= 0)
                {
                    GameObject bullet = Instantiate(bulletPrefab, bulletSpawnPoint.position, Quaternion.identity);
                    // This aim keeps the vertical offset, so unlike Shoot these bullets can travel
                    // diagonally toward the player.
                    Vector2 direction = player.position - bulletSpawnPoint.position;
                    direction.Normalize();
                    bullet.GetComponent<Rigidbody2D>().velocity = direction * bulletSpeed;
                    Destroy(bullet, 2f);
                    shootTimer = shootInterval;
                }
                else
                {
                    // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the
                    // countdown advances once per physics step.
                    shootTimer -= Time.deltaTime;
                }
            }
            else
            {
                // Between the bounds the current direction is kept, so an enemy starting at x = 0
                // walks right until it reaches 8, then left until -8.
                if (transform.position.x <= -8)
                {
                    isFacingRight = true;
                }
                else if (transform.position.x >= 8)
                {
                    isFacingRight = false;
                }

                if (isFacingRight)
                {
                    rb.velocity = Vector2.right * moveSpeed;
                    // A negative x scale mirrors the object while walking right, and walking left
                    // restores scale 1.
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    rb.velocity = Vector2.left * moveSpeed;
                    transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }
        // A hit enemy is held still every physics step and its walk animation is switched off, and
        // nothing here clears isHit again.
        if (isHit == true)
        {
            rb.velocity = Vector2.zero;
            isWalking = false;
            animator.SetBool("isWalking", isWalking);
        }
    }

    void Update()
    {
        // lastShootTime starts at 0. With shootInterval 2 and lastShootTime 10, the next volley
        // fires on the first frame after Time.time passes 12.
        if (isPlayerDetected && Time.time > lastShootTime + shootInterval)
        {
            Shoot();
            lastShootTime = Time.time;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            isPlayerDetected = true;
            playerTransform = other.transform;
            isWalking = false;
            animator.SetBool("isWalking", isWalking);
        }
    }

    /// <summary>
    /// Stay keeps playerTransform current and turns the sprite toward the player with flipX,
    /// separately from the localScale mirroring in FixedUpdate.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerDetected = true;
            playerTransform = other.transform;

            if (playerTransform.position.x < transform.position.x)
            {
                sr.flipX = true;
            }
            else
            {
                sr.flipX = false;
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerDetected = false;
            isWalking = true;
            animator.SetBool("isWalking", isWalking);
        }
    }

    void Shoot()
    {
        foreach (Transform spawnPoint in bulletSpawnPoints)
        {
            GameObject bullet = Instantiate(bulletPrefab, spawnPoint.position, Quaternion.identity);
            // The y component is zeroed before normalizing, so every volley flies horizontally at
            // bulletSpeed whatever the height difference.
            Vector3 direction = playerTransform.position - spawnPoint.position;
            direction.y = 0f;
            direction.Normalize();
            bullet.GetComponent<Rigidbody2D>().velocity = direction * bulletSpeed;
            bullet.transform.right = direction;
            // Each bullet is destroyed after 2 seconds whether or not it has hit anything.
            Destroy(bullet, 2f);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.CompareTag("Bullet"))
        {
            isHit = true;
        }
    }
}
