using UnityEngine;

public static class SizzleUtils
{
	public static GameObject CreateSphere(string name,float radius = 1f,int slicesLongitude = 24,int slicesLatitude = 24)
	{
		//we dont use subdvision of the icosahedron since the spheres need to be *many* and subdivided icosahedra have a lot less vertices for their complexity
		//creating a regular grid to save on vertex count
		GameObject go = new GameObject(name);
		go.AddComponent<MeshRenderer>();
		MeshFilter mf = go.AddComponent<MeshFilter>();
		
		// Reading mf.mesh gives this renderer its own mesh instance, so each sphere is built
		// independently.
		Mesh m = mf.mesh;
		m.Clear();
		
		//there will be an extra slice with 2 vertices at the top and the bottom and an extra vertex on longitude for unity's uvs
		int numVert = (slicesLongitude + 1) * slicesLatitude + 2;

		Vector3[] vertices = new Vector3[numVert];
		
		//generating spherical grid
		float thetaStride = Mathf.PI / (slicesLatitude + 1);
		float phiStride = Mathf.PI * 2f / slicesLongitude;
		
		//top
		vertices[ 0 ] = Vector3.up * radius;
		
		for(int i = 0; i < slicesLatitude; i++)
		{
			float theta = thetaStride * (i + 1);
			
			float sintheta = Mathf.Sin(theta); //need to calculate it twice so might as well store it
			float costheta = Mathf.Cos(theta);

			for(int j = 0; j <= slicesLongitude; j++)
			{
				// The closing vertex sits at the same position as j = 0 but gets u = 1 below. This
				// stops the last column from wrapping its texture back to u = 0.
				float phi = phiStride * (j == slicesLongitude ? 0 : j);//after the last segment comes the duplicated vertex for UVs
				float sinphi = Mathf.Sin(phi);
				float cosphi = Mathf.Cos(phi);
				
				// Row i starts at i * (slicesLongitude + 1) + 1, because index 0 is the top pole.
				vertices[j + i * (slicesLongitude + 1) + 1] = new Vector3(sintheta * cosphi, costheta, sintheta * sinphi) * radius;
			}
		}
		
		//bottom
		vertices[ numVert - 1 ] = Vector3.up * - radius;
		
		//calculate normals(for a spherical grid the normals just point from the origin to the vertex)
		Vector3[] normales = new Vector3[numVert];
		
		for(int i = 0; i < numVert; i++)
		{
			normales[i] = vertices[i].normalized;
		}
		
		//create uvs(the polar regions will be stretched and there will be a seem between 0 and 2*pi but at least we have just a sphere now)
		Vector2[] uvs = new Vector2[numVert];
		uvs[0] = Vector2.up;
		uvs[uvs.Length - 1] = Vector2.zero;
		for(int i = 0; i < slicesLatitude; i++)
			for(int j = 0; j <= slicesLongitude; j++ )
				uvs[j + i * (slicesLongitude + 1) + 1] = new Vector2((float)j / slicesLongitude, 1f - (float)(i + 1) / (slicesLatitude + 1) );
		
		//assign triangles
		//last level of spherical segments plus triangles that connect slice i with i+1
		int numTris = numVert  * 2 * 3;
		int[] triangles = new int[numTris];
		int c = 0;
		// The fan around the top pole connects it to the first ring. The winding order decides
		// which side of the sphere faces the camera.
		for(int j = 0; j < slicesLongitude; j++)
		{
			triangles[c++] = j + 2;
			triangles[c++] = j + 1;
			triangles[c++] = 0;
		}
		
		for(int i = 0; i < slicesLatitude - 1; i++)
			for(int j = 0; j < slicesLongitude; j++)
			{
				int current = j + i * (slicesLongitude + 1 ) + 1;
				int next = current + slicesLongitude + 1;
				
				triangles[c++] = current;
				triangles[c++] = current + 1;
				triangles[c++] = next + 1;
				
				triangles[c++] = current;
				triangles[c++] = next + 1;
				triangles[c++] = next;
				
			}
		
		// The last ring is walked backwards from the bottom pole so the winding matches the other
		// triangles.
		for(int j = 0; j < slicesLongitude; j++)
		{
			triangles[c++] = numVert - 1;
			triangles[c++] = numVert - (j + 2) - 1;
			triangles[c++] = numVert - (j + 1) - 1;
		}
		
		//copy to mesh object
		m.vertices = vertices;
		m.normals = normales;
		m.uv = uvs;
		m.triangles = triangles;
		m.RecalculateBounds();
		m.Optimize();
		
		return go;
	}
}
