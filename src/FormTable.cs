using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace BN_GIS
{
	/// <summary>
	/// Read-only view of the selected node's conditional probability table: a row per combination
	/// of parent states, a column per state of the node.
	/// </summary>
	public class FormTable : Form
	{
		private DataGridView gridTable;
		private Button btnClose;
		private System.ComponentModel.Container components = null;

		public FormTable(BNClass bn)
		{
			InitializeComponent();
			Tag = bn;
			BNodeDll node = bn.netNetica.GetNode(bn.SelectedNode.Text);
			IList<BNodeDll> parents = node.Parents;
			this.Text = "Table - " + node.Name;

			// The parents' columns come first, then one column per state of the node.
			foreach (BNodeDll parent in parents)
				gridTable.Columns.Add(parent.Name, parent.Name);
			for (int i=0;i<node.NumberStates;i++)
				gridTable.Columns.Add(node.StateName(i), node.StateName(i));

			// Parent states count up like digits, the last parent varying fastest.
			int[] parent_states = new int[parents.Count];
			while (true)
			{
				object[] row = new object[parents.Count + node.NumberStates];
				for (int p=0;p<parents.Count;p++)
					row[p] = parents[p].StateName(parent_states[p]);
				float[] probs = node.GetProbs(parents.Count > 0 ? parent_states : null);
				for (int i=0;i<probs.Length;i++)
					row[parents.Count + i] = probs[i];
				gridTable.Rows.Add(row);

				int d = parents.Count - 1;
				while (d >= 0 && ++parent_states[d] == parents[d].NumberStates)
					parent_states[d--] = 0;
				if (d < 0) break;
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
			this.gridTable = new System.Windows.Forms.DataGridView();
			this.btnClose = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.gridTable)).BeginInit();
			this.SuspendLayout();
			// 
			// gridTable
			// 
			this.gridTable.AllowUserToAddRows = false;
			this.gridTable.AllowUserToDeleteRows = false;
			this.gridTable.Location = new System.Drawing.Point(12, 12);
			this.gridTable.Name = "gridTable";
			this.gridTable.ReadOnly = true;
			this.gridTable.RowHeadersVisible = false;
			this.gridTable.Size = new System.Drawing.Size(470, 250);
			this.gridTable.TabIndex = 0;
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(414, 276);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(68, 28);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// FormTable
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(494, 318);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.gridTable);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormTable";
			this.Text = "Table";
			((System.ComponentModel.ISupportInitialize)(this.gridTable)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
