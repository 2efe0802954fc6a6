/*
 * Holds two key strings as public fields on a singleton component.
 */
using UnityEngine;

public class SecurityManager : Singleton<SecurityManager> {
	public string NetworkingSecureKey;
	public string PlayerPrefsSecureKey;
}
