using UnityEngine;

/// <summary>
/// The Home or Skip choice below the viewer: while shown, it appears only when the viewer looks
/// down past pitchLimit.
/// </summary>
public class LookDownMenu : MonoBehaviour {
  [SerializeField]
  GameObject menu;
  [SerializeField]
  float pitchLimit = 45f;

  bool shown;

  public void ShowMenu() {
    shown = true;
  }

  public void HideMenu() {
    shown = false;
    menu.SetActive(false);
  }

  void Update() {
    menu.SetActive(shown && VRInput.Instance.Pitch > pitchLimit);
  }
}
