using System;
using UnityEngine;

/// <summary>
/// An info card on the beach: gazing its target opens the card and raises OnClickCard with its id.
/// </summary>
public class InfoItem : MonoBehaviour {
  public int id;
  [SerializeField]
  GazeTarget target;
  [SerializeField]
  GameObject card;

  public event Action<int> OnClickCard;

  public GazeTarget Target {
    get {
      return target;
    }
  }

  public void Enable() {
    gameObject.SetActive(true);
    target.OnGazeCompleted += OpenCard;
    target.EnableTarget();
  }

  public void Disable() {
    target.OnGazeCompleted -= OpenCard;
    target.DisableTarget();
  }

  /// <summary>
  /// Closes the card.
  /// </summary>
  public void Hide() {
    card.SetActive(false);
  }

  public void Deactivate() {
    Hide();
    gameObject.SetActive(false);
  }

  void OpenCard() {
    card.SetActive(true);
    if (OnClickCard != null) {
      OnClickCard(id);
    }
  }
}
