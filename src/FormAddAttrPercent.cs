using System;
using System.Windows.Forms;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;


namespace BN_GIS
{
	/// <summary>
	/// Dialog that links each state of a discrete network node to a numeric layer field holding
	/// that state's percentage.
	/// </summary>
	public class FormAddAttrPercent : Form
	{
		private Label lblName;
		private Label lblField;
		private ComboBox cboxNode;
		private DataGridView gridStates;
		private DataGridViewTextBoxColumn colState;
		private DataGridViewComboBoxColumn colField;
		private Button btnCancel;
		private Button btnApply;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// True when the selected tree node already holds a probability link, which the dialog then
		/// edits rather than adds.
		/// </summary>
		private bool isUpdate = false;

		public FormAddAttrPercent(BNClass bn)
		{
			InitializeComponent();
			// The network is kept in Tag so the event handlers can reach it without a field.
			Tag = bn;
			if (bn.SelectedNode.Tag is BNAttrPercent)
				isUpdate = true;
			else
				isUpdate = false;

			// Any numeric field can hold a percentage.
			colField.Items.Clear();
			for (int i=0;i<bn.classifyLayer.FeatureClass.Fields.FieldCount;i++)
			{
				if ((bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeSmallInteger)
					|| (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeInteger)
					|| (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeSingle)
					|| (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeDouble))
					colField.Items.Add(bn.classifyLayer.FeatureClass.Fields.get_Field(i).Name);
			}

			cboxNode.Items.Clear();
			if (isUpdate)
			{
				// In edit mode the node list holds only the linked node and is locked.
				cboxNode.Items.Add(((BNAttrPercent)bn.SelectedNode.Tag).name);
				cboxNode.SelectedIndex = 0;
				cboxNode.Enabled = false;
			}
			else
			{
				foreach (BNodeDll node in bn.netNetica.Nodes)
				{
					// Only discrete nature nodes that are not linked yet are offered.
					if ((node.Kind == NodeKind.NatureNode) && (node.Type == NodeType.DiscreteType) && (bn.FindSubNode(node.Name) == null))
						if (bn.SelectedNode.Text == "Background")
						{
							// Background takes only root nodes (no parents); Observation only nodes
							// with parents; Classification takes any.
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
				}
				// Selecting index 0 fires cboxNode_SelectedIndexChanged and fills the state rows.
				if (cboxNode.Items.Count > 0)
					cboxNode.SelectedIndex = 0;
			}
		}

		private void cboxNode_SelectedIndexChanged(object sender, EventArgs e)
		{
			BNClass bn = (BNClass)Tag;
			BNodeDll selnode = bn.netNetica.GetNode(cboxNode.Items[cboxNode.SelectedIndex].ToString());
			// One row per state, in state order.
			gridStates.Rows.Clear();
			for (int i=0;i<selnode.NumberStates;i++)
				gridStates.Rows.Add(selnode.StateName(i), null);
			if (isUpdate)
			{
				BNAttrPercent pv = (BNAttrPercent)bn.SelectedNode.Tag;
				// Stored fields no longer in the layer are left blank.
				for (int i=0;i<gridStates.Rows.Count && i<pv.percentfield.Length;i++)
					if (colField.Items.Contains(pv.percentfield[i]))
						gridStates.Rows[i].Cells[1].Value = pv.percentfield[i];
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
			this.cboxNode = new System.Windows.Forms.ComboBox();
			this.gridStates = new System.Windows.Forms.DataGridView();
			this.colState = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colField = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.gridStates)).BeginInit();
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
			this.lblField.Size = new System.Drawing.Size(256, 25);
			this.lblField.TabIndex = 4;
			this.lblField.Text = "Select Percentage Attribute per State:";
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
			// gridStates
			// 
			this.gridStates.AllowUserToAddRows = false;
			this.gridStates.AllowUserToDeleteRows = false;
			this.gridStates.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
																							this.colState,
																							this.colField});
			this.gridStates.Location = new System.Drawing.Point(31, 117);
			this.gridStates.Name = "gridStates";
			this.gridStates.RowHeadersVisible = false;
			this.gridStates.Size = new System.Drawing.Size(324, 150);
			this.gridStates.TabIndex = 5;
			// 
			// colState
			// 
			this.colState.HeaderText = "State";
			this.colState.Name = "colState";
			this.colState.ReadOnly = true;
			this.colState.Width = 120;
			// 
			// colField
			// 
			this.colField.HeaderText = "Attribute";
			this.colField.Name = "colField";
			this.colField.Width = 180;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(287, 286);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(68, 28);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnApply
			// 
			this.btnApply.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnApply.Location = new System.Drawing.Point(170, 286);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(77, 28);
			this.btnApply.TabIndex = 9;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnattr_accept_Click);
			// 
			// FormAddAttrPercent
			// 
			this.AcceptButton = this.btnApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(395, 339);
			this.Controls.Add(this.gridStates);
			this.Controls.Add(this.cboxNode);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblField);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormAddAttrPercent";
			this.Text = "BN Probability Node - Attribute Link";
			((System.ComponentModel.ISupportInitialize)(this.gridStates)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void btnattr_accept_Click(object sender, EventArgs e)
		{
			if (cboxNode.SelectedIndex == -1) return;
			// Nothing is saved unless every state has a field.
			string[] fields = new string[gridStates.Rows.Count];
			for (int i=0;i<fields.Length;i++)
			{
				object field = gridStates.Rows[i].Cells[1].Value;
				if (field == null || field.ToString() == "") return;
				fields[i] = field.ToString();
			}
			BNClass bn = (BNClass)Tag;
			if (isUpdate)
			{
				BNAttrPercent pv = (BNAttrPercent)bn.SelectedNode.Tag;
				pv.percentfield = fields;
				bn.UpdateAttr(pv);
			}
			else
			{
				BNAttrPercent pv = new BNAttrPercent();
				pv.name = cboxNode.Text;
				pv.percentfield = fields;
				bn.AddAttr(pv);
			}
			bn.components.Refresh();
			Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
