using UnityEngine;

public class HammerCollider : MonoBehaviour {
    /// <summary>
    /// Scales the capsule with range. For range 1 the height is 1.2, the center y is 0.4 and the
    /// radius is 0.62.
    /// </summary>
    public void SetRange(float range) {
        var col = GetComponent<CapsuleCollider>();
        col.height = range * 1.2f;
        col.center = new Vector3 (0, range * 0.4f, 0);
		col.radius = 0.27f + range * 0.35f;
    }

    /// <summary>
    /// Only objects tagged Crate or Barrel are passed on as breakable obstacles.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        if(other.transform.tag == "Crate" || other.transform.tag == "Barrel") {
            Singleton<GameplayManager>.Instance.HitBreakableObstacle(other.gameObject);
        }
    }
}
