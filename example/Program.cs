/*
 * Opens the image file named by the first argument in the control, prints a line when Paint
 * updates the picture or closes, then runs one edit session and saves the picture back over that
 * file.
 */
using System;
using MSPaintCaller;
using MSPaintCaller.Stubs;

public static class Program
{
    public static void Main(string[] args)
    {
        // On Windows: new MsPaintCallerCtrl(), released with Marshal.ReleaseComObject(control).
        MsPaintCallerCtrl control = new MsPaintCallerCtrlStub();
        using ((IDisposable)control)
        {
            __MsPaintCallerCtrl_PaintUpdatedEventHandler updated = (ref stdole.StdPicture picture) =>
                Console.WriteLine("Paint updated the picture: " + picture.Width + " x " + picture.Height);
            __MsPaintCallerCtrl_PaintClosedEventHandler closed = () => Console.WriteLine("Paint closed");
            control.PaintUpdated += updated;
            control.PaintClosed += closed;
            string path = args[0];
            // The path goes by reference, and the stub writes the full path back into it, so the
            // last line prints the absolute path.
            control.SetInitialPictureFilePath(ref path);
            control.DoEdit();
            control.DoSavePicture();
            Console.WriteLine("Saved " + path);
            control.PaintUpdated -= updated;
            control.PaintClosed -= closed;
        }
    }
}
