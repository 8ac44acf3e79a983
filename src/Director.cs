/*
 * Plays a timed VR movie made of sequences, each a video or texture shown on one sphere per eye,
 * plus sound cues, all driven by a master clock taken from the music track or from wall time.
 * Start sorts sequences and cues by start time and gives each sequence an end time and duration.
 * It also parses crop files, builds the optional composite camera, the eye spheres and the music
 * source, then calls Update once. Each Update picks the active sequence, preloads the next
 * uncached movie, swaps video on a sequence change, fades and textures the spheres and fires due
 * cues from pooled audio sources. When the last sequence is reached, the music stops, or tilt or
 * back is reported, Cleanup stops everything and starts an asset unload whose completion ends the
 * activity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net;
using System.ComponentModel;

public class Director : MonoBehaviour {
	/// <summary>
	/// One sound cue: startTime is in seconds on the master clock, and angle is in degrees around
	/// this object's up axis, turned into a position in Update.
	/// </summary>
	[System.Serializable]
	public class SFX {
		public AudioClip clip;
		public float startTime;
		[Range(-360, 360)] public float angle;
		[Range(0, 1)][Tooltip("The volume of the sfx.")]
		public float volume = 1;
	}
	
	[Range(0, 1)][Tooltip("The volume of the music.")]
	public float musicVolume = 1;
	
	/// <summary>
	/// Offsets both the music position and the wall-clock origin, and every cue starting at or
	/// before it is marked as already played.
	/// </summary>
	[Tooltip("Developer feature that allows you to start playback at a specific time.")]
	public float startTime = 0.0f;
	
	[Tooltip("The list of sequences to use for this movie. Does not need to be sorted.")]
	public List<Sequence> sequences;
	
	[Tooltip("The list of positional audio cues to use for this movie. Does not need to be sorted.")]
	public List<SFX> sfx;
	
	[Tooltip("The background audio track. If specified, this determines the master timecode.")]
	public AudioClip music;

	[Tooltip("The resolution of the final composite.")]
	public int compositeRes = 2048;
	
	[Tooltip("The shader to use when rendering the pano sphere.")]
	public Shader panoShader;

	[Tooltip("The shader to use for movies composited against a background.")]
	public Shader compositeShader;

	[Tooltip("The shader to use for the background of the composite.")]
	public Shader compositeBGShader;
	
	[Tooltip("Reference to the left eye camera component. Must be set or nothing much will happen")]
	public Camera leftEye;
	
	[Tooltip("Reference to the right eye camera component. Must be set or nothing much will happen.")]
	public Camera rightEye;
	
	/// <summary>
	/// Used as the uniform scale of each eye sphere, with the x scale negated.
	/// </summary>
	[Range(0.0f, 100.0f)][Tooltip("The radius of the sphere around each eye. Affects convergence for mono elements.")]
	public float sphereRadius = 10.0f;
	
	[Range(0.0f, 5.0f)][Tooltip("The fade in/out time used when displaying a texture as a fallback for a video.")]
	public float defaultFadeTime = 1.0f;
	
	/// <summary>
	/// Loaded into dumpFrames on each video load; it counts down only on frames where the player
	/// reports PLAYING.
	/// </summary>
	[Range(0, 30)][Tooltip("Number of frames to force to black at the start of video playback. This is a hack to fix white frames that sometimes appear when playing video.")]
	public int movieFramesToSkip = 7;
	
	/// <summary>
	/// Joined directly with each sequence's moviePath to build the download URI, so it needs its
	/// trailing slash; preloading is set up only when it starts with http.
	/// </summary>
	[Tooltip("The base URL where movie content is hosted.")]
	public string movieServerULR = "https://storage.example/movie-sandbox/";
	
	/// <summary>
	/// Turns a crop file into four curves over normalized video time. Each line holding four
	/// space-separated pixel values u0 v0 u1 v1 becomes center x, center y, width and height,
	/// scaled by 1/cropRes: cropRes 1024 and "256 128 768 896" give 0.5, 0.5, 0.5, 0.75. Key time
	/// is line index over the line count, so a trailing newline adds an empty line that counts
	/// toward that total. Lines without exactly four tokens are skipped; float.Parse throws on a
	/// non-numeric token. Returns true whenever the file is non-null.
	/// </summary>
	bool _ParseCropFile(TextAsset cropFile, int cropRes, ref AnimationCurve xCurve, ref AnimationCurve yCurve, ref AnimationCurve wCurve, ref AnimationCurve hCurve) {
		float cropScale = 1.0f / cropRes;
		if (cropFile) {
			// Parse .crop files
			string[] lines = cropFile.text.Split('\n');
			int size = lines.Length;
			for (int i = 0; i < size; i++) {
				string[] tokens = lines[i].Split(' ');
				if (tokens.Length == 4) {
					float u0 = float.Parse(tokens[0]) * cropScale;
					float v0 = float.Parse(tokens[1]) * cropScale;
					float u1 = float.Parse(tokens[2]) * cropScale;
					float v1 = float.Parse(tokens[3]) * cropScale;
					xCurve.AddKey((float)i / size, (u0 + u1) * 0.5f);
					yCurve.AddKey((float)i / size, (v0 + v1) * 0.5f);
					wCurve.AddKey((float)i / size, u1 - u0);
					hCurve.AddKey((float)i / size, v1 - v0);
				}
			}
			return true;
		}
		return false;
	}

	void Start() {
		// Nulls sort after every non-null entry; equal start times compare as 0, and since
		// List.Sort is unstable their order may change.
		sequences.Sort(delegate(Sequence x, Sequence y) {
			if (x != null) {
				if (y == null || x.startTime < y.startTime) {
					return -1;
				}
			}
			if (y != null) {
				if (x == null || y.startTime < x.startTime) {
					return 1;
				}
			}
			return 0;
		});
		sfx.Sort(delegate(SFX x, SFX y) {
			if (x != null) {
				if (y == null || x.startTime < y.startTime) {
					return -1;
				}
			}
			if (y != null) {
				if (x == null || y.startTime < x.startTime) {
					return 1;
				}
			}
			return 0;
		});

		bool useComposites = false;
		int sequenceCount = sequences.Count;
		float sequenceLength = 0;
		string cachePath = Application.temporaryCachePath;
		// Each sequence ends where the next list entry starts; the last one, or one followed by a
		// null entry, gets 1000 seconds. Starts 0, 12, 30 give durations 12, 18 and 970.
		for (int i = 0; i < sequenceCount; i++) {
			Sequence sequence = sequences[i];
			if (sequence != null) {
				if (i < sequenceCount - 1 && sequences[i+1] != null) {
					sequence.endTime = sequences[i+1].startTime;
				} else {
					sequence.endTime = 1000;
				}
				sequence.duration = sequence.endTime - sequence.startTime;

				if (sequence.leftEyeCrop) {
					useComposites = _ParseCropFile(sequence.leftEyeCrop, sequence.cropRes, ref sequence.leftEyeCropX, ref sequence.leftEyeCropY, ref sequence.leftEyeCropWidth, ref sequence.leftEyeCropHeight);
				}
				if (sequence.rightEyeCrop) {
					useComposites = _ParseCropFile(sequence.rightEyeCrop, sequence.cropRes, ref sequence.rightEyeCropX, ref sequence.rightEyeCropY, ref sequence.rightEyeCropWidth, ref sequence.rightEyeCropHeight);
				}
				
				// Preloading, the playback check and the download registry all key on this exact
				// string.
				sequence.cachePath = cachePath + '/' + sequence.moviePath;
				sequenceLength += sequence.duration;
			}
		}
		
		// Composite rig on layer 24, which only this camera renders. Orthographic size 0.5 shows a
		// 1x1 unit area, so unit quads fill it and crop values in 0..1 map onto it directly. The
		// background sits 2 units ahead and the eye quads 1 unit, so the eyes draw over it; depth
		// -100 makes it render before the other cameras.
		if (useComposites && compositeShader) {
			float cameraDistance = 2.0f;
			int layerCount = 24;
			GameObject cameraHelper = new GameObject("CompositeCamera");
			cameraHelper.transform.position = new Vector3(0, 0, -20);
			cameraHelper.transform.rotation = Quaternion.identity;
			cameraHelper.transform.localScale = Vector3.one;
			compositeCamera = cameraHelper.AddComponent<Camera>();
			compositeCamera.orthographic = true;
			compositeCamera.orthographicSize = 0.5f;
			compositeCamera.targetTexture = new RenderTexture(compositeRes, compositeRes, 24);
			compositeCamera.cullingMask = 1 << layerCount;
			compositeCamera.depth = -100;
			compositeCamera.clearFlags = CameraClearFlags.SolidColor;
			compositeCamera.backgroundColor = Color.black;
			
			GameObject compositeBG = GameObject.CreatePrimitive(PrimitiveType.Quad);
			compositeBG.name = "CompositeBackground";
			compositeBG.transform.parent = cameraHelper.transform;
			compositeBG.transform.localPosition = Vector3.forward * cameraDistance;
			compositeBG.transform.localScale = new Vector3(1, 1, 1);
			compositeBG.layer = layerCount;
			compositeBGMesh = compositeBG.GetComponent<MeshRenderer>();
			compositeBGMesh.material = new Material(compositeBGShader);
			
			GameObject compositeLE = GameObject.CreatePrimitive(PrimitiveType.Quad);
			compositeLE.name = "CompositeLeftEye";
			compositeLE.transform.parent = cameraHelper.transform;
			compositeLE.transform.localPosition = Vector3.forward * (cameraDistance - 1);
			compositeLE.transform.localScale = new Vector3(1, 1, 1);
			compositeLE.layer = layerCount;
			compositeLeftEyeMesh = compositeLE.GetComponent<MeshRenderer>();
			compositeLeftEyeMesh.material = new Material(compositeShader);
			
			GameObject compositeRE = GameObject.CreatePrimitive(PrimitiveType.Quad);
			compositeRE.name = "CompositeRightEye";
			compositeRE.transform.parent = cameraHelper.transform;
			compositeRE.transform.localPosition = Vector3.forward * (cameraDistance - 1);
			compositeRE.transform.localScale = new Vector3(1, 1, 1);
			compositeRE.layer = layerCount;
			compositeRightEyeMesh = compositeRE.GetComponent<MeshRenderer>();
			compositeRightEyeMesh.material = new Material(compositeShader);
		}

		// Auto-play lets Update start a video just by calling Load and Play on each sequence
		// change.
		playerCtrl = gameObject.AddComponent<MediaPlayerCtrl>();
		playerCtrl.m_bAutoPlay = true;
		playerCtrl.m_bSupportRockchip = false;
		
		// Hidden transform that holds the recentered viewing direction; both spheres copy its
		// rotation every frame.
		GameObject anchorObj = new GameObject();
		anchorObj.hideFlags = HideFlags.NotEditable | HideFlags.HideInHierarchy;
		anchor = anchorObj.transform;
		
		Camera monoCamera = GetComponent<Camera>();
		// The camera on this object draws nothing; everything visible comes from the eye cameras.
		monoCamera.cullingMask = 0;
		
		if (leftEye) {
			// Each eye camera sees only its own sphere through layers 25 and 26. The negative x
			// scale mirrors the sphere, and the material stays black until Update gives it a color
			// and texture.
			GameObject leftSphere = SizzleUtils.CreateSphere("LeftEyeSphere", 1.0f, 48, 48);
			leftSphere.transform.position = leftEye.transform.position;
			leftSphere.transform.localScale = new Vector3(-sphereRadius, sphereRadius, sphereRadius);
			
			Material leftMat = new Material(panoShader ? panoShader : Shader.Find("Cardboard/UnlitTexture"));
			leftMat.color = Color.black;
			leftEyeRenderer = leftSphere.GetComponent<MeshRenderer>();
			leftEyeRenderer.material = leftMat;

			leftSphere.layer = 25;
			leftEye.cullingMask = 1 << leftSphere.layer;
			leftEye.GetComponent<CardboardEye>().toggleCullingMask = leftEye.cullingMask;
		}
		
		if (rightEye) {
			GameObject rightSphere = SizzleUtils.CreateSphere("RightEyeSphere", 1.0f, 48, 48);
			rightSphere.transform.position = rightEye.transform.position;
			rightSphere.transform.localScale = new Vector3(-sphereRadius, sphereRadius, sphereRadius);
			
			Material rightMat = new Material(panoShader ? panoShader : Shader.Find("Cardboard/UnlitTexture"));
			rightMat.color = Color.black;
			rightEyeRenderer = rightSphere.GetComponent<MeshRenderer>();
			rightEyeRenderer.material = rightMat;

			rightSphere.layer = 26;
			rightEye.cullingMask = 1 << rightSphere.layer;
			rightEye.GetComponent<CardboardEye>().toggleCullingMask = rightEye.cullingMask;
		}
		
		if (music) {
			musicSource = gameObject.AddComponent<AudioSource>();
			musicSource.clip = music;
			musicSource.spatialBlend = 0;
			musicSource.time = startTime;
			musicSource.volume = musicVolume;
			musicSource.Play();
		}

		// Skips every cue due at or before startTime, so starting late does not fire them all at
		// once.
		if (startTime > 0) {
			for (int i = lastSFXIndex + 1; i < sfx.Count; i++) {
				SFX curSFX = sfx[i];
				if (curSFX != null && curSFX.startTime <= startTime) {
					lastSFXIndex = i;
				}
			}
		}

		// Without an http base or a network, preloadRequest stays null and only preloaded or
		// already cached movies play.
		if (movieServerULR.StartsWith("http") && Application.internetReachability != NetworkReachability.NotReachable) {
			preloadRequest = new WebClient();
			preloadRequest.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted);
		}
		
		// With no music, Update measures time as realtime minus initTime, so subtracting startTime
		// here starts that clock at startTime.
		initTime = Time.realtimeSinceStartup - startTime;

		// First Update() will fix view.
		Update();
	}
	
	/// <summary>
	/// Cancels any pending download and detaches the handler so a late completion no longer calls
	/// into this component.
	/// </summary>
	void OnDestroy() {
		if (preloadRequest != null) {
			preloadRequest.CancelAsync();
			preloadRequest.DownloadFileCompleted -= new AsyncCompletedEventHandler(DownloadFileCompleted);
		}
	}
	
	/// <summary>
	/// Stops all audio and video, destroys the eye spheres and the composite Camera component,
	/// empties both lists and starts an unload of unused assets. Setting unloadOp puts Update into
	/// waiting mode until that unload finishes.
	/// </summary>
	void Cleanup() {
		if (preloadRequest != null) {
			preloadRequest.CancelAsync();
		}
		for (int i = 0, count = activeInstances.Count; i < count; i++) {
			AudioSource activeInstance = activeInstances[i];
			if (activeInstance) {
				activeInstance.Stop();
				activeInstance.clip = null;
			}
		}
		if (musicSource) {
			musicSource.Stop();
			musicSource.clip = null;
		}
		music = null;
		if (compositeCamera) {
			Destroy(compositeCamera);
		}
		if (playerCtrl) {
			playerCtrl.Stop();
			playerCtrl.UnLoad();
		}
		if (leftEyeRenderer) {
			Destroy(leftEyeRenderer.gameObject);
		}
		if (rightEyeRenderer) {
			Destroy(rightEyeRenderer.gameObject);
		}
		sequences.Clear();
		sfx.Clear();
		unloadOp = Resources.UnloadUnusedAssets();
	}
	
	// Update is called once per frame
	void Update () {
		// After Cleanup nothing else updates; the activity finishes once the unload is done.
		if (unloadOp != null) {
			if (unloadOp.isDone) {
				Cardboard.SDK.FinishActivityAndReturn();
			}
			return;
		}
		float currentTime;
		// Music position while it plays, then pinned to the clip length once it stops, so the
		// clock holds at the end of the track.
		if (musicSource) {
			currentTime = musicSource.isPlaying ? musicSource.time : musicSource.clip.length;
		} else {
			currentTime = Time.realtimeSinceStartup - initTime;
		}
		
		Sequence currentSequence = null;
		int sequenceCount = sequences.Count;
		int currentIndex = -1;
		
		// find current active sequence
		for (int i = 0; i < sequenceCount; i++) {
			Sequence sequence = sequences[i];
			// The first sequence whose start-to-end range holds the time wins; at a time equal to
			// the next start both ranges match, and the earlier one is chosen.
			if (sequence && currentTime >= sequence.startTime && currentTime <= sequence.endTime) {
				currentSequence = sequence;
				currentIndex = i;
				break;
			}
		}

		// check preload status if not already doing something
		if (preloadRequest != null && !preloadRequest.IsBusy) {
			// start preload of first next movie
			for(int i = currentIndex + 1; i < sequenceCount; i++) {
				// Only one download runs at a time: a busy client starts nothing new. Otherwise
				// the first later sequence whose movie isn't preloaded, cached or already
				// downloading is fetched.
				Sequence sequence = sequences[i];
				if (sequence && !String.IsNullOrEmpty(sequence.moviePath) && !sequence.preloaded && !_IsDownloading(sequence.cachePath) && !File.Exists(sequence.cachePath)) {
					// Registered under the final .mp4 path before starting, so _IsDownloading
					// keeps that path from playing until the completion handler removes it.
					lock (activeDownloads) {
						activeDownloads.Add(sequence.cachePath);
					}
					// Downloads to a .tmp name so the .mp4 path appears only when complete; the
					// temp path also travels as user state to the completion handler.
					string tempCachePath = sequence.cachePath.Replace(".mp4", ".tmp");
					preloadRequest.DownloadFileAsync(new Uri(movieServerULR + sequence.moviePath), tempCachePath, tempCachePath);
					Debug.Log("Downloading " + movieServerULR + sequence.moviePath + " to " + tempCachePath);
					break;
				}
			}
		}
		
		string currentMoviePath = null;
		if (!Application.isEditor && currentSequence != null && !String.IsNullOrEmpty(currentSequence.moviePath)) {
			if (currentSequence.preloaded) {
				currentMoviePath = currentSequence.moviePath;
			} else if (File.Exists(currentSequence.cachePath) && !_IsDownloading(currentSequence.cachePath)) {
				currentMoviePath = "file://" + currentSequence.cachePath;
			}
		}
		
		if (currentSequence != null && currentSequence != prevSequence) {
			if (!currentSequence.skipRecenter) {
				// Recenter: the anchor faces the user's current horizontal forward, then turns by
				// the sequence rotation in degrees.
				Vector3 look = transform.forward;
				look.y = 0;
				anchor.forward = look;
				anchor.Rotate(Vector3.up, currentSequence.rotation);
			}
			
			if (!Application.isEditor) {
				// unload old video
				if (prevSequence != null && !String.IsNullOrEmpty(prevSequence.moviePath)) {
					// The old video texture is destroyed after unloading, before the next load.
					playerCtrl.UnLoad();
					Destroy(playerCtrl.GetVideoTexture());
				}

				if (!String.IsNullOrEmpty(currentMoviePath)) {
					playerCtrl.Load(currentMoviePath);
					playerCtrl.Play();
					// Restarts the forced-black frame count for the new video.
					dumpFrames = movieFramesToSkip;
				}
			}
		}
		
		if (currentSequence != null) {
			float sequenceProgress = currentTime - currentSequence.startTime;
			float newColor = 1.0f;
			float fadeInTime = currentSequence.fadeInTime;
			float fadeOutTime = currentSequence.fadeOutTime;
			
			Texture prevTex = null;
			// The video texture is used unless the player is in error; until it reports PLAYING
			// the spheres stay black, and each playing frame counts dumpFrames down.
			if (!Application.isEditor && !String.IsNullOrEmpty(currentMoviePath) && playerCtrl.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR) {
				prevTex = playerCtrl.GetVideoTexture();
				if (playerCtrl.GetCurrentState () != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING) {
					newColor = 0;
				} else {
					dumpFrames--;
				}
			} else if (currentSequence.texture) {
				// Fallback texture. On device, when the sequence has a movie that isn't available
				// yet, the default fade time replaces both sequence fades.
				prevTex = currentSequence.texture;
				if (!Application.isEditor && !String.IsNullOrEmpty(currentSequence.moviePath)) {
					fadeInTime = defaultFadeTime;
					fadeOutTime = defaultFadeTime;
				}
			}

			// Runs only when both crop files and the rig exist. Curves are sampled at seek
			// position over duration, which stays 0 in the editor or before the video plays.
			if (currentSequence.leftEyeCrop && currentSequence.rightEyeCrop && compositeCamera) {
				float normalizedVideoTime = 0;
				if (!Application.isEditor && playerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING) {
					normalizedVideoTime = (float) playerCtrl.GetSeekPosition() / playerCtrl.GetDuration();
				}

				if (currentSequence.compositeBackground) {
					compositeBGMesh.material.mainTexture = currentSequence.compositeBackground;
					compositeBGMesh.enabled = true;
				} else {
					compositeBGMesh.material.mainTexture = null;
					compositeBGMesh.enabled = false;
				}

				// Crop center x shifts by 0.5 into the camera-centered quad space, and the quad
				// takes the crop width and height.
				compositeLeftEyeMesh.transform.localPosition = new Vector3(currentSequence.leftEyeCropX.Evaluate(normalizedVideoTime) - 0.5f, currentSequence.leftEyeCropY.Evaluate(normalizedVideoTime), compositeLeftEyeMesh.transform.localPosition.z);
				compositeLeftEyeMesh.transform.localScale = new Vector3(currentSequence.leftEyeCropWidth.Evaluate(normalizedVideoTime), currentSequence.leftEyeCropHeight.Evaluate(normalizedVideoTime), 1);

				compositeRightEyeMesh.transform.localPosition = new Vector3(currentSequence.rightEyeCropX.Evaluate(normalizedVideoTime) - 0.5f, currentSequence.rightEyeCropY.Evaluate(normalizedVideoTime) - 0.5f, compositeRightEyeMesh.transform.localPosition.z);
				compositeRightEyeMesh.transform.localScale = new Vector3(currentSequence.rightEyeCropWidth.Evaluate(normalizedVideoTime), currentSequence.rightEyeCropHeight.Evaluate(normalizedVideoTime), 1);

				Texture srcTex = (!Application.isEditor && !String.IsNullOrEmpty(currentMoviePath) && playerCtrl.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR) ? playerCtrl.GetVideoTexture() : currentSequence.texture;
				Texture alphaTex = currentSequence.compositeMask ? currentSequence.compositeMask : srcTex;
				// _AlphaTex and _UVParams go to compositeShader; with no mask the source texture
				// itself is passed as the alpha source.
				Vector4 uvParams = currentSequence.compositeMask ? new Vector4(1, 0, 0, 0) : new Vector4(0.5f, 0.5f, 0, 0);

				// Stereo source is top/bottom: the left eye takes the upper half (offset y 0.5,
				// scale y 0.5) and the right eye the lower half. A mono source uses the whole
				// frame for both.
				Vector2 texLE = currentSequence.mono ? Vector2.zero : new Vector2(0, 0.5f);
				Vector2 texRE = Vector2.zero;
				Vector2 sizeLE = currentSequence.mono ? Vector2.one : new Vector2(1, 0.5f);
				
				Material compositeLEMaterial = compositeLeftEyeMesh.material;
				compositeLEMaterial.mainTexture = srcTex;
				compositeLEMaterial.mainTextureOffset = texLE;
				compositeLEMaterial.mainTextureScale = sizeLE;
				compositeLEMaterial.SetTexture("_AlphaTex", alphaTex);
				compositeLEMaterial.SetVector("_UVParams", uvParams);

				Material compositeREMaterial = compositeRightEyeMesh.material;
				compositeREMaterial.mainTexture = srcTex;
				compositeREMaterial.mainTextureOffset = texRE;
				compositeREMaterial.mainTextureScale = sizeLE;
				compositeREMaterial.SetTexture("_AlphaTex", alphaTex);
				compositeREMaterial.SetVector("_UVParams", uvParams);

				// The spheres then show the square render texture, which the aspect rule below
				// splits top/bottom.
				prevTex = compositeCamera.targetTexture;
				compositeCamera.enabled = true;
			} else if (compositeCamera) {
				compositeCamera.enabled = false;	
			}
			
			// determine per-frame values
			if (fadeInTime > 0 && sequenceProgress <= fadeInTime) {
				// Linear fades: fadeInTime 2 at progress 0.5 gives 0.25, and duration 10 with
				// fadeOutTime 2 at progress 9 gives 1 - (9 - 8) / 2 = 0.5. Fade-in wins when the
				// two overlap.
				newColor = sequenceProgress / fadeInTime;
			} else if (fadeOutTime > 0 && sequenceProgress >= (currentSequence.duration - fadeOutTime)) {
				float fadeOutStart = (currentSequence.duration - fadeOutTime);
				newColor = 1 - (sequenceProgress - fadeOutStart) / fadeOutTime;
			}
			
			// Forced black overrides any fade while frames remain to skip.
			if (dumpFrames > 0) {
				newColor = 0;
			}
			
			Color matColor = new Color(newColor, newColor, newColor);
			// A square texture, or none, is treated as top/bottom stereo; any other aspect is
			// shown whole to both eyes.
			bool isAspectNormalized = !prevTex || prevTex.width == prevTex.height;
			
			// assign material values
			if (leftEyeRenderer) {
				leftEyeRenderer.material.color = matColor;
				leftEyeRenderer.material.mainTexture = prevTex;
				Vector2 texLE = isAspectNormalized ? new Vector2(0, 0.5f) : Vector2.zero;
				Vector2 sizeLE = isAspectNormalized ? new Vector2(1, 0.5f) : Vector2.one;
				leftEyeRenderer.material.mainTextureOffset = texLE;
				leftEyeRenderer.material.mainTextureScale = sizeLE;
				
				// Mono sequences center both spheres on this object so both eyes see the same
				// image; stereo ones follow each eye. The 180 degree turn is applied after the
				// anchor rotation.
				leftEyeRenderer.transform.position = currentSequence.mono ? transform.position : leftEye.transform.position;
				leftEyeRenderer.transform.rotation = anchor.rotation;
				leftEyeRenderer.transform.Rotate(Vector3.up, 180);
			}
			
			if (rightEyeRenderer) {
				rightEyeRenderer.material.color = matColor;
				rightEyeRenderer.material.mainTexture = prevTex;
				Vector2 texRE = Vector2.zero;
				Vector2 sizeRE = isAspectNormalized ? new Vector2(1, 0.5f) : Vector2.one;
				rightEyeRenderer.material.mainTextureOffset = texRE;
				rightEyeRenderer.material.mainTextureScale = sizeRE;
				
				rightEyeRenderer.transform.position = currentSequence.mono ? transform.position : rightEye.transform.position;
				rightEyeRenderer.transform.rotation = anchor.rotation;
				rightEyeRenderer.transform.Rotate(Vector3.up, 180);
			}
		}
		
		// Recycles finished cue sources: each one's clip is cleared, it goes into the pool and is
		// deactivated, while destroyed ones are just dropped. i advances only when nothing is
		// removed.
		for (int i = 0; i < activeInstances.Count;) {
			AudioSource activeInstance = activeInstances[i];
			if (activeInstance == null || !activeInstance.isPlaying) {
				if (activeInstance) {
					activeInstance.clip = null;
					audioPool.Push(activeInstance);
					activeInstance.gameObject.SetActive(false);
				}
				activeInstances.RemoveAt(i);
			} else {
				i++;
			}
		}
		
		// find active SFX list
		int newSFXIndex = lastSFXIndex;
		// Highest due index; since the list is sorted, every cue between lastSFXIndex and it is
		// due as well.
		for (int i = lastSFXIndex + 1; i < sfx.Count; i++) {
			SFX curSFX = sfx[i];
			if (curSFX != null && curSFX.startTime <= currentTime) {
				newSFXIndex = i;
			}
		}
		
		// Fires each newly due cue once, in order; null entries or cues without a clip only
		// advance the index.
		while (lastSFXIndex != newSFXIndex) {
			lastSFXIndex++;
			SFX curSFX = sfx[lastSFXIndex];
			if (curSFX != null && curSFX.clip != null) {
				AudioSource source;
				// Reuses a pooled source when one exists, otherwise creates a hidden, non-looping
				// one.
				if (audioPool.Count > 0) {
					source = audioPool.Pop();
					source.gameObject.SetActive(true);
				} else {
					GameObject audioObj = new GameObject("SizzleSource");
					audioObj.hideFlags = HideFlags.NotEditable | HideFlags.HideInHierarchy;
					source = audioObj.AddComponent<AudioSource>();
					source.spatialBlend = 0;
					source.minDistance = 100;
					source.loop = false;
				}
				source.clip = curSFX.clip;
				source.volume = curSFX.volume;
				// Placed 10 units from this object, in the direction reached by turning forward by
				// angle minus 180 degrees around up; angle 180 puts it straight ahead.
				Vector3 relativeDir = Quaternion.AngleAxis(curSFX.angle - 180.0f, transform.up) * transform.forward;
				Vector3 audioLoc = transform.position + relativeDir * 10;
				source.transform.position = audioLoc;
				source.Play();
				activeInstances.Add(source);
			}
		}
		
		// With an empty sequence list, currentIndex stays -1 and equals sequenceCount - 1, so
		// Cleanup runs on the first Update.
		if (currentIndex == sequenceCount - 1 || 
			(music && !musicSource.isPlaying) || 
			Cardboard.SDK.Tilted ||
			Cardboard.SDK.BackButtonPressed) {
			Cleanup();
		}
		
		// Kept so the next frame can detect a sequence change.
		prevSequence = currentSequence;
	}
	
	/// <summary>
	/// Completion handler for the preload client. On success it renames the .tmp file to .mp4 and
	/// unregisters the path, making it playable. On cancel or error the file keeps its .tmp name
	/// and the activeDownloads entry is left as is.
	/// </summary>
	void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
		if (!e.Cancelled && e.Error == null) {
			string tempCachePath = (string) e.UserState;
			string newCachePath = tempCachePath.Replace(".tmp", ".mp4");
			File.Move(tempCachePath, newCachePath);
			lock (activeDownloads) {
				activeDownloads.Remove(newCachePath);
			}
			Debug.Log("Downloaded " + newCachePath);
		} else {
			Debug.Log("Failed to DL: " + e.Error);
		}
	}
	
	/// <summary>
	/// Reads the download list under its lock, since DownloadFileCompleted changes it on a worker thread.
	/// </summary>
	bool _IsDownloading(string path) {
		lock (activeDownloads) {
			return activeDownloads.Contains(path);
		}
	}
	
	/// <summary>
	/// Final .mp4 cache paths being downloaded; shared with the completion handler, so it is only
	/// touched under its lock.
	/// </summary>
	List<string> activeDownloads = new List<string>(5);
	Stack<AudioSource> audioPool = new Stack<AudioSource>(10);
	List<AudioSource> activeInstances = new List<AudioSource>(10);
	MediaPlayerCtrl playerCtrl;
	AudioSource musicSource;
	Transform anchor;
	float initTime;
	/// <summary>
	/// Index of the last cue already handled; -1 means none.
	/// </summary>
	int lastSFXIndex = -1;
	
	/// <summary>
	/// The sequence that was active on the previous frame, or null.
	/// </summary>
	Sequence prevSequence;
	MeshRenderer leftEyeRenderer;
	MeshRenderer rightEyeRenderer;
	
	/// <summary>
	/// Frames still to force black for the current video.
	/// </summary>
	int dumpFrames = 0;

	WebClient preloadRequest;
	
	Camera compositeCamera;
	MeshRenderer compositeBGMesh;
	MeshRenderer compositeLeftEyeMesh;
	MeshRenderer compositeRightEyeMesh;
	
	/// <summary>
	/// Set by Cleanup; non-null means playback is over and Update only waits for it.
	/// </summary>
	UnityEngine.AsyncOperation unloadOp;
}
