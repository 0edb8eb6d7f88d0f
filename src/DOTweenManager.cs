/*
 * Initializes the DOTween library once, when this component awakes.
 */
using UnityEngine;
using DG.Tweening;

public class DOTweenManager : MonoBehaviour 
{
	private void Awake()
	{
		DOTween.Init();
	}
}
