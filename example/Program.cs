/*
 * Runs one of three demos, chosen by the first argument. "cutsets" prints the sequence cut sets
 * and the minimal cut sets of one expression. "chain" prints the failure probability of the keys
 * that follow. "window" opens a form hosting a QuadaRen control with a four-node, four-link
 * diagram built in code, and a menu that opens and saves the diagram as XML and drives undo and
 * redo. Any other arguments print a usage line and return 2.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Alrerel.Graph;
using DynSetExpParser;
using MarkovChainDeal;

namespace Example
{
    /// <summary>
    /// One entry for each library: "cutsets EXPRESSION", "chain KEY..." and "window".
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms and the common file dialogs need the main thread in a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            string sEntry = args.Length > 0 ? args[0] : "";
            // Exactly one expression must follow, so "cutsets" alone or with extra words falls
            // through to the usage line.
            if (sEntry == "cutsets" && args.Length == 2)
            {
                ExpParser parser = new ExpParser();
                Console.WriteLine("cut sets:         " + string.Join(", ", parser.GetSeqCutSetListFromBinTree(args[1])));
                Console.WriteLine("minimal cut sets: " + string.Join(", ", parser.GetMinSeqCutSetListFromBinTree(args[1])));
                return 0;
            }
            if (sEntry == "chain" && args.Length > 1)
            {
                Markov markov = new Markov();
                // Null tables leave the chain on the library's default rates, the same setup the
                // Markov tests use.
                markov.InitLamdaList(null, null);
                List<string> ltChain = new List<string>(args);
                // Dropping the entry word leaves the keys in order, so "chain p1 s1" gives [p1,
                // s1].
                ltChain.RemoveAt(0);
                Console.WriteLine("failure probability: " + markov.ComputeOneChainResult(ltChain));
                return 0;
            }
            if (sEntry == "window")
            {
                Application.Run(DiagramWindow());
                return 0;
            }
            Console.Error.WriteLine("usage: Example.exe cutsets \"Y1;Y2<Y3\" | chain p1 s1 | window");
            return 2;
        }

        /// <summary>
        /// A window hosting the control with a small diagram built in code.
        /// </summary>
        private static Form DiagramWindow()
        {
            Form form = new Form();
            form.Text = "Alrerel.Graph";
            form.ClientSize = new Size(640, 420);
            QuadaRen graph = new QuadaRen();
            graph.Dock = DockStyle.Fill;
            form.Controls.Add(graph);
            form.MainMenuStrip = DiagramMenu(graph);
            // Setting MainMenuStrip does not add the strip to the form, hence this Add. The graph
            // was added first, so docking places the strip at the top and the Fill control takes
            // only the space left below it.
            form.Controls.Add(form.MainMenuStrip);
            graph.Grid.Draw = true;

            // A 16 x 16 gold square with a dark red circle inset by 3 pixels. As the first image
            // it gets index 0, which the valve uses.
            Bitmap image = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.Gold);
                g.FillEllipse(Brushes.DarkRed, 3, 3, 10, 10);
            }
            graph.Images.Add(image);

            Node pump = new Node(40, 40, 110, 50, "Pump", graph.DefNodeProp);
            pump.FillColor = Color.LightSkyBlue;
            pump.Shadow.Style = ShadowStyle.RightBottom;
            Node valve = new Node(300, 40, 110, 50, "Valve", graph.DefNodeProp);
            valve.Shape.Style = ShapeStyle.Rectangle;
            valve.FillColor = Color.PaleGreen;
            valve.ImageIndex = 0;
            valve.ImagePosition = ImagePosition.LeftMiddle;
            Node tank = new Node(300, 250, 110, 60, "Tank", graph.DefNodeProp);
            tank.Shape.Style = ShapeStyle.StoredData;
            tank.FillColor = Color.Khaki;
            Node sensor = new Node(60, 260, 90, 50, "Sensor", graph.DefNodeProp);
            sensor.Shape.Style = ShapeStyle.Decision;
            graph.AddNode(pump);
            graph.AddNode(valve);
            graph.AddNode(tank);
            graph.AddNode(sensor);

            Link feed = new Link("feed");
            feed.Line.Style = LineStyle.Bezier;
            graph.AddLink(feed, pump, valve);
            Link fill = new Link("fill");
            fill.Line.Style = LineStyle.VHV;
            fill.ArrowDst.Filled = true;
            graph.AddLink(fill, valve, tank);
            Link signal = new Link("signal");
            signal.ArrowOrg.Style = ArrowStyle.Arrow;
            signal.ArrowOrg.Size = ArrowSize.Large;
            graph.AddLink(signal, sensor, pump);
            // OutLinks.Add creates the link from tank to sensor and returns it, already in the
            // graph.
            Link level = tank.OutLinks.Add(sensor);
            // The added point becomes a bend between the two end points, as the graph tests show.
            level.Points.Add(new PointF(240, 350));
            return form;
        }

        /// <summary>
        /// The host's menu: open and save the diagram as XML, undo and redo.
        /// </summary>
        private static MenuStrip DiagramMenu(QuadaRen graph)
        {
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Open...", null, (s, e) => AskFile(new OpenFileDialog(), name =>
            {
                // The control's readers need a reader that skips whitespace.
                using (XmlReader reader = XmlReader.Create(name, new XmlReaderSettings { IgnoreWhitespace = true }))
                {
                    graph.ReadXml(reader);
                }
            }));
            file.DropDownItems.Add("Save...", null, (s, e) => AskFile(new SaveFileDialog(), name =>
            {
                // Indent only lays out the file for reading; the Open path ignores whitespace
                // anyway.
                using (XmlWriter writer = XmlWriter.Create(name, new XmlWriterSettings { Indent = true }))
                {
                    graph.WriteXml(writer);
                }
            }));
            ToolStripMenuItem edit = new ToolStripMenuItem("Edit");
            ToolStripItem undo = edit.DropDownItems.Add("Undo", null, (s, e) => graph.Undo());
            ToolStripItem redo = edit.DropDownItems.Add("Redo", null, (s, e) => graph.Redo());
            // The enabled states are refreshed each time the Edit menu opens, not on each change
            // to the graph.
            edit.DropDownOpening += (s, e) =>
            {
                undo.Enabled = graph.CanUndo();
                redo.Enabled = graph.CanRedo();
            };
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(file);
            menu.Items.Add(edit);
            return menu;
        }

        /// <summary>
        /// Asks for a diagram file with the dialog and hands its name to use, unless cancelled.
        /// </summary>
        private static void AskFile(FileDialog dialog, Action<string> use)
        {
            // The dialog is disposed here, so each menu click must pass a new one, as both callers
            // do.
            using (dialog)
            {
                dialog.Filter = "Diagrams (*.xml)|*.xml";
                // On cancel, use is never called and nothing is read or written.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    use(dialog.FileName);
                }
            }
        }
    }
}
