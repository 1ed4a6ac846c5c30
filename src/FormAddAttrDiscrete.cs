/*
 * Links one discrete nature node of the network to an attribute field of the classify layer, with
 * an optional numeric certainty field. The constructor chooses between editing an existing link
 * (the selected tree node's Tag is a BNDiscreteVar) and adding a new one. When adding, it lists
 * candidate nodes filtered by which group is selected in the tree. Choosing a node refills the
 * attribute and certainty lists from the layer's fields. Apply copies the choices into a
 * BNDiscreteVar and hands it to UpdateAttr or AddAttr.
 */
using System;
using System.Windows.Forms;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;


namespace BN_GIS
{
	public class FormAddAttrDiscrete : Form
	{
		private Label lblName;
		private Label lblField;
		private ComboBox cboxField;
		private Button btnCancel;
		private Button btnApply;
		private ComboBox cboxNode;
		private ComboBox cboxCert;
		private Label lblCert;
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// True when the selected tree node already carries a BNDiscreteVar; Apply then edits that
        /// object instead of creating one, and the node list is locked to it.
        /// </summary>
        private bool isUpdate = false;

        public FormAddAttrDiscrete(BNClass bn)
        {
            InitializeComponent();
            lblCert.Enabled = false;
            cboxCert.Enabled = false;
            // Tag and isUpdate must be set before any SelectedIndex assignment below, because that
            // fires cboxNode_SelectedIndexChanged, which reads both.
            Tag = bn;
            if (bn.SelectedNode.Tag is BNDiscreteVar)
                isUpdate = true;
            else
                isUpdate = false;
            cboxNode.Items.Clear();
            if (isUpdate)
            {
                // Update mode shows only the already linked node and disables the box, so the
                // link's node cannot change.
                cboxNode.Items.Add(((BNDiscreteVar)bn.SelectedNode.Tag).name);
                cboxNode.SelectedIndex = 0;
                cboxNode.Enabled = false;
            }
            else
            {
                foreach (BNodeDll node in bn.netNetica.Nodes)
                {
                    // Candidates are discrete nature nodes with no existing link (FindSubNode
                    // returns null). The selected group decides the rest: Background takes only
                    // nodes with no parents, Observation and Mediator only nodes with at least one
                    // parent, Classification takes all. Any other group text adds nothing.
                    if ((node.Kind == NodeKind.NatureNode) && (node.Type == NodeType.DiscreteType) && (bn.FindSubNode(node.Name) == null))
                        if (bn.SelectedNode.Text == "Background")
                        {
                            if (node.Parents.Count == 0)
                                cboxNode.Items.Add(node.Name);
                        }
                        else if (bn.SelectedNode.Text == "Observation")
                        {
                            if (node.Parents.Count > 0)
                                cboxNode.Items.Add(node.Name);
                        }
                        else if (bn.SelectedNode.Text == "Classification")
                        {
                            cboxNode.Items.Add(node.Name);
                        }
                        else if (bn.SelectedNode.Text == "Mediator")
                        {
                            if (node.Parents.Count > 0)
                                cboxNode.Items.Add(node.Name);
                        }
                }
                // With no candidates nothing is selected, the field lists stay empty, and Apply
                // writes nothing because cboxField.SelectedIndex stays -1.
                if (cboxNode.Items.Count > 0)
                    cboxNode.SelectedIndex = 0;
            }
        }

        private void cboxNode_SelectedIndexChanged(object sender, EventArgs e)
        {
            BNClass bn = (BNClass)Tag;
            BNodeDll selnode = null;
            // Linear search of the network nodes for the first whose name equals the selected
            // entry.
            foreach (BNodeDll node in bn.netNetica.Nodes)
            {
                if (node.Name == cboxNode.Items[cboxNode.SelectedIndex].ToString())
                {
                    selnode = node;
                    break;
                }
            }
            cboxField.Items.Clear();
            // Only small integer, integer and string fields can hold the node's state.
            for (int i=0;i<bn.classifyLayer.FeatureClass.Fields.FieldCount;i++)
            {
                if ((bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeSmallInteger)
                    || (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeInteger)
                    || (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeString))
                    cboxField.Items.Add(bn.classifyLayer.FeatureClass.Fields.get_Field(i).Name);
            }
            // The certainty list is filled and enabled only for non-deterministic nodes; for
            // deterministic ones it holds only the empty entry.
            cboxCert.Items.Clear();
            // Index 0 is an empty entry meaning no certainty field; Apply stores cboxCert.Text, so
            // choosing it stores an empty string.
            cboxCert.Items.Add("");
            lblCert.Enabled = false;
            cboxCert.Enabled = false;
            if (!selnode.IsDeterministic)
            {
                lblCert.Enabled = true;
                cboxCert.Enabled = true;
                cboxCert.Items.Clear();
                cboxCert.Items.Add("");
                // Certainty fields must be numeric: single, double, small integer or integer.
                for (int i=0;i<bn.classifyLayer.FeatureClass.Fields.FieldCount;i++)
                {
                    if ((bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeSingle)
                        || (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeDouble)
                        || (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeSmallInteger)
                        || (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeInteger))
                        cboxCert.Items.Add(bn.classifyLayer.FeatureClass.Fields.get_Field(i).Name);
                }
            }
            // Restores the stored choices in update mode while the stored field is still listed;
            // otherwise falls back to the first attribute and the empty certainty entry.
            if (isUpdate)
            {
                BNDiscreteVar dv = (BNDiscreteVar)bn.SelectedNode.Tag;
                if (cboxField.Items.Contains(dv.state))
                {
                    cboxField.SelectedIndex = cboxField.Items.IndexOf(dv.state);
                    // For example, a stored certainty of "" selects index 0. A certainty field
                    // that is no longer numeric also selects index 0, and so does a deterministic
                    // node, whose list holds only "".
                    if ((dv.certainty != "") && (cboxCert.Items.Contains(dv.certainty)))
                        cboxCert.SelectedIndex = cboxCert.Items.IndexOf(dv.certainty);
                    else
                        cboxCert.SelectedIndex = 0;
                }
                else
                {
                    if (cboxField.Items.Count > 0)
                        cboxField.SelectedIndex = 0;
                    cboxCert.SelectedIndex = 0;
                }
            }
            else
            {
                if (cboxField.Items.Count > 0)
                    cboxField.SelectedIndex = 0;
                cboxCert.SelectedIndex = 0;
            }
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblName = new System.Windows.Forms.Label();
            this.lblField = new System.Windows.Forms.Label();
            this.cboxField = new System.Windows.Forms.ComboBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.cboxNode = new System.Windows.Forms.ComboBox();
            this.cboxCert = new System.Windows.Forms.ComboBox();
            this.lblCert = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(28, 17);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(152, 28);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Select Discrete Node:";
            // 
            // lblField
            // 
            this.lblField.Location = new System.Drawing.Point(25, 89);
            this.lblField.Name = "lblField";
            this.lblField.Size = new System.Drawing.Size(116, 25);
            this.lblField.TabIndex = 4;
            this.lblField.Text = "Select Attribute:";
            // 
            // cboxField
            // 
            this.cboxField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxField.Location = new System.Drawing.Point(31, 117);
            this.cboxField.Name = "cboxField";
            this.cboxField.Size = new System.Drawing.Size(324, 24);
            this.cboxField.TabIndex = 5;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(287, 236);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(68, 28);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnApply
            // 
            this.btnApply.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnApply.Location = new System.Drawing.Point(170, 236);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(77, 28);
            this.btnApply.TabIndex = 9;
            this.btnApply.Text = "Apply";
            this.btnApply.Click += new System.EventHandler(this.btnattr_accept_Click);
            // 
            // cboxNode
            // 
            this.cboxNode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxNode.Location = new System.Drawing.Point(31, 48);
            this.cboxNode.Name = "cboxNode";
            this.cboxNode.Size = new System.Drawing.Size(324, 24);
            this.cboxNode.TabIndex = 10;
            this.cboxNode.SelectedIndexChanged += new System.EventHandler(this.cboxNode_SelectedIndexChanged);
            // 
            // cboxCert
            // 
            this.cboxCert.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxCert.Enabled = false;
            this.cboxCert.Location = new System.Drawing.Point(31, 191);
            this.cboxCert.Name = "cboxCert";
            this.cboxCert.Size = new System.Drawing.Size(324, 24);
            this.cboxCert.TabIndex = 11;
            // 
            // lblCert
            // 
            this.lblCert.Enabled = false;
            this.lblCert.Location = new System.Drawing.Point(28, 163);
            this.lblCert.Name = "lblCert";
            this.lblCert.Size = new System.Drawing.Size(257, 25);
            this.lblCert.TabIndex = 12;
            this.lblCert.Text = "Select Certainty Attribute (optional):";
            // 
            // FormAddAttrDiscrete
            // 
            this.AcceptButton = this.btnApply;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(395, 299);
            this.Controls.Add(this.lblCert);
            this.Controls.Add(this.cboxCert);
            this.Controls.Add(this.cboxNode);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.cboxField);
            this.Controls.Add(this.lblField);
            this.Controls.Add(this.lblName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FormAddAttrDiscrete";
            this.Text = "BN Discrete Node - Attribute Link";
            this.ResumeLayout(false);

        }
		#endregion

        private void btnattr_accept_Click(object sender, EventArgs e)
        {
            // Nothing is saved when no attribute is selected, for example when no node or no
            // eligible field is available.
            if (cboxField.SelectedIndex == -1) return;
            BNClass bn = (BNClass)Tag;
            if (isUpdate)
            {
                BNDiscreteVar dv = (BNDiscreteVar)bn.SelectedNode.Tag;
                // The existing object is changed in place before being passed to UpdateAttr.
                dv.state = cboxField.Text;
                dv.certainty = cboxCert.Text;
                bn.UpdateAttr(dv);
            }
            else
            {
                // A new link takes its node name from the node list's text and is registered
                // through AddAttr.
                BNDiscreteVar dv = new BNDiscreteVar();
                dv.name = cboxNode.Text;
                dv.state = cboxField.Text;
                dv.certainty = cboxCert.Text;
                bn.AddAttr(dv);
            }
            // Refreshes the tree of links so the change shows before the dialog closes.
            bn.components.Refresh();
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
