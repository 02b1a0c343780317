/*
 * Builds a bone chain and a motion asset by hand, then drives BipManager and BipDatas through them
 * and prints each result. The bones are collected first because the manager writes every later
 * pose into those same transforms. The motions are then played frame by frame, with sleeps in
 * place of a coroutine runner's waits, cross-faded and captured. Last, the spinner and the
 * permission plugin are called after their inputs are set: the screen width and the user's
 * answers.
 */
using System;
using System.Threading;
using android.app;
using com.Ralrivia.BusyIcon;
using com.unity3d.player;
using UnityEngine;

/// <summary>
/// Does the engine's and the phone's part for the scripts, runs each job once and prints what comes
/// back.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // The scene: a chain of bones under one root, and one child that is not a bone.
        BipExportManager settings = new BipExportManager();
        settings.bipRoot = new GameObject("Bip01");
        Transform parent = settings.bipRoot.transform;
        // Starts at 1 because the root is bone 0, so BIP_SIZE transforms are made in all. Each one
        // nests under the last, giving one chain whose depth-first order is its creation order.
        for (int i = 1; i < BipManager.BIP_SIZE; i++)
        {
            GameObject bone = new GameObject("Bip01 Bone" + i);
            bone.transform.SetParent(parent);
            parent = bone.transform;
        }
        new GameObject("Camera").transform.SetParent(settings.bipRoot.transform);
        BipManager manager = new BipManager();
        manager.SetCollectBips(settings.bipRoot.transform, settings.bipGameObjectFirstWord);
        // Keeps the transform itself, so the later prints show the poses the manager writes into
        // it.
        Transform arm = manager.bips[BipManager.BIP_R_UPPERARM];
        Console.WriteLine("Bones collected: " + manager.bips.Length);

        // The motion asset, new and so empty.
        BipDatas datas = new BipDatas();
        datas.bipMotions = new BipManager.BipMotion[0];
        BipManager.BipMotion wave = new BipManager.BipMotion("wave", 12);
        for (int f = 0; f < 12; f++)
        {
            wave.bipFrames[f].bipDatas[BipManager.BIP_R_UPPERARM].eulerAnglesX = 10;
            // Frame 0 turns the arm to 90 degrees about z, frame 3 to about 129.9 and frame 11 to
            // about 61.8.
            wave.bipFrames[f].bipDatas[BipManager.BIP_R_UPPERARM].eulerAnglesZ = 90 + 40 * MathF.Sin(f * 0.5F);
        }
        datas.AddMotion(wave);
        datas.AddMotion(new BipManager.BipMotion("idle", 1));
        BipManager.BipMotion idle = new BipManager.BipMotion("idle", 1);
        idle.bipFrames[0].bipDatas[BipManager.BIP_R_UPPERARM].EulerAngles(0, 0, 80);
        // A second "idle" replaces the first and moves to the end, so the list prints "wave, idle"
        // and idle holds the arm at 80 degrees.
        datas.AddMotion(idle);
        Console.WriteLine("Motions: " + string.Join(", ", Array.ConvertAll(datas.bipMotions, motion => motion.name)));
        Console.WriteLine("Motion \"run\": " + (datas.GetMotion("run") == null ? "null" : "found"));

        // The frame loop, as a coroutine runner would run it.
        manager.frameRate = 30;
        int frame = 0;
        WaitForSeconds wait;
        // Each call applies one frame, advances frame and asks for a wait of 1/30 s. After frame
        // 11 it gives null, which leaves frame at 12 and the arm on the last pose.
        while ((wait = manager.PlayMotion(datas.GetMotion("wave"), ref frame)) != null)
            Thread.Sleep(TimeSpan.FromSeconds(wait.seconds));
        Console.WriteLine("Frames played: " + frame + "; arm " + arm.localRotation.eulerAngles);
        manager.CrossFade(datas.GetMotion("idle"), 0, 0.5F);
        Console.WriteLine("Cross-faded halfway from the pose toward idle: arm " + arm.localRotation.eulerAngles);
        manager.CrossFade(wave, 0F, idle, 0F, 0.25F, BipManager.BIP_R_UPPERARM);
        Console.WriteLine("Cross-faded a quarter from wave toward idle, arm alone: arm " + arm.localRotation.eulerAngles);
        manager.MotionCapture(1);
        Console.WriteLine("Captured into frame 1: arm " + manager.capturedMotion.bipFrames[1].bipDatas[BipManager.BIP_R_UPPERARM].rotation.eulerAngles);

        // The phone.
        Screen.width = 1080;
        // Screen.width is set just above because the spinner's size is fixed at the width in force
        // when the singleton is first used.
        BusyIcon.instance.Show();
        Console.WriteLine("Spinner \"" + Manager.image + "\" " + Manager.width + " x " + Manager.height + ", visible: " + Manager.visible);
        BusyIcon.instance.Hide(200);
        // The wait is longer than the 200 ms delay, and the delayed hide runs on a timer thread.
        Thread.Sleep(500);
        Console.WriteLine("Spinner visible 500 ms after hiding with a 200 ms delay: " + Manager.visible);
        UnityPlayer.currentActivity.answers["android.permission.CAMERA"] = Activity.Answer.Granted;
        UnityPlayer.currentActivity.answers["android.permission.RECORD_AUDIO"] = Activity.Answer.DeniedAndDontAskAgain;
        // Prints False: answers only say how the user will reply, and nothing is granted until it
        // is asked for.
        Console.WriteLine("CAMERA granted: " + AndroidPermissionsManager.IsPermissionGranted("android.permission.CAMERA"));
        AndroidPermissionsManager.RequestPermission("android.permission.CAMERA", result => Console.WriteLine("CAMERA request: " + result));
        AndroidPermissionsManager.RequestPermission("android.permission.RECORD_AUDIO", result => Console.WriteLine("RECORD_AUDIO request: " + result));
    }
}
