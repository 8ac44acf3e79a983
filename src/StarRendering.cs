/*
 * An empty component: adding it to an object does nothing.
 */
using UnityEngine;

public class StarRendering : MonoBehaviour {
}
