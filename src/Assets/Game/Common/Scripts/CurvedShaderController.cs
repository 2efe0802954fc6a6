/*
 * Pushes Offset into the _QOffset vector of every listed material on Awake and each frame. While
 * activated is false, the offset is forced back to zero first, so Offset changes only show when
 * activated.
 */
using UnityEngine;

public class CurvedShaderController : Singleton<CurvedShaderController>
{
    public Material[] Materials;
    public bool activated = false;

    public Vector2 Offset
    {
        get; set;
    }

    // Use this for initialization
    void Awake()
    {
        Offset = Vector2.zero;
    	UpdateShader();
    }

	void Update () {
        if (!activated)
        {
            Offset = Vector2.zero;
        }
        UpdateShader();
	}

    private void UpdateShader()
    {
        foreach (var material in Materials)
        {
            material.SetVector("_QOffset", Offset);
        }
    }
}
