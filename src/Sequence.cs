/*
 * Stores the settings for one shot as a data asset that can be created from the editor's Assets
 * menu. It holds a fallback image, the movie file, the start time, fade lengths, rotation,
 * compositing textures and crop keyframe text for each eye. Fields marked NonSerialized are not
 * saved with the asset, so they hold only values set while the program runs.
 */
using UnityEngine;

[CreateAssetMenu]
public class Sequence : ScriptableObject
{
	[Tooltip("The image to use if there is no movie or it hasn't been downloaded.")]
	public Texture texture;
	[Tooltip("The name of the movie file.")]
	public string moviePath;
	[Tooltip("Set to true if sequence imagery is not stereo.")]
	public bool mono;
	[Tooltip("The time (in seconds) at which the sequence starts.")]
	public float startTime;
	[Tooltip("Number of seconds over which to fade in the imagery.")]
	[Range(0f, 5f)]
	public float fadeInTime;
	[Range(0f, 5f)]
	[Tooltip("Number of seconds over which to fade out the imagery.")]
	public float fadeOutTime;
	[Range(-360f, 360f)]
	public float rotation;
	[Tooltip("Skips the recenter before this shot.")]
	public bool skipRecenter;
	[Tooltip("The background image to use when compositing.")]
	public Texture compositeBackground;
	[Tooltip("Optional static mask to use when compositing.")]
	public Texture compositeMask;
	[Tooltip("The crop rect keyframes for the left eye.")]
	public TextAsset leftEyeCrop;
	[Tooltip("The crop rect keyframes for the right eye.")]
	public TextAsset rightEyeCrop;

	/// <summary>
	/// Because these three are neither saved nor shown in the inspector, they start each load at
	/// zero or null until assigned at runtime.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float duration;
	[System.NonSerialized]
	[HideInInspector]
	public float endTime;
	[System.NonSerialized]
	[HideInInspector]
	public string cachePath;

	[Tooltip("Set to true for movies bundled into the app.")]
	public bool preloaded = true;
	[Tooltip("The resolution used when generating the crop file.")]
	public int cropRes = 2048;

	/// <summary>
	/// Each eye's crop rect is split into four curves (x, y, width, height). They start as empty
	/// curves rather than null and are not saved, so they stay empty until filled at runtime.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public AnimationCurve leftEyeCropX = new AnimationCurve();
	[System.NonSerialized]
	[HideInInspector]
	public AnimationCurve leftEyeCropY = new AnimationCurve();
	[System.NonSerialized]
	[HideInInspector]
	public AnimationCurve leftEyeCropWidth = new AnimationCurve();
	[System.NonSerialized]
	[HideInInspector]
	public AnimationCurve leftEyeCropHeight = new AnimationCurve();
	[System.NonSerialized]
	[HideInInspector]
	public AnimationCurve rightEyeCropX = new AnimationCurve();
	[System.NonSerialized]
	[HideInInspector]
	public AnimationCurve rightEyeCropY = new AnimationCurve();
	[System.NonSerialized]
	[HideInInspector]
	public AnimationCurve rightEyeCropWidth = new AnimationCurve();
	[System.NonSerialized]
	[HideInInspector]
	public AnimationCurve rightEyeCropHeight = new AnimationCurve();
}
