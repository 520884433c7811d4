/*
 * Checks the diagram's XML round trip and its undo and redo history, then graph analysis,
 * cancellable property updates, the About dialog, type-converter text forms and cloning. Save and
 * Load wrap WriteXml and ReadXml around in-memory strings, so one graph can be written and read
 * back into a second without files. The undo tests follow ChangedCount, UndoCode and RedoCode.
 * Each Undo is expected to step back one recorded action. Changes made between BeginAction and
 * EndAction are expected to undo as a single step.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Alrerel.Graph;
using Xunit;
using Action = Alrerel.Graph.Action;

namespace Tests
{
    /// <summary>
    /// Saving and loading as XML, undo and redo, graph analysis, property updates, the About box
    /// and the grid's text form.
    /// </summary>
    public class XmlUndoTests
    {
        private static string Save(QuadaRen graph)
        {
            // The XmlWriter is disposed before ToString, so its buffered output has reached the
            // string.
            StringWriter sw = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(sw, new XmlWriterSettings { Indent = true }))
            {
                graph.WriteXml(writer);
            }
            return sw.ToString();
        }

        private static void Load(QuadaRen graph, string xml)
        {
            // IgnoreWhitespace drops the indentation whitespace that Save writes between elements.
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                graph.ReadXml(reader);
            }
        }

        [Fact]
        public void ALoadedDiagramHoldsWhatWasSaved()
        {
            QuadaRen graph = GraphTests.NewGraph();
            graph.DefNodeProp.FillColor = Color.Yellow;
            graph.DefNodeProp.ImagePosition = ImagePosition.LeftMiddle;
            Node[] nodes = new Node[3];
            for (int i = 0; i < 3; i++)
            {
                // Nodes go to x = 10, 160, 310 and alternate rows through i % 2, giving y = 10,
                // 110, 10; each is built from DefNodeProp, so yellow fill and left-middle image
                // position are their starting values.
                nodes[i] = new Node(10 + 150 * i, 10 + 100 * (i % 2), 60, 40, graph.DefNodeProp);
                graph.AddNode(nodes[i]);
            }
            nodes[0].Shape.Style = ShapeStyle.Decision;
            nodes[0].Shadow.Style = ShadowStyle.RightBottom;
            nodes[0].Text = "pump";
            nodes[1].Shape.Style = ShapeStyle.Ellipse;
            nodes[1].Url = "http://example.org";
            nodes[1].Font = new Font(FontFamily.GenericSerif, 14, FontStyle.Bold);
            nodes[2].FillColor = Color.Red;
            // The loaded copy must restore this parent as a reference to the loaded first node.
            nodes[2].Parent = nodes[0];
            Link l1 = nodes[0].OutLinks.Add(nodes[1]);
            l1.Points.Add(new PointF(120, 200));
            l1.ArrowOrg.Style = ArrowStyle.Arrow;
            l1.ArrowDst.Filled = true;
            l1.Line.DoubleLine = true;
            Link l2 = nodes[1].OutLinks.Add(nodes[2]);
            l2.AdjustDst = true;
            // l2's last point is moved to (320, 30); the loaded link must hold the same point
            // list.
            l2.Points[l2.Points.Count - 1] = new PointF(320, 30);
            Link l3 = nodes[2].OutLinks.Add(nodes[0]);

            QuadaRen loaded = GraphTests.NewGraph();
            // The target already holds one node, yet after Load it holds exactly the three saved
            // ones, so loading replaces existing content.
            GraphTests.AddNodes(loaded, 1);
            Link supplied = new Link();
            // The handler supplies its own Link for the first link read, while supplied is in no
            // graph yet, and null after that; the test then expects supplied to be the first
            // loaded link, wired from the first node to the second.
            loaded.BeforeReadXMLLink += (s, e) => e.Link = (e.Link == null && supplied.FlowGraph == null) ? supplied : null;
            string xml = Save(graph);
            // The default link is written as an empty DefaultLink element, and GradientColor does
            // not appear for these settings.
            Assert.Contains("<DefaultLink />", xml);
            Assert.DoesNotContain("GradientColor", xml);
            Load(loaded, xml);

            Assert.Equal(3, loaded.Nodes.Count);
            // Nodes and links are expected back in saved order, so array indexes pair originals
            // with copies.
            Node[] back = loaded.Nodes.Cast<Node>().ToArray();
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(nodes[i].RC, back[i].RC);
                Assert.Equal(nodes[i].Shape.Style, back[i].Shape.Style);
                Assert.Equal(nodes[i].FillColor.ToArgb(), back[i].FillColor.ToArgb());
            }
            Assert.Equal(Color.Yellow.ToArgb(), back[0].FillColor.ToArgb());
            Assert.Equal(ImagePosition.LeftMiddle, loaded.DefNodeProp.ImagePosition);
            Assert.Equal(ShadowStyle.RightBottom, back[0].Shadow.Style);
            Assert.Equal("pump", back[0].Text);
            Assert.Equal("http://example.org", back[1].Url);
            Assert.Equal(nodes[1].Font, back[1].Font);
            Assert.Same(back[0], back[2].Parent);

            Link[] links = loaded.Items.OfType<Link>().ToArray();
            Assert.Equal(3, links.Length);
            Assert.Same(supplied, links[0]);
            Assert.Same(back[0], links[0].Org);
            Assert.Same(back[1], links[0].Dst);
            Assert.Same(back[2], links[1].Dst);
            Assert.Same(back[0], links[2].Dst);
            Assert.Equal(l3.Points.Cast<PointF>(), links[2].Points.Cast<PointF>());
            Assert.Equal(l1.Points.Cast<PointF>(), links[0].Points.Cast<PointF>());
            Assert.Equal(l2.Points.Cast<PointF>(), links[1].Points.Cast<PointF>());
            Assert.Equal(ArrowStyle.Arrow, links[0].ArrowOrg.Style);
            Assert.True(links[0].ArrowDst.Filled);
            Assert.True(links[0].Line.DoubleLine);
            // Loading records no undo step and leaves the change count at zero.
            Assert.False(loaded.CanUndo());
            Assert.Equal(0, loaded.ChangedCount);
        }

        [Fact]
        public void ANodeReadsUrlAndTextLayoutModeAmongItsOtherElements()
        {
            QuadaRen graph = GraphTests.NewGraph();
            Node node = GraphTests.AddNodes(graph, 1)[0];
            // Size and place come as attributes and the rest as child elements; the TextLayoutMode
            // element maps to the TextLayOutMode property and ToolTip maps to Tooltip.
            string xml = "<Node Left='5' Top='5' Width='50' Height='30'><Url>u</Url><Text>t</Text>"
                + "<TextLayoutMode>1</TextLayoutMode><ToolTip>tip</ToolTip></Node>";

            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // MoveToContent positions the reader on the Node element before ReadXml starts.
                reader.MoveToContent();
                node.ReadXml(reader);
            }

            Assert.Equal("u", node.Url);
            Assert.Equal("t", node.Text);
            Assert.Equal(1, node.TextLayOutMode);
            Assert.Equal("tip", node.Tooltip);
        }

        [Fact]
        public void UndoRestoresEachStateAndRedoRepeatsIt()
        {
            QuadaRen graph = GraphTests.NewGraph();
            Node[] nodes = GraphTests.AddNodes(graph, 2);
            Assert.Equal(Action.NodeAdd, graph.UndoCode);
            Link link = nodes[0].OutLinks.Add(nodes[1]);
            PointF ptOrg = link.Points[0];
            Color fill = nodes[0].FillColor;
            nodes[0].Location = new PointF(100, 200);
            nodes[0].FillColor = Color.Red;
            Assert.Equal(Action.FillColor, graph.UndoCode);
            nodes[1].Remove();
            // Two node adds, the link add, the move, the fill change and the removal make six
            // recorded changes.
            Assert.Equal(6, graph.ChangedCount);

            // Undoing the removal brings back nodes[1] together with its link, so Items again
            // holds two nodes and one link.
            graph.Undo();
            Assert.Equal(Action.NodeRemove, graph.RedoCode);
            Assert.Equal(3, graph.Items.Count);
            Assert.Same(link, nodes[1].Links[0]);
            graph.Undo();
            Assert.Equal(fill, nodes[0].FillColor);
            // Undoing the move puts the node back at (10, 10) and its link's first point back
            // where it was.
            graph.Undo();
            Assert.Equal(new PointF(10, 10), nodes[0].Location);
            Assert.Equal(ptOrg, link.Points[0]);
            // Undoing the link add detaches the link from the graph; the next two undos remove
            // both nodes, leaving no items, no history and a count of zero.
            graph.Undo();
            Assert.Null(link.FlowGraph);
            graph.Undo();
            graph.Undo();
            Assert.Empty(graph.Items);
            Assert.False(graph.CanUndo());
            Assert.Equal(0, graph.ChangedCount);

            // Redoing everything replays the removal too, so only nodes[0] is left, at its new
            // place and in its new colour, and the count is six again.
            while (graph.CanRedo())
            {
                graph.Redo();
            }
            Assert.Equal(new Item[] { nodes[0] }, graph.Items.Cast<Item>());
            Assert.Equal(new PointF(100, 200), nodes[0].Location);
            Assert.Equal(Color.Red, nodes[0].FillColor);
            Assert.Null(link.FlowGraph);
            Assert.Equal(6, graph.ChangedCount);
        }

        [Fact]
        public void TheLinkableAndChildrenFlagsUndoAndRedo()
        {
            QuadaRen graph = GraphTests.NewGraph();
            Node[] nodes = GraphTests.AddNodes(graph, 2);
            Link link = nodes[0].OutLinks.Add(nodes[1]);
            nodes[0].InLinkable = false;
            nodes[0].OutLinkable = false;
            nodes[0].RemoveChildren = !nodes[0].RemoveChildren;
            link.HighlightChildren = !link.HighlightChildren;
            // Four changes are made: the first two flags end false and the last two are toggled.
            // Each Undo is expected to reverse one of them.
            bool[] changed = { false, false, nodes[0].RemoveChildren, link.HighlightChildren };

            for (int i = 0; i < 4; i++)
            {
                graph.Undo();
            }
            // After four undos each flag holds the opposite of its changed value; after four redos
            // the changed values are back.
            Assert.Equal(changed.Select(b => !b), new[] { nodes[0].InLinkable, nodes[0].OutLinkable, nodes[0].RemoveChildren, link.HighlightChildren });
            for (int i = 0; i < 4; i++)
            {
                graph.Redo();
            }
            Assert.Equal(changed, new[] { nodes[0].InLinkable, nodes[0].OutLinkable, nodes[0].RemoveChildren, link.HighlightChildren });
        }

        [Fact]
        public void AGroupedActionUndoesInOneStep()
        {
            QuadaRen graph = GraphTests.NewGraph();
            Node[] nodes = GraphTests.AddNodes(graph, 2);

            // The fill change, the move and the link add form one step under code 1000, so the
            // count is two node adds plus one group, three.
            graph.BeginAction(1000);
            nodes[0].FillColor = Color.Red;
            nodes[1].Location = new PointF(300, 300);
            nodes[0].OutLinks.Add(nodes[1]);
            graph.EndAction();

            Assert.Equal((Action)1000, graph.UndoCode);
            Assert.Equal(3, graph.ChangedCount);
            // One undo reverts all three grouped changes: the link goes, the fill changes back and
            // nodes[1] returns to (160, 110), leaving NodeAdd on top.
            graph.Undo();
            Assert.Equal(2, graph.Items.Count);
            Assert.NotEqual(Color.Red, nodes[0].FillColor);
            Assert.Equal(new PointF(160, 110), nodes[1].Location);
            Assert.Equal(Action.NodeAdd, graph.UndoCode);
            // The test expects BeginAction(5) to throw IndexOutOfRangeException.
            Assert.Throws<System.IndexOutOfRangeException>(() => graph.BeginAction(5));
        }

        [Fact]
        public void TheAnalysisTellsCyclesApart()
        {
            QuadaRen graph = GraphTests.NewGraph();
            Node[] nodes = GraphTests.AddNodes(graph, 3);
            // The chain 0 to 1 to 2 has no cycle, with or without direction.
            nodes[0].OutLinks.Add(nodes[1]);
            nodes[1].OutLinks.Add(nodes[2]);
            Assert.True(graph.IsAcyclicGraph());
            Assert.False(graph.IsCycle(nodes[0]));
            Assert.True(graph.IsDirectedAcyclicGraph());

            // Adding 0 to 2 closes a cycle when direction is ignored, but every link still points
            // forward, so IsAcyclicGraph turns false while IsDirectedAcyclicGraph stays true.
            Link link = nodes[0].OutLinks.Add(nodes[2]);
            Assert.False(graph.IsAcyclicGraph());
            Assert.True(graph.IsCycle(nodes[0]));
            Assert.True(graph.IsDirectedAcyclicGraph());

            link.Remove();
            // Replacing it with 2 to 0 makes the links run 0, 1, 2 and back to 0, so the directed
            // check fails too.
            nodes[2].OutLinks.Add(nodes[0]);
            Assert.False(graph.IsDirectedAcyclicGraph());
        }

        [Fact]
        public void ACancelledUpdatingKeepsTheOldValue()
        {
            QuadaRen graph = GraphTests.NewGraph();
            UpdatedEventArgs updated = null;
            graph.Updated += (s, e) => updated = e;
            // Only the JumpSize change is cancelled: JumpSize keeps Medium, RoundedCornerSize
            // takes Large, and Updated reports that last change with its old value Medium.
            graph.Updating += (s, e) => e.Cancel.Cancel = (e.Name == "JumpSize");

            graph.JumpSize = JumpSize.Large;
            graph.RoundedCornerSize = RoundedCornerSize.Large;

            Assert.Equal(JumpSize.Medium, graph.JumpSize);
            Assert.Equal(RoundedCornerSize.Large, graph.RoundedCornerSize);
            Assert.Equal("RoundedCornerSize", updated.Name);
            Assert.Equal(RoundedCornerSize.Medium, updated.OldValue);
        }

        [Fact]
        public void TheAboutBoxShowsTheNoLicenceTextInRed()
        {
            using (QuadaRen graph = GraphTests.NewGraph())
            using (Form about = new AboutDialogBox(graph))
            {
                // One label starts with "Version ", and exactly one label holds the no-licence
                // text, drawn in red.
                Label[] labels = about.Controls.OfType<Label>().ToArray();
                Assert.Contains(labels, l => l.Text.StartsWith("Version "));
                Label warning = labels.Single(l => l.Text == "No licence: this copy is not licensed.");
                Assert.Equal(Color.Red, warning.ForeColor);
            }
        }

        [Fact]
        public void TheGridAndShadowTextsConvertBack()
        {
            Grid grid = new Grid(true, false, GridStyle.Lines, Color.FromArgb(10, 20, 30), new Size(20, 10));
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Grid));

            // The string round trip through the registered TypeConverter must keep every field:
            // for Grid the draw and snap flags, style, size and colour; for Shadow the colour with
            // its alpha and the size.
            Grid back = (Grid)converter.ConvertFromString(converter.ConvertToString(grid));

            Assert.True(back.Draw);
            Assert.False(back.Snap);
            Assert.Equal(GridStyle.Lines, back.Style);
            Assert.Equal(new Size(20, 10), back.Size);
            Assert.Equal(Color.FromArgb(10, 20, 30), back.Color);

            Shadow shadow = new Shadow(ShadowStyle.LeftTop, Color.FromArgb(128, 40, 50, 60), new Size(3, 2));
            converter = TypeDescriptor.GetConverter(typeof(Shadow));
            Shadow shadowBack = (Shadow)converter.ConvertFromString(converter.ConvertToString(shadow));
            Assert.Equal(Color.FromArgb(128, 40, 50, 60), shadowBack.Color);
            Assert.Equal(new Size(3, 2), shadowBack.Size);
        }

        [Fact]
        public void ClonesKeepEverySetting()
        {
            DefLink deflink = new DefLink();
            deflink.Shadow.Style = ShadowStyle.RightTop;
            deflink.HighlightChildren = false;
            deflink.RemoveChildren = false;
            deflink.ConnectionStyleOrg = ConnectionStyle.Inside;
            deflink.Line.DoubleLine = true;
            // The clone carries each changed setting and holds a separate Shadow object.
            DefLink deflinkCopy = (DefLink)deflink.Clone();
            Assert.Equal(ShadowStyle.RightTop, deflinkCopy.Shadow.Style);
            Assert.NotSame(deflink.Shadow, deflinkCopy.Shadow);
            Assert.False(deflinkCopy.HighlightChildren);
            Assert.False(deflinkCopy.RemoveChildren);
            Assert.Equal(ConnectionStyle.Inside, deflinkCopy.ConnectionStyleOrg);
            Assert.True(deflinkCopy.Line.DoubleLine);

            DefNode defnode = new DefNode();
            defnode.Dock = DockStyle.Top;
            defnode.HighlightChildren = !defnode.HighlightChildren;
            // A DefNode clone keeps Dock and the toggled HighlightChildren.
            DefNode defnodeCopy = (DefNode)defnode.Clone();
            Assert.Equal(DockStyle.Top, defnodeCopy.Dock);
            Assert.Equal(defnode.HighlightChildren, defnodeCopy.HighlightChildren);
        }

        [Fact]
        public void AShapeOrShadowThatANodeGotOutsideTheGraphStillUndoes()
        {
            QuadaRen graph = GraphTests.NewGraph();
            Node node = GraphTests.AddNodes(graph, 1)[0];
            // copy gets its Shape and Shadow by cloning, and made gets new ones before joining the
            // graph; after AddNode, style changes on either are still recorded as Shape and Shadow
            // undo steps.
            Node copy = (Node)node.Clone();
            Node made = new Node(200, 10, 60, 40);
            made.Shape = new Shape(ShapeStyle.Decision, ShapeOrientation.so_0);
            made.Shadow = new Shadow(ShadowStyle.RightBottom, Color.Gray, new Size(4, 4));
            graph.AddNode(copy);
            graph.AddNode(made);

            copy.Shape.Style = ShapeStyle.Rectangle;
            Assert.Equal(Action.Shape, graph.UndoCode);
            copy.Shadow.Style = ShadowStyle.LeftTop;
            Assert.Equal(Action.Shadow, graph.UndoCode);
            made.Shape.Style = ShapeStyle.Rectangle;
            made.Shadow.Style = ShadowStyle.LeftTop;
            // Four undos reverse the four style changes, returning copy to the original node's
            // styles and made to Decision and RightBottom.
            for (int i = 0; i < 4; i++)
            {
                graph.Undo();
            }
            Assert.Equal(node.Shape.Style, copy.Shape.Style);
            Assert.Equal(node.Shadow.Style, copy.Shadow.Style);
            Assert.Equal(ShapeStyle.Decision, made.Shape.Style);
            Assert.Equal(ShadowStyle.RightBottom, made.Shadow.Style);
        }
    }
}
