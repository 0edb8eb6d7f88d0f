/*
 * Activates the main view whenever this object becomes enabled.
 */
using UnityEngine;

public class SceneMainManager : MonoBehaviour
{
  [Header("Game Objects")]
  public GameObject     mainView;

  void OnEnable()
  {  
    mainView.SetActive(true);
  }
}
