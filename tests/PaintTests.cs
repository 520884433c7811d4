/*
 * Renders a QuadaRen into a bitmap and checks single pixels to see where nodes, grid lines, images
 * and selection handles land under zoom, hiding and owner drawing. It then checks scrolling and
 * the graph's extent. Most tests draw one solid red rectangle node from RedNode and probe points
 * inside and outside it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Alrerel.Graph;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What the control draws, its zoom, scrolling and extent.
    /// </summary>
    public class PaintTests
    {
        private static Bitmap Render(QuadaRen graph)
        {
            // Draws the whole control at its current size into a bitmap of the same size, so
            // bitmap coordinates equal client coordinates.
            Bitmap bmp = new Bitmap(graph.Width, graph.Height);
            graph.DrawToBitmap(bmp, new Rectangle(0, 0, graph.Width, graph.Height));
            return bmp;
        }

        private static bool IsRed(Bitmap bmp, int x, int y)
        {
            // Compares exact ARGB values, so a pixel counts only if it is pure opaque red; probe
            // points sit well inside shapes.
            return bmp.GetPixel(x, y).ToArgb() == Color.Red.ToArgb();
        }

        private static Node RedNode(QuadaRen graph)
        {
            // A 60 by 40 rectangle at (40, 40) covers (40..100, 40..80); its centre (70, 60) is
            // the main probe point.
            Node node = new Node(40, 40, 60, 40);
            node.Shape.Style = ShapeStyle.Rectangle;
            node.FillColor = Color.Red;
            graph.AddNode(node);
            return node;
        }

        [Fact]
        public void ANodeIsDrawnWithItsFillColourAtItsPlace()
        {
            QuadaRen graph = GraphTests.NewGraph();
            RedNode(graph);

            Bitmap bmp = Render(graph);

            // (150, 60) lies right of the node and (70, 120) lies below it.
            Assert.True(IsRed(bmp, 70, 60));
            Assert.False(IsRed(bmp, 150, 60));
            Assert.False(IsRed(bmp, 70, 120));
        }

        [Fact]
        public void ZoomTwoDoublesWhereTheNodeAppears()
        {
            QuadaRen graph = GraphTests.NewGraph();
            RedNode(graph);

            // At zoom 2 the node covers (80..200, 80..160): the old centre (70, 60) is now
            // outside, (140, 120) is the new centre and (190, 150) is still inside near the far
            // corner.
            graph.Zoom = new Zoom(2, 2);
            Bitmap bmp = Render(graph);

            Assert.False(IsRed(bmp, 70, 60));
            Assert.True(IsRed(bmp, 140, 120));
            Assert.True(IsRed(bmp, 190, 150));
        }

        [Fact]
        public void AHiddenNodeIsNotDrawn()
        {
            QuadaRen graph = GraphTests.NewGraph();
            Node node = RedNode(graph);

            node.Hidden = true;

            Assert.False(IsRed(Render(graph), 70, 60));
        }

        [Fact]
        public void AnOwnerDrawnNodeDrawsOnlyThePartsLeftToIt()
        {
            QuadaRen graph = GraphTests.NewGraph();
            Node node = RedNode(graph);
            node.OwnerDraw = true;
            // The handler sets Flags to Shape alone, and the test expects no red fill at the
            // node's centre.
            graph.DrawNode += (s, e) => e.Flags = NodeDrawFlags.Shape;

            Assert.False(IsRed(Render(graph), 70, 60));
        }

        [Fact]
        public void TheGridTheImagesAndTheHandlesOfTheSelectionAreDrawn()
        {
            QuadaRen graph = GraphTests.NewGraph();
            // Red grid lines every 15 pixels: on row 37, x = 15 falls on a line and x = 22 falls
            // between lines.
            graph.Grid = new Grid(true, false, GridStyle.Lines, Color.Red, new Size(15, 15));
            Bitmap image = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.Blue);
            }
            // The 16 by 16 blue image is index 0; centred in the node spanning (200..260,
            // 100..140), it covers (222..238, 112..128), which contains (224, 126).
            graph.Images.Add(image);
            Node node = new Node(200, 100, 60, 40);
            node.ImageIndex = 0;
            node.ImagePosition = ImagePosition.CenterMiddle;
            graph.AddNode(node);
            node.Selected = true;

            // Selecting the node draws its handles; its bottom-right corner is (260, 140), so
            // (263, 143) falls inside that handle.
            Bitmap bmp = Render(graph);

            Assert.True(IsRed(bmp, 15, 37));
            Assert.False(IsRed(bmp, 22, 37));
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(224, 126).ToArgb());
            // The bottom-right handle sits half a handle outside the corner.
            Assert.Equal(SystemColors.Highlight.ToArgb(), bmp.GetPixel(263, 143).ToArgb());
        }

        [Fact]
        public void AnImageGivenByUrlIsDrawnAndAUrlThatFailsKeepsIt()
        {
            // A temporary PNG is written and added to Images by its file URL rather than as a
            // Bitmap.
            string path = Path.Combine(Path.GetTempPath(), "alrerel-graph-test.png");
            using (Bitmap image = new Bitmap(16, 16))
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(Color.Blue);
                }
                image.Save(path, ImageFormat.Png);
            }
            QuadaRen graph = GraphTests.NewGraph();
            string url = new Uri(path).AbsoluteUri;
            graph.Images.Add(url);
            Node node = new Node(200, 100, 60, 40);
            node.ImageIndex = 0;
            node.ImagePosition = ImagePosition.CenterMiddle;
            graph.AddNode(node);

            // Pointing the URL at a file that does not exist throws; the entry keeps the old URL
            // and still draws the blue image.
            Assert.ThrowsAny<Exception>(() => graph.Images[0].Url = new Uri(path + ".missing").AbsoluteUri);

            Assert.Equal(url, graph.Images[0].Url);
            Assert.Equal(Color.Blue.ToArgb(), Render(graph).GetPixel(224, 126).ToArgb());
            File.Delete(path);
        }

        [Fact]
        public void BringIntoViewScrollsAFarNodeIntoTheClientArea()
        {
            QuadaRen graph = GraphTests.NewGraph();
            RedNode(graph);
            // At (2000, 1500) the node is far beyond the client area; BringIntoView scrolls until
            // IsInView holds, so the scroll position leaves the origin.
            Node far = new Node(2000, 1500, 60, 40);
            graph.AddNode(far);
            Assert.False(far.IsInView);

            far.BringIntoView();

            Assert.True(far.IsInView);
            Assert.NotEqual(Point.Empty, graph.ScrollPosition);
        }

        [Fact]
        public void ScrollPositionPadsTheRegionToReachAPosition()
        {
            QuadaRen graph = GraphTests.NewGraph();
            RedNode(graph);

            // The diagram ends at (100, 80), yet the test expects a scroll position of (500, 300)
            // to be kept and the visible world rectangle to start there with the client size.
            graph.ScrollPosition = new Point(500, 300);

            Assert.Equal(new Point(500, 300), graph.ScrollPosition);
            Assert.Equal(new Rectangle(500, 300, graph.ClientSize.Width, graph.ClientSize.Height), graph.GetClientRectangleInWorldCoordinates());
        }

        [Fact]
        public void TheExtentGrowsWithAFarNodeAndShrinksWhenItGoes()
        {
            QuadaRen graph = GraphTests.NewGraph();
            RedNode(graph);
            // The extent starts at the origin and ends at the farthest node corner. With RedNode
            // alone that is 40 + 60 = 100 by 40 + 40 = 80. The far node makes it 2000 + 60 = 2060
            // by 1500 + 40 = 1540, and removing it brings back 100 by 80.
            Assert.Equal(new RectangleF(0, 0, 100, 80), graph.GraphRect);
            Node far = new Node(2000, 1500, 60, 40);

            graph.AddNode(far);
            Assert.Equal(new RectangleF(0, 0, 2060, 1540), graph.GraphRect);

            far.Remove();
            Assert.Equal(new RectangleF(0, 0, 100, 80), graph.GraphRect);
        }
    }
}
