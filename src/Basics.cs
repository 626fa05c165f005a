/*
 * DOTween demo: both cubes move by (-2, 2, 0) from their start over one second and back, looping
 * forever. cubeB gets the same motion through a generic getter/setter tween.
 */
using UnityEngine;
using DG.Tweening; //引入


public class Basics : MonoBehaviour
{
	
	// Public
	public Transform cubeA;
	public Transform cubeB; // Moves up
	void Start () {
		// Setup
		DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

		// Test
		cubeA.DOMove(new Vector3(-2f, 2f, 0f), 1).SetRelative().SetLoops(-1,LoopType.Yoyo); // sets the cube going up and down
		DOTween.To(()=> cubeB.position, x=> cubeB.position = x, new Vector3(-2, 2, 0), 1).
		SetRelative().SetLoops(-1, LoopType.Yoyo);	// same as the above but not using a shortcut
	}


}
