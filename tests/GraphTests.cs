/*
 * Builds diagrams in code on a fresh QuadaRen control. Checks the item list, the link ends, the
 * add and remove events with their cancel flags, the selection, and the exception resource texts.
 * NewGraph and AddNodes supply the setup most tests share. The assembly attribute turns off
 * parallel runs, so no two tests in this assembly run at the same time.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alrerel.Graph;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Diagrams built in code: adding and removing nodes and links.
    /// </summary>
    public class GraphTests
    {
        /// <summary>
        /// Every test starts from its own 400 x 300 control.
        /// </summary>
        internal static QuadaRen NewGraph()
        {
            QuadaRen graph = new QuadaRen();
            graph.Size = new Size(400, 300);
            return graph;
        }

        /// <summary>
        /// Adds count nodes of 60 x 40, 150 apart along a zigzag.
        /// </summary>
        internal static Node[] AddNodes(QuadaRen graph, int count)
        {
            Node[] nodes = new Node[count];
            for (int i = 0; i < count; i++)
            {
                // For i = 0, 1, 2 the corners are (10,10), (160,110) and (310,10). These nodes get
                // no text or properties.
                nodes[i] = new Node(10 + 150 * i, 10 + 100 * (i % 2), 60, 40);
                graph.AddNode(nodes[i]);
            }
            return nodes;
        }

        [Fact]
        public void ADiagramBuiltInCodeHoldsWhatWasAdded()
        {
            QuadaRen graph = NewGraph();
            Node n1 = new Node(10, 10, 60, 40, "one", graph.DefNodeProp);
            Node n2 = new Node(200, 20, 60, 40, "two", graph.DefNodeProp);
            Node n3 = new Node(100, 150, 60, 40, "three", graph.DefNodeProp);
            graph.AddNode(n1);
            graph.AddNode(n2);
            graph.AddNode(n3);
            Link l1 = new Link("first");
            graph.AddLink(l1, n1, n2);
            Link l2 = n2.OutLinks.Add(n3);
            Link l3 = new Link();
            // Adding through n1.Links with n3 as the other node makes n1 the origin, as asserted
            // below.
            n1.Links.Add(l3, n3);
            l3.Points.Add(new PointF(20, 120));

            // Three nodes plus three links make six items, kept in the order they were added.
            Assert.Equal(6, graph.Items.Count);
            Assert.Equal(3, graph.Nodes.Count);
            Assert.Equal(new Item[] { n1, n2, n3, l1, l2, l3 }, graph.Items.Cast<Item>());
            Assert.Same(n2, l1.Dst);
            Assert.Same(n3, l2.Dst);
            Assert.Same(n1, l3.Org);
            // n1 is the origin of l1 and l3, and n3 is the destination of l2 and l3.
            Assert.Equal(2, n1.OutLinks.Count);
            Assert.Equal(2, n3.InLinks.Count);
            // A link's points include both end points, so one added bend makes three and sits at
            // index 1.
            Assert.Equal(3, l3.Points.Count);
            Assert.Equal(new PointF(20, 120), l3.Points[1]);
            Assert.Same(graph, n1.FlowGraph);

            Node label = new Node(120, 60, 40, 20, "label", graph.DefNodeProp);
            graph.AddNode(label);
            // A node can take a link as its Parent; the test checks only that Parent and Dock read
            // back.
            label.Parent = l1;
            label.Dock = DockStyle.Top;
            Assert.Same(l1, label.Parent);
            Assert.Equal(DockStyle.Top, label.Dock);
        }

        [Fact]
        public void AnItemBelongsToOneGraphOnly()
        {
            QuadaRen graph = NewGraph();
            Node[] nodes = AddNodes(graph, 2);
            Node n1 = nodes[0], n2 = nodes[1];
            Link link = new Link();
            graph.AddLink(link, n1, n2);

            // A node already in the graph cannot be added again.
            QuadaRenException e1 = Assert.Throws<QuadaRenException>(() => graph.AddNode(n1));
            Assert.Equal("The item already belongs to a graph.", e1.Message);
            // Neither can a link that is already joined, even through another node's in-links.
            Assert.Throws<QuadaRenException>(() => n2.InLinks.Add(link, n1));
        }

        [Fact]
        public void RemovingANodeRemovesItsLinksAndRaisesTheEvents()
        {
            QuadaRen graph = NewGraph();
            Node[] nodes = AddNodes(graph, 3);
            Node n1 = nodes[0], n2 = nodes[1], n3 = nodes[2];
            Link l12 = n1.OutLinks.Add(n2);
            Link l23 = n2.OutLinks.Add(n3);
            Link l13 = n1.OutLinks.Add(n3);
            int nBefore = 0;
            Node removed = null;
            graph.BeforeRemoveNode += (s, e) => nBefore++;
            graph.AfterRemoveNode += (s, e) => removed = e.Node;

            // Removing n2 also takes l12 and l23, while l13, which avoids n2, stays.
            n2.Remove();

            // BeforeRemoveNode fires once; removing n2's links does not raise it again.
            Assert.Equal(1, nBefore);
            Assert.Same(n2, removed);
            Assert.Equal(new Item[] { n1, n3, l13 }, graph.Items.Cast<Item>());
            Assert.Single(n1.Links);
            // Every removed item is detached, so its FlowGraph reads null.
            Assert.Null(n2.FlowGraph);
            Assert.Null(l12.FlowGraph);
            Assert.Null(l23.FlowGraph);
        }

        [Fact]
        public void ACancelledBeforeRemoveKeepsTheNodeAndTheLink()
        {
            QuadaRen graph = NewGraph();
            Node[] nodes = AddNodes(graph, 2);
            Node n1 = nodes[0], n2 = nodes[1];
            Link link = n1.OutLinks.Add(n2);
            // Both handlers cancel every removal, so neither call changes the three items.
            graph.BeforeRemoveNode += (s, e) => e.Cancel.Cancel = true;
            graph.BeforeRemoveLink += (s, e) => e.Cancel.Cancel = true;

            graph.RemoveNode(n1);
            link.Remove();

            Assert.Equal(3, graph.Items.Count);
            Assert.Same(graph, n1.FlowGraph);
            Assert.Same(graph, link.FlowGraph);
        }

        [Fact]
        public void RemovingALinkRaisesItsEventsAndKeepsTheNodes()
        {
            QuadaRen graph = NewGraph();
            Node[] nodes = AddNodes(graph, 2);
            Node n1 = nodes[0], n2 = nodes[1];
            Link link = n1.OutLinks.Add(n2);
            Link removed = null;
            graph.AfterRemoveLink += (s, e) => removed = e.Link;

            link.Remove();

            Assert.Same(link, removed);
            Assert.Equal(new Item[] { n1, n2 }, graph.Items.Cast<Item>());
            Assert.Empty(n1.Links);
            Assert.Empty(n2.Links);
        }

        [Fact]
        public void ACancelledBeforeAddLinkKeepsTheLinkOut()
        {
            QuadaRen graph = NewGraph();
            Node[] nodes = AddNodes(graph, 2);
            Node n1 = nodes[0], n2 = nodes[1];
            Link added = null;
            graph.AfterAddLink += (s, e) => added = e.Link;
            Link first = n1.OutLinks.Add(n2);
            // This handler is attached after the first link and cancels only links starting at n2.
            // AfterAddLink therefore last saw first, and the graph holds two nodes and one link.
            graph.BeforeAddLink += (s, e) => e.Cancel.Cancel = (e.Org == n2);

            n2.OutLinks.Add(n1);

            Assert.Same(first, added);
            Assert.Equal(3, graph.Items.Count);
        }

        [Fact]
        public void ClearingTheNodesEmptiesTheGraph()
        {
            QuadaRen graph = NewGraph();
            Node[] nodes = AddNodes(graph, 2);
            Node n1 = nodes[0], n2 = nodes[1];
            n1.OutLinks.Add(n2);
            // This adds a self-loop on n2. Clearing the nodes removes it along with every other
            // link.
            n2.OutLinks.Add(n2);

            graph.Nodes.Clear();

            Assert.Empty(graph.Items);
            Assert.Empty(graph.Nodes);
        }

        [Fact]
        public void RemoveAtAndClearOfTheItemsAndTheSelectionActOnTheGraph()
        {
            QuadaRen graph = NewGraph();
            Node[] nodes = AddNodes(graph, 3);
            nodes[0].OutLinks.Add(nodes[1]);
            nodes[1].Selected = true;
            nodes[2].Selected = true;

            // Removing from the selection only deselects: nodes[1] stays in the graph, as the item
            // check below shows.
            graph.SelectedItems.RemoveAt(0);
            Assert.False(nodes[1].Selected);
            graph.SelectedItems.Clear();
            Assert.False(nodes[2].Selected);

            // Removing item 0 deletes nodes[0] and, with it, its link to nodes[1].
            graph.Items.RemoveAt(0);
            Assert.Equal(new Item[] { nodes[1], nodes[2] }, graph.Items.Cast<Item>());
            graph.Items.Clear();
            Assert.Empty(graph.Items);
        }

        [Fact]
        public void OutOfAreaAndNegativeWidthRaiseTheResourceText()
        {
            QuadaRen graph = NewGraph();
            Node node = new Node(10, 10, 60, 40);
            graph.AddNode(node);

            // A negative x is rejected when the node is built, before it joins any graph.
            QuadaRenException e1 = Assert.Throws<QuadaRenException>(() => new Node(-1, 10, 60, 40));
            Assert.Equal("The position or size is out of the graph area.", e1.Message);
            QuadaRenException e2 = Assert.Throws<QuadaRenException>(() => node.DrawWidth = -1);
            Assert.Equal("The draw width cannot be negative.", e2.Message);
        }
    }
}
