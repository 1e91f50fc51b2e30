/*
 * Holds an inspector-assigned array of star objects; Start and Update do nothing.
 */
using UnityEngine;

public class StarsBackground : MonoBehaviour {
	
	[SerializeField]
	private GameObject[] stars;
	
	void Start () {
		
	}
	
	void Update () {
		
	}
}
