/*
 * Lives across scene loads and advances both timer systems once per frame.
 */
using UnityEngine;

public class TimersManager : MonoBehaviour
{
	private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        Timer.Update();
        TimerSystem.Update();
    }
}
