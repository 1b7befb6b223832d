/*
 * Drives the stub control through edit sessions on a temporary 7 by 3 PNG. Each test checks which
 * handlers ran, in what order, and what size the saved file has. xUnit builds a new instance for
 * each test, so every test gets its own file, control and call list, and Dispose tears them down
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MSPaintCaller;
using MSPaintCaller.Stubs;
using Xunit;

public class MsPaintCallerTests : IDisposable
{
    private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
    private readonly MsPaintCallerCtrl control = new MsPaintCallerCtrlStub();
    private readonly List<string> calls = new List<string>();

    public MsPaintCallerTests()
    {
        // The "updated 7x3" entries and the size checks below rely on this 7 by 3 size.
        using (Bitmap bitmap = new Bitmap(7, 3))
        {
            bitmap.Save(this.path, ImageFormat.Png);
        }
        string filePath = this.path;
        this.control.SetInitialPictureFilePath(ref filePath);
    }

    public void Dispose()
    {
        ((IDisposable)this.control).Dispose();
        File.Delete(this.path);
    }

    private static Size SizeInFile(string path)
    {
        // Image.FromFile keeps the file locked until the image is disposed, so disposing it here
        // lets Dispose delete the file.
        using (Image image = Image.FromFile(path))
        {
            return image.Size;
        }
    }

    private void Updated(ref stdole.StdPicture picture)
    {
        this.calls.Add("updated " + picture.Width + "x" + picture.Height);
    }

    private void Closed()
    {
        this.calls.Add("closed");
    }

    [Fact]
    public void DrivingTheControlWritesTheFullPathBackAndSavesThePicture()
    {
        // The "/./" segment makes the given path differ from the full one. The assertion below
        // shows that SetInitialPictureFilePath wrote the normalized path back.
        string given = Path.GetDirectoryName(this.path) + "/./" + Path.GetFileName(this.path);
        this.control.SetInitialPictureFilePath(ref given);
        this.control.DoEdit();
        this.control.DoSavePicture();
        Assert.Equal(this.path, given);
        Assert.Equal(new Size(7, 3), SizeInFile(this.path));
    }

    [Fact]
    public void PaintUpdatedGetsThePictureAndTheOneItAssignsIsSaved()
    {
        this.control.PaintUpdated += (ref stdole.StdPicture picture) =>
        {
            this.Updated(ref picture);
            // Assigning through the ref parameter replaces the picture. DoEdit keeps whatever its
            // handlers leave in its local, so the 5 by 4 bitmap is what gets saved, still as PNG.
            picture = new StubPicture(new Bitmap(5, 4));
        };
        this.control.DoEdit();
        this.control.DoSavePicture();
        Assert.Equal(new[] { "updated 7x3" }, this.calls);
        Assert.Equal(new Size(5, 4), SizeInFile(this.path));
    }

    [Fact]
    public void PaintClosedRunsAfterTheEditAndItsHelperIgnoresPaintUpdated()
    {
        this.control.PaintClosed += this.Closed;
        this.control.PaintUpdated += this.Updated;
        // PaintClosed was subscribed first, yet DoEdit raises every PaintUpdated handler before
        // any PaintClosed one.
        this.control.DoEdit();
        Assert.Equal(new[] { "updated 7x3", "closed" }, this.calls);
    }

    [Fact]
    public void AHandlerAddedTwiceRunsOnceAfterOneRemoval()
    {
        this.control.PaintUpdated += this.Updated;
        this.control.PaintUpdated += this.Updated;
        this.control.PaintUpdated -= this.Updated;
        this.control.DoEdit();
        Assert.Equal(new[] { "updated 7x3" }, this.calls);
    }

    [Fact]
    public void TheLastSubscriptionOfEitherKindOutReleasesAndALaterOneIsAdvisedAgain()
    {
        this.control.PaintUpdated += this.Updated;
        this.control.PaintClosed += this.Closed;
        this.control.PaintUpdated -= this.Updated;
        // Trace: this edit records only "closed". The next records nothing, since both handlers
        // are then removed. The third records "updated 7x3" after resubscribing.
        this.control.DoEdit();
        this.control.PaintClosed -= this.Closed;
        this.control.DoEdit();
        this.control.PaintUpdated += this.Updated;
        this.control.DoEdit();
        Assert.Equal(new[] { "closed", "updated 7x3" }, this.calls);
    }

    [Fact]
    public void RemovingAHandlerNeverAddedChangesNothing()
    {
        this.control.PaintClosed -= this.Closed;
        this.control.PaintUpdated += this.Updated;
        this.control.PaintClosed -= this.Closed;
        // A fresh lambda is a different delegate from any that was subscribed, so this removal
        // matches nothing.
        this.control.PaintUpdated -= (ref stdole.StdPicture picture) => { };
        this.control.DoEdit();
        Assert.Equal(new[] { "updated 7x3" }, this.calls);
    }

    [Fact]
    public void DisposeDropsEverySubscriptionAndANewOneWorks()
    {
        this.control.PaintUpdated += this.Updated;
        this.control.PaintClosed += this.Closed;
        ((IDisposable)this.control).Dispose();
        // This edit records nothing after Dispose. Only the edit after Closed is resubscribed adds
        // the single "closed" entry.
        this.control.DoEdit();
        this.control.PaintClosed += this.Closed;
        this.control.DoEdit();
        Assert.Equal(new[] { "closed" }, this.calls);
    }
}
