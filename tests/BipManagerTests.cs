/*
 * Drives BipManager against a built bone hierarchy. NewManager makes and collects a chain of
 * BIP_SIZE transforms. NewMotion writes each frame's number into every bone's local x and f * 10
 * degrees into its y angle, so FrameOf reads back which frame, or what blend of frames, a bone
 * shows. The tests apply frames by index or ratio, play, cross-fade and capture, comparing
 * positions exactly and Euler angles within 0.01 degree.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// BipData's Euler setters share one static scratch vector, so every test that uses them stays in
/// this class.
/// </summary>
public class BipManagerTests
{
    /// <summary>
    /// A chain of BIP_SIZE bones, collected as a host would collect them.
    /// </summary>
    private static BipManager NewManager()
    {
        GameObject root = new GameObject("Bip01");
        Transform parent = root.transform;
        // Starts at 1 because the root is bone 0. Each bone hangs under the previous one, so
        // depth-first order is creation order and bips[i] is the bone made i-th.
        for (int i = 1; i < BipManager.BIP_SIZE; i++)
        {
            GameObject bone = new GameObject("Bip01 " + i);
            bone.transform.SetParent(parent);
            parent = bone.transform;
        }
        BipManager manager = new BipManager();
        manager.SetCollectBips(root.transform, "Bip");
        return manager;
    }

    /// <summary>
    /// In frame f, bone i stands at (f, i, 0), turned f * 10 degrees about y.
    /// </summary>
    private static BipManager.BipMotion NewMotion(string name, int frames)
    {
        BipManager.BipMotion motion = new BipManager.BipMotion(name, frames);
        for (int f = 0; f < frames; f++)
        {
            for (int i = 0; i < BipManager.BIP_SIZE; i++)
            {
                // Using the bone index as y lets a test check that each bone got its own data, not
                // another bone's.
                motion.bipFrames[f].bipDatas[i].position = new Vector3(f, i, 0);
                motion.bipFrames[f].bipDatas[i].eulerAnglesY = f * 10;
            }
        }
        return motion;
    }

    private static float FrameOf(Transform bip)
    {
        // A blend gives a fraction, e.g. halfway from frame 4 to frame 9 reads 6.5.
        return bip.localPosition.x;
    }

    private static void AssertAngles(Vector3 expected, Quaternion rotation)
    {
        Vector3 angles = rotation.eulerAngles;
        // There is a tolerance because the rotation is rebuilt from a quaternion, which does not
        // give back the exact angles.
        Assert.Equal(expected.x, angles.x, 0.01F);
        Assert.Equal(expected.y, angles.y, 0.01F);
        Assert.Equal(expected.z, angles.z, 0.01F);
    }

    [Fact]
    public void SetCollectBips_WithExportSettings_KeepsPrefixedNamesInHierarchyOrder()
    {
        BipExportManager settings = new BipExportManager();
        settings.bipRoot = new GameObject("Bip01");
        GameObject pelvis = new GameObject("Bip01 Pelvis");
        GameObject spine = new GameObject("Bip01 Spine");
        GameObject mesh = new GameObject("Mesh");
        GameObject prop = new GameObject("Bip01 Prop");
        GameObject notFirst = new GameObject("Prop Bip01");
        pelvis.transform.SetParent(settings.bipRoot.transform);
        spine.transform.SetParent(pelvis.transform);
        mesh.transform.SetParent(settings.bipRoot.transform);
        prop.transform.SetParent(mesh.transform);
        // "Prop Bip01" holds the prefix but not as its first word, so it is left out. "Bip01 Prop"
        // is still collected under the non-bone "Mesh", so the search walks through non-bones.
        notFirst.transform.SetParent(mesh.transform);

        BipManager manager = new BipManager();
        manager.SetCollectBips(settings.bipRoot.transform, settings.bipGameObjectFirstWord);

        Assert.Equal(new[] { "Bip01", "Bip01 Pelvis", "Bip01 Spine", "Bip01 Prop" }, Array.ConvertAll(manager.bips, bip => bip.name));
    }

    [Fact]
    public void Motion_ByFrame_ClampsTheFrameAndIsTrueOnTheLastFrame()
    {
        BipManager manager = NewManager();
        BipManager.BipMotion motion = NewMotion("walk", 3);

        // Frame 1 of 3 is not the last, so the call gives false.
        Assert.False(manager.Motion(motion, 1));
        Assert.Equal(1, FrameOf(manager.bips[BipManager.BIP_HEAD]));
        Assert.Equal(BipManager.BIP_HEAD, manager.bips[BipManager.BIP_HEAD].localPosition.y);
        AssertAngles(new Vector3(0, 10, 0), manager.bips[BipManager.BIP_HEAD].localRotation);

        Assert.True(manager.Motion(motion, 2));
        // -5 clamps to frame 0 and 9 clamps to frame 2, the last one, which gives true.
        Assert.False(manager.Motion(motion, -5));
        Assert.Equal(0, FrameOf(manager.bips[BipManager.BIP]));
        Assert.True(manager.Motion(motion, 9));
        Assert.Equal(2, FrameOf(manager.bips[BipManager.BIP_R_FINGER11]));
    }

    [Fact]
    public void Motion_ByRatio_TruncatesToAFrameAndOnlyOneReachesTheLast()
    {
        BipManager manager = NewManager();
        BipManager.BipMotion motion = NewMotion("walk", 31);

        Assert.Equal(15, manager.GetFrameByRatio(motion, 0.5F));
        // 0.99 lands on frame 29, so the ratio scales the last index 30 (29.7 truncated), not the
        // count 31 (30.69 would give 30). Only a ratio of 1 or more reaches frame 30.
        Assert.False(manager.Motion(motion, 0.99F));
        Assert.Equal(29, FrameOf(manager.bips[BipManager.BIP]));
        Assert.True(manager.Motion(motion, 1.5F));
        Assert.Equal(30, FrameOf(manager.bips[BipManager.BIP]));
        Assert.False(manager.Motion(motion, -1F));
        Assert.Equal(0, FrameOf(manager.bips[BipManager.BIP]));
    }

    [Fact]
    public void Motion_ChosenBones_LeavesTheOthersAlone()
    {
        BipManager manager = NewManager();
        BipManager.BipMotion motion = NewMotion("wave", 3);
        // Sets every bone to frame 0 first, so bones left unchosen can be told apart.
        manager.Motion(motion, 0);

        Assert.True(manager.Motion(motion, 2, BipManager.BIP_R_UPPERARM, BipManager.BIP_R_FOREARM));
        // The ratio 0.5 of last index 2 gives frame 1, which is not the last, so the call gives
        // false.
        Assert.False(manager.Motion(motion, 0.5F, BipManager.BIP_HEAD));

        Assert.Equal(2, FrameOf(manager.bips[BipManager.BIP_R_UPPERARM]));
        Assert.Equal(2, FrameOf(manager.bips[BipManager.BIP_R_FOREARM]));
        Assert.Equal(1, FrameOf(manager.bips[BipManager.BIP_HEAD]));
        Assert.Equal(0, FrameOf(manager.bips[BipManager.BIP_L_UPPERARM]));
    }

    [Fact]
    public void PlayMotion_AppliesEachFrameOnceAndThenReturnsNull()
    {
        BipManager manager = NewManager();
        BipManager.BipMotion motion = NewMotion("walk", 3);
        manager.frameRate = 30;
        int frame = 0;

        for (int i = 0; i < 3; i++)
        {
            // Each call applies the current frame before advancing it and asks for a wait of one
            // frame at 30 frames a second.
            WaitForSeconds wait = manager.PlayMotion(motion, ref frame);
            Assert.Equal(1F / 30, wait.seconds);
            Assert.Equal(i, FrameOf(manager.bips[BipManager.BIP]));
            Assert.Equal(i + 1, frame);
        }

        // This marker proves that the call past the end applies nothing.
        manager.bips[BipManager.BIP].localPosition = new Vector3(7, 7, 7);
        Assert.Null(manager.PlayMotion(motion, ref frame));
        Assert.Equal(3, frame);
        Assert.Equal(7, FrameOf(manager.bips[BipManager.BIP]));
    }

    [Fact]
    public void CrossFade_FromTheCurrentPose_MovesPartWayKeepsMovingOnRepeatAndLeavesUnchosenBones()
    {
        BipManager manager = NewManager();
        BipManager.BipMotion motion = NewMotion("walk", 10);
        manager.Motion(motion, 0);

        // The pose starts at frame 0 (x 0, 0 degrees) and frame 8 is (8, 80), so t 0.5 gives 4 and
        // 40 degrees.
        manager.CrossFade(motion, 8, 0.5F);
        Assert.Equal(4, FrameOf(manager.bips[BipManager.BIP_SPINE]));
        AssertAngles(new Vector3(0, 40, 0), manager.bips[BipManager.BIP_SPINE].localRotation);

        // Ratio 1 is frame 9 (x 9, 90 degrees). From 4 and 40 halfway gives 6.5 and 65: each call
        // blends from the pose it finds.
        manager.CrossFade(motion, 1F, 0.5F);
        Assert.Equal(6.5F, FrameOf(manager.bips[BipManager.BIP_SPINE]));
        AssertAngles(new Vector3(0, 65, 0), manager.bips[BipManager.BIP_SPINE].localRotation);

        manager.CrossFade(motion, 8, 0.25F, BipManager.BIP_NECK);
        manager.CrossFade(motion, 1F, 0.5F, BipManager.BIP_HEAD);
        // Neck and head each blend from 6.5, while the unchosen spine keeps it.
        Assert.Equal(6.5F + (8 - 6.5F) * 0.25F, FrameOf(manager.bips[BipManager.BIP_NECK]));
        Assert.Equal(6.5F + (9 - 6.5F) * 0.5F, FrameOf(manager.bips[BipManager.BIP_HEAD]));
        Assert.Equal(6.5F, FrameOf(manager.bips[BipManager.BIP_SPINE]));
    }

    [Fact]
    public void CrossFade_BetweenTwoFrames_DoesNotDependOnTheCurrentPose()
    {
        BipManager manager = NewManager();
        BipManager.BipMotion walk = NewMotion("walk", 10);
        BipManager.BipMotion run = NewMotion("run", 5);

        // Walk frame 8 (x 8, 80 degrees) and run frame 4 (x 4, 40 degrees) at 0.5 give 6 and 60
        // degrees.
        manager.CrossFade(walk, 8, run, 4, 0.5F);
        Assert.Equal(6, FrameOf(manager.bips[BipManager.BIP_PELVIS]));
        AssertAngles(new Vector3(0, 60, 0), manager.bips[BipManager.BIP_PELVIS].localRotation);
        manager.CrossFade(walk, 8, run, 4, 0.5F);
        Assert.Equal(6, FrameOf(manager.bips[BipManager.BIP_PELVIS]));

        // Float frames are ratios: walk 0 is frame 0 and run 2 clamps to its last frame 4, so half
        // of 0 to 4 is 2.
        manager.CrossFade(walk, 0F, run, 2F, 0.5F, BipManager.BIP_L_HAND);
        // Int frames clamp: walk 20 becomes 9 and run -3 becomes 0, so halfway is 4.5.
        manager.CrossFade(walk, 20, run, -3, 0.5F, BipManager.BIP_R_HAND);
        Assert.Equal(2, FrameOf(manager.bips[BipManager.BIP_L_HAND]));
        Assert.Equal(4.5F, FrameOf(manager.bips[BipManager.BIP_R_HAND]));
        Assert.Equal(6, FrameOf(manager.bips[BipManager.BIP_PELVIS]));
    }

    [Fact]
    public void CrossFade_BlendsRotationsTheShorterWayRound()
    {
        BipManager manager = NewManager();
        BipManager.BipMotion from = new BipManager.BipMotion("from", 1);
        BipManager.BipMotion to = new BipManager.BipMotion("to", 1);
        from.bipFrames[0].bipDatas[BipManager.BIP_HEAD].eulerAnglesY = 350;
        to.bipFrames[0].bipDatas[BipManager.BIP_HEAD].eulerAnglesY = 30;

        // 350 and 30 are 40 degrees apart across 0, so halfway is 10. Averaging the angles alone
        // would give 190.
        manager.CrossFade(from, 0, to, 0, 0.5F, BipManager.BIP_HEAD);

        AssertAngles(new Vector3(0, 10, 0), manager.bips[BipManager.BIP_HEAD].localRotation);
    }

    [Fact]
    public void MotionCapture_CopiesTheCurrentPoseIntoTheGivenFrame()
    {
        BipManager manager = NewManager();
        // Frame 3 of 4 puts every bone at x 3, turned 30 degrees about y.
        manager.Motion(NewMotion("walk", 4), 3);

        manager.MotionCapture(1);

        BipManager.BipData captured = manager.capturedMotion.bipFrames[1].bipDatas[BipManager.BIP_L_FOOT];
        Assert.Equal(new Vector3(3, BipManager.BIP_L_FOOT, 0), captured.position);
        AssertAngles(new Vector3(0, 30, 0), captured.rotation);
        // Frame 0 of the capture keeps its zero position; only the given frame is written.
        Assert.Equal(Vector3.zero, manager.capturedMotion.bipFrames[0].bipDatas[BipManager.BIP_L_FOOT].position);
    }

    [Fact]
    public void BipData_EulerSetters_ChangeOneAxisAndRebuildTheRotation()
    {
        BipManager.BipData data = new BipManager.BipData();

        data.eulerAnglesY = 90;
        data.eulerAnglesX = 30;
        // Setting x after y keeps y: each setter changes its one axis of the stored angles.
        Assert.Equal(new Vector3(30, 90, 0), data.eulerAngles);
        AssertAngles(new Vector3(30, 90, 0), data.rotation);

        data.eulerAnglesZ = 45;
        Assert.Equal(new Vector3(30, 90, 45), data.eulerAngles);
        AssertAngles(new Vector3(30, 90, 45), data.rotation);

        data.EulerAngles(10, 20, 30);
        AssertAngles(new Vector3(10, 20, 30), data.rotation);
    }

    [Fact]
    public void BipData_UnchangedAngles_LeaveADirectlyWrittenRotationAlone()
    {
        BipManager.BipData data = new BipManager.BipData(Vector3.zero, Quaternion.identity);
        data.EulerAngles(10, 20, 30);
        data.rotation = Quaternion.identity;

        // The same angles set again leave the directly written rotation as it is: the rotation is
        // rebuilt only when an angle actually changes.
        data.EulerAngles(10, 20, 30);
        data.eulerAnglesY = 20;

        Assert.Equal(Quaternion.identity, data.rotation);
        Assert.Equal(new Vector3(10, 20, 30), data.eulerAngles);
    }
}
