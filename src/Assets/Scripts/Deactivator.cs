using UnityEngine;

/// <summary>
/// Added by SpawnableObject to each clone; deactivating the clone returns it to the pool.
/// </summary>
public class Deactivator : MonoBehaviour
{
	public float delay;
	
    // Update is called once per frame
    void Update ()
    {
	    // Fires once the object is more than 10 + delay units of z behind the Player.
	    if(gameObject.transform.position.z < Singleton<Player>.Instance.transform.position.z - 10f - delay)
	    {
		    gameObject.SetActive(false);
	    }
    }
}
