/*
 * Moves, jumps and fires the player character. Update reads keys each frame, latching a Space
 * press into jumpPressed and running the held-F fire timer. FixedUpdate then applies horizontal
 * velocity, flips facing, and consumes the latched jump only after a Ground-tagged collision has
 * set isGrounded. facingRight selects the spawn point used by Shoot and Flip, and isWalking, set
 * in FixedUpdate, drives the animator in Update.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public float timeBetweenShots = 0.2f;
    public bool isShooting;
    private float timeSinceLastShot;
    public bool isWalking;
    public float bulletSpeed = 10f;
    public GameObject bulletPrefab;
    public Transform bulletSpawnPointRight;
    public Transform bulletSpawnPointLeft;
    public float moveSpeed = 5f;
    public float jumpForce = 10f;
    public bool facingRight = true;
    private Rigidbody2D rb;
    private Animator anim;
    private bool isGrounded;
    private bool jumpPressed;
    public Transform groundCheck;
    public float checkRadius = 0.5f;
    private SpriteRenderer sr;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
    }


    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            isGrounded = true;
        }
    }

    void FixedUpdate()
    {
        // Rotation is reset every physics step, so collisions cannot leave the body tilted.
        gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
        float horizontalInput = Input.GetAxisRaw("Horizontal");
        rb.velocity = new Vector2(horizontalInput * moveSpeed, rb.velocity.y);

        // Starting with facingRight true, the first right press flips it to false. facingRight
        // therefore ends up false while moving right and matches sr.flipX.
        if (horizontalInput < 0 && !facingRight)
        {
            Flip();
        }
        else if (horizontalInput > 0 && facingRight)
        {
            Flip();
        }
        if (horizontalInput == 0)
            isWalking = false;
        else
            isWalking = true;

        if (isGrounded && jumpPressed)
        {
            // The jump replaces the whole velocity and zeroes horizontal speed for this step, and
            // the next step's input sets x again.
            rb.velocity = Vector2.up * jumpForce;
            isGrounded = false;
        }
        // Cleared every physics step so one press jumps at most once, while the |= in Update keeps
        // a press made between physics steps from being lost.
        jumpPressed = false;
    }

    void Update()
    {
        jumpPressed |= Input.GetKeyDown(KeyCode.Space);
        if (Input.GetKeyDown(KeyCode.F))
        {
            isShooting = true;
        }
        if (Input.GetKeyUp(KeyCode.F))
        {
            isShooting = false;
        }

        if (isShooting)
        {
            anim.SetBool("isShooting", true);
            // The timer grows only while F is held. With timeBetweenShots 0.2 the first shot comes
            // after more than 0.2 s, and it is not reset on release, so leftover time carries into
            // the next hold.
            timeSinceLastShot += Time.deltaTime;
            if (timeSinceLastShot > timeBetweenShots)
            {
                Shoot();
                timeSinceLastShot = 0f;
            }
        }
        else
        {
            anim.SetBool("isShooting", false);
        }

        if (isWalking)
            anim.SetBool("isWalking", true);
        else
            anim.SetBool("isWalking", false);
    }

    void Shoot()
    {
        GameObject bullet = Instantiate(bulletPrefab, GetBulletSpawnPoint().position, Quaternion.identity);
        // With facingRight false the bullet follows transform.right, otherwise the opposite,
        // matching the mapping that Flip produces.
        Vector3 direction = (facingRight == false) ? transform.right : -transform.right;
        direction.y = 0f;
        direction.Normalize();
        bullet.GetComponent<Rigidbody2D>().velocity = direction * bulletSpeed;
        bullet.transform.right = direction;
        Destroy(bullet, 1.5f);
    }

    void Flip()
    {
        facingRight = !facingRight;
        sr.flipX = facingRight;
        anim.SetBool("isWalking", isWalking);
        // facingRight was already toggled, so this mirrors the newly selected spawn point's local
        // x, turning 0.5 into -0.5.
        Vector3 spawnPointPosition = GetBulletSpawnPoint().localPosition;
        spawnPointPosition.x = -spawnPointPosition.x;
        GetBulletSpawnPoint().localPosition = spawnPointPosition;
    }

    Transform GetBulletSpawnPoint()
    {
        return facingRight ? bulletSpawnPointRight : bulletSpawnPointLeft;
    }
}
