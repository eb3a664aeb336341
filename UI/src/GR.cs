/*
 * Static drawing helpers for custom-painted WinForms controls. SetPositionByGrid rewrites a
 * rectangle held in unmanaged memory so that a moving control snaps to a grid of GRID_STEP pixels.
 * CreateControlRegion trims a control to the pixels of a bitmap that differ from its background
 * colour. The rounded-rectangle Fill and Draw overloads convert int or Rectangle arguments to
 * float and forward to two float overloads, which build a path with GetRoundedRect, fill or stroke
 * it, and dispose it. GetRoundedRect returns a plain rectangle for a zero or negative radius and
 * hands off to GetCapsule for a large one, while the remaining helpers scale images, stretch a
 * nine-slice image and paint overlapping siblings as a background.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace UI
{
    //GR Drawing
    public static class GR
    {
        /// <summary>
        /// Grid cell size in pixels used by SetPositionByGrid; it is a public mutable static, so
        /// changing it affects every later snap in the process.
        /// </summary>
        public static int GRID_STEP = 8;

        ////

        public static void SetPositionByGrid(Control c, IntPtr m, Point startPos)
        {
            //Draw Moving By Grid.Control
            var r = (Win32.RECT)Marshal.PtrToStructure(m, typeof(Win32.RECT));

            // The rectangle r read from m is worked on alongside the cursor in screen coordinates
            // (gp) and in the control's client coordinates (p).
            var gp = Cursor.Position;
            var p = c.PointToClient(gp);

            bool moved = false;

            //y
            var ngp = gp.Y / GRID_STEP * GRID_STEP;
            if (ngp - p.Y != r.Top + p.Y)
            {
                // The new top is the cursor Y floored to the grid, minus startPos.Y, then floored
                // again: with GRID_STEP 8, cursor Y 205 and startPos.Y 13, ngp is 200, then 187,
                // which floors to 184.
                r.Top = ngp - startPos.Y;
                // Integer division truncates toward zero, so negative coordinates snap toward zero
                // rather than downward: -5 / 8 * 8 is 0.
                r.Top = r.Top / GRID_STEP * GRID_STEP;

                moved = true;
            }

            //x
            ngp = gp.X / GRID_STEP * GRID_STEP;
            if (ngp - p.X != r.Left + p.X)
            {
                r.Left = ngp - startPos.X;
                r.Left = r.Left / GRID_STEP * GRID_STEP;

                moved = true;
            }

            // The structure is copied back to m only when at least one axis changed, so the memory
            // is left untouched otherwise.
            if (moved)
            {
                // Bottom and Right are rebuilt from the control's current size, so the rectangle
                // written back keeps that size whatever its old edges were.
                r.Bottom = r.Top + c.Height;
                r.Right = r.Left + c.Width;
                Marshal.StructureToPtr(r, m, false);
            }
        }

        public static Image ScaleImage(Image image, int maxWidth, int maxHeight)
        {
            var ratioX = (double)maxWidth / image.Width;
            var ratioY = (double)maxHeight / image.Height;
            // Taking the smaller ratio fits both limits and keeps the aspect ratio: 400x200 into
            // 100x100 gives ratios 0.25 and 0.5, so 0.25 and a 100x50 result. Ratios above 1
            // enlarge the image, since nothing caps the result at the source size.
            var ratio = Math.Min(ratioX, ratioY);

            // Casting to int truncates, so both new sizes round down.
            var newWidth = (int)(image.Width * ratio);
            var newHeight = (int)(image.Height * ratio);

            // The returned bitmap is new and belongs to the caller; the source image is only read.
            var newImage = new Bitmap(newWidth, newHeight);

            using (var graphics = Graphics.FromImage(newImage))
            {
                graphics.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return newImage;
        }

        public static void CreateControlRegion(Control control, Bitmap bitmap)
        {
            // A null control or bitmap leaves the control unchanged.
            if (control == null || bitmap == null) return;

            // The control is resized to the bitmap first, so the region, built from bitmap pixel
            // positions, lines up with the control from its top-left corner.
            control.Width = bitmap.Width;
            control.Height = bitmap.Height;

            var gp = CalculateControlGraphicsPath(bitmap);
            // The old region is kept until the new one is assigned and is only then disposed; the
            // path is disposed once the region has been built from it.
            var oldRegion = control.Region;

            control.Region = new Region(gp);
            gp.Dispose();
            oldRegion?.Dispose();
        }

        private static GraphicsPath CalculateControlGraphicsPath(Bitmap bitmap)
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            // The top-left pixel's colour counts as background: every pixel of exactly that colour
            // is left out of the shape, including pixels inside it.
            Color c0 = bitmap.GetPixel(0, 0);
            for (int y = 0; y < bitmap.Height; ++y)
            {
                for (int x = 0; x < bitmap.Width; ++x)
                {
                    if (bitmap.GetPixel(x, y) != c0)
                    {
                        // Scans right to the end of a run of non-background pixels. x then sits on
                        // the next background pixel or at Width, and the outer ++x steps past it,
                        // which skips nothing but background.
                        int x0 = x;
                        for (; x < bitmap.Width; ++x)
                            if (bitmap.GetPixel(x, y) == c0)
                                break;

                        // Each run becomes a one-pixel-high rectangle, and together the rectangles
                        // cover every non-background pixel. In a row of background, background, A,
                        // A, A, background, the run has x0 2 and width 3. Because GetPixel is
                        // called per pixel, the cost grows with bitmap area.
                        graphicsPath.AddRectangle(new Rectangle(x0, y, x - x0, 1));
                    }
                }
            }

            return graphicsPath;
        }


        /// <summary>
        /// Draws to the graphics object parent's contorls that intersect with the input object
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="obj"></param>
        /// <param name="g"></param>
        public static void DrawParentBG(Control parent, Control obj, Graphics g)
        {
            if (parent != null && obj != null)
            {
                // The bitmap is the size of the parent, and each overlapping sibling is drawn at
                // its own bounds, so positions match the parent's client coordinates. Only the
                // child controls are drawn, not the parent's own background.
                using (var bkImage = new Bitmap(parent.Width, parent.Height))
                {
                    // obj is skipped so that it does not paint itself into its own background;
                    // siblings later in parent.Controls are drawn over earlier ones.
                    foreach (Control c in parent.Controls)
                        if (c.Bounds.IntersectsWith(obj.Bounds) & c != obj)
                            c.DrawToBitmap(bkImage, c.Bounds);

                    // Offsetting by obj's negative position moves the part of the bitmap under obj
                    // to g's origin: with obj at 40,10, the parent pixel 40,10 lands on 0,0.
                    g.DrawImage(bkImage, -obj.Left, -obj.Top);
                }
            }
        }

        public static void Draw9SliceImage(Graphics graphics, Image sourceImage, Padding padding,
            int w, int h)
        {
            //Size const
            var destinationSize = new Rectangle(0, 0, w, h);
            //
            var x0 = 0;
            // Source layout: x1 and y1 start the right and bottom bands, and x2 and y2 end the
            // left and top bands. x3 to x5 and y3 to y5 are column widths and row heights, where
            // the middle one is whatever the padding leaves over.
            var x1 = sourceImage.Width - padding.Right;
            var x2 = padding.Left;
            var y0 = 0;
            var y1 = sourceImage.Height - padding.Bottom;
            var y2 = padding.Top;

            var y3 = padding.Top;
            var y4 = padding.Bottom;
            var y5 = sourceImage.Height - padding.Vertical;
            var x3 = padding.Left;
            var x4 = padding.Right;
            var x5 = sourceImage.Width - padding.Horizontal;

            var upperLeftSource = new Rectangle(x0, y0, x3, y3);
            var upperCenterSource = new Rectangle(x2, y0, x5, y3);
            var upperRightSource = new Rectangle(x1, y0, x4, y3);
            var bottomLeftSource = new Rectangle(x0, y1, x3, y4);
            var bottomCenterSource = new Rectangle(x2, y1, x5, y4);
            var bottomRightSource = new Rectangle(x1, y1, x4, y4);
            var middleLeftSource = new Rectangle(x0, y2, x3, y5);
            var middleCenterSource = new Rectangle(x2, y2, x5, y5);
            var middleRightSource = new Rectangle(x1, y2, x4, y5);

            // The same layout is repeated on a w by h target. Corners keep their source size, the
            // top and bottom bands stretch horizontally, the side bands stretch vertically and the
            // centre stretches both ways. A 30x30 source with padding 10 on every side, drawn at
            // 100x60, maps the centre 10,10,10,10 to 10,10,80,40.
            x0 = destinationSize.Left;
            x1 = destinationSize.Right - padding.Right;
            x2 = destinationSize.Left + padding.Left;
            y0 = destinationSize.Top;
            y1 = destinationSize.Bottom - padding.Bottom;
            y2 = destinationSize.Top + padding.Top;

            y3 = padding.Top;
            y4 = padding.Bottom;
            // A w or h smaller than the matching padding sum makes the middle height or width
            // negative.
            y5 = destinationSize.Height - padding.Vertical;
            x3 = padding.Left;
            x4 = padding.Right;
            x5 = destinationSize.Width - padding.Horizontal;

            var upperLeftDest = new Rectangle(x0, y0, x3, y3);
            var upperCenterDest = new Rectangle(x2, y0, x5, y3);
            var upperRightDest = new Rectangle(x1, y0, x4, y3);
            var bottomLeftDest = new Rectangle(x0, y1, x3, y4);
            var bottomCenterDest = new Rectangle(x2, y1, x5, y4);
            var bottomRightDest = new Rectangle(x1, y1, x4, y4);
            var middleLeftDest = new Rectangle(x0, y2, x3, y5);
            var middleCenterDest = new Rectangle(x2, y2, x5, y5);
            var middleRightDest = new Rectangle(x1, y2, x4, y5);

            // GraphicsUnit.Pixel makes the source rectangles count image pixels.
            graphics.DrawImage(sourceImage, upperLeftDest, upperLeftSource, GraphicsUnit.Pixel);
            graphics.DrawImage(sourceImage, upperCenterDest, upperCenterSource, GraphicsUnit.Pixel);
            graphics.DrawImage(sourceImage, upperRightDest, upperRightSource, GraphicsUnit.Pixel);
            graphics.DrawImage(sourceImage, bottomLeftDest, bottomLeftSource, GraphicsUnit.Pixel);
            graphics.DrawImage(sourceImage, bottomCenterDest, bottomCenterSource, GraphicsUnit.Pixel);
            graphics.DrawImage(sourceImage, bottomRightDest, bottomRightSource, GraphicsUnit.Pixel);
            graphics.DrawImage(sourceImage, middleLeftDest, middleLeftSource, GraphicsUnit.Pixel);
            graphics.DrawImage(sourceImage, middleCenterDest, middleCenterSource, GraphicsUnit.Pixel);
            graphics.DrawImage(sourceImage, middleRightDest, middleRightSource, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// The int and Rectangle overloads only convert to float and forward, so all filling
        /// happens in the two float overloads, each of which creates and disposes its own path.
        /// </summary>
        public static void FillRoundRectangle(Graphics g, Brush brush, Rectangle r,
            int radius)
        {
            var x = Convert.ToSingle(r.X);
            var y = Convert.ToSingle(r.Y);
            var width = Convert.ToSingle(r.Width);
            var height = Convert.ToSingle(r.Height);
            var rad = Convert.ToSingle(radius);
            FillRoundRectangle(g, brush, x, y, width, height, rad);
        }

        public static void FillRoundRectangle(Graphics g, Brush brush, int x, int y, int width, int height,
            int radius)
        {
            var x0 = Convert.ToSingle(x);
            var y0 = Convert.ToSingle(y);
            var width0 = Convert.ToSingle(width);
            var height0 = Convert.ToSingle(height);
            var rad = Convert.ToSingle(radius);
            FillRoundRectangle(g, brush, x0, y0, width0, height0, rad);
        }
        /// <summary>
        /// The flag overloads choose, corner by corner, between an arc and a square corner, in the
        /// order top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        public static void FillRoundRectangle(Graphics g, Brush brush, int x, int y, int width, int height,
            int radius, bool topLArc, bool topRArc, bool botLArc, bool botRArc)
        {
            var x0 = Convert.ToSingle(x);
            var y0 = Convert.ToSingle(y);
            var width0 = Convert.ToSingle(width);
            var height0 = Convert.ToSingle(height);
            var rad = Convert.ToSingle(radius);
            FillRoundRectangle(g, brush, x0, y0, width0, height0, rad, topLArc, topRArc, botLArc, botRArc);
        }

        public static void FillRoundRectangle(Graphics g, Brush brush, float x, float y, float width, float height,
            float radius)
        {
            var baseRect = new RectangleF(x, y, width, height);
            using (var path = GetRoundedRect(baseRect, radius))
                g.FillPath(brush, path);
        }

        public static void FillRoundRectangle(Graphics g, Brush brush, float x, float y, float width, float height,
            float radius, bool topLArc, bool topRArc, bool botLArc, bool botRArc)
        {
            var baseRect = new RectangleF(x, y, width, height);
            using (var path = GetRoundedRect(baseRect, radius, topLArc, topRArc, botLArc, botRArc))
                g.FillPath(brush, path);
        }


        /// <summary>
        /// These mirror the fill overloads but stroke with the caller's pen, which is not disposed.
        /// The stroke is centred on the outline, so half of a wide pen falls outside the rectangle.
        /// </summary>
        public static void DrawRoundRectangle(Graphics g, Pen pen, Rectangle r,
            int radius)
        {
            var x = Convert.ToSingle(r.Left);
            var y = Convert.ToSingle(r.Top);
            var width = Convert.ToSingle(r.Width);
            var height = Convert.ToSingle(r.Height);
            var rad = Convert.ToSingle(radius);
            DrawRoundRectangle(g, pen, x, y, width, height, rad);
        }

        public static void DrawRoundRectangle(Graphics g, Pen pen, int x, int y, int width, int height,
            int radius)
        {
            var x0 = Convert.ToSingle(x);
            var y0 = Convert.ToSingle(y);
            var width0 = Convert.ToSingle(width);
            var height0 = Convert.ToSingle(height);
            var rad = Convert.ToSingle(radius);
            DrawRoundRectangle(g, pen, x0, y0, width0, height0, rad);
        }
        public static void DrawRoundRectangle(Graphics g, Pen pen, int x, int y, int width, int height,
            int radius, bool topLArc, bool topRArc, bool botLArc, bool botRArc)
        {
            var x0 = Convert.ToSingle(x);
            var y0 = Convert.ToSingle(y);
            var width0 = Convert.ToSingle(width);
            var height0 = Convert.ToSingle(height);
            var rad = Convert.ToSingle(radius);
            DrawRoundRectangle(g, pen, x0, y0, width0, height0, rad, topLArc, topRArc, botLArc, botRArc);
        }

        public static void DrawRoundRectangle(Graphics g, Pen pen, Rectangle r,
            int radius, bool topLArc, bool topRArc, bool botLArc, bool botRArc)
        {
            var x0 = Convert.ToSingle(r.Left);
            var y0 = Convert.ToSingle(r.Top);
            var width0 = Convert.ToSingle(r.Width);
            var height0 = Convert.ToSingle(r.Height);
            var rad = Convert.ToSingle(radius);
            DrawRoundRectangle(g, pen, x0, y0, width0, height0, rad, topLArc, topRArc,
                botLArc, botRArc);
        }


        public static void DrawRoundRectangle(Graphics g, Pen pen, float x, float y, float width, float height,
            float radius)
        {
            var baseRect = new RectangleF(x, y, width, height);
            using (var path = GetRoundedRect(baseRect, radius))
                g.DrawPath(pen, path);
        }

        public static void DrawRoundRectangle(Graphics g, Pen pen, float x, float y, float width, float height,
            float radius, bool topLArc, bool topRArc, bool botLArc, bool botRArc)
        {
            var baseRect = new RectangleF(x, y, width, height);
            using (var path = GetRoundedRect(baseRect, radius, topLArc, topRArc, botLArc, botRArc))
                g.DrawPath(pen, path);
        }


        public static GraphicsPath GetRoundedRect(RectangleF baseRect, float radius)
        {
            // A zero or negative radius gives a plain rectangular figure.
            if (radius <= 0.0F)
            {
                GraphicsPath mPath = new GraphicsPath();
                mPath.AddRectangle(baseRect);
                mPath.CloseFigure();

                return mPath;
            }

            // A radius that reaches half the shorter side leaves no straight edge on that side, so
            // the capsule is used instead: 100x40 with radius 20 takes this branch, while radius
            // 19 does not.
            if (radius >= (Math.Min(baseRect.Width, baseRect.Height)) / 2)
                return GetCapsule(baseRect);

            // The arc box is a square of one diameter, moved to each corner in turn. The arcs run
            // clockwise from top-left (start 180) through top-right (270), bottom-right (0) and
            // bottom-left (90), and GraphicsPath joins consecutive arcs with straight edges. For
            // 0,0,100,40 with radius 10, the boxes sit at 0,0, 80,0, 80,20 and 0,20.
            var diameter = radius * 2.0F;
            var sizeF = new SizeF(diameter, diameter);
            var arc = new RectangleF(baseRect.Location, sizeF);
            GraphicsPath path = new GraphicsPath();

            try
            {
                path.AddArc(arc, 180, 90);

                arc.X = baseRect.Right - diameter;
                path.AddArc(arc, 270, 90);

                arc.Y = baseRect.Bottom - diameter;
                path.AddArc(arc, 0, 90);

                arc.X = baseRect.Left;
                path.AddArc(arc, 90, 90);
            }
            finally
            {
                // CloseFigure sits in finally, so the outline is closed even if an AddArc throws;
                // the exception still propagates to the caller.
                path.CloseFigure();
            }

            return path;
        }

        /// <summary>
        /// tURN ON/OFF arc radius if smthere not all corners
        /// </summary>
        /// <param name="baseRect"></param>
        /// <param name="radius"></param>
        /// <param name="topLArc"></param>
        /// <param name="topRArc"></param>
        /// <param name="botLArc"></param>
        /// <param name="botRArc"></param>
        /// <returns></returns>
        public static GraphicsPath GetRoundedRect(RectangleF baseRect, float radius,
            bool topLArc, bool topRArc, bool botLArc, bool botRArc)
        {
            if (radius <= 0.0F)
            {
                GraphicsPath mPath = new GraphicsPath();
                mPath.AddRectangle(baseRect);
                mPath.CloseFigure();

                return mPath;
            }

            if (radius >= (Math.Min(baseRect.Width, baseRect.Height)) / 2)
                return GetCapsule(baseRect);

            var diameter = radius * 2.0F;
            var sizeF = new SizeF(diameter, diameter);
            var arc = new RectangleF(baseRect.Location, sizeF);
            GraphicsPath path = new GraphicsPath();

            // Each corner whose flag is false gets a straight segment instead of its arc.
            // GraphicsPath links each new segment or arc to the previous one with a line, so the
            // outline stays continuous.
            if (topLArc)
                path.AddArc(arc, 180, 90);
            else path.AddLine(
                new PointF(baseRect.X, baseRect.Y),
                new PointF((int)(baseRect.Right - diameter), baseRect.Y)
                );

            if (topRArc)
            {
                arc.X = baseRect.Right - diameter;
                path.AddArc(arc, 270, 90);
            }
            else
            {
                path.AddLine(
                    new PointF((int)baseRect.Right, baseRect.Y),
                    new PointF((int)baseRect.Right, (int)(baseRect.Bottom - diameter))
                    );
            }

            if (botRArc)
            {
                // X is set here as well as Y because arc.X is still at the left edge when topRArc
                // is false.
                arc.X = baseRect.Right - diameter;
                arc.Y = baseRect.Bottom - diameter;
                path.AddArc(arc, 0, 90);
            }
            else
            {
                path.AddLine(
                    new Point((int)baseRect.Right, (int)baseRect.Bottom),
                    new PointF(baseRect.X, (int)baseRect.Bottom)
                    );
            }

            // The bottom-left box is positioned before the flag check, since the earlier branches
            // may have left arc at any corner.
            arc.X = baseRect.Left;
            arc.Y = baseRect.Bottom - diameter;

            if (botLArc)
                path.AddArc(arc, 90, 90);
            else
            {
                path.AddLine(
                    new PointF(baseRect.X, (int)baseRect.Bottom),
                    new PointF(baseRect.X, baseRect.Y)
                    );
            }

            path.CloseFigure();
            return path;
        }

        private static GraphicsPath GetCapsule(RectangleF baseRect)
        {
            GraphicsPath path = new GraphicsPath();
            try
            {
                // A wider rectangle gets semicircular left and right ends of diameter Height,
                // joined by its top and bottom edges. The Height > 0 check keeps zero-height
                // rectangles out of this branch.
                if (baseRect.Width > baseRect.Height && baseRect.Height > 0.0F)
                {
                    var diameter = baseRect.Height;
                    SizeF sizeF = new SizeF(diameter, diameter);
                    RectangleF arc = new RectangleF(baseRect.Location, sizeF);
                    path.AddArc(arc, 90, 180);
                    arc.X = baseRect.Right - diameter;
                    path.AddArc(arc, 270, 180);
                }
                else if (baseRect.Width < baseRect.Height)
                {
                    // A taller rectangle gets top and bottom semicircles of diameter Width.
                    var diameter = baseRect.Width;
                    SizeF sizeF = new SizeF(diameter, diameter);
                    RectangleF arc = new RectangleF(baseRect.Location, sizeF);
                    path.AddArc(arc, 180, 180);
                    arc.Y = baseRect.Bottom - diameter;
                    path.AddArc(arc, 0, 180);
                }
                else
                {
                    // Equal sides, or a wide rectangle with no height, become an ellipse, which is
                    // a circle when the rectangle is square.
                    path.AddEllipse(baseRect);
                }
            }
            catch (Exception)
            {
                // Any exception while adding the arcs falls back to an ellipse of the same bounds,
                // and CloseFigure still runs afterwards.
                path.AddEllipse(baseRect);
            }
            finally
            {
                path.CloseFigure();
            }

            return path;
        }
    }
}
