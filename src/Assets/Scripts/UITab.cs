/*
 * Serves as the base for tab panels; subclasses override OnDisable to react when the tab is
 * hidden.
 */
using UnityEngine;

public abstract class UITab : MonoBehaviour 
{
	public virtual void OnDisable()
	{

	}
}
