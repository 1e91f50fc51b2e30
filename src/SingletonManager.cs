/*
 * Keeps this object alive across scene loads through DontDestroyOnLoad.
 */
using UnityEngine;
using MelriTix;

public class SingletonManager : MonoBehaviour {

    void Awake() {
        DontDestroyOnLoad(this);
    }
}
