using UnityEngine;

/// <summary>
/// A coloured overlay before the viewer's eyes; Alpha moves toward TargetAlpha over the time a fade
/// is given.
/// </summary>
public class Blackout : MonoBehaviour {
  Color color = Color.black;
  float alpha;
  float targetAlpha;
  float fadeSpeed;

  public float Alpha {
    get {
      return alpha;
    }
  }

  public float TargetAlpha {
    get {
      return targetAlpha;
    }
  }

  public void FadeToBlack(float fadeTime) {
    targetAlpha = 1f;
    fadeSpeed = 1f / fadeTime;
  }

  public void FadeFromBlack(float fadeTime) {
    targetAlpha = 0f;
    fadeSpeed = 1f / fadeTime;
  }

  public void SetAlpha(float value) {
    alpha = value;
    targetAlpha = value;
    Show();
  }

  public void SetColor(Color value) {
    color = value;
    Show();
  }

  void Update() {
    alpha = Mathf.MoveTowards(alpha, targetAlpha, fadeSpeed * Time.deltaTime);
    Show();
  }

  void Show() {
    GetComponent<MeshRenderer>().material.color = new Color(color.r, color.g, color.b, alpha);
  }
}
