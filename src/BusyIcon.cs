/*
 * Lazily created singleton that sets up a busy indicator in a static Java class and forwards show
 * and hide calls to it, optionally with a delay in milliseconds. Reading instance for the first
 * time runs OnInstance, which sends the scaled image size to the Java initialize method. Alive()
 * does nothing, so calling it only forces that first creation.
 */
using UnityEngine;

public class BusyIcon
{
    //  ------------------------------
    //
    //  SINGLETON
    //
    //  ------------------------------

    private static BusyIcon _instance;
    public static BusyIcon instance { get { if (_instance == null) { _instance = NewInstance(); } return _instance; } }
    private static BusyIcon NewInstance() { BusyIcon instance = new BusyIcon(); instance.OnInstance(); return instance; }
    public void Alive() { }




    //  ------------------------------
    //
    //  PARAMETER
    //
    //  ------------------------------
    private AndroidJavaClass _class;

    private static readonly string IMAGE_NAME = "busy";
    private static readonly int BASE_SCREEN_WIDTH = 1920;
    private static readonly int IMAGE_WIDTH = 300;
    private static readonly int IMAGE_HEIGHT = 300;

    //  ------------------------------
    //
    //  FUNCTION
    //
    //  ------------------------------
    protected void OnInstance()
    {
        _class = new AndroidJavaClass("com.Ralrivia.BusyIcon.Manager");
        // Scales the 300-pixel image by screen width over 1920: a 1080-pixel-wide screen gives 300
        // * 0.5625 = 168.75, truncated to 168, and the height keeps the square ratio, so it is
        // also 168.
        int width = (int)(IMAGE_WIDTH * (Screen.width / (float)BASE_SCREEN_WIDTH));
        int height = (int)(width * (IMAGE_HEIGHT / (float)IMAGE_WIDTH));
        _class.CallStatic("initialize", IMAGE_NAME, width, height, false);
    }

    public void Show()
    {
        _class.CallStatic("show");
    }
    public void Show(long delayMillis)
    {
        _class.CallStatic("show", delayMillis);
    }

    public void Hide()
    {
        _class.CallStatic("hide");
    }
    public void Hide(long delayMillis)
    {
        _class.CallStatic("hide", delayMillis);
    }
}
