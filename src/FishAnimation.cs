using UnityEngine;

/// <summary>
/// A fish that, while move is set, swims round the point it started at; its clips are "swim",
/// "curious" and "caught".
/// </summary>
public class FishAnimation : MonoBehaviour {
  public bool move;
  public float movementSpeed = 1f;
  [SerializeField]
  Animation clips;
  [SerializeField]
  float swimRadius = 1f;

  Vector3 initialPosition;
  float swimAngle;

  void Awake() {
    initialPosition = transform.position;
  }

  void Update() {
    if (!move) {
      return;
    }
    swimAngle += movementSpeed * Time.deltaTime / swimRadius;
    Vector3 swimPoint = initialPosition + new Vector3(Mathf.Cos(swimAngle), 0f, Mathf.Sin(swimAngle)) * swimRadius;
    transform.position = Vector3.MoveTowards(transform.position, swimPoint, movementSpeed * Time.deltaTime);
  }

  public void Show() {
    gameObject.SetActive(true);
  }

  public void Hide() {
    gameObject.SetActive(false);
  }

  public void ResetToInitialPosition() {
    transform.position = initialPosition;
  }

  public void Swim() {
    clips.Play("swim");
  }

  public void Curious() {
    clips.Play("curious");
  }

  public void EndCurious() {
    clips.Play("swim");
  }

  public void Caught() {
    clips.Play("caught");
  }

  public void EndCaught() {
    clips.Play("swim");
  }
}
