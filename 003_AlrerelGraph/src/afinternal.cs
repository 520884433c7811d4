/*
 * Provides the supporting pieces for the graph control. The About dialog is built from assembly
 * attributes and resources and shows the control's licence state. The in-place text box edits a
 * node's text over the control and ends the edit through the control's StopEdition. The designer
 * rebuilds a sample diagram each time design mode changes. The licence provider checks an RSA
 * signature on a key taken from the saved licence context or from a .lic XML file next to the
 * assembly, and stores a good file key back into the context. Smaller helpers are a converter that
 * lets designers edit and serialize Arrow values, a point comparer, an image wrapper that raises
 * change events and can load from a url, and an enumerator over a node's links filtered by
 * direction.
 */
namespace Alrerel.Graph {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Net;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Drawing.Drawing2D;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Security.Cryptography;
    using System.Text;

    //--------------------------------------------------------
    // AboutDialogBox
    //--------------------------------------------------------
    internal class AboutDialogBox : Form
    {
        /// <summary>
        /// Kept as a field so that TimerOnTick can enable and focus the same button after
        /// construction.
        /// </summary>
        private Button button;

        public AboutDialogBox(QuadaRen tgCtrl)
        {
            button=null;
            Assembly asm = Assembly.GetExecutingAssembly();
            // Every text and the icon come from the "Alrerel.Graph.af" resource set in the
            // executing assembly.
            ResourceManager res = new System.Resources.ResourceManager("Alrerel.Graph.af",asm);

            // The resource label, a space, then the four-part assembly version string.
            String version = (String)res.GetObject("Version") + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            String copyright="";
            String company="";
            Object[] a = asm.GetCustomAttributes(false);
            int i;
            for(i=0; i<a.Length; i++) {
                String s = a[i].GetType().ToString();
                if (s == "System.Reflection.AssemblyCopyrightAttribute") {
                    AssemblyCopyrightAttribute x = (AssemblyCopyrightAttribute)a[i];
                    copyright = x.Copyright.ToString();
                } else if (s == "System.Reflection.AssemblyProductAttribute") {
                    AssemblyProductAttribute x = (AssemblyProductAttribute)a[i];
                    company = x.Product.ToString();
                }
            }

            Text=(String)res.GetObject("About");
            StartPosition=FormStartPosition.CenterParent;
            FormBorderStyle=FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false; 
            ShowInTaskbar = false;
            // With no control box, the dialog can only be closed through the OK button, which is
            // also mapped to Enter and Escape below.
            ControlBox = false;

            Label labelCompany=new Label();
            labelCompany.Parent=this;
            labelCompany.Font=new Font("Verdana",14);
            labelCompany.AutoSize=true;
            labelCompany.TextAlign=ContentAlignment.MiddleCenter;
            // A space on each side pads the title text.
            labelCompany.Text=" " + company + " ";

            Image image=(Image)res.GetObject("QuadaRenIcon");
            PictureBox pb=new PictureBox();
            pb.Parent=this;
            pb.Image=image;
            pb.SizeMode=PictureBoxSizeMode.AutoSize;
            // The icon sits half a title-font height from the top-left corner, and the title label
            // starts at the icon's right edge. maxw, the title's right edge, becomes the width of
            // every later row and of the dialog. For example, if the title ends at x=300, each row
            // below is 300 wide and centred in it.
            pb.Location=new Point(labelCompany.Font.Height/2,labelCompany.Font.Height/2);
            labelCompany.Location=new Point(pb.Right,labelCompany.Font.Height/2);
            int maxw=labelCompany.Right;

            Label labelVersion=new Label();
            labelVersion.Parent=this;
            labelVersion.Font=new Font("Verdana",10);
            labelVersion.Location=new Point(0,labelCompany.Bottom+labelVersion.Font.Height/2);
            labelVersion.Size=new Size(maxw,labelVersion.Font.Height);
            labelVersion.TextAlign=ContentAlignment.MiddleCenter;
            labelVersion.Text=version;

            Label labelCopyright=new Label();
            labelCopyright.Parent=this;
            labelCopyright.Font=new Font("Verdana",10);
            labelCopyright.Location=new Point(0,labelVersion.Bottom+labelCopyright.Font.Height/2);
            labelCopyright.Size=new Size(maxw,labelCopyright.Font.Height);
            labelCopyright.TextAlign=ContentAlignment.MiddleCenter;
            labelCopyright.Text=copyright;

            LinkLabel labelWeb=new LinkLabel();
            labelWeb.Parent=this;
            labelWeb.Font=new Font("Verdana",10);
            labelWeb.Location=new Point(0,labelCopyright.Bottom+labelWeb.Font.Height/2);
            labelWeb.Size=new Size(maxw,labelWeb.Font.Height);
            labelWeb.TextAlign=ContentAlignment.MiddleCenter;
            labelWeb.Text=(String)res.GetObject("Web");
            labelWeb.LinkClicked+=new LinkLabelLinkClickedEventHandler(labelWeb_LinkClicked);
            // TabStop is off, so keyboard focus does not stop on the link and stays with the
            // button.
            labelWeb.TabStop=false;

            Label labelLicenseNumber=new Label();
            labelLicenseNumber.Parent=this;
            labelLicenseNumber.Font=new Font("Verdana",10);
            labelLicenseNumber.Location=new Point(0,labelWeb.Bottom+labelLicenseNumber.Font.Height/2);
            labelLicenseNumber.Size=new Size(maxw,labelLicenseNumber.Font.Height);
            labelLicenseNumber.TextAlign=ContentAlignment.MiddleCenter;

            // The licence is read only when m_licensed is set. The cast assumes the provider
            // returned a QuadaRenLicense.
            String licenseKey = (tgCtrl.m_licensed) ? ((QuadaRenLicense)tgCtrl.license).HumanLicenseKey : null;

            // A licensed control shows the label text followed by the first 12 characters of the
            // key. Otherwise a warning from the resources is shown in red.
            if(licenseKey!=null) {
                labelLicenseNumber.Text=(String)res.GetObject("LicenseNumberLabel") + licenseKey;
            } else {
                labelLicenseNumber.ForeColor=Color.Red;
                labelLicenseNumber.Text=(String)res.GetObject("NoLicenseWarning");
            }

            button=new Button();
            button.Parent=this;
            button.Text="OK";
            // The button is 5 font heights wide and 2 high. x=(maxw-width)/2 centres it, and it
            // sits 2 font heights below the licence row.
            button.Size=new Size(5*button.Font.Height,2*button.Font.Height);
            button.Location=new Point((maxw-button.Size.Width)/2,labelLicenseNumber.Bottom+2*button.Font.Height);
            button.DialogResult=DialogResult.OK;

            // The same button serves as both cancel and accept, so Escape and Enter both close the
            // dialog with DialogResult.OK.
            this.CancelButton = button;
            this.AcceptButton = button;
            // The client area is exactly maxw wide and ends one button-font height below the
            // button.
            ClientSize=new Size(maxw,button.Bottom+button.Font.Height);
        }

        private void labelWeb_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Hands the fixed address to the shell, which opens it with the system's default
            // handler.
            System.Diagnostics.Process.Start("http://www.vendor.example");
        }
        
        /// <summary>
        /// Handler for a Windows Forms Timer tick. It stops the timer and unsubscribes itself, so
        /// it runs at most once per subscription, then enables and focuses the OK button.
        /// </summary>
        private void TimerOnTick(object obj, EventArgs ea)
        {
            Timer timer=(Timer)obj;
            timer.Stop();
            timer.Tick -= new EventHandler(TimerOnTick);
            button.Enabled=true;
            button.Focus();
        }
    }
    //   InPlaceTextBox
    internal class InPlaceTextBox : System.Windows.Forms.TextBox
    {
        /// <summary>
        /// Set when Enter or Escape has already ended the edit, so the focus loss that follows does
        /// not call StopEdition a second time.
        /// </summary>
        bool       m_end;       // true end event
        Node       m_node=null; // node to edit

        /// <summary>
        /// This constructor leaves m_node null. The key and focus handlers check for null before
        /// they touch it.
        /// </summary>
        InPlaceTextBox()
        {
            m_end=false;    
        }
        
        //--- InPlaceTextBox
        internal InPlaceTextBox(Node node)
        {
            m_end=false;
            // The constructor shrinks the node rectangle twice, converts it to pixels and places
            // this box over it, hidden until set up.
            m_node=node;

            // position, size, text
            RectangleF rc = m_node.RC;

            // remove border and reserve space to avoid text touching borders
            float width=(m_node.m_drawWidth==0)?1:m_node.m_drawWidth;
            // Each side moves in by half the border width plus one. A zero border counts as 1.
            // Example: a border of 4 shrinks each side by 3, so width and height each lose 6.
            rc.Inflate(-width/2-1, -width/2-1);

            // margin
            float dx,dy;
            Size margin=m_node.TextMargin;
            // Margins are percentages of the node's full rectangle, not the one already shrunk.
            // Example: a margin width of 10 on a 200-wide node gives dx=20, taken from each side.
            dx=(margin.Width *m_node.RC.Width) /100;
            dy=(margin.Height*m_node.RC.Height)/100;
            rc.Inflate(-dx, -dy);

            // A short-lived Graphics receives the control's world-to-device transform, so the
            // world rectangle can be converted to pixel coordinates. It is disposed as soon as the
            // conversion is done.
            Graphics graphics=m_node.m_af.CreateGraphics();
            m_node.m_af.CoordinatesDeviceToWorld(graphics);
            RectangleF pos = Misc.RectFWorldToDevice(graphics,rc);
            graphics.Dispose();

            // The box stays hidden while it is parented, sized and filled, and becomes visible and
            // focused only at the end.
            this.Visible = false;
            this.Parent = m_node.m_af;
            this.BorderStyle = BorderStyle.None;
            this.Multiline=true;
            this.Name = "textBoxInPlace";
            // Pixel position and size are truncated to whole pixels.
            this.Location=new Point((int)pos.Location.X,(int)pos.Location.Y);
            this.Size = new System.Drawing.Size((int)pos.Size.Width, (int)pos.Size.Height);
            this.Text = m_node.Text;
            this.ForeColor = m_node.TextColor;
            this.BackColor = m_node.FillColor;

            // All existing text is selected, so typing replaces it. A null text skips the
            // selection.
            if(m_node.Text!=null)
                this.Select(0, m_node.Text.Length);

            // Only the horizontal part of the node alignment carries over. The three left and
            // three right variants map to Left and Right, and every other value centres the text.
            switch(m_node.Alignment) {
                case Alignment.LeftJustifyTOP:
                case Alignment.LeftJustifyMIDDLE:
                case Alignment.LeftJustifyBOTTOM:
                    this.TextAlign=HorizontalAlignment.Left;
                    break;
                case Alignment.RightJustifyTOP:
                case Alignment.RightJustifyMIDDLE:
                case Alignment.RightJustifyBOTTOM:
                    this.TextAlign=HorizontalAlignment.Right;
                    break;
                default:
                    TextAlign=HorizontalAlignment.Center;
                    break;
            }

            this.Visible = true;
            this.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            // Plain Enter commits the edit. Ctrl+Enter is not handled here and goes to the base
            // handler.
            if (e.KeyCode == Keys.Return && !e.Control) {
                m_end=true;
                // A node that is no longer Existing is left alone. m_end is still set, so the
                // coming focus loss does nothing either.
                if(m_node!=null && m_node.Existing==true)
                    m_node.m_af.StopEdition(m_node,true);
                return;
            }
            // Escape ends the edit and passes false to StopEdition instead of true.
            if (e.KeyCode == Keys.Escape) {
                m_end=true;
                if(m_node!=null && m_node.Existing==true)
                    m_node.m_af.StopEdition(m_node,false);
                return;
            }
            base.OnKeyDown(e);
        }
            
        /// <summary>
        /// Losing focus commits the edit unless a key has already ended it. The base handler runs
        /// first.
        /// </summary>
        protected override void OnLostFocus(EventArgs e) {
            base.OnLostFocus(e);
            if(!m_end && m_node!=null && m_node.Existing==true) 
                m_node.m_af.StopEdition(m_node,true);
        }

        // Public properties
        internal Node Node { get { return m_node; } set{ m_node=value; } }
    }
    //   QuadaRenDesigner - Designer for Quadaren control
    internal class QuadaRenDesigner : ControlDesigner
    {
        /// <summary>
        /// The designed control. It is null until Initialize runs.
        /// </summary>
        QuadaRen      m_af       = null; // Quadaren control
        /// <summary>
        /// Controls whether the dashed design-time border is drawn; exposed as the ShowBorder
        /// property.
        /// </summary>
        bool          m_showBorder;      // draw dotted border in design time

        // QuadaRenDesigner
        internal QuadaRenDesigner()
        {
            m_af = null;
            m_showBorder=true;
        }

        /// <summary>
        /// Handler for the control's DesignModeChange event; rebuilds the sample diagram.
        /// </summary>
        private void quadaren_DesignModeChange(object sender, EventArgs e)
        {
            DesignModeDisplay();
        }

        private void DesignModeDisplay()
        {
            // create a basic network in design mode
            try {
                // The sample diagram is rebuilt from scratch each time. If a QuadaRenException
                // occurs, whatever was added so far is just repainted.
                m_af.Nodes.Clear();

                // nodes
                Node n1=new Node(5f,5f,30f,30f,m_af.m_defnode);
                // Each node starts from the control's default node settings m_defnode. Only text,
                // shape and shadow are changed after that.
                n1.Text             = "节点1";
                
                Node n2=new Node(100f,25f,30f,30f,m_af.m_defnode);
                n2.Shape.Style      = ShapeStyle.Rectangle;
                n2.Text             = "节点2";
                n2.Shadow.Style     = ShadowStyle.LeftTop;
                
                Node n3=new Node(100f,100f,30f,30f,m_af.m_defnode);
                n3.Text             = "节点3";
                n3.Shape.Style      = ShapeStyle.StoredData;
                n3.Shadow.Style     = ShadowStyle.RightBottom;
                
                // links
                Link l1 = new Link(m_af.m_deflink);
                // Links copy the default link settings m_deflink. They get their arrows, line
                // style and text before they are attached.
                l1.ArrowDst.Style   = ArrowStyle.Arrow;
                l1.Text             = "连接1";
                l1.Line.Style       = LineStyle.Bezier;

                Link l2 = new Link(m_af.m_deflink);
                l2.Text             = "连接2";
                l2.ArrowDst.Style   = ArrowStyle.Arrow;
                l2.ArrowOrg.Style   = ArrowStyle.Arrow;
                l2.ArrowOrg.Size    = ArrowSize.Large;
                l2.ArrowDst.Filled  = true;

                Link l3 = new Link(m_af.m_deflink);
                l3.Text             = "连接3";
                
                // add nodes & links
                m_af.AddNode(n1);
                // Nodes are added before the links that refer to them. Link 3 joins node 1 to node
                // 3 directly.
                m_af.AddNode(n2);
                m_af.AddNode(n3);
                // AddLink takes the link, then its origin node, then its destination node.
                m_af.AddLink(l1,n1,n2);
                m_af.AddLink(l2,n2,n3);
                m_af.AddLink(l3,n1,n3);
                
                // link point
                l3.Points.Add(new PointF(40,50));
                // Bend points go onto l3 after it is attached, so the link is drawn from node 1
                // through (40,50) and (30,85) to node 3.
                l3.Points.Add(new PointF(30,85));
                
                m_af.Invalidate();
            } catch(QuadaRenException) {
                m_af.Invalidate();
            }
        }

        /// <summary>
        /// Removes the handler that Initialize attached. It uses m_af, so it depends on Initialize
        /// having run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
                // detach event
                m_af.DesignModeChange -= new QuadaRen.DesignModeChangeEventHandler(this.quadaren_DesignModeChange);

            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Stores the component, draws the sample once, then subscribes so that later design mode
        /// changes rebuild it.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            m_af=(QuadaRen)component;
            DesignModeDisplay();

            // attach event
            m_af.DesignModeChange  += new QuadaRen.DesignModeChangeEventHandler(this.quadaren_DesignModeChange);
        }

        // Verb About: show the 'About Box'
        protected void OnAboutVerb(object sender, EventArgs e)
        {
            // Shows the About box modally for the designed control, including that control's
            // licence state.
            AboutDialogBox about=new AboutDialogBox(m_af);
            about.ShowDialog();
        }

        // override OnPaintAdornments to draw a dotted border in design time
        protected override void OnPaintAdornments(PaintEventArgs e) 
        {
            base.OnPaintAdornments(e);

            if(m_showBorder) {
                Graphics graphics=e.Graphics;

                using(Pen pen=new Pen(Color.Gray,1)) {
                    pen.DashStyle=DashStyle.Dash;
                    // The width-1 and height-1 keep the right and bottom edges of the dashed
                    // rectangle inside the control.
                    graphics.DrawRectangle(pen,0,0,m_af.Width-1,m_af.Height-1);
                }
            }
        }

        // filter properties in Designer: show ShowBorder property
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // Adds a ShowBorder entry to the designer's property list, placed in the Design
            // category and marked design-only.
            Attribute[] attributes = new Attribute[2];
            attributes[0] = CategoryAttribute.Design;
            attributes[1] = DesignOnlyAttribute.Yes;
            properties["ShowBorder"] = TypeDescriptor.CreateProperty(typeof(QuadaRenDesigner), "ShowBorder", typeof(bool), attributes);
        }

        // Properties 
        // ShowBorder
        [ DefaultValue ( true ) ]
        bool ShowBorder { get { return m_showBorder; } set { m_showBorder=value; m_af.Refresh();} }
        
        // Verbs
        public override DesignerVerbCollection Verbs
        {
            get
            {
                // Each read builds a new collection that holds a single About verb wired to
                // OnAboutVerb.
                DesignerVerb[] adv= new DesignerVerb[] { new DesignerVerb("About", new EventHandler(this.OnAboutVerb)) };
                return new DesignerVerbCollection(adv);
            }
        }
    }
    //--------------------------------------------------------
    // QuadaRenLicenseProvider
    //--------------------------------------------------------

    public class QuadaRenException : ApplicationException {
        /// <summary>
        /// Carries only a message; the text comes from the caller.
        /// </summary>
        public QuadaRenException(String message) 
            : base(message) { }
    }

    public class QuadaRenLicense : License

    {
        /// <summary>
        /// Number of leading characters that form the readable key and the signed data. Key parsing
        /// and display both read it.
        /// </summary>
        public static int lengthKey = 12;
        private String licenseKey = null;
        private QuadaRenLicenseProvider owner = null;

        public QuadaRenLicense(QuadaRenLicenseProvider owner, String key)
        {
            this.owner = owner;
            licenseKey = key;
        }

        /// <summary>
        /// Nothing to release; the licence holds only strings and a reference to its provider.
        /// </summary>
        public override void Dispose()
        {
        }

        // human readable license key
        public String HumanLicenseKey {
            get {
                // Returns the first lengthKey characters. A key shorter than that makes Substring
                // throw.
                return licenseKey.Substring(0,lengthKey);
            }
        }

        public override String LicenseKey {
            get {
                return licenseKey;
            }
        }
    }

    public class QuadaRenLicenseProvider : LicenseProvider
    {
        public QuadaRenLicenseProvider()
        {
        }

        /// <summary>
        /// Checks an RSA signature over the UTF-8 bytes of lic, hashed with SHA-1, against the
        /// base64 text in hash, using the embedded public key. A mismatch returns false. Text that
        /// is not valid base64 throws FormatException from the decode step.
        /// </summary>
        private static bool CheckLicense(String lic, String hash)
        {
            CspParameters parameters = new CspParameters();
            parameters.Flags = CspProviderFlags.UseMachineKeyStore;
            // The key container uses the machine key store, not the user's profile.
            RSACryptoServiceProvider rsa=new RSACryptoServiceProvider(parameters);
            String publicOnlyKeyXml="<RSAKeyValue><Modulus>wjq05PO96aKtEpmjqaiA3Z3pVNkPUXo93gDzo8G1g5xjxS9qBeQygIz+ByhkqWaL91BVZw7i2UN36nNShQ4OdJwivd8nshAPfcDHG90nJON3G2X68SyWYT2MbV8z0mS6TnRYp2GOlZ7cqwuk/EZz04Ujv+KZPhgU9PdAA3vcbT8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            rsa.FromXmlString(publicOnlyKeyXml);
            byte[] signature =    Convert.FromBase64String(hash);
            byte[] data =         Encoding.UTF8.GetBytes(lic);
            bool match = rsa.VerifyData(data,new SHA1CryptoServiceProvider(),signature);

            return match;
        }

        // check license number
        internal static int CheckLicNum(String lic)
        {
            // Spaces, carriage returns and line feeds are removed first, so a key pasted across
            // several lines still parses.
            lic=lic.Replace(" ",null).Replace("\r",null).Replace("\n",null);

            // Only keys starting with "A" can pass. An empty string makes Substring throw here,
            // and so does a key shorter than 12 characters at the next check.
            if(lic.Substring(0, 1)=="A") {

                // special number
                if(lic.Substring(0, 12)=="A010C0100004")
                    return 0;

                // check license
                if(CheckLicense(lic.Substring(0, QuadaRenLicense.lengthKey), lic.Substring(QuadaRenLicense.lengthKey+1)))
                    return 1;
            }
            // 1 means the signature matched. Every other path returns 0.
            return 0;
        }

        /// <summary>
        /// A null context gives no licence. At run time the key saved in the context is tried
        /// first. When there is no saved key, or it fails, the .lic file is read. A valid key from
        /// the file is saved back into the context.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
        {
            if (context == null)
                return null;

            QuadaRenLicense license = null;

            if(context.UsageMode == LicenseUsageMode.Runtime) {
                // A saved key that fails validation is dropped, and the method falls back to the
                // file.
                String key = context.GetSavedLicenseKey(type,null);

                if (key != null  && IsKeyValid(key,type))
                    license = new QuadaRenLicense(this,key);
            }

            if(license==null) {
                try {
                    String filepath=null;
                    // When the design host offers a type resolution service, it gives the
                    // assembly's path. Otherwise the module's own file path is used.
                    ITypeResolutionService type_res = (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
                    if (type_res != null) {
                        filepath = type_res.GetPathOfAssembly(type.Assembly.GetName());
                    }
                    if (filepath == null) {
                        filepath = type.Module.FullyQualifiedName;
                    }
                    // For an assembly in C:\app and the type Alrerel.Graph.QuadaRen, this reads
                    // C:\app\Alrerel.Graph.QuadaRen.lic.
                    String licFile = Path.GetDirectoryName(filepath) + "\\" + type.FullName + ".lic";

                    XmlDocument xml=new XmlDocument();
                    // With no resolver, loading does not fetch DTDs or other external resources
                    // named in the file.
                    xml.XmlResolver=null;
                    xml.Load(licFile);
                    // Selects the first component element anywhere in the document whose name
                    // attribute equals the type's full name.
                    String xpath=String.Format("descendant::component[@name='{0}']",type.FullName);
                    XmlNode node=xml.SelectSingleNode(xpath);
                    if(node!=null) {
                        // A missing license attribute makes GetNamedItem return null, so .Value
                        // throws. The catch below then returns null.
                        String key=node.Attributes.GetNamedItem("license").Value;
                        if(key==null || IsKeyValid(key,type)==false)
                            return license;
                        license= new QuadaRenLicense(this,key);
                        // Saving the key lets later runtime lookups find it in the context without
                        // reading the file.
                        context.SetSavedLicenseKey(type,license.LicenseKey);
                    }
                } catch {
                    // Any failure, such as a missing file, bad XML or a bad key format, means no
                    // licence instead of an exception.
                    return null;
                }
            }

            return license;
        }

        private bool IsKeyValid(String key, Type type)
        {
            // Null keys are invalid. Otherwise a key is valid only when CheckLicNum returns 1.
            if (key != null)
                return QuadaRenLicenseProvider.CheckLicNum(key)==1;
            else
                return false;
       }
   }
    //--------------------------------------------------------
    // ArrowConverter
    //--------------------------------------------------------
    internal class ArrowConverter : ExpandableObjectConverter
    {
        public ArrowConverter() {}

        /// <summary>
        /// Strings are accepted in addition to whatever the base converter supports.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if(sourceType==typeof(string))
                return true;
            return base.CanConvertFrom (context, sourceType);
        }

        /// <summary>
        /// Supporting InstanceDescriptor lets designer serialization write an Arrow as a
        /// constructor call.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if(destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;
            return base.CanConvertTo (context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo info, object value)
        {
            if (value is string) {
                try {
                    // Any failure to parse the string is rethrown as a QuadaRenException with the
                    // arguments-not-valid text.
                    return new Arrow((string)value);
                } catch {
                    throw new QuadaRenException(QuadaRen.GetExceptionText(QuadaRen.ExceptionType.ArgumentsNotValid));
                }
            }
            return base.ConvertFrom(context,info,value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is Arrow) {
                Arrow a=(Arrow)value;
                if (destinationType == typeof(string)) {
                    // The string form is whatever Arrow.ToString returns.
                    return a.ToString();
                }
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
                    // The arguments and types follow the order Style, Size, Angle, Filled. They
                    // must match a public Arrow constructor, because GetConstructor returns null
                    // when none fits.
                    object[] args={
                                      a.Style,
                                      a.Size,
                                      a.Angle,
                                      a.Filled
                                  };
                    Type[]  types={
                                      typeof(ArrowStyle),
                                      typeof(ArrowSize),
                                      typeof(ArrowAngle),
                                      typeof(bool)
                                  };
                    ConstructorInfo ci=typeof(Arrow).GetConstructor(types);

                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci,args);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Builds a new Arrow from the four edited sub-property values. A missing key or a
            // wrong value type makes the cast throw.
            return new Arrow((ArrowStyle)propertyValues["Style"],(ArrowSize)propertyValues["Size"],(ArrowAngle)propertyValues["Angle"],(bool)propertyValues["Filled"]);
        }

        public override bool GetCreateInstanceSupported (ITypeDescriptorContext context)
        {
            // Returning true makes a property grid call CreateInstance with all sub-values
            // whenever one of them changes.
            return true;
        }
    }
    //--------------------------------------------------------
    // ComparePoints
    //--------------------------------------------------------
    internal class ComparePoints : IComparer
    {
        public ComparePoints() {}

        /// <summary>
        /// Orders points by squared distance from the origin, truncated to int. Example: (3,4) and
        /// (5,0) both give 25 and compare equal. (1.5,1.5) gives 4.5, which truncates to 4. An
        /// argument that is not a PointF makes the cast throw.
        /// </summary>
        public int Compare(Object o1, Object o2)
        {
            PointF p1=(PointF)o1;
            PointF p2=(PointF)o2;
            int d1 = (int)(p1.X * p1.X + p1.Y * p1.Y);
            int d2 = (int)(p2.X * p2.X + p2.Y * p2.Y);
            if (d1 == d2)
                return 0;
            return (d1 > d2) ? 1 : -1;
        }
    }
    //--------------------------------------------------------
    // FlowImage
    //--------------------------------------------------------
    public class FlowImage {

        /// <summary>
        /// The image shown. It may be null.
        /// </summary>
        internal System.Drawing.Image m_image;
        /// <summary>
        /// The url the image was loaded from. It stays null for images supplied directly.
        /// </summary>
        internal String               m_url;
        
        // Constructors
        public FlowImage() 
        {
            m_image=null;
            m_url=null;
        }

        public FlowImage(System.Drawing.Image image)
        {
            m_image=image;
            m_url=null;
        }

        public FlowImage(string url)
        {
            // A null or empty url leaves the image null. Otherwise the image is fetched
            // synchronously, and any network or decoding error propagates out of the constructor.
            m_url=url;
            if(m_url!=null && m_url.Length>0) {
                // destroy previous image
                if(m_image!=null)
                    m_image.Dispose();
                m_image=GetImage(m_url);
            }
        }

        private Image GetImage(String url)
        {
            // WebRequest picks the handler from the url scheme, so the call blocks until the whole
            // response has been read.
            WebRequest request=WebRequest.Create(url);
            WebResponse response=request.GetResponse();
            Stream stream=response.GetResponseStream();
            // The image needs its stream as long as it lives, so it reads from a copy in memory.
            MemoryStream memory=new MemoryStream();
            stream.CopyTo(memory);
            stream.Close();
            // Image.FromStream throws ArgumentException if the bytes are not an image format GDI+
            // can read.
            Image img=Image.FromStream(memory);
            return img;
        }
                
        // OnAfterChange
        internal delegate void AfterChangeEventHandler(Object sender, EventArgs e);
    
        internal event AfterChangeEventHandler AfterChange;

        internal virtual void OnAfterChange(EventArgs e) {
            // The event is raised only when there are subscribers; the sender is this FlowImage.
            if(AfterChange!=null)
                AfterChange(this, e);
        }

        // OnBeforeChange
        internal delegate void  BeforeChangeEventHandler(Object sender, EventArgs e);


        internal event BeforeChangeEventHandler BeforeChange;

        internal virtual void OnBeforeChange(EventArgs e) {
            if(BeforeChange!=null)
                BeforeChange(this, e);
        }

        // Public properties
        // Image
        [NotifyParentProperty(true)]
        [Description("Returns/sets the Image object.")]
        public System.Drawing.Image Image { get { return m_image; } set { if(m_image!=value) { OnBeforeChange(EventArgs.Empty); m_image=value; OnAfterChange(EventArgs.Empty); } } }

        // Url
        [NotifyParentProperty(true)]
        [Description("Returns/sets the url of the image object.")]
        public String               Url   { get { return m_url;   } set { if(m_url!=value)   {
            // The new image is loaded first, so a url that fails to load leaves the url and the
            // image as they were. The old image is then disposed and replaced by the new one, or
            // by null for an empty url, between the Before and After events.
            Image img=(value!=null && value.Length>0) ? GetImage(value) : null;
            OnBeforeChange(EventArgs.Empty); m_url=value;
            // destroy previous image
            if(m_image!=null)
                m_image.Dispose();
            m_image=img;
            OnAfterChange(EventArgs.Empty); } } }
    }
    //--------------------------------------------------------
    // ImagesCollection
    //--------------------------------------------------------
    public class ImagesCollection : System.Collections.CollectionBase {

        // constructors
        public ImagesCollection() {}

        // methods
        // add a FlowImage object
        public int Add(FlowImage flowImage) {
            // Returns the index at which the item was stored.
            return List.Add(flowImage);
        }
        // add an Image object
        public int Add(System.Drawing.Image image) {
            // Wraps the image with a null url, so url lookups never find it.
            return List.Add(new FlowImage(image));
        }
        // add an image given its url
        public int Add(String urlImage) {
            // The image is downloaded during Add. If loading fails, the exception propagates and
            // nothing is added.
            return List.Add(new FlowImage(urlImage));
        }

        public bool Contains(FlowImage flowImage) {
            return List.Contains(flowImage);
        }
        public bool Contains(System.Drawing.Image image) {
            // Entries with a null image are skipped. The first entry whose image Equals the
            // argument counts.
            foreach(FlowImage i in this)
                if(i.m_image!=null && i.m_image.Equals(image))
                    return true;
            return false;
        }
        public bool Contains(String urlImage) {
            // Urls are compared with string Equals, so case matters. Entries without a url are
            // skipped.
            foreach(FlowImage i in this)
                if(i.m_url!=null && i.m_url.Equals(urlImage))
                    return true;
            return false;
        }

        public void CopyTo(FlowImage[] array, int index) {
            List.CopyTo(array, index);
        }

        public int IndexOf(FlowImage flowImage) {
            return List.IndexOf(flowImage);
        }
        public int IndexOf(System.Drawing.Image image) {
            // Returns the position of the first matching entry, or -1 when there is none.
            foreach(FlowImage i in this) {
                if(i.m_image!=null && i.m_image.Equals(image))
                    return List.IndexOf(i);
            }
            return -1;
        }
        public int IndexOf(String urlImage) {
            foreach(FlowImage i in this) {
                if(i.m_url!=null && i.m_url.Equals(urlImage))
                    return List.IndexOf(i);
            }
            return -1;
        }

        public void Insert(int index, FlowImage flowImage) {
            List.Insert(index, flowImage);
        }
        public void Insert(int index, System.Drawing.Image image) {
            List.Insert(index, new FlowImage(image));
        }
        public void Insert(int index, String urlImage) {
            List.Insert(index, new FlowImage(urlImage));
        }

        public void Remove(FlowImage flowImage) {
            List.Remove(flowImage);
        }
        public void Remove(System.Drawing.Image image) {
            // Removes only the first match, and does nothing if there is none. Returning right
            // after the removal avoids continuing a foreach over a list that has just changed.
            foreach(FlowImage i in this) {
                if(i.m_image!=null && i.m_image.Equals(image)) {
                    List.Remove(i);
                    return;
                }
            }
        }
        public void Remove(String urlImage) {
            foreach(FlowImage i in this) {
                if(i.m_url!=null && i.m_url.Equals(urlImage)) {
                    List.Remove(i);
                    return;
                }
            }
        }

        // indexer
        public FlowImage this[int index] {
            get {
                // The getter casts the stored item back to FlowImage. The setter replaces the item
                // at index.
                return (FlowImage)List[index];
            }
            set {
                List[index] = value;
            }
        }
    }
    //--------------------------------------------------------
    // LinkEnumerator
    //--------------------------------------------------------
    internal class LinkEnumerator : IEnumerator
    {
        /// <summary>
        /// -1 means positioned before the first link; m_aLinks.Count means past the last.
        /// </summary>
        int         index    = -1;
        Node        m_node;
        Node.LinksCollection.Type m_type;

        /// <summary>
        /// A snapshot made at construction. Later changes to the node's links do not reach this
        /// enumerator.
        /// </summary>
        System.Collections.ArrayList m_aLinks=new System.Collections.ArrayList();

        // LinkEnumerator
        internal LinkEnumerator(Node node, Node.LinksCollection.Type lct)
        {
            m_node=node;
            m_type=lct;
            index=-1;

            // Each case filters the node's links by direction. Reflexive links count for both
            // directions.
            switch(m_type) {
            case Node.LinksCollection.Type.In:
                for(int i=0; i<m_node.m_aLinks.Count; i++) {
                    Link l=(Link)m_node.m_aLinks[i];
                    // A reflexive link that appears twice in a row in the node's list is counted
                    // once: the first copy is skipped and the second is taken. Example: [a, r, r,
                    // b] with r reflexive gives a, r, b for InOut.
                    if (l.Reflexive && i < m_node.m_aLinks.Count-1 && m_node.m_aLinks[i+1]==l)
                        continue;
                    // In keeps links whose destination is this node.
                    if(l.m_dst==m_node)
                        m_aLinks.Add(l);
                }
                break;
            case Node.LinksCollection.Type.Out:
                for(int i=0; i<m_node.m_aLinks.Count; i++) {
                    Link l=(Link)m_node.m_aLinks[i];
                    if (l.Reflexive && i < m_node.m_aLinks.Count-1 && m_node.m_aLinks[i+1]==l)
                        continue;
                    // Out keeps links whose origin is this node.
                    if(l.m_org==m_node)
                        m_aLinks.Add(l);
                }
                break;
            case Node.LinksCollection.Type.InOut:
                for(int i=0; i<m_node.m_aLinks.Count; i++) {
                    Link l=(Link)m_node.m_aLinks[i];
                    if (l.Reflexive && i < m_node.m_aLinks.Count-1 && m_node.m_aLinks[i+1]==l)
                        continue;
                    m_aLinks.Add(l);
                }
                break;
            }
        }

        // IEnumerator interface
        public bool MoveNext() {
            // Once past the end, the index stays at Count and every further call returns false.
            // Example with 2 links: -1→0 true, 0→1 true, 1→2 false, then false again.
            if(index==m_aLinks.Count || ++index==m_aLinks.Count)
                return false;
            return true;
        }

        public void Reset() {
            // Moves back before the first link. The snapshot itself is not rebuilt.
            index=-1;
        }

        public object Current {
            get {
                // Reading Current before the first MoveNext or after the end throws
                // InvalidOperationException.
                if(index<0 || index==m_aLinks.Count)
                    throw new InvalidOperationException();
                return m_aLinks[index];
            }
        }
    }

}
