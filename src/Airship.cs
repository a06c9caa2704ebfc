/*
 * Places and animates a map airship between mission pins. It shows either a left-facing or a
 * right-facing ship-and-shadow pair, depending on whether the destination lies to the right.
 * SetLocation jumps straight to the pin. TravelTo stops the child Bounce components, tweens the
 * position with DOTween and restarts bouncing when the tween completes. Awake sets the static
 * instance, and other code reaches the ship through it. FadeIn forces the left-facing pair and
 * fades its sprites up from transparent to their set alpha.
 */
using UnityEngine;
using DG.Tweening;

public class Airship : MonoBehaviour
{
  private Bounce[] bounces;
  public GameObject leftShip;
  public GameObject leftShadow;
  public GameObject rightShip;
  public GameObject rightShadow;
  public bool faceRight = true;
  public float animTime = 1f;
  public Ease ease;
  public static Airship instance;
  public MissionPin currentPin;

  private void Awake()
  {
    instance = this;
    bounces = GetComponentsInChildren<Bounce>();
  }

  public void SetLocation(MissionPin location)
  {
    currentPin = location;
    Vector3 pos = location.shipLocation.position;
    // Facing is judged against the current position before the move, so a pin with the same x
    // counts as left.
    if(pos.x > transform.position.x)
    {
      SetFacing(true);
    }
    else
    {
      SetFacing(false);
    }
    transform.position = location.shipLocation.position;
  }

  private void SetFacing(bool right)
  {
    if(right)
    {
      rightShip.SetActive(true);
      rightShadow.SetActive(true);
      leftShip.SetActive(false);
      leftShadow.SetActive(false);
    }
    else
    {
      rightShip.SetActive(false);
      rightShadow.SetActive(false);
      leftShip.SetActive(true);
      leftShadow.SetActive(true);
    }
  }

  public void TravelTo(MissionPin location)
  {
    // Only bounces that are active and enabled are stopped here; TravelFinished restarts whichever
    // are active when the tween ends.
    for(int i = 0; i < bounces.Length; i++)
    {
      if(bounces[i].isActiveAndEnabled)
      {
        bounces[i].StopBounce();
      }
    }

    currentPin = location;

    Vector3 pos = location.shipLocation.position;
    if(pos.x > transform.position.x)
    {
      SetFacing(true);
    }
    else
    {
      SetFacing(false);
    }

    transform.DOMove(location.shipLocation.position, animTime).SetEase(ease).OnComplete(TravelFinished);
  }

  private void TravelFinished()
  {
    for(int i = 0; i < bounces.Length; i++)
    {
      if(bounces[i].isActiveAndEnabled)
      {
        bounces[i].StartBounce();
      }
    }
  }

  public void Hide()
  {
    leftShip.SetActive(false);
    rightShip.SetActive(false);
    leftShadow.SetActive(false);
    rightShadow.SetActive(false);
  }

  public void FadeIn()
  {
    // SetFacing(false) leaves only the left ship and shadow active, so only those two pass the
    // checks below and fade.
    SetFacing(false);

    if(leftShip.activeInHierarchy)
     FadeSprite(leftShip);
    if(rightShip.activeInHierarchy) 
      FadeSprite(rightShip);
    if(leftShadow.activeInHierarchy)
      FadeSprite(leftShadow);
    if(rightShadow.activeInHierarchy) 
      FadeSprite(rightShadow);
  }

  private void FadeSprite(GameObject go)
  {
    SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
    Color curColor = sr.color;
    // The alpha already on the sprite becomes the fade target; a shadow set to 0.5 starts at 0 and
    // reaches 0.5 over one second.
    float targetAlpha = curColor.a;
    curColor.a = 0;
    sr.color = curColor;
    sr.DOFade(targetAlpha, 1f);
  }
}
