/*
 * Drives a QuadaRen through its protected mouse handlers, and drives a text box through its key
 * handler, then checks selection, moving, resizing, linking, link reshaping and in-place text
 * editing. Each test builds the same two-node graph with NewGraph, so fixed pixel coordinates land
 * inside one node, the other, or empty space. MouseGraph turns coordinates into left-button
 * events. A drag on an unselected node is expected to move it. After a click has selected the
 * node, the same drag is expected to act on a handle instead.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Alrerel.Graph;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Editing with the mouse and in place, through the control's own mouse and key handlers.
    /// </summary>
    public class MouseTests
    {
        /// <summary>
        /// The control as a host sees it, with its mouse handlers reachable.
        /// </summary>
        private class MouseGraph : QuadaRen
        {
            /// <summary>
            /// Sends one left-button press with a click count of 1 and no wheel delta; Drag and
            /// Click both start with it.
            /// </summary>
            public void Down(int x, int y)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }

            /// <summary>
            /// Presses at the start, moves once to the midpoint and once to the end, then releases
            /// at the end, so the control sees the pointer travel before the release. For (40, 30)
            /// to (90, 80) the moves go to (65, 55) and then (90, 80); integer division truncates
            /// odd midpoints.
            /// </summary>
            public void Drag(int x0, int y0, int x1, int y1)
            {
                Down(x0, y0);
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, (x0 + x1) / 2, (y0 + y1) / 2, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x1, y1, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x1, y1, 0));
            }

            /// <summary>
            /// Press and release at the same spot with no move between; new hides the inherited
            /// Click member so this overload can be called by name.
            /// </summary>
            public new void Click(int x, int y)
            {
                Down(x, y);
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }

            /// <summary>
            /// Raises only the double-click handler, with no press or release around it; the tests
            /// expect that alone to open the in-place text box.
            /// </summary>
            public new void DoubleClick(int x, int y)
            {
                OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, x, y, 0));
            }
        }

        private static MouseGraph NewGraph(out Node n1, out Node n2)
        {
            // The control is 400 by 300; n1 covers (10..70, 10..50) and n2 covers (160..220,
            // 110..150), so (40, 30) is n1's centre, (190, 130) is n2's centre and (300, 20) hits
            // neither.
            MouseGraph graph = new MouseGraph();
            graph.Size = new Size(400, 300);
            n1 = new Node(10, 10, 60, 40, "one");
            n2 = new Node(160, 110, 60, 40, "two");
            graph.AddNode(n1);
            graph.AddNode(n2);
            return graph;
        }

        private static void Key(Control control, Keys key)
        {
            // OnKeyDown is protected on Control, so it is found by reflection with NonPublic and
            // Instance; invoking it on a TextBox dispatches to that box's own override, as a real
            // key press would.
            MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
            onKeyDown.Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        [Fact]
        public void AClickSelectsAndAClickOnEmptySpaceClears()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);
            int nChanged = 0;
            graph.SelectionChanged += (s, e) => nChanged++;

            // Clicking n2 after n1 moves the selection, so n1 ends unselected and SelectionChanged
            // has fired twice in all.
            graph.Click(40, 30);
            Assert.True(n1.Selected);
            graph.Click(190, 130);
            Assert.False(n1.Selected);
            Assert.True(n2.Selected);
            Assert.Equal(2, nChanged);

            // A click on empty space leaves nothing selected.
            graph.Click(300, 20);
            Assert.Empty(graph.SelectedItems);
        }

        [Fact]
        public void AnUnselectableNodeStaysUnselected()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);
            // With Selectable false, the same click that selects n1 in the previous test leaves it
            // unselected.
            n1.Selectable = false;

            graph.Click(40, 30);

            Assert.False(n1.Selected);
        }

        [Fact]
        public void DraggingANodeMovesItAndItsLinkFollows()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);
            Link link = n1.OutLinks.Add(n2);
            // The link's first point is kept so the undo check can compare it with the point
            // restored after the move.
            PointF ptEnd = link.Points[0];

            graph.Drag(40, 30, 90, 80);

            // The pointer travels (50, 50), so n1's corner goes from (10, 10) to (60, 60) while
            // its size stays 60 by 40; the link's first point, attached to n1, must then lie
            // beyond (60, 60).
            Assert.Equal(new RectangleF(60, 60, 60, 40), n1.Rect);
            PointF ptMoved = link.Points[0];
            Assert.True(ptMoved.X > 60 && ptMoved.Y > 60);

            // The drag is one NodeMove entry: undo restores both the rectangle and the link point,
            // and redo replays them exactly.
            Assert.Equal(Alrerel.Graph.Action.NodeMove, graph.UndoCode);
            graph.Undo();
            Assert.Equal(new RectangleF(10, 10, 60, 40), n1.Rect);
            Assert.Equal(ptEnd, link.Points[0]);

            graph.Redo();
            Assert.Equal(new RectangleF(60, 60, 60, 40), n1.Rect);
            Assert.Equal(ptMoved, link.Points[0]);

            // MoveToSpecLoc puts the top-left corner at the given point and keeps the size.
            n1.MoveToSpecLoc(new PointF(20, 150));
            Assert.Equal(new RectangleF(20, 150, 60, 40), n1.Rect);
        }

        [Fact]
        public void ANodeThatIsNotXMoveableMovesOnlyVertically()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);
            n1.XMoveable = false;

            graph.Drag(40, 30, 90, 80);

            // Of the (50, 50) travel only the vertical part applies: the left edge stays at 10 and
            // the top goes from 10 to 60.
            Assert.Equal(new RectangleF(10, 60, 60, 40), n1.Rect);
        }

        [Fact]
        public void DraggingAHandleResizesTheNode()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);
            // Selecting n1 first makes its handles the target of the drag below.
            graph.Click(40, 30);

            // The bottom-right handle sits half a handle outside the corner.
            graph.Drag(73, 53, 103, 73);

            // The handle travels (30, 20), so the bottom-right corner moves from (70, 50) to (100,
            // 70) and the node grows to 90 by 60 with its top-left fixed; one undo restores 60 by
            // 40.
            Assert.Equal(new RectangleF(10, 10, 90, 60), n1.Rect);
            graph.Undo();
            Assert.Equal(new RectangleF(10, 10, 60, 40), n1.Rect);
        }

        [Fact]
        public void DraggingFromTheCentreHandleToANodeAddsALink()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);
            Link added = null;
            graph.AfterAddLink += (s, e) => added = e.Link;
            // With n1 selected, a drag from its centre (40, 30) starts a link instead of a move;
            // ending inside n2 at (190, 130) connects n1 to n2, leaving two nodes and one link in
            // Items.
            graph.Click(40, 30);

            graph.Drag(40, 30, 190, 130);

            Assert.NotNull(added);
            Assert.Same(n1, added.Org);
            Assert.Same(n2, added.Dst);
            Assert.Equal(3, graph.Items.Count);
        }

        [Fact]
        public void NoLinkIsDrawnWhenCancelledOrFromANodeThatIsNotOutLinkable()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);
            // Cancelling BeforeAddLink stops the link from being added, so Items still holds only
            // the two nodes; the second graph gets the same result from OutLinkable being false on
            // the origin node.
            graph.BeforeAddLink += (s, e) => e.Cancel.Cancel = true;
            graph.Click(40, 30);
            graph.Drag(40, 30, 190, 130);
            Assert.Equal(2, graph.Items.Count);

            graph = NewGraph(out n1, out n2);
            n1.OutLinkable = false;
            graph.Click(40, 30);
            graph.Drag(40, 30, 190, 130);
            Assert.Equal(2, graph.Items.Count);
        }

        [Fact]
        public void DraggingTheMiddleOfALinkAddsAPoint()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);
            Link link = n1.OutLinks.Add(n2);
            // The midpoint of the two-point link is rounded to whole pixels because mouse events
            // carry integers; it lies on the segment, so the click selects the link.
            PointF ptMiddle = new PointF((link.Points[0].X + link.Points[1].X) / 2, (link.Points[0].Y + link.Points[1].Y) / 2);
            Point pt = Point.Round(ptMiddle);
            graph.Click(pt.X, pt.Y);
            Assert.True(link.Selected);

            // Dragging the selected link from its middle inserts a new point at the drop spot,
            // between the two ends.
            graph.Drag(pt.X, pt.Y, 60, 200);

            Assert.Equal(3, link.Points.Count);
            Assert.Equal(new PointF(60, 200), link.Points[1]);
        }

        [Fact]
        public void DroppingALinkEndOnAnotherNodeReconnectsIt()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);
            // n3 spans (300..360, 10..50), so (330, 30), the drop target below, is its centre.
            Node n3 = new Node(300, 10, 60, 40);
            graph.AddNode(n3);
            Link link = n1.OutLinks.Add(n2);
            link.Line.Style = LineStyle.Spline;
            Point ptMiddle = Point.Round(new PointF((link.Points[0].X + link.Points[1].X) / 2, (link.Points[0].Y + link.Points[1].Y) / 2));
            graph.Click(ptMiddle.X, ptMiddle.Y);
            // The point at index 1, rounded, is where the drag grabs the selected link.
            Point ptEnd = Point.Round(link.Points[1]);

            graph.Drag(ptEnd.X, ptEnd.Y, 330, 30);

            // Once that end is dropped on n3, n3 becomes the destination and n2 keeps no links.
            Assert.Same(n3, link.Dst);
            Assert.Empty(n2.Links);
        }

        [Fact]
        public void DoubleClickTypingAndReturnChangesTheTextAndEscapeKeepsIt()
        {
            Node n1, n2;
            MouseGraph graph = NewGraph(out n1, out n2);

            // The double-click adds a TextBox as the control's first child; setting its Text and
            // sending Return commits that text to n1 and removes the box.
            graph.DoubleClick(40, 30);
            TextBox box = (TextBox)graph.Controls[0];
            box.Text = "pump";
            Key(box, Keys.Return);
            Assert.Equal("pump", n1.Text);
            Assert.Empty(graph.Controls);

            graph.DoubleClick(40, 30);
            box = (TextBox)graph.Controls[0];
            box.Text = "valve";
            // Escape discards the typed text, so n1 keeps the text committed before.
            Key(box, Keys.Escape);
            Assert.Equal("pump", n1.Text);

            // With LabelEdit off, a double-click on n2 opens no box.
            n2.LabelEdit = false;
            graph.DoubleClick(190, 130);
            Assert.Empty(graph.Controls);
        }
    }
}
