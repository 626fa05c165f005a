/*
 * DOTween sequence demo: move up while rotating, then squash Y. An X move of +4 inserted at time 0
 * spans the whole 2-second sequence, which then plays four yoyo loops.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{

	// Public
	public Transform target;
	void Start () {
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(target.DOMoveY(2, 1));
		mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
		mySequence.Append(target.DOScaleY(0.2f, 1));
		mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration(true)).SetRelative());
		mySequence.SetLoops(4, LoopType.Yoyo);
	}

}
