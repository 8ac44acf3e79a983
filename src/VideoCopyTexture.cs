/*
 * Keeps this object's material showing the source player's video: each frame, while that player is
 * paused or playing and has a texture, it assigns that texture only when it differs from the
 * current one.
 */
using UnityEngine;  
  
public class VideoCopyTexture : MonoBehaviour 
{
	public MediaPlayerCtrl m_srcVideo;
	
	void Start ()
	{
	}
	
	void Update ()
	{
		if(m_srcVideo != null)
		{
			if(m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED || m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
			{               
				if(m_srcVideo.GetVideoTexture() != null)
				{
					if(GetComponent<MeshRenderer>().material.mainTexture != m_srcVideo.GetVideoTexture())
					{
						GetComponent<MeshRenderer>().material.mainTexture = m_srcVideo.GetVideoTexture();
					}
				}
			}
		}
	}
}
