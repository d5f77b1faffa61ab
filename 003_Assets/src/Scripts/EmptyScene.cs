/*
 * On Start, immediately loads the scene named Loading.
 */
using UnityEngine;

public class EmptyScene : MonoBehaviour {
	void Start () {
		Application.LoadLevel ("Loading");
	}
}
