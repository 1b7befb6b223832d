// Stand-in for the ActiveX control that this library wraps, for MS Paint behind it, and for the part of
// the COM runtime that creates the control's event provider from [ComEventInterface] and disposes it when
// the control is released. There is no COM activation here: create this class where Windows code writes
// `new MsPaintCallerCtrl()`. DoEdit stands for one editing session in Paint, with no window and no edit.
namespace MSPaintCaller.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    public sealed class MsPaintCallerCtrlStub : MsPaintCallerCtrl, IConnectionPointContainer, IConnectionPoint, IDisposable
    {
        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        private readonly SortedDictionary<int, __MsPaintCallerCtrl> sinks = new SortedDictionary<int, __MsPaintCallerCtrl>();
        private int lastCookie;
        private __MsPaintCallerCtrl_Event provider;
        private string filePath;
        private ImageFormat fileFormat;
        private stdole.StdPicture picture;

        public event __MsPaintCallerCtrl_PaintUpdatedEventHandler PaintUpdated
        {
            add { this.Provider.PaintUpdated += value; }
            remove { this.Provider.PaintUpdated -= value; }
        }

        public event __MsPaintCallerCtrl_PaintClosedEventHandler PaintClosed
        {
            add { this.Provider.PaintClosed += value; }
            remove { this.Provider.PaintClosed -= value; }
        }

        private __MsPaintCallerCtrl_Event Provider
        {
            get
            {
                if (this.provider == null)
                {
                    var events = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(__MsPaintCallerCtrl_Event), typeof(ComEventInterfaceAttribute));
                    this.provider = (__MsPaintCallerCtrl_Event)Activator.CreateInstance(events.EventProvider, this);
                }
                return this.provider;
            }
        }

        public void SetInitialPictureFilePath(ref string strFilePath)
        {
            this.filePath = Path.GetFullPath(strFilePath);
            strFilePath = this.filePath;
        }

        public void DoEdit()
        {
            Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(this.filePath)));
            this.fileFormat = image.RawFormat;
            stdole.StdPicture picture = new StubPicture(image);
            foreach (__MsPaintCallerCtrl sink in new List<__MsPaintCallerCtrl>(this.sinks.Values))
            {
                sink.PaintUpdated(ref picture);
            }
            this.picture = picture;
            foreach (__MsPaintCallerCtrl sink in new List<__MsPaintCallerCtrl>(this.sinks.Values))
            {
                sink.PaintClosed();
            }
        }

        public void DoSavePicture()
        {
            ((StubPicture)this.picture).Image.Save(this.filePath, this.fileFormat);
        }

        public void Dispose()
        {
            if (this.provider != null)
            {
                ((IDisposable)this.provider).Dispose();
            }
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(__MsPaintCallerCtrl).GUID)
            {
                throw new COMException("No connection point for " + riid, CONNECT_E_NOCONNECTION);
            }
            // The provider releases the point with Marshal.ReleaseComObject, so it gets a COM object.
            IntPtr unknown = Marshal.GetIUnknownForObject(this);
            try
            {
                ppCP = (IConnectionPoint)Marshal.GetTypedObjectForIUnknown(unknown, Type.GetType("System.__ComObject"));
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++this.lastCookie;
            this.sinks.Add(pdwCookie, (__MsPaintCallerCtrl)pUnkSink);
        }

        public void Unadvise(int dwCookie)
        {
            if (!this.sinks.Remove(dwCookie))
            {
                throw new COMException("No sink under cookie " + dwCookie, CONNECT_E_NOCONNECTION);
            }
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }
        public void GetConnectionInterface(out Guid pIID) { throw new NotImplementedException(); }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotImplementedException(); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
    }

    public sealed class StubPicture : stdole.StdPicture
    {
        public StubPicture(Image image)
        {
            this.Image = image;
        }

        public Image Image { get; }
        /// <summary>
        /// These give pixels, whereas a real StdPicture reports Width and Height in HIMETRIC units
        /// (hundredths of a millimetre).
        /// </summary>
        public int Width => this.Image.Width;
        public int Height => this.Image.Height;

        /// <summary>
        /// Handle, hPal, Type and Render all throw here, whereas a real StdPicture returns its GDI
        /// handle, palette and picture type and draws itself into a device context.
        /// </summary>
        public int Handle => throw new NotImplementedException();
        public int hPal { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public short Type => throw new NotImplementedException();
        public void Render(int hdc, int x, int y, int cx, int cy, int xSrc, int ySrc, int cxSrc, int cySrc, IntPtr prcWBounds) { throw new NotImplementedException(); }
    }
}
