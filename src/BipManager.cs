/*
 * Poses a skeleton of Transforms ("bips") from stored frames of local positions and rotations, and
 * records the current pose back into frames. SetCollectBips fills bips with every Transform under
 * a root, the root and inactive objects included, whose name starts with a prefix. The BIP_*
 * constants are indices into that collected order. Motion overloads write one frame onto the
 * bones, CrossFade overloads blend toward a target frame, and PlayMotion steps a frame counter for
 * coroutines. Ratio overloads turn 0..1 into a frame through GetFrameByRatio, and CheckFrame
 * clamps frame indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BipManager
{
    /// <summary>
    /// Bones per frame. Full-skeleton loops use this rather than bips.Length, so bips must hold at
    /// least 31 entries.
    /// </summary>
    public static readonly int BIP_SIZE = 31;
    /// <summary>
    /// capturedMotion has this many frames, so MotionCapture accepts only frame 0 or 1.
    /// </summary>
    public static readonly int CAPTURE_MOTION_SIZE = 2;

    public static readonly int BIP = 0;
    public static readonly int BIP_PELVIS = 1;
    public static readonly int BIP_SPINE = 2;
    public static readonly int BIP_L_THIGH = 3;
    public static readonly int BIP_L_CALF = 4;
    public static readonly int BIP_L_FOOT = 5;
    public static readonly int BIP_L_TOE0 = 6;
    public static readonly int BIP_R_THIGH = 7;
    public static readonly int BIP_R_CALF = 8;
    public static readonly int BIP_R_FOOT = 9;
    public static readonly int BIP_R_TOE0 = 10;
    public static readonly int BIP_SPINE1 = 11;
    public static readonly int BIP_SPINE2 = 12;
    public static readonly int BIP_NECK = 13;
    public static readonly int BIP_HEAD = 14;
    public static readonly int BIP_L_CLAVICLE = 15;
    public static readonly int BIP_L_UPPERARM = 16;
    public static readonly int BIP_L_FOREARM = 17;
    public static readonly int BIP_L_HAND = 18;
    public static readonly int BIP_L_FINGER0 = 19;
    public static readonly int BIP_L_FINGER01 = 20;
    public static readonly int BIP_L_FINGER1 = 21;
    public static readonly int BIP_L_FINGER11 = 22;
    public static readonly int BIP_R_CLAVICLE = 23;
    public static readonly int BIP_R_UPPERARM = 24;
    public static readonly int BIP_R_FOREARM = 25;
    public static readonly int BIP_R_HAND = 26;
    public static readonly int BIP_R_FINGER0 = 27;
    public static readonly int BIP_R_FINGER01 = 28;
    public static readonly int BIP_R_FINGER1 = 29;
    public static readonly int BIP_R_FINGER11 = 30;

    public Transform[] bips;

    public BipMotion capturedMotion = new BipMotion(null, CAPTURE_MOTION_SIZE);

    /// <summary>
    /// Seconds per frame, not frames per second: 1/60 is about 0.0167. Assigning it directly does
    /// not update _frameRate.
    /// </summary>
    public float frameRatePerSec = 1F / 60;

    private float _frameRate = 60;
    public float frameRate
    {
        set
        {
            // Keeps both values in step: setting 30 stores 0.0333 here, and setting 0 gives
            // positive infinity because this is float division.
            _frameRate = value;
            frameRatePerSec = 1F / _frameRate;
        }
        get
        {
            return _frameRate;
        }
    }

    public static Transform[] GetCollectBips(Transform root, string bipGameObjectFirstWord)
    {
        List<Transform> ret = new List<Transform>();

        Transform[] children = root.GetComponentsInChildren<Transform>(true);

        foreach (Transform child in children)
        {
            // Keeps only names that begin with the prefix: with "Bip", "Bip001 Pelvis" passes but
            // "L Bip" does not.
            if (child.name.IndexOf(bipGameObjectFirstWord) != 0)
                continue;

            ret.Add(child);
        }

        return ret.ToArray();
    }

    public void SetCollectBips(Transform root, string bipGameObjectFirstWord)
    {
        bips = GetCollectBips(root, bipGameObjectFirstWord);
    }



    /// <summary>
    /// Clamps frame into 0..last and returns true when the clamped frame is the last. With 10
    /// frames (last 9): 12 becomes 9 and returns true, 9 returns true, -3 becomes 0 and returns
    /// false, and 4 returns false.
    /// </summary>
    private bool CheckFrame(BipMotion motion, ref int frame)
    {
        int iMax = motion.bipFrames.Length - 1;

        if (frame > iMax)
        {
            frame = iMax;
            return true;
        }
        else if (frame >= iMax)
        {
            return true;
        }

        if (frame < 0)
            frame = 0;

        return false;
    }

    /// <summary>
    /// Clamps the ratio to 0..1 and truncates the result. With 10 frames, ratio 0.5 gives (int)(9 *
    /// 0.5) = 4, so the last frame is reached only at exactly 1.
    /// </summary>
    public int GetFrameByRatio(BipMotion motion, float frameRatio)
    {
        if (frameRatio < 0)
            frameRatio = 0;
        else if (frameRatio > 1)
            frameRatio = 1;

        return (int)((motion.bipFrames.Length - 1) * frameRatio);
    }






    /// <summary>
    /// Copies the current local pose of the first BIP_SIZE bones into the existing BipData objects
    /// of capturedMotion's frame, without allocating.
    /// </summary>
    public void MotionCapture(int frame = 0)
    {
        Transform bip;
        BipFrame dstFrame = capturedMotion.bipFrames[frame];
        BipData dstFrameBip;
        for (int i = 0; i < BIP_SIZE; i++)
        {
            bip = bips[i];
            dstFrameBip = dstFrame.bipDatas[i];

            dstFrameBip.position = bip.localPosition;
            dstFrameBip.rotation = bip.localRotation;
        }
    }

    /// <summary>
    /// Applies every bone of the clamped frame and returns CheckFrame's result, so a caller can
    /// stop once it returns true.
    /// </summary>
    public bool Motion(BipMotion motion, int frame)
    {
        bool ret = CheckFrame(motion, ref frame);

        Transform bip;
        BipFrame bipFrame = motion.bipFrames[frame];
        BipData bipFrameData;
        for (int i = 0; i < BIP_SIZE; i++)
        {
            bip = bips[i];
            bipFrameData = bipFrame.bipDatas[i];

            bip.localPosition = bipFrameData.position;
            bip.localRotation = bipFrameData.rotation;
        }

        return ret;
    }

    /// <summary>
    /// The params array shadows the bips field, hence this.bips. Only the listed BIP_* indices are
    /// written, and the other bones keep their pose.
    /// </summary>
    public bool Motion(BipMotion motion, int frame, params int[] bips)
    {
        bool ret = CheckFrame(motion, ref frame);

        int bipIndex;
        Transform bip;
        BipFrame bipFrame = motion.bipFrames[frame];
        BipData bipFrameData;
        for (int i = 0, iMax = bips.Length; i < iMax; i++)
        {
            bipIndex = bips[i];
            bip = this.bips[bipIndex];
            bipFrameData = bipFrame.bipDatas[bipIndex];

            bip.localPosition = bipFrameData.position;
            bip.localRotation = bipFrameData.rotation;
        }

        return ret;
    }

    /// <summary>
    /// Overload choice depends on the argument type: Motion(m, 1) plays frame 1, while Motion(m,
    /// 1f) plays the last frame.
    /// </summary>
    public bool Motion(BipMotion motion, float frameRatio)
    {
        return Motion(motion, GetFrameByRatio(motion, frameRatio));
    }

    public bool Motion(BipMotion motion, float frameRatio, params int[] bips)
    {
        return Motion(motion, GetFrameByRatio(motion, frameRatio), bips);
    }






    /// <summary>
    /// Applies the frame and then advances the caller's counter through ref. It returns a fresh
    /// WaitForSeconds of one frame's duration, or null once the counter reaches the frame count.
    /// With 3 frames, calls at 0, 1 and 2 pose the bones and the call at 3 returns null without
    /// posing.
    /// </summary>
    public WaitForSeconds PlayMotion(BipMotion motion, ref int frame)
    {
        int frameMax = motion.bipFrames.Length;
        if (frame >= frameMax)
            return null;

        Motion(motion, frame++);

        return new WaitForSeconds(frameRatePerSec);
    }





    /// <summary>
    /// Blends each bone from its current local values toward the target frame by passing both, with
    /// crossFadeRatio, to Vector3Tool.Lerp and QuaternionTool.Lerp. CheckFrame's end flag is
    /// discarded here.
    /// </summary>
    public void CrossFade(BipMotion targetMotion, int targetMotionFrame, float crossFadeRatio)
    {
        CheckFrame(targetMotion, ref targetMotionFrame);

        Transform bip;
        BipFrame targetFrame = targetMotion.bipFrames[targetMotionFrame];
        BipData targetBipData;
        for (int i = 0; i < BIP_SIZE; i++)
        {
            bip = bips[i];
            targetBipData = targetFrame.bipDatas[i];

            bip.localPosition = Vector3Tool.Lerp(bip.localPosition, targetBipData.position, crossFadeRatio);
            bip.localRotation = QuaternionTool.Lerp(bip.localRotation, targetBipData.rotation, crossFadeRatio);
        }
    }

    /// <summary>
    /// Same blend applied only to the listed bone indices, leaving all other bones untouched.
    /// </summary>
    public void CrossFade(BipMotion targetMotion, int targetMotionFrame, float crossFadeRatio, params int[] bips)
    {
        CheckFrame(targetMotion, ref targetMotionFrame);

        int bipIndex;
        Transform bip;
        BipFrame targetFrame = targetMotion.bipFrames[targetMotionFrame];
        BipData targetBipData;
        for (int i = 0, iMax = bips.Length; i < iMax; i++)
        {
            bipIndex = bips[i];
            bip = this.bips[bipIndex];
            targetBipData = targetFrame.bipDatas[bipIndex];

            bip.localPosition = Vector3Tool.Lerp(bip.localPosition, targetBipData.position, crossFadeRatio);
            bip.localRotation = QuaternionTool.Lerp(bip.localRotation, targetBipData.rotation, crossFadeRatio);
        }
    }

    public void CrossFade(BipMotion targetMotion, float targetMotionFrameRatio, float crossFadeRatio)
    {
        CrossFade(targetMotion, GetFrameByRatio(targetMotion, targetMotionFrameRatio), crossFadeRatio);
    }

    public void CrossFade(BipMotion targetMotion, float targetMotionFrameRatio, float crossFadeRatio, params int[] bips)
    {
        CrossFade(targetMotion, GetFrameByRatio(targetMotion, targetMotionFrameRatio), crossFadeRatio, bips);
    }





    /// <summary>
    /// Blends two stored frames and ignores the bones' current pose, so the result does not depend
    /// on what was applied before.
    /// </summary>
    public void CrossFade(BipMotion baseMotion, int baseMotionFrame, BipMotion targetMotion, int targetMotionFrame, float crossFadeRatio)
    {
        CheckFrame(baseMotion, ref baseMotionFrame);
        CheckFrame(targetMotion, ref targetMotionFrame);

        Transform bip;
        BipFrame baseFrame = baseMotion.bipFrames[baseMotionFrame];
        BipData baseBipData;
        BipFrame targetFrame = targetMotion.bipFrames[targetMotionFrame];
        BipData targetBipData;
        for (int i = 0; i < BIP_SIZE; i++)
        {
            bip = bips[i];
            baseBipData = baseFrame.bipDatas[i];
            targetBipData = targetFrame.bipDatas[i];

            bip.localPosition = Vector3Tool.Lerp(baseBipData.position, targetBipData.position, crossFadeRatio);
            bip.localRotation = QuaternionTool.Lerp(baseBipData.rotation, targetBipData.rotation, crossFadeRatio);
        }
    }

    public void CrossFade(BipMotion baseMotion, int baseMotionFrame, BipMotion targetMotion, int targetMotionFrame, float crossFadeRatio, params int[] bips)
    {
        CheckFrame(baseMotion, ref baseMotionFrame);
        CheckFrame(targetMotion, ref targetMotionFrame);

        int bipIndex;
        Transform bip;
        BipFrame baseFrame = baseMotion.bipFrames[baseMotionFrame];
        BipData baseBipData;
        BipFrame targetFrame = targetMotion.bipFrames[targetMotionFrame];
        BipData targetBipData;
        for (int i = 0, iMax = bips.Length; i < iMax; i++)
        {
            bipIndex = bips[i];
            bip = this.bips[bipIndex];
            baseBipData = baseFrame.bipDatas[bipIndex];
            targetBipData = targetFrame.bipDatas[bipIndex];

            bip.localPosition = Vector3Tool.Lerp(baseBipData.position, targetBipData.position, crossFadeRatio);
            bip.localRotation = QuaternionTool.Lerp(baseBipData.rotation, targetBipData.rotation, crossFadeRatio);
        }
    }

    /// <summary>
    /// Each ratio maps against its own motion: with 0.5, a 20-frame base gives frame 9 and a
    /// 5-frame target gives frame 2.
    /// </summary>
    public void CrossFade(BipMotion baseMotion, float baseMotionFrameRatio, BipMotion targetMotion, float targetMotionFrameRatio, float crossFadeRatio)
    {
        CrossFade(
            baseMotion, GetFrameByRatio(baseMotion, baseMotionFrameRatio),
            targetMotion, GetFrameByRatio(targetMotion, targetMotionFrameRatio),
            crossFadeRatio
        );
    }

    public void CrossFade(BipMotion baseMotion, float baseMotionFrameRatio, BipMotion targetMotion, float targetMotionFrameRatio, float crossFadeRatio, params int[] bips)
    {
        CrossFade(
            baseMotion, GetFrameByRatio(baseMotion, baseMotionFrameRatio),
            targetMotion, GetFrameByRatio(targetMotion, targetMotionFrameRatio),
            crossFadeRatio, bips
        );
    }





    /// <summary>
    /// A named sequence of frames, and the name is the key BipDatas searches by. The parameterless
    /// constructor leaves bipFrames null, while the other allocates the given number of empty
    /// frames.
    /// </summary>
    [Serializable]
    public class BipMotion
    {
        public string name;
        public BipFrame[] bipFrames;

        public BipMotion()
        {
        }

        public BipMotion(string name, int frame)
        {
            this.name = name;
            this.bipFrames = new BipFrame[frame];
            for (int i = 0; i < frame; i++)
            {
                this.bipFrames[i] = new BipFrame();
            }
        }
    }

    /// <summary>
    /// Every frame is allocated with exactly BIP_SIZE BipData entries, each starting at the zero
    /// position and identity rotation.
    /// </summary>
    [Serializable]
    public class BipFrame
    {
        public BipData[] bipDatas;

        public BipFrame()
        {
            this.bipDatas = new BipData[BIP_SIZE];
            for (int i = 0; i < BIP_SIZE; i++)
            {
                this.bipDatas[i] = new BipData();
            }
        }
    }

    /// <summary>
    /// One bone's local position and rotation, plus cached Euler angles for editing. rotation and
    /// _eulerAngles are kept in step only by the constructors and the Euler setters, so assigning
    /// rotation directly, as MotionCapture does, leaves the cached angles unchanged.
    /// </summary>
    [Serializable]
    public class BipData
    {
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;

        [SerializeField]
        private Vector3 _eulerAngles = Vector3.zero;
        public Vector3 eulerAngles
        {
            set
            {
                // Unity's Vector3 inequality is approximate, so a change too small to count is
                // ignored and rotation is left as it was.
                if (_eulerAngles != value)
                {
                    _eulerAngles = value;
                    // Rebuilds rotation from the angles as entered, while _eulerAngles keeps that
                    // exact triple rather than rotation's own reading of it.
                    rotation.eulerAngles = _eulerAngles;
                }
            }
            get
            {
                return _eulerAngles;
            }
        }

        /// <summary>
        /// Each per-axis setter fills the other two axes from the cache and goes through
        /// eulerAngles, so the same change check applies.
        /// </summary>
        public float eulerAnglesX
        {
            set
            {
                _v.x = value;
                _v.y = _eulerAngles.y;
                _v.z = _eulerAngles.z;
                eulerAngles = _v;
            }
            get
            {
                return _eulerAngles.x;
            }
        }

        public float eulerAnglesY
        {
            set
            {
                _v.x = _eulerAngles.x;
                _v.y = value;
                _v.z = _eulerAngles.z;
                eulerAngles = _v;
            }
            get
            {
                return _eulerAngles.y;
            }
        }

        public float eulerAnglesZ
        {
            set
            {
                _v.x = _eulerAngles.x;
                _v.y = _eulerAngles.y;
                _v.z = value;
                eulerAngles = _v;
            }
            get
            {
                return _eulerAngles.z;
            }
        }

        /// <summary>
        /// Scratch vector shared by every BipData instance; it holds a value only until the next
        /// setter call on any of them.
        /// </summary>
        private static Vector3 _v;

        public void EulerAngles(float x, float y, float z)
        {
            _v.x = x;
            _v.y = y;
            _v.z = z;
            eulerAngles = _v;
        }

        public BipData()
        {
            this.position = Vector3.zero;
            this.rotation = Quaternion.identity;
            // Caches angles read back from rotation, so the identity rotation gives (0, 0, 0).
            this._eulerAngles = this.rotation.eulerAngles;
        }

        public BipData(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
            this._eulerAngles = this.rotation.eulerAngles;
        }
    }
}
