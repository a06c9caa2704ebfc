/*
 * Cycles through canvas groups one at a time. At start only currentPanel is active. Every
 * alternateTime seconds it fades the current group out, activates the next at alpha zero and fades
 * it in. The coroutine restarts itself and wraps from the last index back to 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class Alternator : MonoBehaviour
{
  public CanvasGroup[] canvasGroups;
  public int currentPanel = 0;
  public float alternateTime = 5f;
  public float animateSpeed = 0.5f;

  private void Start()
  {
    for(int i = 0; i < canvasGroups.Length; i++)
    {
      if(i == currentPanel)
      {
        canvasGroups[i].gameObject.SetActive(true);
      }
      else
      {
        canvasGroups[i].gameObject.SetActive(false);
      }
    }
    StartCoroutine(NextGroup());
  }

  private IEnumerator NextGroup()
  {
    yield return new WaitForSeconds(alternateTime);
    int nextPanel = currentPanel + 1;
    if(nextPanel >= canvasGroups.Length)
    {
      nextPanel = 0;
    }

    // With alternateTime 5 and animateSpeed 0.5, each group shows alone for 5 s and a full cycle
    // step takes 6 s.
    canvasGroups[currentPanel].DOFade(0f, animateSpeed);
    yield return new WaitForSeconds(animateSpeed);
    canvasGroups[currentPanel].gameObject.SetActive(false);

    canvasGroups[nextPanel].gameObject.SetActive(true);
    canvasGroups[nextPanel].alpha = 0f;
    canvasGroups[nextPanel].DOFade(1f, animateSpeed);
    yield return new WaitForSeconds(animateSpeed);
    currentPanel = nextPanel;

    StartCoroutine(NextGroup());
  }

}
