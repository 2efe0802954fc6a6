/*
 * Each time it is enabled, it rolls Random.Range(0, 10) and flags a bonus on 2 through 9, which is
 * eight of ten outcomes. The next Update clears the flag and places a pooled "Rare Chest" from
 * etcDb at spawnPoint.
 */
using UnityEngine;

public class BonusSpawner : MonoBehaviour 
{
    public GameObject spawnPoint;
    public EtcDb etcDb;
    private bool bonusPending;


	// Use this for initialization
	void Start () 
    {
	
	}
	
    void OnEnable()
    {
        int chance = Random.Range(0, 10);

        if(chance > 1)
        {
            bonusPending = true;
        }
    }


	// Update is called once per frame
	void Update () 
    {
        if (bonusPending)
        {
            bonusPending = false;
            spawnBonus();
        }
	
	}

    private void spawnBonus()
    {
        SpawnUtils.SetPosition(etcDb.GetEtc("Rare Chest").GetGameObject(), spawnPoint.transform.position);
    }
}
