/*
 * Places a GameObject at a position plus the sum of any offsets, e.g. (0,0,0) with (1,0,0) and
 * (0,2,0) gives (1,2,0), and returns the object for chaining.
 */
using UnityEngine;
using System.Linq;

public static class SpawnUtils
{
        public static GameObject SetPosition(this GameObject go, Vector3 position, params Vector3[] displacements)
        {
                go.transform.position = position;
                displacements.ToList().ForEach(d => go.transform.position += d);
                return go;
        }
}
