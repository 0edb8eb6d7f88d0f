/*
 * Steps through three operation objects in order. Enabling hides the logo and all three
 * operations, and StartOperation1 shows the logo and the first. Each later call swaps the previous
 * operation for the next.
 */
using UnityEngine;

public class PostDescentViewManager : MonoBehaviour
{
    public GameObject operation1;
    public GameObject operation2;
    public GameObject operation3;

    public GameObject unseedLogo;

    private void OnEnable()
    {
        unseedLogo.SetActive(false);

        operation1.SetActive(false);
        operation2.SetActive(false);
        operation3.SetActive(false);
    }

    public void StartOperation1()
    {
        unseedLogo.SetActive(true);
        operation1.SetActive(true);
        operation2.SetActive(false);
        operation3.SetActive(false);
    }

    public void StartOperation2()
    {
        // Only operation1 is switched off here, so the logo and operation3 keep whatever state
        // they had.
        operation1.SetActive(false);
        operation2.SetActive(true);
    }

    public void StartOperation3()
    {
        operation2.SetActive(false);
        operation3.SetActive(true);
    }
}
