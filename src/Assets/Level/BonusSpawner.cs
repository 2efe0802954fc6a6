using UnityEngine;

public class BonusSpawner : MonoBehaviour 
{
    public GameObject spawnPoint;
    public EtcDb etcDb;


	// Use this for initialization
	void Start () 
    {
	
	}
	
    void OnEnable()
    {
        int chance = Random.Range(0, 10);

        if(chance > 1)
        {
            spawnBonus();
        }
    }


	// Update is called once per frame
	void Update () 
    {
	
	}

    private void spawnBonus()
    {
        SpawnUtils.SetPosition(etcDb.GetEtc("Rare Chest").GetGameObject(), spawnPoint.transform.position);
    }
}
