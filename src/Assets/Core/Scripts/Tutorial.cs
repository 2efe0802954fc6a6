using UnityEngine;

public class Tutorial : MonoBehaviour
{
	// Use this for initialization
	private void Start()
	{
        resetTutorial();
		
	}
	// Update is called once per frame
	private void Update()
	{
	}
	
	public GameObject obstacles;
		
	/// <summary>
	/// Reactivates every direct child obstacle, so a replayed tutorial starts complete.
	/// </summary>
	public void resetTutorial()
	{
		foreach (Transform child in obstacles.transform)
		{
			child.gameObject.SetActive(true);
		}
	}
}
