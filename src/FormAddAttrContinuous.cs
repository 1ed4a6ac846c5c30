using System;
using System.Windows.Forms;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;


namespace BN_GIS
{
	/// <summary>
	/// Dialog that links a continuous network node to a numeric layer field and an optional
	/// standard-deviation field.
	/// </summary>
	public class FormAddAttrContinuous : Form
	{
		private Label lblName;
		private Label lblField;
		private ComboBox cboxField;
		private Button btnCancel;
		private Button btnApply;
		private ComboBox cboxNode;
		private ComboBox cboxStdDev;
		private Label lblStdDev;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// True when the selected tree node already holds a continuous link, which the dialog then
		/// edits rather than adds.
		/// </summary>
		private bool isUpdate = false;

		public FormAddAttrContinuous(BNClass bn)
		{
			InitializeComponent();
			// The network is kept in Tag so the event handlers can reach it without a field.
			Tag = bn;
			if (bn.SelectedNode.Tag is BNContinuousVar)
				isUpdate = true;
			else
				isUpdate = false;
			cboxNode.Items.Clear();
			if (isUpdate)
			{
				// In edit mode the node list holds only the linked node and is locked.
				cboxNode.Items.Add(((BNContinuousVar)bn.SelectedNode.Tag).name);
				cboxNode.SelectedIndex = 0;
				cboxNode.Enabled = false;
			}
			else
			{
				foreach (BNodeDll node in bn.netNetica.Nodes)
				{
					// Only continuous nature nodes that are not linked yet are offered.
					if ((node.Kind == NodeKind.NatureNode) && (node.Type == NodeType.ContinuousType) && (bn.FindSubNode(node.Name) == null))
						if (bn.SelectedNode.Text == "Background")
						{
							// Background takes only root nodes; Observation only nodes with parents.
							if (node.Parents.Count == 0)
								cboxNode.Items.Add(node.Name);
						}
						else if (bn.SelectedNode.Text == "Observation")
						{
							if (node.Parents.Count > 0)
								cboxNode.Items.Add(node.Name);
						}
				}
				if (cboxNode.Items.Count > 0)
					cboxNode.SelectedIndex = 0;
			}

			// Value and standard deviation are read from numeric fields only; the leading empty
			// entry of the std-dev list stands for none.
			cboxField.Items.Clear();
			cboxStdDev.Items.Clear();
			cboxStdDev.Items.Add("");
			for (int i=0;i<bn.classifyLayer.FeatureClass.Fields.FieldCount;i++)
			{
				if ((bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeSmallInteger)
					|| (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeInteger)
					|| (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeSingle)
					|| (bn.classifyLayer.FeatureClass.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeDouble))
				{
					cboxField.Items.Add(bn.classifyLayer.FeatureClass.Fields.get_Field(i).Name);
					cboxStdDev.Items.Add(bn.classifyLayer.FeatureClass.Fields.get_Field(i).Name);
				}
			}
			if (cboxField.Items.Count > 0)
				cboxField.SelectedIndex = 0;
			cboxStdDev.SelectedIndex = 0;
			if (isUpdate)
			{
				BNContinuousVar cv = (BNContinuousVar)bn.SelectedNode.Tag;
				// Stored fields no longer in the layer keep the defaults selected above.
				if (cboxField.Items.Contains(cv.value))
					cboxField.SelectedIndex = cboxField.Items.IndexOf(cv.value);
				if (cboxStdDev.Items.Contains(cv.stddev))
					cboxStdDev.SelectedIndex = cboxStdDev.Items.IndexOf(cv.stddev);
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
			this.cboxStdDev = new System.Windows.Forms.ComboBox();
			this.lblStdDev = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(28, 17);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(172, 28);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Select Continuous Node:";
			// 
			// lblField
			// 
			this.lblField.Location = new System.Drawing.Point(25, 89);
			this.lblField.Name = "lblField";
			this.lblField.Size = new System.Drawing.Size(156, 25);
			this.lblField.TabIndex = 4;
			this.lblField.Text = "Select Value Attribute:";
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
			// 
			// cboxStdDev
			// 
			this.cboxStdDev.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxStdDev.Location = new System.Drawing.Point(31, 191);
			this.cboxStdDev.Name = "cboxStdDev";
			this.cboxStdDev.Size = new System.Drawing.Size(324, 24);
			this.cboxStdDev.TabIndex = 11;
			// 
			// lblStdDev
			// 
			this.lblStdDev.Location = new System.Drawing.Point(28, 163);
			this.lblStdDev.Name = "lblStdDev";
			this.lblStdDev.Size = new System.Drawing.Size(297, 25);
			this.lblStdDev.TabIndex = 12;
			this.lblStdDev.Text = "Select Std. Deviation Attribute (optional):";
			// 
			// FormAddAttrContinuous
			// 
			this.AcceptButton = this.btnApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(395, 299);
			this.Controls.Add(this.lblStdDev);
			this.Controls.Add(this.cboxStdDev);
			this.Controls.Add(this.cboxNode);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.cboxField);
			this.Controls.Add(this.lblField);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormAddAttrContinuous";
			this.Text = "BN Continuous Node - Attribute Link";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnattr_accept_Click(object sender, EventArgs e)
		{
			// Without a node or a value field nothing is saved.
			if (cboxNode.SelectedIndex == -1 || cboxField.SelectedIndex == -1) return;
			BNClass bn = (BNClass)Tag;
			if (isUpdate)
			{
				BNContinuousVar cv = (BNContinuousVar)bn.SelectedNode.Tag;
				cv.value = cboxField.Text;
				// An empty text here means no std-dev field is linked.
				cv.stddev = cboxStdDev.Text;
				bn.UpdateAttr(cv);
			}
			else
			{
				BNContinuousVar cv = new BNContinuousVar();
				cv.name = cboxNode.Text;
				cv.value = cboxField.Text;
				cv.stddev = cboxStdDev.Text;
				bn.AddAttr(cv);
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
