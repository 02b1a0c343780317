// Stand-in for the phone's native busy spinner, the Java class com.Ralrivia.BusyIcon.Manager: it
// keeps the image, the size and whether the spinner is visible, and draws nothing.
using System;
using System.Threading.Tasks;

namespace com.Ralrivia.BusyIcon
{
    public class Manager
    {
        public static string image;
        public static int width;
        public static int height;
        public static volatile bool visible;

        public static void initialize(string image, int width, int height, bool flag)
        {
            Manager.image = image;
            Manager.width = width;
            Manager.height = height;
        }

        public static void show()
        {
            visible = true;
        }

        public static void show(long delayMillis)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(task => show());
        }

        public static void hide()
        {
            visible = false;
        }

        public static void hide(long delayMillis)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(task => hide());
        }
    }
}
