using UnityEngine;

/// <summary>
/// Plays the fox's clips on its Animation: "sit", "trot", "sitLeanRight".
/// </summary>
public class FoxAnimation : MonoBehaviour {
  [SerializeField]
  Animation clips;

  /// <summary>
  /// Keeps sitting; safe to call every frame.
  /// </summary>
  public void Sit() {
    clips.Play("sit");
  }

  /// <summary>
  /// Sits down from the clip's start.
  /// </summary>
  public void PlaySit() {
    clips["sit"].normalizedTime = 0f;
    clips.Play("sit");
  }

  public void SitToTrot() {
    clips.Play("trot");
  }

  public void SitLeanRight() {
    clips["sitLeanRight"].normalizedTime = 0f;
    clips.Play("sitLeanRight");
  }

  public void StopAll() {
    clips.Stop();
  }

  public float MovementSpeed {
    set {
      clips["trot"].speed = value;
    }
  }
}
