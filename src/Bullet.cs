using UnityEngine;

public class Bullet : MonoBehaviour 
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D hit)
    {
        if(hit.gameObject.tag == "Enemy")
        {
            // The Enemy component is on the parent of the tagged collider, and turning that parent
            // 90 degrees lays the enemy down.
            hit.transform.parent.GetComponent<Enemy>().isHit = true;
            hit.transform.parent.gameObject.transform.localEulerAngles = new Vector3(0, 0, 90f);
            Destroy(gameObject);
        }
    }
}
