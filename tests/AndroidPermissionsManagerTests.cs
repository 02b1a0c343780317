/*
 * Checks AndroidPermissionsManager against the shared activity. Each test presets
 * grantedPermissions or the user's answers, then checks IsPermissionGranted and the results
 * RequestPermission reports. Request gathers every result the callback receives; the plugin
 * answers before it returns, so the list is complete when Request returns.
 */
using System.Collections.Generic;
using android.app;
using com.unity3d.player;
using Xunit;

/// <summary>
/// The manager keeps its activity and plugin for the whole process, so each test uses its own
/// permission names on the one activity.
/// </summary>
public class AndroidPermissionsManagerTests
{
    private static List<AndroidPermissionsManager.Result> Request(string permissionName)
    {
        List<AndroidPermissionsManager.Result> results = new List<AndroidPermissionsManager.Result>();
        // results.Add is the callback, so each reported result lands in the list in order.
        AndroidPermissionsManager.RequestPermission(permissionName, results.Add);
        return results;
    }

    [Fact]
    public void AGrantedPermission_IsGrantedAndAnsweredAtOnceWithoutAsking()
    {
        UnityPlayer.currentActivity.grantedPermissions.Add("android.permission.CAMERA");
        // The answer is Denied here, so a Granted result proves that the already-granted
        // permission was not asked for again.
        UnityPlayer.currentActivity.answers["android.permission.CAMERA"] = Activity.Answer.Denied;

        Assert.True(AndroidPermissionsManager.IsPermissionGranted("android.permission.CAMERA"));
        Assert.Equal(new[] { AndroidPermissionsManager.Result.PermissionGranted }, Request("android.permission.CAMERA"));
    }

    [Theory]
    [InlineData(Activity.Answer.Granted, AndroidPermissionsManager.Result.PermissionGranted, true)]
    [InlineData(Activity.Answer.Denied, AndroidPermissionsManager.Result.PermissionDenied, false)]
    [InlineData(Activity.Answer.DeniedAndDontAskAgain, AndroidPermissionsManager.Result.PermissionDeniedAndDontAskAgain, false)]
    public void RequestPermission_GivesBackTheUsersAnswer(Activity.Answer answer, AndroidPermissionsManager.Result expected, bool granted)
    {
        // The answer's name is appended so each case has its own permission, e.g.
        // "android.permission.RECORD_AUDIO.Denied". A shared name would stay granted after the
        // Granted case.
        string permissionName = "android.permission.RECORD_AUDIO." + answer;
        UnityPlayer.currentActivity.answers[permissionName] = answer;

        Assert.False(AndroidPermissionsManager.IsPermissionGranted(permissionName));
        Assert.Equal(new[] { expected }, Request(permissionName));
        // Only a Granted answer adds the permission to the activity's grantedPermissions.
        Assert.Equal(granted, AndroidPermissionsManager.IsPermissionGranted(permissionName));
    }

    [Fact]
    public void RequestPermission_WithoutOnResult_StillRecordsTheGrant()
    {
        UnityPlayer.currentActivity.answers["android.permission.ACCESS_FINE_LOCATION"] = Activity.Answer.Granted;

        // No callback is passed; the grant must still be recorded.
        AndroidPermissionsManager.RequestPermission("android.permission.ACCESS_FINE_LOCATION");

        Assert.True(AndroidPermissionsManager.IsPermissionGranted("android.permission.ACCESS_FINE_LOCATION"));
    }
}
