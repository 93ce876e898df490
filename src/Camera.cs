using UnityEngine;

public class Camera : MonoBehaviour
{
    public Transform player;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Called once per frame, after all Update calls
    void LateUpdate()
    {
        // Only x follows the player, so jumps never move the camera up or down, and it keeps its own z.
        transform.position = new Vector3(player.position.x, transform.position.y, transform.position.z);
    }
}
