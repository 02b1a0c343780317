/*
 * Inspector settings for capturing bones: root, clips, name prefix and frame count.
 */
using UnityEngine;

public class BipExportManager : MonoBehaviour
{
    public GameObject bipRoot;
	public AnimationClip baseAnimationClip;
	public AnimationClip captureAnimationClip;
	public string bipGameObjectFirstWord = "Bip";
	public int captureFrameCount = 30;
}
