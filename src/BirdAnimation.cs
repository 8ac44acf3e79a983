using UnityEngine;

public class BirdAnimation : MonoBehaviour {
}
