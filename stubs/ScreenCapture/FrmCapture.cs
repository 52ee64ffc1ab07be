// Stand-in for _SCREEN_CAPTURE.FrmCapture: the screen-capture DLL 006 uses is Windows-only and not in the tree.
// A borderless form over the whole screen shows what was on the screen when it opened; dragging the left button
// marks an area, and letting go puts that area on the clipboard as a picture and closes with DialogResult.OK.
// Escape or the right button closes with DialogResult.Cancel and leaves the clipboard as it was.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace _SCREEN_CAPTURE
{
    public class FrmCapture : Form
    {
        private readonly Bitmap screen;
        private Point start;
        private Rectangle area;
        private bool dragging;

        public FrmCapture()
        {
            Rectangle bounds = SystemInformation.VirtualScreen;
            screen = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(screen))
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = bounds;
            TopMost = true;
            ShowInTaskbar = false;
            Cursor = Cursors.Cross;
            DoubleBuffered = true;
            KeyPreview = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(screen, Point.Empty);
            if (area.Width > 0 && area.Height > 0)
                e.Graphics.DrawRectangle(Pens.Red, area);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Finish(DialogResult.Cancel);
                return;
            }
            start = e.Location;
            area = Rectangle.Empty;
            dragging = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!dragging)
                return;
            area = Rectangle.FromLTRB(Math.Min(start.X, e.X), Math.Min(start.Y, e.Y), Math.Max(start.X, e.X), Math.Max(start.Y, e.Y));
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!dragging || e.Button != MouseButtons.Left)
                return;
            dragging = false;
            if (area.Width < 1 || area.Height < 1)
                return;
            // not disposed here: the clipboard may read it later
            Clipboard.SetImage(screen.Clone(area, screen.PixelFormat));
            Finish(DialogResult.OK);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Finish(DialogResult.Cancel);
        }

        private void Finish(DialogResult result)
        {
            DialogResult = result;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                screen.Dispose();
            base.Dispose(disposing);
        }
    }
}
