/*
 * Half a second after each enable, eases the logo's scale to 0.93 over one second with an
 * overshoot.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class OSLevel4Manager : MonoBehaviour
{
	public GameObject logo;

	private void OnEnable()
	{
		StartCoroutine(ScaleLogo());
	}

	private IEnumerator ScaleLogo()
	{
		yield return new WaitForSeconds(0.5f);

		logo.transform.DOScale(0.93f, 1f).SetEase(Ease.OutBack);
	}
}
