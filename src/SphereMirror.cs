/*
 * Mirrors this object's mesh horizontally in texture space once at start by replacing each UV u
 * with 1 - u, so 0.2 becomes 0.8.
 */
using UnityEngine;

public class SphereMirror : MonoBehaviour {
	void Start () {
		Vector2[] uv=new Vector2[transform.GetComponent<MeshFilter>().mesh.uv.Length];
		for(int i=0;i<transform.GetComponent<MeshFilter>().mesh.uv.Length;i++){
			uv[i]=new Vector2(1-transform.GetComponent<MeshFilter>().mesh.uv[i].x,transform.GetComponent<MeshFilter>().mesh.uv[i].y);
		}
		transform.GetComponent<MeshFilter>().mesh.uv=uv;
	}
	
	void Update () {
		
	}
}
