/*
 * Shows a clock refreshed every frame and, while enabled, blinks the encrypted panels and the
 * lock. Each cycle hides both panels with the lock at half alpha for 0.5s, then shows them at full
 * alpha for 0.75s. The coroutine handle is stored so that enabling and disabling stop any running
 * blink before a new one starts.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OSLevel2Manager : MonoBehaviour
{
	public GameObject encryptedTop, encryptedBottom;
	
	public Image lockElement;

	public TextMeshProUGUI timeText;

	private Coroutine coroutineEncryptedTextAnimation;

	private void OnEnable()
	{
		StopCoroutineEncryptedTextAnimation();

		coroutineEncryptedTextAnimation = StartCoroutine(EncryptedTextAnimation());
	}

	private void StopCoroutineEncryptedTextAnimation()
	{
		if (coroutineEncryptedTextAnimation != null)
		{
			StopCoroutine(coroutineEncryptedTextAnimation);
			coroutineEncryptedTextAnimation = null;
		}
	}

	private void OnDisable()
	{
		StopCoroutineEncryptedTextAnimation();
	}

	private void Update()
	{
		timeText.SetText(Utils.GetSystemTimeHMS(true, true, false));
	}
	
	private IEnumerator EncryptedTextAnimation()
	{
		// 10000 cycles of 1.25s each run for about 3.5 hours before the blinking ends.
		for (int i = 0; i < 10000; i++)
		{
			encryptedTop.SetActive(false);
			encryptedBottom.SetActive(false);
			
			lockElement.color = new Color(1f, 1f, 1f, 0.5f);
			
			yield return new WaitForSeconds(0.5f);
			
			encryptedTop.SetActive(true);
			encryptedBottom.SetActive(true);
			
			lockElement.color = new Color(1f, 1f, 1f, 1f);
			
			yield return new WaitForSeconds(0.75f);
		}
	}
}
